#define ENABLE_ANALYTICS
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


using Vuforia;
using BelmeZa;

using I2.Loc;
using TMPro;

public class ShieldScannerUI : UIScreen
{
	private const Image.PIXEL_FORMAT CAM_PIXEL_FORMAT = Image.PIXEL_FORMAT.GRAYSCALE;

	public enum ScanMode
	{
		ShieldScan,
		ShareScan
	}

	[System.Serializable]

	public struct ScanModeData
	{
		public GameObject m_SelectedBtn;
		public GameObject m_InactiveBtn;
	}

	public ImageIgloo m_ShieldTargetFrame;
	public TextMeshProUGUI m_ScreenTitle;
	public TextMeshProUGUI m_PowerName;

	public ShieldDetection ShieldDetect;

	public TextMeshProUGUI m_ComboPowerName;
	public Color m_TargetWaitingAlignmentColor = new Color(0.50f, 0.50f, 0.50f, 0.25f);
	const float OFFSET_MERLOKPOWER_NAME = 165.0f;

	public ButtonIgloo m_ButtonSingleScan;
	public ButtonIgloo m_ButtonComboScan;
	public Transform m_IconComboSaved;

	public event System.Action OnScanCompleted;
	public event System.Action<bool> OnBackRequested;
	public event System.Action OnSavedCombosRequested;
	public event System.Action OnSingleScanClicked;
	public event System.Action OnComboScanClicked;

	public ButtonIgloo m_ButtonBack;
	public ButtonIgloo m_ButtonHelp;
	public ButtonIgloo m_ScreenTouchButton;

	public LocalizationID m_BrightnessText;
	public TextMeshProUGUI m_LightingTipsText;
	public Animator m_LightAnimator;

	public List<EScreen> m_AndroidBackButtonCanceler = new List<EScreen>()
	{
		EScreen.Loading,
	};

	public RData m_ElementComparisonTable;
	private RectTransform mShieldTargetFrameTransform;
	private Vector3 mPowerNameBasePos;
	private bool mPowerNameBasePosSet = false;

	private const string VIDEO_NAME = "Touchpoint_6";
	private const int MAX_RANDOM_VIDEO = 6;

	public GameObject m_SingleScanElements;
	public GameObject m_ComboScanElements;

	public GameObject m_ScanSwitchButtonsPanel;
	public GameObject m_EliteElementWeaknessPanel;
	public List<PowerElementUIInfo> m_EliteElementWeakness;

	public GameObject m_DebugScanCheat;
	
	void Start()
	{
		m_ScreenTitle.CrossFadeAlpha(0f, 0f, true);
		m_PowerName.CrossFadeAlpha(0f, 0f, true);
		m_ComboPowerName.CrossFadeAlpha(0f, 0f, true);

		mShieldTargetFrameTransform = m_ShieldTargetFrame.transform as RectTransform;

		m_EliteElementWeaknessPanel.SetActive(false);

		if (m_DebugScanCheat != null)
		{
			m_DebugScanCheat.SetActive(false);
		}

#if ENABLE_ANALYTICS
		AnalyticsManager.ScreenAnalytics.StartLogScanScreenEvent();
#endif
	}

	public void SetBusy(bool isBusy)
	{
		m_ButtonBack.interactable = !isBusy;
		m_ButtonHelp.interactable = !isBusy;
	}

	public void ShowTargetFrame()
	{
		m_ShieldTargetFrame.enabled = true;
		m_ShieldTargetFrame.color = m_TargetWaitingAlignmentColor;
	}

	public void HideTargetFrame()
	{
		m_ShieldTargetFrame.enabled = false;
	}

	public ImageIgloo GetTargetFrame()
	{
		return m_ShieldTargetFrame;
	}

	public Vector2 GetTargetPosition()
	{
		return mShieldTargetFrameTransform.position;
	}

	public Vector2 GetTargetFrameSize()
	{
		return mShieldTargetFrameTransform.sizeDelta;
	}

