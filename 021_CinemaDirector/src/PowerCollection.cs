/*
 * Screen that lists powers through a PowerGrid and shows the chosen one in an info panel. Start
 * sets the panel's power count and attaches the grid event handlers. It then picks an initial page
 * from the onboarding state and starts loading, and when loading finishes the transition is
 * hidden. Lock and unlock events from the grid toggle the back, share and try buttons, and share
 * and try are re-enabled only when a power is selected. Back navigation is refused while a loading
 * screen or a video is active.
 */
using System;
using BelmeZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

public class PowerCollection : UIScreen
{
	private const int TUTORIAL_STEP_TO_IGNORE = 3;
	protected EPower mSelectedPower;
	public PowerGrid m_PowerGrid;
	public PowerInfoPanel m_PowerInfoPanel;
	
	public ButtonIgloo BackButton;
	public ButtonIgloo FriendShareButton;
	public ButtonIgloo m_TryItButton;
	
	public EPower SelectedPower
	{
		get { return mSelectedPower; }
		// Share and try are enabled only when the value moves from NONE to a power; later changes
		// leave them alone.
		set
		{
			if (value != EPower.NONE && mSelectedPower == EPower.NONE)
			{
				FriendShareButton.interactable = true;
				m_TryItButton.interactable = true;
			}

			mSelectedPower = value;
		}
	}
	

	protected virtual void Start()
	{
		// m_CanScanLife decides whether unreleased powers count toward the panel's total.
		if (PowerUtil.m_CanScanLife)
		{
			m_PowerInfoPanel.m_PowerCount = PowerUtil.GetAllPowersRegardlessOfRelease().Count;
		}
		else
		{
			m_PowerInfoPanel.m_PowerCount = PowerUtil.GetAllReleasedPower().Count;
		}
		// Handlers are attached before InitialSetup and the loading start, so events raised by
		// either reach this screen.
		m_PowerGrid.OnPowerGridFinishedLoading += OnPowerGridFinishedLoading;
		m_PowerGrid.OnPowerSelected += OnPowerSelected;
		m_PowerGrid.LockAllNavigation += OnLockAllNavigation;
		m_PowerGrid.UnlockAllNavigation += OnUnlockAllNavigation;
		m_PowerGrid.InitialSetup();
		SetupInitialPower();
		m_PowerGrid.StartLoadPowersCoroutine();
	}

	public virtual void OnPowerGridFinishedLoading()
	{
		// Detaches itself so that loading completion is handled once; OnDestroy does not remove
		// this handler.
		m_PowerGrid.OnPowerGridFinishedLoading -= OnPowerGridFinishedLoading;
		OnLoadingCompleted();
	}

	protected virtual void OnLoadingCompleted()
	{
		UnityScreenManagerGame screenManger = MonoSingleton<UnityScreenManagerGame>.Instance;
		screenManger.HideTransition();
	}

	public void AndroidBackButton()
	{
		// Uses the same checks as OnClickBack, so a refusal shows the forbidden popup instead of
		// doing nothing.
		if (BackButton.interactable && !MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
		{
			OnClickBack();
		}
		else
		{
			MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
		}
	}
	
	public virtual void OnClickBack()
	{
		if (BackButton.interactable && !MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
		{
			// Disabling the button and unregistering the back handler first stops a second press
			// from navigating twice.
			BackButton.interactable = false;
			InputManager.Instance.UnregisterBackButton( OnClickBack );
			
			// During this tutorial step, back leads to the world map with its music rather than to
			// the previous screen.
			if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_2)
			{
				OnboardingManager.Instance.HideTutorialArrow();
			    MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true);
			    GameAudioManager.Instance.PlayMusic(EMusic.InWorldMap);
			}
			else
			{
			    MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(true);
			}
		}
	}

	private void GoToPreviousScene()
	{
		UnloadCurrentScreen();
		
		MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(false);
	}

	protected virtual void UnloadCurrentScreen()
	{
	}
	
	protected virtual void SetupInitialPower()
	{
		// Onboarding steps pick the page to open on. For the mastery substep it opens on the first
		// power ready to master, or stays put if there is none.
		if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnPower || OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokPowerIntro)
		{
			m_PowerGrid.SetNextPage(EPower.STRONGHOLD_OF_RESOLUTION, false);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower)
		{
			m_PowerGrid.SetNextPage(EPower.RUSHING_STRIKE, false);
		}
		else if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) && OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo && OnboardingManager.Instance.CurrentSingleOnboardingSubStep == 2)
		{
			EPower powerToScroll = ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster();
			
			if (powerToScroll != EPower.NONE)
			{
				m_PowerGrid.SetNextPage(powerToScroll, false);
			}
		}
	}
	
	protected void OnDestroy()
	{
		InputManager.Instance.UnregisterBackButton(OnClickBack);
		
		m_PowerGrid.OnPowerSelected -= OnPowerSelected;
		m_PowerGrid.LockAllNavigation -= OnLockAllNavigation;
		m_PowerGrid.UnlockAllNavigation -= OnUnlockAllNavigation;
		m_PowerGrid.Destroy();
		
		// The sprite manager singleton is destroyed with this screen when it exists.
		if (MonoSingleton<SpriteResourcesManager>.IsInstantiated)
			Destroy(SpriteResourcesManager.Instance);
		
		base.OnDestroy();
	}
	
	protected virtual void OnPowerSelected(PowerIcon aPowerIcon)
	{
		// Assigns the field directly, so the setter's button enabling does not run here.
		mSelectedPower = aPowerIcon.Power;
		m_PowerInfoPanel.SetPower(aPowerIcon.Power);
	}
	
	protected virtual void OnLockAllNavigation()
	{
		BackButton.interactable = false;
		FriendShareButton.interactable = false;
		m_TryItButton.interactable = false;
	}
	
	protected virtual void OnUnlockAllNavigation()
	{
		BackButton.interactable = true;
		// Share and try come back only if a power is selected.
		if (mSelectedPower != EPower.NONE)
		{
			FriendShareButton.interactable = true;
			m_TryItButton.interactable = true;
		}
	}
}
