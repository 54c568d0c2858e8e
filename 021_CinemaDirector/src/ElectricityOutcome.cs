/*
 * Gives the caster an electrocute aura for a set time. InitialisePhase builds a critical hit and
 * an ElectrocuteEffectData with range, delay and FX settings. ActivateEffects starts a loop sound
 * on the caster, spawns a dome that follows the caster, and adds the ElectrocuteEffect to the
 * caster. ManagePhaseDone fades the loop, and on cancel it also stops the sound, ends the effect
 * and returns the dome to its pool.
 */
using BelmeZa;
using UnityEngine;

public class ElectricityOutcome : ComboPowerOutcome
{
    const string LOOP_SFX = "ElectricityOutcome_Loop";
    const string HIT_SFX = "ElectricityOutcome_Discharge";

    const float DOME_FADETIME = 2f;

    ElectricityOutcomeData m_TypedData;

    ElectrocuteEffect m_Effect;
    ElectrocuteEffectData m_EffectData;

    PlayingFX m_DomeFX;
    AudioObject m_LoopSFX;

    public ElectricityOutcome()
        : base()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as ElectricityOutcomeData;

        HitData data = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement);
        data.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
        data.PowerColor = m_PowerData.PowerColor;
        // The hit is marked critical for every discharge.
        data.IsCrit = true;

        m_EffectData = new ElectrocuteEffectData();
        m_EffectData.m_Duration = m_TypedData.m_EffectDuration;
        m_EffectData.m_HitData = data;
        // m_HitDely is the effect's own field name, and it receives the delay between hits.
        m_EffectData.m_HitDely = m_TypedData.m_HitDelay;
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_PowerColor = m_PowerData.PowerColor;
        m_EffectData.m_SFX = HIT_SFX;
        m_EffectData.m_Distance = m_TypedData.m_EffectRange;
        m_EffectData.m_FXSpawnDistance = m_TypedData.m_SpawnRange;
        m_EffectData.m_ImpactFX = m_TypedData.m_ImpactFX;
        m_EffectData.m_LightningFX = m_TypedData.m_LightningFX;
        m_EffectData.m_Caster = m_Caster;
        m_EffectData.m_StatusClass = typeof(ElectrocuteEffect);
        m_EffectData.m_PowerElement = m_PowerData.m_PowerElement;
    }

    public override void ActivateEffects()
    {
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, m_Caster.transform, 1f, 0);
       
        if (m_LoopSFX != null)
        {
            // The callback clears the field once the sound finishes, so ManagePhaseDone skips a
            // sound that has already ended.
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
               m_LoopSFX = null;
            });
        }

        // With the default 20 s effect, the dome lives 22 s and receives 20 as the fade argument.
        m_DomeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_DomeFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_EffectDuration + DOME_FADETIME, "Power", m_TypedData.m_EffectDuration, false, false);
        ElectricityOutcomeDome dome = m_DomeFX.GetComponent<ElectricityOutcomeDome>();
        // Init makes the dome copy the caster's position every frame.
        dome.Init(m_Caster.transform);
        

        m_Effect = m_Caster.AddStatusEffect<ElectrocuteEffect>(m_PowerData.PowerColor, true);
        if (m_Effect != null)
        {
            m_Effect.Init(m_EffectData);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (m_LoopSFX != null)
        {
            // The loop fades over one second on any phase end; on cancel it is stopped outright
            // just after.
            m_LoopSFX.FadeOut(1f);
        }

        if (aIsPhaseCanceled)
        {
            if (m_LoopSFX != null)
            {
                m_LoopSFX.Stop();
            }

            if (m_Effect != null)
            {
                m_Effect.EndEffect();
            }

            // On a normal end the dome is left to expire on its own lifetime; only a cancel pools
            // it early.
            if (m_DomeFX != null)
            {
                m_DomeFX.AddToPool();
                m_DomeFX = null;
            }
        }
    }
}
