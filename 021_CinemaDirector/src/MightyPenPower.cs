/*
 * Summons the orbiting pens around the caster. Cast stores the typed settings and passes
 * UnleashPower to the caster as the callback; UnleashPower writes the caster into the shared
 * settings the pens read, plays an aura and the pen effect, initialises the MightyPenParent on
 * that effect, and starts a delayed loop sound. ManagePowerDone forwards the end to the pens and
 * stops the loop sound.
 */
using UnityEngine;
using System.Collections;

public class MightyPenPower : Power
{
    /// <summary>
    /// Must match the StartLoopingSfx method name; starting and stopping it by string restarts the
    /// delayed sound if the power is unleashed again.
    /// </summary>
    const string DO_START_LOOPING_SFX = "StartLoopingSfx";
    
    MightyPenData    m_TypedPowerData;
    AudioObject m_AppearSfx;
    PlayingFX m_PenFX;
    PlayingFX m_AuraFX;
    MightyPenParent m_Pen;
     
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as MightyPenData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_TypedPowerData.m_Caster = mCaster;
        float delay = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.transform.position, 
                                                            Vector3.zero, delay, GetDuration());
        m_AuraFX.transform.parent = mCaster.transform;
        SpawnPens();

        StopCoroutine(DO_START_LOOPING_SFX);
        StartCoroutine(DO_START_LOOPING_SFX);
        
    }
    
    IEnumerator StartLoopingSfx()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_LoopSfxWaitingTime);

        m_AppearSfx = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearLoopSfxLinkage, 1f, 0f);
        if (m_AppearSfx != null) {
            // Clearing the field when playback completes keeps ManagePowerDone from stopping a
            // sound that has already ended.
            m_AppearSfx.SetPlayingCompleteCallback((aAudioObject) => m_AppearSfx = null);
        }
    }
    void SpawnPens()
    {
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ActivationSound, mCaster.transform, 1f, m_TypedPowerData.m_SoundFadeTime);
        float delay = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        m_PenFX = PlayPowerFX(m_TypedPowerData.m_PenFX, mCaster.transform.position, 
                                                            Vector3.zero, delay, GetDuration());
        m_Pen = m_PenFX.GetComponent<MightyPenParent>();
        m_Pen.Init(m_TypedPowerData);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if (m_Pen != null)
        {
            m_Pen.ManageDone(a_IsPowerCanceled);
        }

        if (m_AppearSfx != null) {
            m_AppearSfx.Stop(a_IsPowerCanceled ? 0f : 1f);
        }  
    }
}
