/*
 * Swipes each targetable enemy in turn, one every m_HitRate seconds, then ends itself.
 * UnleashPower builds one shared HitData of minimum strength and calls CreateFx, which plays the
 * sound and a caster-parented aura and starts LaunchClaw. LaunchClaw reports the power done
 * through ForcePowerDone after the last enemy, and ManagePowerDone stops the coroutine if the
 * power ends first.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
///---------------------------------------------------------------------------------------------------------------------
/// Implementation of the BearClaws power
/// Strikes each targetable enemy in turn with a claw swipe
///---------------------------------------------------------------------------------------------------------------------
public class BearClawsPower : Power
{
    // CONSTANTS
    private const string BEAR_CLAWS_SOUND = "Power_BearClaws";
    private const string CRACKING_SOUND = "BearClaw_GroundCrack_SFX";

    // VARIABLES
    private BearClawsData m_TypedPowerData = null;
    private PlayingFX m_AuraFX = null;

    // OTHER
    private HitData m_HitData = null;

    // METHODS
    //---------
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BearClawsData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent,
            HitStrength = EHitStrength.MIN
        };
        CreateFx();
    }
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.StopAllCoroutines();
    }

    // UTILITY
    //---------
    private void CreateFx()
    {
        // The aura lasts the power duration plus the particle fade time.
        float duration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(BEAR_CLAWS_SOUND, mCaster.transform);
        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFx, mCaster.transform.position, Vector3.zero, duration, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn);
        m_AuraFX.SetParent(mCaster.transform);
        StartCoroutine(LaunchClaw());
    }
    private IEnumerator LaunchClaw()
    {
        // The list is taken once at the start, so enemies that appear later are not struck.
        List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; i++)
        {
            // delay between each claw
            float time = 0f;
            CharacterController enemy = enemies[i];
            // Scaled delta time is used, so a pause or slow motion stretches the gap; even the
            // first claw waits a full m_HitRate.
            while (time < m_TypedPowerData.m_HitRate)
            {
                time += Time.deltaTime;
                yield return 0;
            }

            // Animation
            bool iLeft = mCaster.transform.position.x < enemy.transform.position.x;

            if (iLeft)
            {
                PlayPowerFX(m_TypedPowerData.m_LeftSwipeFx, enemy.transform.position + enemy.transform.up, Vector3.zero, 2, 1);
            }
            else
            {
                PlayPowerFX(m_TypedPowerData.m_RightSwipeFx, enemy.transform.position + enemy.transform.up, Vector3.zero, 2, 1);
            }

            enemy.ReceiveHit(m_HitData);
            PlayPowerFX(m_TypedPowerData.m_ImpactFx, enemy.VisualReference.HitFXParent.position, iLeft ? Vector3.zero : Vector3.back, 2, 1);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(CRACKING_SOUND, mCaster.transform);
            yield return null;
        }
        yield return null;
        // With no enemies the loop is skipped and the power still ends after one frame.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }
}