	public void SingleScanClicked()
	{
		ShowTargetFrame();
		SetComboScanMode(false);

		if (OnSingleScanClicked != null)
		{
			OnSingleScanClicked();

			for (int i = 0; i < ShieldDetect.m_DetectedShields.Count; ++i)
			{
				if (ShieldDetect.m_DetectedShields[i] != null)
				{
					ShieldDetect.m_DetectedShields[i].GetComponent<VuMarkEventHandler>().ShowTracker();
				}
			}
		}
	}

	public void ComboScanClicked()
	{
		HideTargetFrame();
		SetComboScanMode(true);

		if (OnComboScanClicked != null)
		{
			OnComboScanClicked();

			for (int i = 0; i < ShieldDetect.m_DetectedShields.Count; ++i)
			{
				if (ShieldDetect.m_DetectedShields[i] != null)
				{
					ShieldDetect.m_DetectedShields[i].GetComponent<VuMarkEventHandler>().HideTracker();
				}
			}
		}
	}

	public Vector3 GetMainCanvasLossyScale()
	{
		return this.transform.lossyScale;
	}

	void OnEnable()
	{
		if (ShieldDetect != null)
		{
			ShieldDetect.SetupTargetSize();
		}
	}

	public void ShowTitleText(string aTitleText)
	{
		m_ScreenTitle.text = aTitleText;
		m_ScreenTitle.CrossFadeAlpha(1.0f, 1f, true);
	}

	public void HideTitleText()
	{
		m_ScreenTitle.CrossFadeAlpha(0f, 1f, true);
	}

	public void SetPower(GenericPowerData aPowerData)
	{
		if (aPowerData == null)
		{
			m_PowerName.text = string.Empty;
		}
		else
		{
			m_PowerName.text = aPowerData.m_PowerNameLocID.Text.ToUpper();
			RectTransform rt = m_PowerName.rectTransform;
			if (!mPowerNameBasePosSet)
			{
				mPowerNameBasePos = rt.localPosition;
				mPowerNameBasePosSet = true;
			}
			rt.localPosition = mPowerNameBasePos;
			if (aPowerData.m_IsMerlokPower)
			{
				rt.localPosition = mPowerNameBasePos + Vector3.up * OFFSET_MERLOKPOWER_NAME;
			}

			PowerColorData pColorData = EPowerColorMap.GetPowerColorData(aPowerData.PowerColor);

			if (pColorData != null)
			{
				m_PowerName.color = pColorData.m_TextColor;
				m_PowerName.colorGradient = new VertexGradient(pColorData.m_TextGradientColorTop, pColorData.m_TextGradientColorTop, pColorData.m_TextGradientColorBottom, pColorData.m_TextGradientColorBottom);
				m_PowerName.fontMaterial = FontConfigManager.Instance.GetLocalizedMaterial(pColorData.m_TextOutlineMaterial);
			}
		}
		m_PowerName.CrossFadeAlpha(1.0f, 2f, true);
	}
	
	public void OnHelpButtonClick()
	{
		string aVideoName = VIDEO_NAME;
    
		CameraDevice.Instance.SetFlashTorchMode(false);
		CameraDevice.Instance.Stop();
		
		InputManager.Instance.RegisterBackButton(OnVideoSkip);
		VideoPlaybackManager.Instance.OnVideoPlaybackCompleted += OnTouchPointVideoCompleted;
		VideoPlaybackManager.Instance.OnVideoPlaybackError += OnTouchPointVideoError;
		VideoPlaybackManager.Instance.OnVideoPlaybackStop += OnVideoStopped;

		VideoPlaybackManager.Instance.PlayVideo(aVideoName);
	}

    void OnVideoStopped(int progress)
    {
        VideoPlaybackManager.Instance.OnVideoPlaybackStop -= OnVideoStopped;
        OnTouchPointVideoCompleted(VIDEO_NAME);
    }

	void OnVideoSkip()
	{
		OnTouchPointVideoCompleted(VIDEO_NAME);
	}

