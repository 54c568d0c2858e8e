/*
 * Fires a fox-head projectile that bounces from one random enemy to the next and hits each enemy
 * once. UnleashPower plays the activation FX, spawns the projectile and starts SearchEnnemies.
 * That coroutine moves the projectile to each target frame by frame, deals damage that grows with
 * each bounce, knocks the target back and plays an impact FX scaled to the chain's progress. When
 * no unhit enemy remains or the bounce limit is spent, it returns the projectile to the pool and
 * forces the power to finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

/// <summary>
/// Swift Sting Power
/// </summary>
public class SwiftStingPower : Power
{
    private SwiftStingData m_TypedPowerData;

    private PlayingFX m_FoxHeadProjectile = null;

    /// <summary>
    /// Enemies hit so far; they are excluded from target picks, and their count drives the impact
    /// FX step.
    /// </summary>
    private List<CharacterController> m_AlreadyTargetted = null;
    private CharacterController m_NextTarget = null;

    // TIMER
    private const float TIME_EXPLOSION = 7.0f;

    public SwiftStingPower()
    {
    }

    /// <see cref="Power.Cast"/>
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SwiftStingData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /// <see cref="Power.UnleashPower"/>
    public override void UnleashPower()
    {
        base.UnleashPower();

        // Player Stand
        PlayPowerFX(m_TypedPowerData.m_FX_Activate, mCaster.transform.position + Vector3.up, Vector3.zero, m_TypedPowerData.Duration, -1.0f, false);

        // Fox to Enemy FX and logic
        m_FoxHeadProjectile = PlayPowerFX(m_TypedPowerData.m_FX_Icon, mCaster.transform.position, Vector3.zero, 0.0f, -1.0f, false);
        m_AlreadyTargetted = new List<CharacterController>();
        StartCoroutine(SearchEnnemies());
    }

    private IEnumerator SearchEnnemies()
    {
        // see how many targets we have max
        int entryCount = m_TypedPowerData.m_NbEnnemiesMax;
        // enemyCount, capped at the bounce limit, serves only as the divisor for the impact FX
        // layers; entryCount counts the bounces left.
        int enemyCount = CombatEnemyUtil.GetEnemyCount();
        if (enemyCount > entryCount)
        {
            enemyCount = entryCount;
        }

        // While we have entries
        while (entryCount > 0)
        {
            m_NextTarget = CombatEnemyUtil.GetRandomEnemyExcept(m_AlreadyTargetted);
            // A null target means no enemy outside the already-hit list was found, so the loop
            // ends early.
            if (m_NextTarget == null)
            {
                // End cycle
                entryCount = 0;
            }
            else
            {
                // Move sting towards next random enemy
                m_FoxHeadProjectile.gameObject.transform.LookAt(m_NextTarget.transform.position);
                // The hit lands once the projectile is within 3 units, while it steers toward a
                // point one unit above the target's origin.
                while (Vector3.Distance(m_NextTarget.transform.position, m_FoxHeadProjectile.transform.position) > 3.0f)
                {
                    // MoveTowards never overshoots, and the target position is read again every
                    // frame, so the projectile chases a moving enemy.
                    m_FoxHeadProjectile.transform.position = Vector3.MoveTowards(m_FoxHeadProjectile.transform.position, (m_NextTarget.transform.position + Vector3.up), m_TypedPowerData.m_FoxSpeed * Time.deltaTime);
                    yield return null;
                }

                // Get target index
                int lTargetIndex = m_TypedPowerData.m_NbEnnemiesMax - entryCount;

                // Damage enemy
                HitData hit = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
                hit.PowerColor = mPowerData.PowerColor;
                // Example with the defaults: the first hit (index 0) gets 0.25, and the third hit
                // (index 2) gets 0.25 + 2 × 0.1 = 0.45.
                hit.AttackPowerPercent = m_TypedPowerData.m_InitialAttackPowerPrecent + (lTargetIndex * m_TypedPowerData.m_BounceAttackPowerPercent);
                m_NextTarget.ReceiveHit(hit);

                // knock target
                Vector3 knockbackDir = (m_NextTarget.transform.position - gameObject.transform.position);
                // The direction runs from this power's object to the target, not from the
                // projectile.
                m_NextTarget.KnockBack(knockbackDir.normalized, GetEffect(m_TypedPowerData.m_KnockbackForce));

                // Update already targetted lists
                m_AlreadyTargetted.Add(m_NextTarget);

                // Impact Fx
                PlayingFX explosion = PlayPowerFX(m_TypedPowerData.m_FX_Impact, m_NextTarget.transform.position, Vector3.zero, TIME_EXPLOSION, -1.0f, false);
                // The count is read after the target is added, so the first of four hits passes 1
                // and shows the base and line.
                explosion.GetComponent<SwiftStingExplosion>().Init(enemyCount, m_AlreadyTargetted.Count);
                MonoSingleton<GameAudioManager>.Instance.Play3DSound("Bounce", m_NextTarget.transform.position, 0f, 500f);
                // Parenting keeps the impact FX on the target while it is knocked back.
                explosion.SetParent(m_NextTarget.VisualReference.HitFXParent);

                // Iteration
                entryCount--;
                yield return null;
            }

            yield return null;
        }

        // Clear Fox head    
        if (m_FoxHeadProjectile != null)
        {
            m_FoxHeadProjectile.AddToPool();
            m_FoxHeadProjectile = null;
        }

        // The power ends here once bouncing stops; ManagePowerDone does no cleanup of its own.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
    }
}
