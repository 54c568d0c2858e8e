/*
 * Applies a timed blind-and-confuse effect to every living enemy while the caster glows.
 * InitialisePhase plays the appear sound, attaches the speed and charging FX to the caster, and
 * starts a white glow for the remaining time. Each CoroutineUpdate fetches living enemies not yet
 * in m_EnemyList, records them and confuses them under one fixed ID, so each enemy gets the effect
 * once per phase, including late arrivals. On cancel, ManagePhaseDone releases the effect from
 * recorded enemies that still hold it; on a normal end it is left to expire.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedConjuration : ComboPowerConjuration
{
    /// <summary>
    /// The same ID is used to apply, check and release the effect, so these three uses must match.
    /// </summary>
    const string BLIND_CONFUSED_ID = "BlindConfuse";

    SpeedConjurationData m_TypedData = null;

    // List of enemy targets
    List<CharacterController> m_EnemyList = null;

    #region methods
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as SpeedConjurationData;
        // This list is created here because CoroutineUpdate adds to it on its first call.
        m_EnemyList = new List<CharacterController>();

        GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx);

        SetSpeedFx(m_Caster.transform);
        SetChargingFx(m_Caster.transform);

        m_Caster.AddGlowEffect(true, m_RemainingTime, Color.white);
    }

    protected override void CoroutineUpdate()
    {
        // Enemies already recorded are excluded, and ToArray gives a separate array, so adding to
        // m_EnemyList inside the loop cannot disturb what is being iterated.
        CharacterController[] enemies = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();
        
        for (int i = 0; i < enemies.Length; i++)
        {
            if(enemies[i] != null && !enemies[i].IsDead())
            {
                m_EnemyList.Add(enemies[i]);
                AddBlindEffect(enemies[i]);
            }
        }
    }

    void SetSpeedFx(Transform a_Transform)
    {
        PlayingFX fx = PlayComboFX(m_TypedData.m_SpeedFx, a_Transform.position, Vector3.zero, m_TypedData.m_EffectDuration, m_TypedData.m_EffectDuration - 3.0f);
        fx.transform.SetParent(a_Transform, true);
        fx.transform.localEulerAngles = Vector3.zero;
        fx.transform.localPosition = Vector3.zero;
    }

    void SetChargingFx(Transform a_Transform)
    {
        PlayingFX fx = PlayComboFX(m_TypedData.m_ChargingFx, a_Transform.position, Vector3.zero, m_TypedData.m_EffectDuration, m_TypedData.m_EffectDuration - 3.0f);
        fx.transform.SetParent(a_Transform, true);
        fx.transform.localEulerAngles = Vector3.zero;
        fx.transform.localPosition = Vector3.zero;
        FXReference fxReference = fx.GetComponent<FXReference>();
        FXStartColor fxStartColor = fxReference.ChildFx.GetComponent<FXStartColor>();
        // The color is set on the child FX that FXReference points to.
        fxStartColor.SetColor(m_TypedData.m_ChargingFxColor);
    }
    
    /// <summary>
    /// Applies ConfusedBehaviour with MIN priority and the power color, lasting m_EffectDuration
    /// seconds.
    /// </summary>
    void AddBlindEffect(CharacterController a_Enemy)
    {
        // Prepare blind and confuse CC
        a_Enemy.GetCrowdControlled(new CrowdControlledInfo(BLIND_CONFUSED_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.MIN, m_PowerData.PowerColor,
            new object[] { m_TypedData.m_EffectDuration, EFX.NONE, m_TypedData.m_BlindConfuseFx, "Power" }));
    }

    protected override void CallConjurationDoneEvent()
    {
        // Reports completion with the caster's transform as the origin.
        ConjurationDone(m_Caster.transform, this);
    }


    // Override this to handle special cases(like destroying list objects, pauses, etc)
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Remove blind and confuse CC
        if (m_EnemyList != null)
        {
            if (aIsPhaseCanceled)
            {
                for (int i = 0; i < m_EnemyList.Count; i++)
                {
                    CharacterController enemy = m_EnemyList[i];
                    // Release only enemies that still carry this ID, since the effect may already
                    // have expired or been removed.
                    if (enemy != null && enemy.IsCrowdControlled(BLIND_CONFUSED_ID))
                    {
                        enemy.ReleaseCrowdControl(BLIND_CONFUSED_ID);
                    }
                }
            }

            // The list is cleared on both paths; on a normal end, confused enemies simply run out
            // their duration.
            m_EnemyList.Clear();
            m_EnemyList = null;
        }                
    }
    #endregion
}
