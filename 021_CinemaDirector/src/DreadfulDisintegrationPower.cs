/*
 * Runs the disintegration power: it spawns the spirit effect, starts a coroutine that orders a
 * haunt at fixed intervals, and applies a damage-over-time effect when the spirit drains its
 * target. The spirit's Params object comes from the power data, and this class plugs its own
 * callbacks into it for roaming, the drain look-at point and the drain effect. It clears those
 * callbacks and ends the spirit when the power is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DreadfulDisintegrationPower : Power
{
    private DreadfulDisintegrationData m_TypedPowerData;

    private CharacterController m_PowerCaster;

    private Vector3 m_SpawnPosition;

    private DreadfulDisintegrationAI m_AI;

    private HitData m_HitData;

    private DreadfulDisintegrationData.CasterParameters m_CasterParams;

    private AudioObject m_LoopSFX = null;

    public override void Cast()
    {
        m_TypedPowerData = this.mPowerData.SpecificData as DreadfulDisintegrationData;

        if(this.mCaster != null)
        {
            m_PowerCaster = this.mCaster;
            // For a character caster, the caster's cast step calls UnleashPower back. Otherwise,
            // the enemy path only hands activation to PowerActivationManager.
            this.mCaster.CastPower(this.m_TypedPowerData.GenericData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = this.mEnemyCaster;
            PowerActivationManager.Instance.ActivatePower(EPower.DREADFUL_DISINTEGRATION, m_TypedPowerData.Duration);
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_SpawnPosition = m_PowerCaster.Position.uSetY(1.5f);
        // The knight set is used when IsCasterKnight is true, and the boss set otherwise.
        m_CasterParams = IsCasterKnight ? m_TypedPowerData.m_KnightParameters : m_TypedPowerData.m_BossParameters;
         
        m_HitData = new HitData(m_CasterParams.m_FlatDamage, m_PowerCaster, this.mPowerData.m_PowerElement)
        {
            PowerColor = this.mPowerData.PowerColor,
            AttackPowerPercent = m_CasterParams.m_AttackPower,
            FxPoolName = "Power",
        };

        PlayAuraFX(m_TypedPowerData.m_AuraFX, m_TypedPowerData.m_ZoneFXColors);
        GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);
        m_LoopSFX = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Loop_SFX);

        // The effect stays up for the power duration plus the particle fade time, and is active
        // for the power duration.
        var fx = PlayPowerFX(m_TypedPowerData.m_IconFX, m_SpawnPosition, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        // The spirit lives on the icon effect's child object.
        m_AI = fx.GetComponent<FXReference>().ChildFx.GetComponent<DreadfulDisintegrationAI>();
        // This assigns a reference, so the callbacks below are written into the shared data
        // asset's Params. That is why ManagePowerDone nulls them.
        m_AI.m_Params = m_TypedPowerData.m_Params;
        m_AI.m_Params.m_GetDrainLookAtPoint = GetCamera;
        m_AI.m_Params.m_GetRoamingPosition = GetRoamingPosition;
        m_AI.m_Params.m_ApplyDrainEffect = ApplyDrainEffect;
        m_AI.Init();

        StartCoroutine("Haunting");
    }

    public IEnumerator Haunting()
    {
        // The first haunt comes after the initial delay, and later ones every DelayBetweenHaunt
        // seconds, checked once per frame.
        var nextHauntTime = Time.time + m_CasterParams.m_InitialDelay;

        while (true)
        {
            if (Time.time > nextHauntTime)
            {
                nextHauntTime = Time.time + m_CasterParams.m_DelayBetweenHaunt;

                var validTarget = GetValidTarget();
                // A null target is ignored by Haunt, but the hit sound below still plays on every
                // tick.
                m_AI.Haunt(validTarget);

                if (validTarget != null && !m_PowerCaster.IsKnight())
                {
                    // Only a caster that is not a knight marks the ground at the haunted
                    // character's position.
                    StartCoroutine("SpawnZone", validTarget.Position);
                }

                GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Hit_SFX);
            }

            yield return null;
        }
    }

    public IEnumerator SpawnZone(Vector3 aPosition)
    {
        // The sign effect shows at once, and the scaled zone effect follows half a second later.
        var fx = PlayPowerFX(m_TypedPowerData.m_SignFX, aPosition, Vector3.zero, m_TypedPowerData.m_ZoneDuration, -1.0f, false);

        yield return new WaitForSeconds(0.5f);

        fx = PlayZoneFX(m_TypedPowerData.m_ZoneFX, m_TypedPowerData.m_ZoneFXColors, aPosition, m_TypedPowerData.m_ZoneDuration, 0.25f);
        fx.transform.localScale = m_TypedPowerData.m_ZoneScale;
    }

    private CharacterController GetValidTarget()
    {
        // A knight caster goes after the enemy with the highest HP; any other caster goes after
        // the controlled knight.
        if (m_PowerCaster.IsKnight())
        {
            return CombatEnemyUtil.GetEnemyWithHighestHP();
        }
        else
        {
            return CombatManager.Instance.GetControlledKnight();
        }
    }

    private Vector3 GetCamera()
    {
        if (CombatManager.Instance.GetCombatCamera != null)
        {
            return CombatManager.Instance.GetCombatCamera.transform.position;
        }

        // Returns the world origin when there is no combat camera.
        return Vector3.zero;
    }

    private Vector3 GetRoamingPosition(Vector3 aOrigin)
    {
        // Moves 12 units horizontally from the origin toward a random point near the center, then
        // sets y to a value between 1.5 and 3. Example: origin (0,2,0) with the point at (3,·,4)
        // gives a direction of (0.6,0,0.8), so the result is (7.2, y, 9.6). If the point matches
        // the origin horizontally, the direction is zero and only the height changes.
        return (GetRandomPositionAroundCenter(5).uSetY(aOrigin.y) - aOrigin).normalized * 12 + aOrigin.uSetY(Random.Range(1.5f, 3.0f));
    }

    private void ApplyDrainEffect(CharacterController aCharacter)
    {
        if (aCharacter != null)
        {
            var fx = PlayPowerFX(m_TypedPowerData.m_BoneFX, aCharacter.VisualReference.OverheadTransform.position + (Vector3.up * 1), Vector3.zero, m_CasterParams.m_DisintegrationDuration + m_TypedPowerData.m_WaitingTimeFadeParticules, m_CasterParams.m_DisintegrationDuration);
            fx.SetParent(aCharacter.transform);

            // A repeat drain on a character that already has the effect resets it instead of
            // adding a second one.
            var effect = aCharacter.GetComponent<DamageOverTimeEffect>();

            if (effect != null)
            {
                effect.Reset();
            }
            else
            {
                effect = aCharacter.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor, true);

                if (effect != null)
                {
                    effect.Init(new DamageOverTimeData()
                    {
                        m_EffectFXPoolName = "Power",
                        m_DamageIsPercent = false,
                        m_PowerElement = mPowerData.m_PowerElement,
                        m_Duration = m_CasterParams.m_DisintegrationDuration,
                        HitFrequency = m_CasterParams.m_DelayBetweenDamage,
                        m_HitData = m_HitData,
                        m_PowerColor = mPowerData.PowerColor,
                    });
                }
            }
        }
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        // Stops the haunt loop and any pending zone spawns before the spirit is ended.
        StopAllCoroutines();

        if (m_AI != null)
        {
            m_AI.End();

            m_AI.m_Params.m_GetDrainLookAtPoint = null;
            m_AI.m_Params.m_GetRoamingPosition = null;
            m_AI.m_Params.m_ApplyDrainEffect = null;
        }

        if (m_LoopSFX != null)
        {
            // The loop sound fades out over the same time as the particles.
            m_LoopSFX.Stop(m_TypedPowerData.m_WaitingTimeFadeParticules);
            m_LoopSFX = null;
        }
    }
}
