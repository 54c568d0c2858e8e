/*
 * Runs the rolling fireball power from cast to explosion. Cast stores the typed data and hands
 * UnleashPower to the caster, and UnleashPower starts two timers in the same frame. Two seconds
 * in, WaitAndActivate spawns the fireball FX and initializes its RollingFireball component. At
 * GetDuration() minus two seconds, WaitAndExplode burns the enemies around the ball and returns
 * the ball to its pool. While the ball exists, Update puts burn FX on nearby enemies every half
 * second; setting mfireballGO to null is what stops those ticks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;


public class RollingFireballPower : Power
{
    /// <summary>
    /// Set in Cast and read by every later step, so Cast must run before UnleashPower.
    /// </summary>
    RollingFireballData mTypedPowerData;
    RollingFireball mFireBall;
    private PlayingFX mfireballGO;
    private PlayingFX m_FireballDOT;
    /// <summary>
    /// Adds up deltaTime and goes back to zero at each 0.5 second tick.
    /// </summary>
    private float m_Timer = 0f;

    public RollingFireballPower()
    {

    }

    override public void Cast()
    {
        // The `as` cast gives null when SpecificData holds some other data type.
        mTypedPowerData = mPowerData.SpecificData as RollingFireballData;

        // UnleashPower is passed to the caster as the method to run for this power's ID.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    override public void UnleashPower()
    {
        base.UnleashPower();

        // Start Sound
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_RollingFireball");

        // Both timers count from this frame, so the ball exists from 2 seconds until GetDuration()
        // minus 2 seconds. With a duration of 8, it spawns at 2s and explodes at 6s.
        StartCoroutine(WaitAndActivate());
        StartCoroutine(WaitAndExplode());
    }

    private void Update()
    {
        // Unity's bool conversion is false once the reference is null or destroyed, so the ticks
        // stop after WaitAndExplode clears the field.
        if(mfireballGO)
        {
            m_Timer += Time.deltaTime;

            // Resetting to zero instead of subtracting 0.5 drops any time past 0.5, so ticks can
            // drift slightly later than every 0.5s.
            if(m_Timer >= 0.5f)
            {
                // Finds enemy-layer colliders within 2 units of where the ball is now.
                Collider[] euCollider = Physics.OverlapSphere(mfireballGO.transform.position, 2f, (int)LayerMaskConstants.ENEMY);

                for (int i = euCollider.Length - 1; i >= 0; i--)
                {
                    m_FireballDOT = PlayPowerFX(mTypedPowerData.m_BurnFX, euCollider[i].transform.position, Vector3.forward, 1f, 0.5f);
                    // Parenting the burn FX to the enemy makes it follow that enemy for its
                    // one-second lifetime.
                    m_FireballDOT.transform.parent = euCollider[i].transform;
                }
                m_Timer = 0f;
            }
        }
    }

    IEnumerator WaitAndActivate()
    {
        PlayingFX activateFX = PlayPowerFX(EFX.ROLLING_FIREBALL_ACTIVATE, transform.position + mTypedPowerData.m_OffsetBall, Vector3.forward, 3.5f, -1f);
        // The activation FX moves with the caster while it plays for 3.5 seconds.
        activateFX.SetParent(mCaster.transform);

        yield return new WaitForSeconds(2.0f);

        // The lifetime is RemainingTime plus the data's fade delay, which leaves the particles
        // time to fade out.
        mfireballGO = PlayPowerFX(EFX.ROLLING_FIREBALL, transform.position + mTypedPowerData.m_OffsetBall,Vector3.forward, RemainingTime + mTypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        mFireBall = mfireballGO.GetComponent<RollingFireball>();
        mFireBall.Init(mTypedPowerData,mCaster.transform);
    }

    IEnumerator WaitAndExplode()
    {
        // This counts from unleash, not from when the ball spawned.
        yield return new WaitForSeconds(GetDuration() - 2.0f);

        // One BurnStatusData object is built and then given to every enemy that gets burned.
        BurnStatusData burnData = new BurnStatusData();
        burnData.HitFrequency = mTypedPowerData.BurnEffectHitFrequency;
        burnData.m_Duration = mTypedPowerData.BurnEffectDuration;
        burnData.m_StatusClass = typeof(BurnEffect);
        burnData.m_Color = Color.red;
        burnData.PoolName = "Power";
        burnData.m_PowerColor = mPowerData.PowerColor;
        burnData.m_PowerElement = mPowerData.m_PowerElement;
        burnData.m_HitData = new HitData(mTypedPowerData.m_BurnDotBaseDamage, mCaster, mPowerData.m_PowerElement);
        burnData.m_HitData.AttackPowerPercent = mTypedPowerData.BurnEffectHitAttackPowerPercent;
        burnData.m_HitData.PowerColor = mPowerData.PowerColor;

        // The hit area is centered on the ball's current position, not on the caster.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(mFireBall.transform.position,mTypedPowerData.ExplosionHitRadius);
        for (int i = enemies.Count - 1; i >= 0; --i)
        {
            CharacterController enemy = enemies[i];

            if (enemy != null && enemy.IsTargetable() == true)
            {
                // AddStatusEffect can return null, and in that case the enemy gets no burn.
                BurnEffect effect = enemy.AddStatusEffect<BurnEffect>(mPowerData.PowerColor);
                if (effect != null)
                {
                    effect.Init(burnData);
                }
            }
        }
        // The explosion FX plays at this power's own transform, not at the ball.
        PlayPowerFX(EFX.ROLLING_FIREBALL_EXPLOSION, transform.position, Vector3.forward, 2.0f, -1f);

        if(mfireballGO != null)
        {
            // The ball goes back to its pool, and clearing the field stops Update's burn ticks.
            mfireballGO.AddToPool();
            mfireballGO = null;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
     
    }
}
