/*
 * Drives a projectile that first drops straight down at a fixed speed. Once it touches a
 * ground-layer collider, it steers toward its target each frame at its own speed. A timer started
 * in Init kills it after the set duration. Kill returns the effect to its pool and stops the
 * looping sound.
 */
using System.Collections;
using UnityEngine;

public class HomingProjectile : Projectile
{
    private HitableObject m_Target;
    private float m_Speed;
    private float m_Duration;
    private bool m_IsKilled;

    private bool m_IsFalling;

    private const float FALL_SPEED = 15f;

    private AudioObject m_LoopingSound;

    public void Init(HitableObject aTarget, HitData aHitData, float aSpeed, float aDuration, AudioObject aObj)
    {
        m_Target = aTarget;
        m_Speed = aSpeed;
        m_Duration = aDuration;
        m_IsFalling = true;
        m_IsKilled = false;
        m_LoopingSound = aObj;

        // This timer ends the projectile even if it never reaches its target.
        this.StartCoroutine(FailSafeKill());
    }

    private void Update()
    {
        if (m_IsFalling)
        {
            GetComponent<Rigidbody>().velocity = -Vector3.up * FALL_SPEED;
        }
        else if (!m_IsKilled)
        {
            // The direction is recomputed every frame, so the projectile keeps tracking a moving
            // target.
            GetComponent<Rigidbody>().velocity = (m_Target.transform.position - transform.position).normalized * m_Speed;
        }
    }

    protected override void OnHit(Collider aOther)
    {
        if (m_IsFalling && aOther.gameObject.layer == LayerConstants.GROUND)
        {
            m_IsFalling = false;
        }
    }

    public override void Kill()
    {
        m_IsKilled = true;
        // This stops the failsafe timer, so an early Kill is not followed by a second one.
        StopAllCoroutines();

        PlayingFX rFX = GetComponent<PlayingFX>();

        if (rFX != null)
        {
            rFX.AddToPool();
            rFX = null;
        }

        if(m_LoopingSound)
        {
            m_LoopingSound.Stop();
            m_LoopingSound = null;
        }
    }

    private IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(.15f);
        GetComponent<Collider>().enabled = true;
    }

    private IEnumerator FailSafeKill()
    {
        yield return new WaitForSeconds(m_Duration);
        Kill();
    }
}