	public void OnTouchPointVideoCompleted(string aVideoName)
	{
		CameraDevice.Instance.Start();
		InputManager.Instance.UnregisterBackButton(OnVideoSkip);

		if (VideoPlaybackManager.Instance.IsPlaying)
		{
			VideoPlaybackManager.Instance.StopVideo();
		}

		VideoPlaybackManager.Instance.OnVideoPlaybackCompleted -= OnTouchPointVideoCompleted;
		VideoPlaybackManager.Instance.OnVideoPlaybackError -= OnTouchPointVideoError;

	}

	private void OnTouchPointVideoError(string aVideoName, int aStopPercent)
	{
		OnTouchPointVideoCompleted(aVideoName);
	}

	public void EnableScreenButtonBlocker()
	{
		m_ScreenTouchButton.interactable = true;
	}

	public void DisableScreenButtonBlocker()
	{
		m_ScreenTouchButton.interactable = false;
	}

	public void OnScreenTouched()
	{
		if (ApplicationManager.Instance.IsCameraAllowed)
		{
			ProgressionManager.PowerProgressionManager.IsPopupPoppedUp = true;
			UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ShieldScanHelpPopup);
		}
	}

	public void SetComboScanMode(bool aIsCombo)
	{
		m_SingleScanElements.SetActive(!aIsCombo);
		m_ComboScanElements.SetActive(aIsCombo);

		m_ButtonSingleScan.interactable = aIsCombo;
		m_ButtonComboScan.interactable = !aIsCombo;

		if (!aIsCombo)
		{
			HideArrowOnSavedComboButton();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep != EOnboardingStep.WinMission_2_3)
		{
			ShowArrowOnSavedComboButton();
		}
	}

	public void HideScanSwitchButtons()
	{
		m_ScanSwitchButtonsPanel.SetActive(false);
	}

	public void OnBackClicked()
	{
		for (int i = 0, j = m_AndroidBackButtonCanceler.Count; i < j; ++i)
		{
			if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(m_AndroidBackButtonCanceler[i]).m_Screen))
			{
				return;
			}
		}

		string actionName = "BackButton";

		if (m_ButtonBack.interactable && !VideoPlaybackManager.Instance.IsPlaying)
		{
			ProgressionManager.Instance.ArenaProgression.m_BattleState = ArenaManager.EBattleState.None;
			AudioManager.Instance.PlaySound(EShieldScanningSound.BUTTON_CLICK);
			QRCodeHandler.StopCodeReader();

			if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PlayFakeScanPowerVideo)
			{
				actionName = "BackButton-1stScan";
			}
#if ENABLE_ANALYTICS
			AnalyticsManager.ScreenAnalytics.EndLogScanScreenEvent(actionName, EPower.NONE, EPower.NONE, EPower.NONE, -1);
