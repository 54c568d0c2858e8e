/*
 * Conjures a protection effect at the caster, all from InitialisePhase. It moves to the caster's
 * visual position, knocks back nearby enemies, attaches a casting FX to the caster and confuses
 * every targetable enemy. The activation FX and sound follow at the end of the frame through
 * WaitForKnockBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BelmeZa;

public class ProtectionConjuration : ComboPowerConjuration
{
    private ProtectionConjurationData m_TypedData;

    public const string CONFUSE_ID = "ProtectionConjurationConfuse";

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as ProtectionConjurationData;
        // Set before the knock-back, which pushes enemies away from this position.
        transform.position = m_Caster.VisualTransform.position;

        KnockBackBeforeActivateFx();
        AddCastingFx();
        ConfuseAllEnemy();

        // The activation FX waits until the end of the current frame, after the knock-back calls
        // have been made.
        StartCoroutine("WaitForKnockBack");
    }

    IEnumerator WaitForKnockBack()
    {
        yield return new WaitForEndOfFrame();
        AddActivateFx();
    }

    private void KnockBackBeforeActivateFx()
    {
        // Enemies within m_ActivateFxRange (default 7) are pushed from this position with strength
        // m_ActivateFxKnockBack (default 4).
        CharacterController[] enemyTargetList = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_TypedData.m_ActivateFxRange).ToArray();

        for (int i = 0; i < enemyTargetList.Length; ++i)
            enemyTargetList[i].KnockBack(transform.position, m_TypedData.m_ActivateFxKnockBack);
    }

    private void AddCastingFx()
    {
        PlayingFX fx = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
        fx.SetFxColor(m_TypedData.m_CastingFxColorList);
        // Parenting with worldPositionStays true keeps the FX where it spawned and lets it follow
        // the caster's visual afterwards.
        fx.transform.SetParent(m_Caster.VisualTransform, true);
    }

    private void AddActivateFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
        PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.MechVisualReference.RootBone.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
    }

    private void ConfuseAllEnemy()
    {
        CharacterController[] enemyTargetList = CombatEnemyUtil.GetTargetableEnemyList().ToArray();

        for (int i = 0; i < enemyTargetList.Length; ++i)
            AddConfuseEffect(enemyTargetList[i]);
    }

    private void AddConfuseEffect(CharacterController a_Enemy)
    {
        // Every confusion uses CONFUSE_ID at minimum priority. Its duration comes from
        // PowerUtil.GetDuration with m_ConfuseDuration and the power colour, and the extra
        // arguments travel with the ConfusedBehaviour type.
        a_Enemy.GetCrowdControlled(new CrowdControlledInfo(CONFUSE_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.MIN, m_PowerData.PowerColor, new object[]{ PowerUtil.GetDuration(m_TypedData.m_ConfuseDuration, m_PowerData.PowerColor), EFX.NONE, m_TypedData.m_ConfuseFx,"Power"}));
    }

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Only the pending activation is stopped; the confusion and knock-back already applied are
        // not undone here.
        StopCoroutine("WaitForKnockBack");
    }
}
