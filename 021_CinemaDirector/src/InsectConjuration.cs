/*
 * Paralyses enemies around a fixed point during the conjuration phase. InitialisePhase moves this
 * object to a world position taken from the combat camera at the screen-centre ratio. It then
 * plays the sound and spiral effect and builds a TargetHelper, which CoroutineUpdate refreshes.
 * Characters that enter the radius get a ParalyzedEffect unless they already have one, and
 * characters that leave have theirs ended. This transform is what CallConjurationDoneEvent
 * reports.
 */
using UnityEngine;

public class InsectConjuration : ComboPowerConjuration
{
    InsectConjurationData m_TypedData;

    TargetHelper m_ParalyseZone;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as InsectConjurationData;

        //Conjuration 
        transform.position = CombatEnemyUtil.GetWorldPositionByRatio(BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_InsectConjurationAppear_SFX);
        PlayComboFX(m_TypedData.m_ConjurationFX, transform.position, Vector3.zero, m_TypedData.m_AntsSpiralDuration + m_TypedData.m_AntsSpiralFadeoutDuration, m_TypedData.m_AntsSpiralDuration);

        m_ParalyseZone = SetupParalyseZone();
    }

    protected override void CoroutineUpdate()
    {
        if (m_ParalyseZone != null)
            m_ParalyseZone.UpdateTargets();
    }

    TargetHelper SetupParalyseZone()
    {
        ParalyzedEffectData paralyseData = new ParalyzedEffectData()
        {
            m_Duration = m_TypedData.m_ParalyseEffectDuration,
            m_StatusClass = typeof(ParalyzedEffect),
            m_PowerColor = m_PowerData.PowerColor,
            m_CCBehaviorVisual = EFX.STUNNED_FX,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_Color = m_TypedData.m_ParalyseEffectColor
        };
        
        TargetHelper paralizedTargets = new TargetHelper();
         
        paralizedTargets.OnCharacterAdded = delegate (CharacterController aCharacter)
        {
            // Skips characters that already have a ParalyzedEffect from any source, leaving that
            // effect untouched.
            if (aCharacter.GetComponent<ParalyzedEffect>())
                return;
                        
            ParalyzedEffect paralyze = aCharacter.AddStatusEffect<ParalyzedEffect>(m_PowerData.PowerColor, false);

            if (paralyze != null)
                paralyze.Init(paralyseData);
        };

        paralizedTargets.OnCharacterRemoved = delegate (CharacterController aCharacter)
        {            
            // Leaving the radius ends any ParalyzedEffect found, including one not applied here.
            ParalyzedEffect paralyzed = aCharacter.GetComponent<ParalyzedEffect>();
            if (paralyzed)
                paralyzed.EndEffect();
        };

        //Set how zone will work
        paralizedTargets.RefreshTargetRule = delegate
        {
            // Membership is recomputed around this transform, whose position was set once in
            // InitialisePhase.
            return CombatEnemyUtil.FindEnemiesInRange(this.transform.position, m_TypedData.m_ParalyseRadius);
        };

        return paralizedTargets;
    }

    //Informs the power that this conjuration is done
    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(transform, this);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Targets are cleared only when the phase is canceled.
        if (aIsPhaseCanceled)
            if (m_ParalyseZone != null)
                m_ParalyseZone.ClearTargets();
    }
}
