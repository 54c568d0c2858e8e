/*
 * Plays a scripted camera sweep over the onboarding zone's combat cubes and opens a mission
 * confirm widget on each cube as the animation reaches it. Begin starts SetupCameraAnimation on
 * the shared coroutine runner. That coroutine locks the fortrex and HUD, waits, shows the crafting
 * screen until it is closed, then slows the world camera's animator and starts the animation. The
 * camera's animation events reach OnCameraAnimationEvent, which counts down m_CurrentIndex and
 * swaps the open widget through ShowMissionConfirmWithZoneIndex and CreateMissionConfirm. Once the
 * camera follows the fortrex again, the step completes and restores the speed, HUD, mission
 * confirm and controls.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class ChallengeTutorialStep : ScreenTutorialStep
{
    private const string CHALLENGE_ANIMATION_NAME = "UnlockChallenge";

    /// <summary>
    /// Index of the cube to show next. SetupCameraAnimation resets it to MAX_MISSION_ONBOARDING,
    /// and each ShowChallengeConfirm event decrements it.
    /// </summary>
    private int m_CurrentIndex = 0;

    private const EZone CHALLENGE_ZONE_BEFORE_TUTORIAL = EZone.Knightonia;
    private const EZone CHALLENGE_TUTORIAL_ZONE = EZone.Onboarding;

    private const int MAX_MISSION_ONBOARDING = 6;
    private const int MAX_BUTTON_BLOCK = 5;
    private const int MISSION_BEFORE_TUTO = 0;

    // Feedback
    private const float WAITING_FEEDBACK_TIME = 2.5f;

    /// <summary>
    /// Cube whose mission confirm is open. While it is non-null, the next show hides m_LastScreen
    /// first.
    /// </summary>
    private CombatCube                                  m_LastCombatCube   = null;
    /// <summary>
    /// Handle of the running widget load, kept so the end of SetupCameraAnimation can stop a load
    /// that is still in flight.
    /// </summary>
    private UnityEngine.Coroutine                       m_CreateMissionConfirm  = null;
    /// <summary>
    /// Widget from the latest CreateMissionConfirm. It is set only after that load coroutine
    /// finishes.
    /// </summary>
    private BelmeZa.UIScreen                        m_LastScreen            = null;

    /// <summary>
    /// Animator speed used during the sweep. The camera's own speed is saved first and put back
    /// once the fortrex is followed again.
    /// </summary>
    public float                                        m_CameraAnimationSpeed  = 0.5f;

	public ChallengeTutorialStep()
	{
    }

    public override void Begin(bool aReset = false)
    {
        // Launch the default animation
        (MonoSingleton<CoroutineManager>.Instance).StartCoroutine(SetupCameraAnimation());
    }    

    private void PreloadScreen()
    {
    }

    public IEnumerator SetupCameraAnimation()
    {
        m_CurrentIndex = MAX_MISSION_ONBOARDING;

        // Disable fortrex first
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls(false);

        WorldMapHUD hud = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
        if (hud != null)
        {
            hud.SetButtonsInteractability(false);
        }

        // Wait 2.5 second to simulate a default wait before the camera animation to happen
        yield return new WaitForSeconds(WAITING_FEEDBACK_TIME);

        // Show the crafting screen and wait until it is closed
        RData craftingRdata = EScreenMap.GetValue(EScreen.CraftGemScreen).m_Screen;
        yield return ScreenManager.Instance.ShowScreen(craftingRdata);

        // The ShowScreen yield covers only the opening of the screen. This loop then checks every
        // frame until the crafting screen is gone from the manager.
        while (ScreenManager.Instance.ContainsScreen(craftingRdata))
        {
            yield return null;
        }



        // Hide current mission confirm
        MissionConfirm ui_MissionConfirm = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.MissionConfirm).m_Screen) as MissionConfirm;
        if(ui_MissionConfirm != null)
        {
            ui_MissionConfirm.gameObject.SetActive(false);
        }

        WorldCam worldCam = Camera.main.GetComponent<WorldCam>();

        // Subscribed before the animation starts so that no ShowChallengeConfirm event is missed.
        // It is removed once the HUD has been restored.
        worldCam.OnCameraAnimationEvent += OnCameraAnimationEvent;
        float defaultSpeed = worldCam.mAnimator.speed;
        worldCam.mAnimator.speed = m_CameraAnimationSpeed;

        worldCam.StartCameraAnimation(CHALLENGE_ANIMATION_NAME);

        // The camera following the fortrex again marks the end of the sweep, so this is polled
        // every frame.
        while(!worldCam.IsFollowingFortrex())
        {
            yield return null;
        }

        worldCam.mAnimator.speed = defaultSpeed;

        Complete();
        if(BelmeZa.MonoSingleton<TutorialManager>.Instance.IsSingleTutorialActive(ETutorialStep.ChallengePanCameraAnim))
        {
             BelmeZa.MonoSingleton<TutorialManager>.Instance.CompleteSingleTutorial(ETutorialStep.ChallengePanCameraAnim);
        }
       

        // A widget load may still be running when the sweep ends. Stopping it here keeps it from
        // setting m_LastScreen afterwards.
        if (m_CreateMissionConfirm != null)
        {
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(m_CreateMissionConfirm);
            m_CreateMissionConfirm = null;
        }


        // Revert HUD and MissionConfirm
        if (ui_MissionConfirm != null)
        {
            ui_MissionConfirm.gameObject.SetActive(true);
            ui_MissionConfirm.ActiveAllButtons();
        }

        if (hud != null)
        {
            hud.SetButtonsInteractability(true);
        }

        worldCam.OnCameraAnimationEvent -= OnCameraAnimationEvent;
       
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();

    }

    /// <summary>
    /// Example: m_CurrentIndex starts at 6, so the first event shows cube 5 and the sixth shows
    /// cube 0. The seventh event drops the index to -1 and only hides the last widget.
    /// </summary>
    private void OnCameraAnimationEvent(ECameraAnimEvent  aECameraAnimEvent)
    {
        if (aECameraAnimEvent == ECameraAnimEvent.ShowChallengeConfirm)
        {
            m_CurrentIndex--;
            if (m_CurrentIndex < 0)
            {
                DeleteMissionConfirm(m_LastScreen);
                return;
            }
            else
            {
                ShowMissionConfirmWithZoneIndex(CHALLENGE_TUTORIAL_ZONE, m_CurrentIndex);
            }
        }
    }

    /// <summary>
    /// Hides the previously opened widget before loading the one for the next cube.
    /// </summary>
    private void ShowMissionConfirmWithZoneIndex(EZone aZone, int aIndex)
    {
        if(m_LastCombatCube != null)
        {
            DeleteMissionConfirm(m_LastScreen);
        }

        m_LastCombatCube = BelmeZa.MonoSingleton<WorldMapManager>.Instance.GetCombatCubeByIndex(aZone, aIndex);
        m_CreateMissionConfirm = (MonoSingleton<CoroutineManager>.Instance).StartCoroutine(CreateMissionConfirm(m_LastCombatCube));
    }

    private IEnumerator CreateMissionConfirm(CombatCube aCombatCube)
    {
        // The widget receives the fight data, the cube's object and a true flag, passed as an
        // object array.
        Coroutine<BelmeZa.UIScreen> screenLoad = (BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.MissionConfirm, new object[]
        {
                aCombatCube.FightData,        
                aCombatCube.gameObject,
                true // Overdrive MISSION CONFIRM 
        }));

        yield return screenLoad.coroutine;

        m_LastScreen = screenLoad.Value;
    }

    private void DeleteMissionConfirm(BelmeZa.UIScreen aScreen)
    {
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(aScreen);
        aScreen = null;
    }
}
