/*
 * Periodically strikes a random enemy with an eagle. UnleashPower plays the activation sound and
 * an FX parented to the caster, builds one HitData shared by every strike, and starts HitEnenemy.
 * That loop waits m_AttackCoolDown and picks a random enemy. If it finds one, it may spawn the
 * target and eagle visuals, then waits ANIM_TIMING and applies damage. m_Target is shared between
 * the loop and SpawnTargetThenEagleFX. The loop never exits on its own, so ManagePowerDone ends it
 * by stopping all coroutines.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class SoaringEaglePower : Power
{
    /// <summary>
    /// The delay between choosing a target and damaging it. With the default cooldown, one strike
    /// takes 2 + 1.1 = 3.1 seconds.
    /// </summary>
    const float ANIM_TIMING = 1.1f;
    const float WAIT_FOR_DAMAGE_TIME = 0.5f;
    const float TARGET_LIFETIME = 1f;
    const float TARGET_FADETIME = 1f;
    const float EAGLE_LIFETIME = 3f;
    const float EAGLE_FADETIME = 1f;

    private CharacterController m_Target;
    private HitData m_HitData;
    private Transform m_FXParent;

    private SoaringEagleData m_TypedPowerData;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SoaringEagleData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }


    public override void UnleashPower()
    {
        base.UnleashPower();

       MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ActivationSoundName, mCaster.transform);
       // The FX lasts the power duration plus the particle fade wait, so it can fade out after the
       // power ends.
       PlayingFX lActivationFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
       lActivationFX.SetParent(mCaster.transform);

       // A single HitData instance is reused for every strike during this unleash.
       m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
       m_HitData.PowerColor = mPowerData.PowerColor;
       m_HitData.AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent;
       StartCoroutine(HitEnenemy());
    }

    private void GetTarget()
    {
        m_Target = CombatEnemyUtil.GetRandomEnemy(null);
    }

    private void ApplyDamage()
    {
        m_Target.ReceiveHit(m_HitData);
    }

    private IEnumerator HitEnenemy()
    {
        for (; ; )
        {
            yield return new WaitForSeconds(m_TypedPowerData.m_AttackCoolDown);

            GetTarget();

            if (m_Target != null)
            {
               MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ActivationSoundName, mCaster.transform);

                // The visuals are skipped when the power has no more than one cooldown left, but
                // the sound, wait and damage below still happen.
                if(MonoSingleton<PowerActivationManager>.Instance.RemainingTime > m_TypedPowerData.m_AttackCoolDown)
                {
                    StartCoroutine(SpawnTargetThenEagleFX());
                }

                yield return new WaitForSeconds(ANIM_TIMING);
                
                // The hit sound and damage use m_Target as it stands after the wait.
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_HitSoundName, m_Target.transform);
                ApplyDamage();
            }
        }
    }

    private IEnumerator SpawnTargetThenEagleFX()
    {
        m_FXParent = m_Target.GetComponent<CharacterVisualReference>().HitFXParent;

        Vector3 targetPos = m_Target.transform.position;
        // The target marker floats 1.5 units above the enemy and is reparented to its hit-FX
        // transform so it follows the enemy.
        targetPos.y += 1.5f;

        // The marker lives 2 seconds in total, the last 1 second of which is fading.
        PlayingFX targetFX = PlayPowerFX(m_TypedPowerData.m_TargetFX, targetPos, Vector3.zero, TARGET_LIFETIME + TARGET_FADETIME, TARGET_FADETIME);
        {
            targetFX.transform.parent = m_FXParent;
        }

        // With the default 0.65 s this is shorter than ANIM_TIMING, so the eagle appears before
        // the damage lands.
        yield return new WaitForSeconds(m_TypedPowerData.m_TimeBetweenTargetAndAttack);

        // The eagle spawns 1.5 units below the enemy and 1 unit along negative x.
        Vector3 eaglePos = m_Target.transform.position;
        eaglePos.y -= 1.5f;
        eaglePos.x--;
        
        PlayPowerFX(m_TypedPowerData.m_EagleFX, eaglePos, Vector3.zero, EAGLE_LIFETIME + EAGLE_FADETIME, EAGLE_LIFETIME);
    }
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }
}