#endif
			if (OnBackRequested != null)
			{
				OnBackRequested(true);
			}
			else
			{
				UnityScreenManagerGame.Instance.GoBack();
			}
		}
	}

	public void OnFakeScanClicked()
	{
		if (OnScanCompleted != null)
		{
			OnScanCompleted();
		}
	}

	public void OnSavedCombosClicked()
	{
		HideArrowOnSavedComboButton();

		if (OnSavedCombosRequested != null)
		{
			OnSavedCombosRequested();
		}
	}

	public void ShowScreen(bool aIsComboScan)
	{
		gameObject.SetActive(true);
		// Inputs allowed while the screen was hidden reach its raycasters only once it is active again.
		RestoreScreenCamerasInputs();

		if (!aIsComboScan)
		{
			ShowTargetFrame();
			EnableScreenButtonBlocker();
			ShowTitleText(LocalizationManager.GetTermTranslation("ShieldScanUI/UseDevice"));
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep != EOnboardingStep.WinMission_2_3)
		{
			ShowArrowOnSavedComboButton();
		}
		else
		{
			ShowArrowOnScannedComboInstant();
		}
	}

	public void DisplayEliteElementWeakness(List<EElement> aElementWeakness)
	{
		if (!OnboardingManager.Instance.IsElitePowerModifierActive || aElementWeakness == null)
		{
			m_EliteElementWeaknessPanel.SetActive(false);
			return;
		}

		if (aElementWeakness == null || aElementWeakness.Count == 0)
		{
			m_EliteElementWeaknessPanel.SetActive(false);
			for (int i = 0; i < m_EliteElementWeakness.Count; i++)
			{
				m_EliteElementWeakness[i].m_Parent.SetActive(false);
				m_EliteElementWeakness[i].m_Element = EElement.NONE;
			}
			return;
		}

		m_EliteElementWeaknessPanel.SetActive(true);

		for (int i = 0; i < m_EliteElementWeakness.Count; i++)
		{
			if (i < aElementWeakness.Count && aElementWeakness[i] != EElement.NONE && m_EliteElementWeakness[i] != null)
			{
				m_EliteElementWeakness[i].m_Parent.SetActive(true);
				m_EliteElementWeakness[i].m_Icon.ChangeSprite(PowerUtil.GetPowerElementLinkage(aElementWeakness[i]));
				m_EliteElementWeakness[i].m_Element = aElementWeakness[i];
			}
			else
			{
				m_EliteElementWeakness[i].m_Parent.SetActive(false);
				m_EliteElementWeakness[i].m_Element = EElement.NONE;
			}
		}
	}

	public void FinishScanShowScreen()
	{
		gameObject.SetActive(true);

		DisableScreenButtonBlocker();
		HideTitleText();
		HideScanSwitchButtons();

		m_ButtonBack.gameObject.SetActive(false);
		m_ButtonHelp.gameObject.SetActive(false);
	}

	public void ShowComboPowerName(bool aShow)
	{
		gameObject.SetActive(aShow);
		m_ScreenTouchButton.interactable = !aShow;

		m_ScreenTitle.CrossFadeAlpha(aShow ? 1 : 0, 1f, true);

		if (!aShow && CombatTransitionManager.Instance.NextScanType != EScanType.MechMissionIntro)
		{
			m_ScanSwitchButtonsPanel.SetActive(true);
		}
		else if (aShow)
		{
			m_ScanSwitchButtonsPanel.SetActive(false);
		}

		m_ButtonBack.gameObject.SetActive(!aShow);
		m_ButtonHelp.gameObject.SetActive(!aShow);
		m_ComboPowerName.gameObject.SetActive(aShow);

		m_SingleScanElements.SetActive(aShow);
		m_ComboScanElements.SetActive(!aShow);

		m_ShieldTargetFrame.enabled = !aShow;
	}

	Coroutine m_ShowArrowOnSavedCombo;

	public void HideArrowOnSavedComboButton()
	{
		if (m_ShowArrowOnSavedCombo != null)
		{
			StopCoroutine(m_ShowArrowOnSavedCombo);
		}
		OnboardingManager.Instance.HideTutorialArrow();
	}

	void ShowArrowOnSavedComboButton()
	{
		if (m_ShowArrowOnSavedCombo != null)
		{
			StopCoroutine(m_ShowArrowOnSavedCombo);
		}

		if (UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.MechMissionComboSaved).m_Screen))
		{
			return;
		}

		m_ShowArrowOnSavedCombo = StartCoroutine(ShowArrowOnSavedComboButtonDelay());
	}

	IEnumerator ShowArrowOnSavedComboButtonDelay()
	{
		yield return new WaitForSeconds(10.0f);
		ShowArrowOnScannedComboInstant();
	}

	void ShowArrowOnScannedComboInstant()
	{
		OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_IconComboSaved.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0f);
	}

	public void HideScreen()
	{
		HideArrowOnSavedComboButton();
		m_LightAnimator.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void SetComboPower(List<GenericPowerData> aPowerData)
	{
		if (aPowerData == null)
		{
			m_ComboPowerName.text = string.Empty;
		}
		else
		{
			m_ComboPowerName.text = ComboPowerManager.Instance.GetComboName(aPowerData[0].PowerID, aPowerData[1].PowerID, aPowerData[2].PowerID);
		}

		m_ComboPowerName.CrossFadeAlpha(1.0f, 2f, true);
	}
}
