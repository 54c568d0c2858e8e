/*
 * Gives the caster a timed stone armor. ActivateEffects starts a looping sound, an FX parented to
 * the caster and a ComboEarthStoneArmorEffect status, all timed from EarthOutcomeData. A Fadeout
 * coroutine fades the loop once the armor duration has passed. ManagePhaseDone stops that
 * coroutine, stops the sound and ends the armor effect, whether or not the phase was canceled.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;


public class EarthOutcome : ComboPowerOutcome
{
    EarthOutcomeData m_TypedData;

    PlayingFX m_EarthOutcomeFX;
    AudioObject m_StoneArmorLoop_SFX;

    public EarthOutcome()
        : base ()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as EarthOutcomeData;
    }

    public override void ActivateEffects()
    {
        // The coroutine starts before the sound field is set, but it waits the full armor duration
        // before reading the field, so by then the sound is assigned.
        StartCoroutine("Fadeout");
        m_StoneArmorLoop_SFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_StoneArmorLoop_SFX, 1f, 0);

        // With the defaults of 20 s armor and 1 s fade-out, the FX gets 21 as its lifetime and 20
        // as the last argument.
        m_EarthOutcomeFX = PlayComboFX(m_TypedData.m_EarthOutcomeFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_StoneArmorDuration + m_TypedData.m_StoneArmorFadeoutDuration, m_TypedData.m_StoneArmorDuration);
        // Passing true keeps the FX's world position as it becomes a child, so from then on it
        // follows the caster.
        m_EarthOutcomeFX.transform.SetParent(m_Caster.transform, true);

        ComboEarthStoneArmorEffect stoneArmorEffect = m_Caster.AddStatusEffect<ComboEarthStoneArmorEffect>(m_PowerData.PowerColor, true);
        if (stoneArmorEffect != null)
        {
            StatusEffectData data = new StatusEffectData();
            data.m_Duration = m_TypedData.m_StoneArmorDuration;
            data.m_StatusClass = typeof(StoneArmorEffect);
            data.m_PowerColor = m_PowerData.PowerColor;
            data.m_PowerElement = m_PowerData.m_PowerElement;
            stoneArmorEffect.m_PData = m_TypedData;
            stoneArmorEffect.Init(data);
        }
    }

    System.Collections.IEnumerator Fadeout()
    {
        yield return new WaitForSeconds(m_TypedData.m_StoneArmorDuration);
        
        if (m_StoneArmorLoop_SFX != null)
        {
            m_StoneArmorLoop_SFX.FadeOut(m_TypedData.m_StoneArmorFadeoutDuration);
        } 
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stops a pending Fadeout, so it cannot call FadeOut on a sound that is stopped and
        // cleared below.
        StopAllCoroutines();
        
        if (m_StoneArmorLoop_SFX != null)
        {
            m_StoneArmorLoop_SFX.Stop();
            m_StoneArmorLoop_SFX = null;
        }

        ComboEarthStoneArmorEffect stoneArmor = m_Caster.GetComponent<ComboEarthStoneArmorEffect>();
        if (stoneArmor != null)
        {
            stoneArmor.EndEffect();
        }
    }
}
