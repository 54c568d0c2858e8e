/*
 * Drops a gramophone at a random spot and, after a short landing delay, mutes the music and sends
 * damage waves on the beat timing from the data. Each wave hits every enemy within m_WaveRange of
 * the gramophone. The music volume is saved when the power starts and restored when it is done,
 * whether or not the mute had happened yet.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class DropTheBeatPower : Power
{
    const string FALL_SFX = "DropTheBeat_Fall";
    const string LAND_SFX = "DropTheBeat_Land";
    const string WAVE_SFX = "DropTheBeat_Wave";

    const float WAVE_LIFETIME = 3.0f;
    const float SPAWNING_DELAY = 1.0f;
    const float PADDING = 3.0f;

    private DropTheBeatData m_PowerData= null;
    private PlayingFX m_GramophoneFX = null;
    private HitData m_HitData = null;
    private Animator m_Animator = null;
    private List<CharacterController> m_Enemies= null;
    private float m_VolumeSaved = 0f;
    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as DropTheBeatData;
        mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Save the song volume
        m_VolumeSaved = MonoSingleton<OptionsManager>.Instance.GetMusicVolume();

        GameAudioManager.Instance.Play3DSound(FALL_SFX, mCaster.Position, 0, 500f);
        m_Enemies = new List<CharacterController>();
        m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;
        m_HitData.HitFX = m_PowerData.m_HitFX;
        m_HitData.FxPoolName = "Power";


        // The gramophone's spawn spot uses the same radius as the waves' hit range, with PADDING
        // passed as well.
        m_GramophoneFX = PlayPowerFX(m_PowerData.m_GramophoneFX, GetRandomPositionAroundCenter(m_PowerData.m_WaveRange, PADDING),Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_Animator = m_GramophoneFX.GetComponentInChildren<Animator>();

        StartCoroutine("MakeSoundWaves");
    }

    private IEnumerator MakeSoundWaves()
    {
        yield return new WaitForSeconds(SPAWNING_DELAY);

        // Update the volume to 0
        MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(0, false);

        // Glow
        GameAudioManager.Instance.Play3DSound(LAND_SFX, m_GramophoneFX.transform.position, 0,500f);
        GameAudioManager.Instance.Play3DSound(WAVE_SFX, m_GramophoneFX.transform.position, 0,500f);

        PlayPowerFX(m_PowerData.m_GlowFX, m_GramophoneFX.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());


        int beatIndex = 0;
        while (true)
        {

            yield return new WaitForSeconds(m_PowerData.m_BeatArray[beatIndex]);

            // The index stops at the last entry. Example: [0.5, 0.5, 1] waits 0.5, 0.5, 1, 1, 1
            // and so on.
            if (beatIndex < m_PowerData.m_BeatArray.Length -1)
            {
                ++beatIndex;
            }


            // The enemy list is fetched again on every beat, so enemies entering or leaving the
            // radius are counted.
            m_Enemies = CombatEnemyUtil.GetEnemiesInRange(m_GramophoneFX.transform.position, m_PowerData.m_WaveRange);

            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                m_Enemies[i].ReceiveHit(m_HitData);
            }
            
            // Play Animation Beat
            m_Animator.SetTrigger("Beat");

            // Particles
            PlayPowerFX(m_PowerData.m_SoundWaveFX, m_GramophoneFX.transform.position, Vector3.zero, WAVE_LIFETIME);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops the beat loop before the volume is restored, so no later wave or mute runs after
        // this.
        StopAllCoroutines();


        MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(m_VolumeSaved);


        if (m_Enemies != null)
        {
            m_Enemies.Clear();
            m_Enemies = null;
        }
    }

}
