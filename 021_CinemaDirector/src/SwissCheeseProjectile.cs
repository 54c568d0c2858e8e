/*
 * Cheese ball projectile that damages and slows every enemy near the point it hits, then returns
 * itself to the FX pool. Init stores the shared hit and slow data that SwissCheesePower built. The
 * events report slowed enemies, the projectile's end and its exit from the cheese's bounds back to
 * that power.
 */
using System;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Logic for the swiss cheese projectiles
/// </summary>
public class SwissCheeseProjectile : DirectProjectile
{
    // Data
    private HitData m_HitData;
    private SwissCheeseData m_PData;
    private ChangeGlobalSpeedEffectData m_EffectData;

    private Bounds m_CheeseBounds;

    /// <summary>
    /// Starting each event with an empty delegate lets the class raise it without a null check.
    /// </summary>
    public event Action<CharacterController> OnEnemySlowed = delegate { };
    public event Action OnProjectileKilled = delegate { };
    public event Action OnLeavingCheeseBounds = delegate { };

    public void Init(HitData aHitData, ChangeGlobalSpeedEffectData aEffectData, SwissCheeseData aData, Bounds aCheeseBounds, Transform aTarget)
    {
        m_HitData = aHitData;
        m_EffectData = aEffectData;
        m_PData = aData;

        m_CheeseBounds = aCheeseBounds;

        transform.LookAt(aTarget);
    }

    protected override void Update()
    {
        base.Update();
        // Raised on every frame the projectile is outside the bounds, not only the first.
        if (!m_CheeseBounds.Contains(transform.position))
        {
            OnLeavingCheeseBounds();
        }
    }

    public override void Kill()
    {
        // Listeners are told before the FX goes back to the pool.
        OnProjectileKilled();

        PlayingFX thisFX = this.GetComponent<PlayingFX>();
        if (thisFX != null)
        {
            thisFX.AddToPool();
            thisFX = null;
        }
    }

    /// <see cref="KillableProjectile.OnHit"/>
    protected override void OnHit(Collider aOther)
    {
        if (aOther != null)
        {
            // Impact FX
            MonoSingleton<FXManager>.Instance.PlayFX(m_PData.m_CheesePuddleFX, aOther.transform.position, Vector3.zero, m_PData.m_ProjectileImpactDuration + m_PData.m_WaitingTimeFadeParticules, "Power", m_PData.m_ProjectileImpactDuration, false, false);

            // Hit Enemies
            System.Collections.Generic.List<CharacterController> targets = CombatEnemyUtil.GetEnemiesInRange(aOther.transform.position, m_PData.m_ProjectileImpactRadius, null, (int)LayerMaskConstants.ENEMY);
            // Every enemy within the impact radius of the hit collider takes the same shared
            // HitData.
            for (int i = 0; i < targets.Count; ++i)
            {
                targets[i].ReceiveHit(m_HitData);
                ChangeGlobalSpeedEffect lEffect = targets[i].AddStatusEffect<ChangeGlobalSpeedEffect>(m_PData.GenericData.PowerColor, false);
                // An enemy whose status effect could not be added still takes damage but is
                // neither slowed nor reported.
                if (lEffect != null)
                {
                    lEffect.Init(m_EffectData);
                    OnEnemySlowed(targets[i]);
                }
            }
        }

        // The projectile ends on any hit, including a null collider.
        Kill();
    }
}
