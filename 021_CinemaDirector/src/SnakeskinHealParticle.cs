/*
 * A pooled heal ball that flies back to the caster. Init places the rigidbody and starts
 * MoveToTarget, which kicks the ball away from the caster, launches it on a ballistic arc, and
 * then steers it straight at the caster every frame. Touching a collider on the knight layer heals
 * the caster and calls Kill, which freezes the body, ends the steering loop and pools the FX.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SnakeskinHealParticle : Projectile, IPoolableObject {
    public Rigidbody m_Body;

    KnightController m_HealTarget;
    float m_MoveSpeed;
    float m_HealPercent;
    bool m_HasReachedTarget;

    /// <summary>
    /// These yield objects are cached and reused on every launch.
    /// </summary>
    WaitForSeconds mDelay = new WaitForSeconds(0.2f);
    WaitForSeconds mHalfHeightDelay = new WaitForSeconds(0.5f);

    public void Init(KnightController aCaster, Vector3 aStartPos,float aHealMoveSpeed,float aMaxHealPercent) {
        m_HealTarget = aCaster;
        m_Body.position = aStartPos;
        m_Body.isKinematic = false;
        m_HasReachedTarget = false;
        m_MoveSpeed = aHealMoveSpeed;
        m_HealPercent = aMaxHealPercent;
        StartCoroutine(MoveToTarget());
    }

    IEnumerator MoveToTarget() {
        // The direction runs horizontally from caster to ball, so the impulse of 15 pushes the
        // ball away from the caster on the ground plane.
        m_Body.AddForce((transform.position.uSetY(0) - m_HealTarget.Position.uSetY(0)).normalized * 15,ForceMode.Impulse);
        yield return mDelay;
        // All constraints are lifted before the arc, so axes frozen by Kill on a previous use do
        // not hold the ball.
        m_Body.constraints = 0;
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;

        m_Body.velocity = BallisticVel(m_HealTarget.Position, transform.position, 75);
        yield return mHalfHeightDelay;
        // After 0.5 s, the physics arc gives way to moving straight toward the caster at
        // m_MoveSpeed per second, until Kill sets m_HasReachedTarget.
        while(!m_HasReachedTarget) {
            m_Body.position = Vector3.MoveTowards(transform.position, m_HealTarget.Position, m_MoveSpeed * Time.deltaTime);
            yield return null;
        }
    }

    protected override void OnHit(Collider aOther) {
        if(aOther.gameObject.layer == LayerConstants.KNIGHT) {
            // m_HealPercent holds the data's m_MaxHealPercent passed to Init.
            m_HealTarget.DirectHeal(m_HealPercent);
            Kill();
        }
    }

    public override void Kill() {
        m_Body.constraints = RigidbodyConstraints.FreezeRotation;
        m_Body.constraints = RigidbodyConstraints.FreezePositionY;
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
        m_Body.isKinematic = true;
        m_HasReachedTarget = true;

        PlayingFX PFX = GetComponent<PlayingFX>();
        if(PFX) {
            PFX.AddToPool();
            PFX = null;
        }
    }
}
