/*
 * Casts stronghold of resolution. On unleash it spawns an overhead icon and an aura effect for the
 * power duration, starts a looping sound, and starts a coroutine. Every attack cooldown, that
 * coroutine hits all enemies in range with one shared HitData. ManagePowerDone stops the coroutine
 * and fades the loop sound only on cancel.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class StrongholdOfResolutionPower : Power
{
    const string POWER_SFX_ACTIVATE = "Power_StrongholdOfResolution";
    const string POWER_SFX_IMPACT = "Power_StrongholdOfResolution";
    const string POWER_SFX_LOOP = "StrongholdOfResolution_Loop_SFX";

    private StrongholdOfResolutionData mTypedPowerData;
    private PlayingFX mActivateFX;
    private HitData m_HitData;
    private PlayingFX m_IconFX;
    private AudioObject m_LoopSFX;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as StrongholdOfResolutionData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        Vector3 iconPos = mCaster.VisualReference.OverheadTransform.position;
        // Raises the icon above the overhead anchor by the configured offset.
        iconPos.y += mTypedPowerData.m_IconYOffset;

        m_HitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent;

        GameAudioManager.Instance.Play3DSoundWithParent(POWER_SFX_ACTIVATE, mCaster.transform);

        // The icon lives for the power duration plus the data's fade wait, and is parented so it
        // follows the caster.
        m_IconFX = PlayPowerFX(mTypedPowerData.m_IconFX, iconPos, Vector3.zero, GetDuration()+ mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_IconFX.transform.SetParent(mCaster.VisualReference.OverheadTransform);

        mActivateFX = PlayPowerFX(mTypedPowerData.m_FX_Activate, mCaster.gameObject.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        (mActivateFX as PlayingFX).GetComponent<SkunkStenchAura>().Init(mCaster);

        StartCoroutine(SpawnHawks());

        // The loop sound is requested for the power duration.
        m_LoopSFX = GameAudioManager.Instance.Play2DSound(POWER_SFX_LOOP, 1, GetDuration());
        if (m_LoopSFX != null)
        {
            // Clearing the field when playback completes stops ManagePowerDone from fading a sound
            // that has already finished.
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_LoopSFX = null;
            });
        }
    }

    private IEnumerator SpawnHawks()
    {
        // Never ends by itself; only StopAllCoroutines in ManagePowerDone stops it.
        while(true)
        {
            // The first pulse fires at once on unleash. For example, with a 3 s cooldown and a 10
            // s duration, pulses fire at 0, 3, 6 and 9 s.
            List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, mTypedPowerData.m_AuraRange);

            for (int i = 0; i < enemyList.Count; ++i)
            {
                // Each impact effect lasts one cooldown.
                PlayPowerFX(mTypedPowerData.m_FX_Impact, enemyList[i].transform.position, Vector3.zero, mTypedPowerData.m_AttackCooldown);

                DamageEnemy(enemyList[i]);
            }

            yield return new WaitForSeconds(mTypedPowerData.m_AttackCooldown);
        }
    }

    private void DamageEnemy(CharacterController aEnemyController)
    {
        GameAudioManager.Instance.Play3DSoundWithParent(POWER_SFX_IMPACT, aEnemyController.transform);

        aEnemyController.ReceiveHit(m_HitData);
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopAllCoroutines();

        // On a normal end the loop sound is not faded here.
        if(aIsPowerCanceled && m_LoopSFX != null)
        {
            GameAudioManager.Instance.FadeSound(m_LoopSFX, 0);
        }
        m_LoopSFX = null;
    }
}
