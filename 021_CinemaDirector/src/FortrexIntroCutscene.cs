/*
 * Stages an intro cutscene. Init hides this object, the optional vehicle, the cutscene camera and
 * the character. It then asks the audio manager to load the sound bank and passes PlayIntro as the
 * callback. PlayIntro turns everything back on and plays the entrance sound. When OnCutsceneEnd
 * runs, it unloads the bank, destroys the character and camera, and fires m_OnCutsceneEnd. Init
 * has to run first so that nothing shows before the bank is ready.
 */
using UnityEngine;
using System;


public class FortrexIntroCutscene : MonoBehaviour
{
    private const string INTROSFX = "FortrexEntrance";

    /// <summary>
    /// May stay null. It is invoked last in OnCutsceneEnd, after the character and camera are
    /// destroyed.
    /// </summary>
    public System.Action m_OnCutsceneEnd;

    //Needs to be set through a Manager
    public EKnightType m_Knight;
    //Vehicle added by Manager if needed
    public GameObject m_Vehicle;
    //Cinematic camera
    public GameObject m_CutsceneCamera;

    public GameObject m_CharacterGO;

    public BelmeZa.SoundBankInfo m_SoundBankInfo;

    public void Init()
    {
        this.gameObject.SetActive(false);
        if (m_Vehicle != null)
            m_Vehicle.SetActive(false);

        m_CutsceneCamera.SetActive(false);
        m_CharacterGO.SetActive(false);

        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, PlayIntro);
    }

    public void PlayIntro(BelmeZa.SoundBankInfo aLoadedSoundBank)
    {
        if (m_Vehicle != null)
            m_Vehicle.SetActive(true);

        m_CutsceneCamera.SetActive(true);
        m_CharacterGO.SetActive(true);
        this.gameObject.SetActive(true);

        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(INTROSFX);
    }

    public void PlayRandomQuote()
    {
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(m_Knight);
    }

    //Called from Animation Event
    public void OnCutsceneEnd()
    {
        DebugNex.Log("OnCutsceneEnd Called");

        // Unloads through the same m_SoundBankInfo that Init loaded.
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
        //Clean up
        Destroy(m_CharacterGO);
        Destroy(m_CutsceneCamera);

        if (m_OnCutsceneEnd != null) m_OnCutsceneEnd();
    }
}
