/*
 * Drives one ballistic fireball. Shoot sets its team masks and its launch velocity toward a target
 * or a random point. OnHit counts ground bounces and re-aims on each one, and Kill plays the
 * explosion, damages characters in range and returns the object to the pool. OnEnterPool clears
 * leftover motion so a reused fireball starts at rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BlazingBurnProjectile : Projectile {

    private const string EXPLOSION_SFX = "BlazingBurn_Explosion";
    private const float SMALL_RADIUS_RATIO = 2;
    private const float EXPLOSION_LIFETIME = 2;

    public Rigidbody m_Body;
    public TrajectoryPrediction m_TrajectoryPred;
    private int m_BoundsLeft;
    private int m_CollisionLayerToCheck;
    private int m_HitableLayer;
    private BlazingBurnData m_Data;
    private HitData m_HitData;
    private Vector3 m_Direction;
    private Transform m_Target;

    public void Shoot(BlazingBurnData aData, Transform aTarget, HitData aHitData) {
        // True when the hitter is a knight; the fireball then collides with and damages the ENEMY
        // side, otherwise the KNIGHT side.
        bool lTargetIsAlly = aHitData.Hitter.IsKnight();

        m_Data = aData;
        m_HitData = aHitData;
        m_Target = aTarget;
        // Counts the ground bounces left. With m_NbOfBounds 3 it starts at 2: the first two ground
        // contacts bounce and the third kills the fireball.
        m_BoundsLeft = m_Data.m_NbOfBounds - 1;
        // A layer index compared in OnHit, whereas m_HitableLayer is a mask for the range query in
        // HitEnemies.
        m_CollisionLayerToCheck = (lTargetIsAlly) ? LayerConstants.ENEMY : LayerConstants.KNIGHT;
        // The sampler reports the ground plus the opposing team's layer.
        m_CollisionSampler.m_LayerMask = (1 << LayerConstants.GROUND | 1 << ((lTargetIsAlly) ? LayerConstants.ENEMY : LayerConstants.KNIGHT));
        m_HitableLayer = (lTargetIsAlly) ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;
        m_TrajectoryPred.m_IsAlly = lTargetIsAlly;
        m_TrajectoryPred.Init(string.Empty, false);
        if (m_Target != null) {
            m_Body.velocity = m_TrajectoryPred.BallisticVel(m_Target.transform.position, transform.position, m_Data.m_FireballMaxHeight);
        }
        else {
            Vector3 lSpawnPos = transform.position;
            // With no target, the landing point is a random spot around the spawn point, flattened
            // to y = 0.
            lSpawnPos.y = 0;
            m_Body.velocity = m_TrajectoryPred.BallisticVel(CombatEnemyUtil.GetRandomPositionAroundPosition(lSpawnPos, m_Data.m_FireballRandomSpawnRadius, 0f, 0.7f), transform.position, m_Data.m_FireballMaxHeight);
        }
    }

    IEnumerator FailSafe() {
        yield return new WaitForSeconds(6);
        Kill();
    }

    public override void Kill() {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLOSION_SFX, transform.position);
        // Unity object test: the explosion FX is skipped when Shoot has not yet supplied data.
        if (m_Data) {
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, transform.position, Vector3.zero, EXPLOSION_LIFETIME, "Power").SetFxColor(m_Data.m_ExplosionColors);
        }
        HitEnemies();
        PlayingFX lFx = GetComponent<PlayingFX>();
        if (lFx != null) {
            lFx.AddToPool();
            lFx = null;
        }
    }

    void HitEnemies() {
        List<CharacterController> lEnemiesToHit = CombatEnemyUtil.GetCharactersInRange(transform.position, m_Data.m_FireballExplosionRange, m_HitableLayer);
        if (lEnemiesToHit != null) {
            for (int i = 0; i < lEnemiesToHit.Count; i++) {
                lEnemiesToHit[i].ReceiveHit(m_HitData);
            }
        }
    }

    protected override void OnHit(Collider aOther) {
        // Contact with the opposing team's layer explodes at once, whatever the bounces left.
        if (m_BoundsLeft <= 0 || aOther.gameObject.layer == m_CollisionLayerToCheck) {
            Kill();
        }
        if (aOther.gameObject.layer == LayerConstants.GROUND) {
            Bounce(aOther.gameObject);
        }
    }

    void Bounce(GameObject aOther) {
        m_BoundsLeft--;
        UpdateDirection();
        m_Body.AddForce(m_Direction * m_Data.m_FireballReboundStrenght, ForceMode.Impulse);
    }

    void UpdateDirection() {
        if (m_Target != null) {
            m_Direction = m_Target.position - transform.position;
        }
        else {
            m_Direction = CombatEnemyUtil.GetRandomPositionAround(transform, m_Data.m_FireballRandomSpawnRadius / 2, 1, 0.7f);
        }
        m_Direction.Normalize();
        // The y component is overwritten after normalising, so the impulse vector is no longer
        // unit length and its lift comes from m_FireballReboundHeight.
        m_Direction.y = m_Data.m_FireballReboundHeight;
    }

    public override void OnEnterPool() {
        base.OnEnterPool();
        // Zeroing both velocities keeps a pooled fireball from carrying motion into its next
        // Shoot.
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
    }

    public override void OnExitPool() {
        base.OnExitPool();
    }
}
