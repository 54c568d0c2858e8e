/*
 * Defines the tuning data and the runtime logic of a power that places an effect zone at a random
 * spot near the centre. Enemies in the zone get a status that slows them and later petrifies them.
 * UnleashPower starts the aura FX and two coroutines by name. SpawnFXs staggers the sounds, the
 * zone, the axe and face FX, the axe animation and the vortex one second apart. WaitAndDespawnFXs
 * replays the spawn FX and sends the face out one second before the power's duration ends.
 * ManagePowerDone stops both coroutines, disables the zone and fades out any looping sounds that
 * are still playing.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Designer-set resources, sound names and timings for the power; the two durations are in seconds.
/// </summary>
public class MetalMorphosisData : PowerData
{
    public BelmeZa.RData m_SpawnFX;
    public BelmeZa.RData m_PetrifyFX;
    public BelmeZa.RData m_AuraFX;
    public BelmeZa.RData m_AxeFX;
    public BelmeZa.RData m_FaceFX;
    public BelmeZa.RData m_ZoneFX;
    public BelmeZa.RData m_VortexFX;
    public BelmeZa.RData m_PetrifiedMaterial;

    public string m_AppearSFX;
    public string m_LoopSFX;
    public string m_LaughSFX;
    public string m_TickingEndSFX;

    /// <summary>
    /// Passed to the aura and zone FX calls together with the power's FX references.
    /// </summary>
    public List<FXColor> m_ForbiddenColors = new List<FXColor>();

    public float m_PetrifyDuration = 5f;
    public float m_SlowDuration = 3f;
}

public class MetalMorphosisPower : Power
{
    const float SPAWN_FX_LIFETIME = 3;
    const float SECOND_DELAY = 1;

    MetalMorphosisData m_PowerData;
    CharacterController m_PowerCaster;

    PlayingFX m_AxeFX = null;
    PlayingFX m_FaceFX = null;
    AudioObject m_LoopSFX = null;
    AudioObject m_LaughSFX = null;

    Animator m_FaceAnimator;
    EffectZone m_Zone;
    Vector3 m_SpawnPos;
    WaitForSeconds m_SecondDelay;

    public MetalMorphosisPower() { }

    public override void Cast()
    {
        m_PowerData = (mPowerData.SpecificData as MetalMorphosisData);

        // A player caster goes through CastPower, which calls UnleashPower when it finishes. An
        // enemy caster is only recorded here, and nothing in this method unleashes the power for
        // it.
        if (mCaster != null)
        {
            m_PowerCaster = mCaster;
            mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        
        m_SecondDelay = new WaitForSeconds(SECOND_DELAY);

        PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_ForbiddenColors);

        // Both coroutines are started by name and are stopped together by StopAllCoroutines in
        // ManagePowerDone.
        StartCoroutine("SpawnFXs");
        StartCoroutine("WaitAndDespawnFXs");
    }

    /// <summary>
    /// Manage the difference between each fxs spawn
    /// </summary>
    IEnumerator SpawnFXs()
    {
        yield return new WaitForSeconds(SECOND_DELAY);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PowerData.m_AppearSFX, m_SpawnPos, 0, 500f);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_PowerData.m_LoopSFX, 1f);
        if (m_LoopSFX != null)
        {
            // Clears the field once the sound finishes, so ManagePowerDone only stops sounds that
            // are still playing.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
        }
        m_LaughSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_PowerData.m_LaughSFX, 1f);
        if (m_LaughSFX != null)
        {
            m_LaughSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LaughSFX = null; });
        }

        // The zone position is chosen at random around the centre, and every later FX reuses it.
        m_SpawnPos = GetRandomPositionAroundCenter(0f, 0f, null, 0.2f);
        m_Zone = PlayZoneFX(m_PowerData.m_ZoneFX, m_PowerData.m_ForbiddenColors, m_SpawnPos).GetComponent<EffectZone>();
        m_Zone.enabled = true;
        m_Zone.AddStatus(CreateMorphosisData());
        // The zone collides with layer 16 when the caster is a knight and with layer 15 otherwise.
        m_Zone.m_CollisionSampler.m_LayerMask = IsCasterKnight ? 1 << 16 : 1 << 15;
        

        PlayPowerFX(m_PowerData.m_SpawnFX, m_SpawnPos, Vector3.zero, SPAWN_FX_LIFETIME);

        // The axe and face FX start fading at RemainingTime and are kept alive for an extra
        // m_WaitingTimeFadeParticules. For example, 8 s remaining and a 1 s fade give a 9 s
        // lifetime.
        m_AxeFX = PlayPowerFX(m_PowerData.m_AxeFX, m_SpawnPos, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime);
        m_FaceFX = PlayPowerFX(m_PowerData.m_FaceFX, m_SpawnPos, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime);

        m_FaceAnimator = m_FaceFX.GetComponentInChildren<Animator>();

        // Timeline measured from unleash: spawn at 1 s, axe rotation at 2 s, vortex at 3 s.
        yield return m_SecondDelay;

        m_AxeFX.GetComponentInChildren<Animator>().SetTrigger("Axe_Rotation");

        yield return m_SecondDelay;

        PlayPowerFX(m_PowerData.m_VortexFX, m_SpawnPos, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());

        yield break;
    }

    IEnumerator WaitAndDespawnFXs()
    {
        // For example, a 10 s duration triggers the despawn FX and the face "Out" animation at 9
        // s. m_FaceAnimator is assigned by SpawnFXs at the 1 s mark.
        yield return new WaitForSeconds(GetDuration() - SECOND_DELAY);

        PlayPowerFX(m_PowerData.m_SpawnFX, m_SpawnPos, Vector3.zero, SPAWN_FX_LIFETIME);

        m_FaceAnimator.SetTrigger("Out");
    }

    private PetrifiedEffectData CreatePetrifyData()
    {
        PetrifiedEffectData petrifiedData = new PetrifiedEffectData();
        petrifiedData.m_StatusClass = typeof(PetrifiedEffect);
        petrifiedData.m_Duration = m_PowerData.m_PetrifyDuration;
        petrifiedData.m_PowerMaterial = m_PowerData.m_PetrifiedMaterial;
        petrifiedData.m_PowerColor = mPowerData.PowerColor;
        petrifiedData.m_PowerElement = mPowerData.m_PowerElement;
        // The petrified status gets no exit sound.
        petrifiedData.m_OutSfxLinkage = string.Empty;
        petrifiedData.m_Caster = m_PowerCaster;

        return (petrifiedData);
    }

    private MetalMorphosisEffectData CreateMorphosisData()
    {
        MetalMorphosisEffectData morphosisData = new MetalMorphosisEffectData();
        morphosisData.m_StatusClass = typeof(MetalMorphosisEffect);
        morphosisData.m_SlowDuration = m_PowerData.m_SlowDuration;
        // The morphosis status lasts for the petrify duration passed through GetEffect, plus the
        // slow duration. Its nested petrify data (CreatePetrifyData) uses the raw
        // m_PetrifyDuration.
        morphosisData.m_Duration = GetEffect(m_PowerData.m_PetrifyDuration) + m_PowerData.m_SlowDuration;
        morphosisData.m_Caster = m_PowerCaster;
        morphosisData.m_StatusEffectFX = m_PowerData.m_PetrifyFX;
        morphosisData.m_PoolName = "Power";
        morphosisData.m_FadeTime = m_PowerData.m_WaitingTimeFadeParticules;
        morphosisData.m_TickingEndSFXName = m_PowerData.m_TickingEndSFX;
        morphosisData.m_PetrifiedData = CreatePetrifyData();
        morphosisData.m_PowerColor = mPowerData.PowerColor;
        morphosisData.m_PowerElement = mPowerData.m_PowerElement;

        return (morphosisData);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if (m_Zone != null)
        {
            m_Zone.enabled = false;
        }

        // A cancelled power cuts its sounds off at once; a power that ends normally fades them
        // over 1 s.
        float fadeOut = a_IsPowerCanceled ? 0f : 1f;
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(fadeOut);
        }

        if (m_LaughSFX != null)
        {
            m_LaughSFX.Stop(fadeOut);
        }
    }
}
