/*
 * Sends a damaging wave during the behavior phase. ActivateEffects plays the wave effect, keeps
 * its first child transform, and builds a TargetHelper whose refresh rule finds enemies around
 * that child. CoroutineUpdate refreshes the helper, and each character the helper adds receives
 * one hit.
 */
using UnityEngine;

public class InsectBehavior : ComboPowerBehavior
{
    InsectBehaviorData m_TypedData;

    HitData m_HitData;
    Transform m_WaveTransform;
    TargetHelper m_DamageZone;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as InsectBehaviorData;

        //Damage Zone Data
        m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
        m_HitData.PowerColor = aPowerData.PowerColor;
        m_HitData.IsCrit = true;
    }

    public override void ActivateEffects()
    {
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_InsectBehaviorAppear_SFX);
        //Behavior
        PlayingFX FX = PlayComboFX(m_TypedData.m_BehaviorFX, transform.position, Vector3.zero, m_TypedData.m_WaveDuration + m_TypedData.m_WaveFadeoutDuration, m_TypedData.m_WaveDuration);
        // Damage is centred on child 0 of the effect's FXReference, not on this object, so the
        // damage area tracks that child.
        m_WaveTransform = FX.GetComponent<FXReference>().GetSpecificChild(0).transform;

        //Init target zone
        m_DamageZone = SetupDamageZone(m_HitData);
    }

    protected override void CoroutineUpdate()
    {
        if(m_DamageZone != null)
            m_DamageZone.UpdateTargets();
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Targets are cleared only when the phase is canceled; a normal finish leaves the helper
        // untouched.
        if (aIsPhaseCanceled)
            if (m_DamageZone != null)
                m_DamageZone.ClearTargets();
    }

    TargetHelper SetupDamageZone(HitData aHit)
    {
        TargetHelper cloudTargets = new TargetHelper();

        //Direct Damage
        cloudTargets.OnCharacterAdded = delegate (CharacterController aCharacter)
        {
            // The same HitData is delivered to each character as it joins the target set.
            aCharacter.ReceiveHit(aHit);
        };
        
        //Set how zone will work
        cloudTargets.RefreshTargetRule = delegate
        {
            return CombatEnemyUtil.FindEnemiesInRange(m_WaveTransform.position, m_TypedData.m_WaveDamageRadius);
        };

        return cloudTargets;
    }
}
