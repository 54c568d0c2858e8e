/*
 * Conjuration phase of the bird combo power. On initialisation it plays sounds and an activation
 * FX, snapshots the targetable enemy list and builds flee parameters with unlimited range. Each
 * CoroutineUpdate call reapplies the flee crowd control to every enemy in that snapshot that is
 * still targetable. If the phase is canceled, the flee is released from those enemies, and the
 * done event reports the caster's transform.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BirdConjuration : ComboPowerConjuration
{
    private BirdConjurationData m_TypedData;
    private List<CharacterController> m_Enemies;
    private FleeParams m_FleeParams;
    private const string FLEE_ID = "Flee";

    #region Init

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as BirdConjurationData;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ShriekingSFX, 1, 0);
        PlayComboFX(m_TypedData.m_ActivateFX, m_Caster.Position, Vector3.zero, m_Duration);

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_CrySFX, 1, 0);
        // Enemies that appear after this point are not in the list and are not feared by this
        // phase.
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
        m_FleeParams = new FleeParams
        {
            m_CasterGO = m_Caster.gameObject,
            m_Duration = m_TypedData.m_FearDuration,
            m_FleeRange = float.MaxValue,
            m_TrailFX = null,
            m_TrailParent = null,
            m_TrailColors = m_TypedData.m_FXColors,
            m_Icon = EFX.FEAR_ICON,
            m_PoolName = "Power"
        };
    }

    private void ApplyEffectToEnemies()
    {
        for (int i = 0; i < m_Enemies.Count; i++)
        {
            AddFearEffect(m_Enemies[i]);
        }
    }

    private void AddFearEffect(CharacterController aEnemy)
    {
        if (aEnemy.IsTargetable())
        {
            // FLEE_ID ties this crowd control to the release in ManagePhaseDone.
            aEnemy.GetCrowdControlled(new CrowdControlledInfo(FLEE_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, m_PowerData.PowerColor, new object[] { m_FleeParams }));
        }
    }
    #endregion

    #region Conjuration
    protected override void CoroutineUpdate()
    {
        if (m_Enemies == null)
        {
            return;
        }
        ApplyEffectToEnemies();
    }
    #endregion

    #region Close down

    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(m_Caster.transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Only a canceled phase releases the flee here; the null check skips enemies destroyed
        // since the snapshot.
        if (aIsPhaseCanceled && m_Enemies != null)
        {
            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                if (m_Enemies[i] != null)
                {
                    m_Enemies[i].ReleaseCrowdControl(FLEE_ID);
                }
            }
        }
    }
    #endregion
}
