/*
 * Plays the world-map sequence in which Monstrox appears at a mission marker. The camera pans
 * there, fog and music can build up, the entering and lightning animations play and effects spawn,
 * then a combat cube or mission is activated and the camera returns to the Fortrex.
 * UnlockRandomMission runs this flow for a random mission. StartZapProgression runs it only for a
 * forbidden mission that ProgressionManager has not yet recorded as zapped, then raises
 * OnMonstroxIntroDone. Controls, HUD and back button are taken over for the whole run, and IsReady
 * reports false until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MonstroxWorldmap : MonoBehaviour
{
    /// <summary>
    /// Receives the ENTERING and THROW_LIGHTNING triggers during the cutscene.
    /// </summary>
    public Animator m_Animator;
    const string MONSTROX_SPOOKY_MUSIC = "MonstroxSpooky_Music";
    const string THROW_LIGHTNING = "ThrowLightning";
    const string ENTERING = "Entering";

    /// <summary>
    /// Invoked by InitMonstrox and at the end of StartZapProgression; when null, nothing is
    /// notified.
    /// </summary>
    public Action OnMonstroxIntroDone;

    /// <summary>
    /// Prefabs that Zap instantiates at the mission position: the lightning lasts through the whole
    /// zap, the spawn effect is destroyed right after the camera shake, and the reveal effect after
    /// m_ZapTime.
    /// </summary>
    public GameObject m_FXMonstroxLightning, m_FxSpawnMission, m_MissionReveal;

    /// <summary>
    /// Loaded with m_MusicSoundbank by LoadSoundbank and unloaded in OnDestroy, in both cases only
    /// when an AudioManager instance exists.
    /// </summary>
    [SerializeField]
    private RData m_SFXSoundbank;
    [SerializeField]
    private RData m_MusicSoundbank;

    [Header("Fog")]
    public Color m_FogColor = new Color(0.12f, 0.05f, 0.16f, 0.62f);
    public float m_FogDensity = 0.03f, m_FogDuration = 3.0f, m_FogEndDelay = 0.5f;
    public float m_FogStartDelay;

    [Header("Zap")]
    public float m_ZapDelay = 0.75f, m_ZapTime = 2.0f, m_ZapEndDelay = 1.5f;

    /// <summary>
    /// True while a cutscene coroutine runs; IsReady returns its inverse.
    /// </summary>
    private bool m_IsBusy;

    private Coroutine m_ZapCoroutine;

    /// <summary>
    /// Fires OnMonstroxIntroDone immediately without playing any cutscene.
    /// </summary>
    public void InitMonstrox()
    {
        if(OnMonstroxIntroDone != null)
        {
            OnMonstroxIntroDone();
        }
    }


    private void LoadSoundbank()
    {
        if (MonoSingleton<AudioManager>.IsInstantiated)
        {
            MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(m_SFXSoundbank, SoundCategory.SFX.ToString()), null);
            MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(m_MusicSoundbank, SoundCategory.MUSIC.ToString()), null);
        }
    }

    private void OnDestroy()
    {
        if (MonoSingleton<AudioManager>.IsInstantiated)
        {
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SFXSoundbank);
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_MusicSoundbank);
        }
    }

    /// <summary>
    /// The renderers show if either flag is set. The next mission is HighestCompletedMissionOrder +
    /// 1, so with 4 missions completed it checks mission 5, and the cutscene plays only if that
    /// mission is forbidden and not yet zapped.
    /// </summary>
    private IEnumerator StartZapProgression(bool aShowForbidden, bool aShowRandomMission, Transform aForbiddenMissionPos, CombatCube aCombatCube)
    {
        m_IsBusy = true;

        Show(aShowForbidden || aShowRandomMission);
        if(aShowForbidden)
        {
            SetPosition(aForbiddenMissionPos);
        }

        int missionID = MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder + 1;

        bool showCutscene = !MonoSingleton<ProgressionManager>.Instance.HasMonstroxZappedMission(missionID) && aShowForbidden;
        if(showCutscene)
        {
            yield return StartCoroutine(MonstroxFlow(missionID, aForbiddenMissionPos, aCombatCube, true));
        }

        if (OnMonstroxIntroDone != null)
        {
            OnMonstroxIntroDone();
        }
        m_IsBusy = false;
    }

    /// <summary>
    /// Renderers on inactive children are not returned by GetComponentsInChildren and keep their
    /// state.
    /// </summary>
    private void Show(bool aShow)
    {
        Renderer[] allChildren = GetComponentsInChildren<Renderer>();

        for(int i = allChildren.Length - 1; i >= 0; --i)
        {
            allChildren[i].enabled = aShow;
        }
    }

    private IEnumerator MonstroxFlow(int aMissionID, Transform aMovePosition, CombatCube aCombatCube, bool aForbiddenMission)
    {
        // Stays registered until the last step of the flow, so a back press during the cutscene
        // shows the forbidden popup; the unregister at the end must stay paired with this.
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnForbiddenBack);

        Show(false);

        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls();
        MonoSingleton<WorldMapManager>.Instance.WorldMapHud.HideHud();
        MonoSingleton<WorldMapManager>.Instance.HideMissionConfirm();

        // Each pan polls IsDestinationReached once per frame before the flow continues.
        WorldCam worldCam = MonoSingleton<WorldMapManager>.Instance.WorldCam;
        worldCam.ShowMapLocation(aMovePosition);

        while (!worldCam.IsDestinationReached())
        {
            yield return null;
        }

        worldCam.FollowTarget(aMovePosition);
        if(aForbiddenMission)
        {
            MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.MonstroxSpooky_Music);
            yield return StartCoroutine(ShowFog());
        }

        MonoSingleton<WorldMapManager>.Instance.HideMissionConfirm();

        // Placed exactly on the marker here, unlike SetPosition, which offsets along z.
        transform.position = aMovePosition.position;
        Show(true);

        m_Animator.SetTrigger(ENTERING);
        yield return new WaitForSeconds(m_ZapDelay);
        yield return StartCoroutine(Zap(aMissionID, aMovePosition, aCombatCube));
        if(aForbiddenMission)
        {
            // ShowFog writes RenderSettings directly; this hands fog control back to
            // WorldMapManager.
            ResetFog();
        }

        worldCam.ShowMapLocation(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform);

        while(!worldCam.IsDestinationReached())
        {
            yield return null;
        }

        if(aForbiddenMission)
        {
            // Recomputes the same next-mission order that StartZapProgression uses, so later
            // HasMonstroxZappedMission checks skip the cutscene for this mission.
            MonoSingleton<ProgressionManager>.Instance.MonstroxZapMission(MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder + 1);
        }

        MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap);

        // Restores the controls, HUD and camera target that the start of the flow took over.
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        MonoSingleton<WorldMapManager>.Instance.WorldMapHud.ShowHud();
        worldCam.FollowTarget(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform);
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnForbiddenBack);
    }

    /// <summary>
    /// With default fields the zap takes about 1 + 0.55 + 2.0 + 1.5 = 5.05 seconds after the
    /// lightning trigger.
    /// </summary>
    private IEnumerator Zap(int aMissionOrder, Transform aMissionPosition, CombatCube aCombatCube)
    {
        m_Animator.SetTrigger(THROW_LIGHTNING);
        yield return new WaitForSeconds(1.0f);
        GameObject fxLightning = (GameObject)Instantiate(m_FXMonstroxLightning, aMissionPosition.position, Quaternion.identity);
        GameObject fx;
        fx = (GameObject)Instantiate(m_FxSpawnMission, aMissionPosition.position, Quaternion.identity);

        AudioManager.Instance.PlaySound("MarkerFlash_SFX");

        WorldCam camera = MonoSingleton<WorldMapManager>.Instance.WorldCam;
        if (camera == null)
        {
            yield return null;
        }
        camera.ShakeCam(2.25f);
        Destroy(fx);
        AudioManager.Instance.PlaySound("Monstrox_MarkerFlash_SFX");
        yield return new WaitForSeconds(0.55f);
        fx = (GameObject)Instantiate(m_MissionReveal, aMissionPosition.position, Quaternion.identity);

        // A given combat cube is initialised, its object and parent are enabled, and it is flagged
        // as a shown forbidden mission; without one, the mission order is activated through
        // MissionManager instead.
        if(aCombatCube != null)
        {
            aCombatCube.InitCombatCube();

            aCombatCube.gameObject.SetActive(true);
            aCombatCube.transform.parent.gameObject.SetActive(true);
            aCombatCube.SetActiveCombatCube();

            aCombatCube.FightData.m_IsForbiddenMissionShown = true;
        }
        else
        {
            MonoSingleton<MissionManager>.Instance.SetMissionActive(aMissionOrder);
        }

        yield return new WaitForSeconds(m_ZapTime);
        Destroy(fx);
        Destroy(fxLightning);
        yield return new WaitForSeconds(m_ZapEndDelay);
    }

    /// <summary>
    /// Example: a target at (10, 0, 20) with Monstrox at y 5 gives (10, 5, 27.5); a null transform
    /// leaves the position unchanged.
    /// </summary>
    private void SetPosition(Transform aPosition)
    {
        if(aPosition != null)
        {
            Vector3 pos = aPosition.position;
            pos.y = transform.position.y;
            pos.z += 7.5f;

            transform.position = pos;
        }
    }

    /// <summary>
    /// Reads the current fog as the start values and turns off WorldMapManager fog control before
    /// blending.
    /// </summary>
    private IEnumerator ShowFog()
    {
        yield return new  WaitForSeconds(m_FogStartDelay);
        Color initialFogColor = RenderSettings.fogColor;
        float initialFogDensity = RenderSettings.fogDensity;

        MonoSingleton<WorldMapManager>.Instance.SetFogActive(false);

        float timer = 0;
        while (timer < m_FogDuration)
        {
            // percent is taken before the timer advances, so the values move linearly but stay
            // just short of the targets; with a 3 second duration and a start density of 0.01, at
            // 1.5 s the density is 0.02.
            float percent = timer / m_FogDuration;

            timer += Time.deltaTime;
            float density = initialFogDensity + (percent * (m_FogDensity - initialFogDensity));
            Color fogColor = initialFogColor + (percent * (m_FogColor - initialFogColor));

            RenderSettings.fogDensity = density;
            RenderSettings.fogColor = fogColor;

            yield return null;
        }

        yield return new WaitForSeconds(m_FogEndDelay);
    }

    private void ResetFog()
    {
        MonoSingleton<WorldMapManager>.Instance.SetFogActive(true);
    }

    /// <summary>
    /// Back-button handler, registered only during MonstroxFlow.
    /// </summary>
    private void OnForbiddenBack()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

    public bool IsReady()
    {
        return !m_IsBusy;
    }

    private void OnRandomMissionDone()
    {
        m_IsBusy = false;
    }

    /// <summary>
    /// MissionID -1 as random mission.
    /// </summary>
    public IEnumerator UnlockRandomMission(Transform aSpawnPoint, CombatCube aCombatCube)
    {
        // Busy for the whole flow, so IsReady reports false until the random mission is revealed.
        m_IsBusy = true;

        // Soundbanks are loaded on this path only; StartZapProgression does not load them.
        LoadSoundbank();

        yield return StartCoroutine(MonstroxFlow(-1, aSpawnPoint, aCombatCube, false));

        m_IsBusy = false;
    }
}
