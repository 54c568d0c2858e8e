/*
 * Shows a power's name, icon, XP and a generated QR code for a friend to scan, then expires the
 * code after a fixed time. SetPower fills the UI, lays out frame and slider for forbidden powers,
 * and asks PowerSharer for the code. Its callback starts one of two coroutines that load and place
 * an FX object carrying the code, wait the FX duration, then enable magnifying and register the
 * expiry timer. Magnify toggles move the main camera along a curve-driven lerp. Leaving through
 * the back button or the expiry popup goes through QuitScreen, which destroys the FX, goes back
 * and hands the power to the power collection screen once it loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BelmeZa;

[AddComponentMenu(nameof(EScreen.FriendScanScreen) + " Screen", 90)]
public class FriendScanScreen : UIScreen
{
	/// <summary>
	/// Added to the y of the frame and slider positions for forbidden powers; a frame at y 40 moves
	/// to y 52.
	/// </summary>
	private const float FORBIDDEN_Y_OFFSET = 12f;

	public ButtonIgloo m_BackButton;
	public AnimationCurve m_LerpCurve;
	public TextMeshProUGUI m_PowerName;
	public GameObject m_IconFamilyColor;
	public float m_PowerShareFXDuration = 4.0f;

	public RData m_PowerShareFX;
	public RData m_ForbiddenPowerShareFX;
	private GameObject m_PowerShareFXInstance;
	private GameObject m_ForbiddenPowerShareFXInstance;

	public GameObject m_ZoomIn;
	public GameObject m_ZoomOut;
	
	private PersistentTimer m_Timer;

	public ImageIgloo m_PowerFrame;
	public Image m_Icon;
	public SliderIgloo m_Slider;
	public ImageIgloo m_FrameExp;

	public LocalizationID m_QRCodeExpired_Title;
	public LocalizationID m_QRCodeExpired_Desc;
	
	private Camera m_MainCamera;
	
	/// <summary>
	/// Camera targets when zooming in; the forbidden one is chosen only when the forbidden FX
	/// instance exists.
	/// </summary>
	private readonly Vector3 MAGNIFY_POSITION = new Vector3(0, 0.75f, -2.51f);
	private readonly Vector3 MAGNIFY_FORBIDDEN_POSITION = new Vector3(0, -0.75f, -2.51f);
	/// <summary>
	/// Captured in Start and used as the zoom-out target, so the camera returns to where it began.
	/// </summary>
	private Vector3 m_MainCameraPosition;

	private Texture2D m_PowerTexture;
	private Texture2D m_CodeTexture;
	private bool m_IsForbiddenPower;
	private Color m_CodeBGColor;
	
	/// <summary>
	/// True while zoomed in; it decides which zoom button is shown and where the next click moves
	/// the camera.
	/// </summary>
	private bool m_MagnifyToggle = false;
	/// <summary>
	/// Gates the magnify button: false until the FX has shown for its duration, during each camera
	/// move, and after the code expires.
	/// </summary>
	private bool m_CanMagnify = false;
	private EPower m_Power = EPower.NONE;
	private int m_PowerLevel = 0;


	private const string VIDEO_NAME = "Touchpoint_8";

	private const string GREEN_STAR_NAME = "UiStarGreen_Ui";
	private const string YELLOW_STAR_NAME = "UiStarYellow_Ui";
	private const string WHITE_STAR_NAME = "UiStarWhite_Ui";
	private const string RED_STAR_NAME = "UiStarRed_Ui";
	private const string BLUE_STAR_NAME = "UiStarBlue_Ui";
	
	private Vector3 m_FramePos;
	private Vector3 m_FrameForbiddenPos;
	private Vector3 m_FrameXpPos;
	private Vector3 m_FrameXpForbiddenPos;
	
	#region engine
	/// <summary>
	/// Records the editor-set positions before SetPower can move them, so a non-forbidden power
	/// restores them. If the frame or slider is missing, its cached positions stay at zero and are
	/// never applied.
	/// </summary>
	private void Awake()
	{
		if (m_Slider != null)
		{
			RectTransform sliderRect = m_Slider.gameObject.GetComponent<RectTransform>();
			if (sliderRect != null)
			{
				m_FrameXpPos = sliderRect.localPosition;
				m_FrameXpForbiddenPos = m_FrameXpPos;
				m_FrameXpForbiddenPos.y += FORBIDDEN_Y_OFFSET;
			}
		}
		
		if (m_PowerFrame != null)
		{
			m_FramePos = m_PowerFrame.rectTransform.localPosition;
			m_FrameForbiddenPos = m_FramePos;
			m_FrameForbiddenPos.y += FORBIDDEN_Y_OFFSET;
		}
	}
	
	private void Start()
	{
		//Init
		m_MagnifyToggle = false;
		m_CanMagnify = false;
		m_MainCamera = Camera.main;
		m_MainCameraPosition = m_MainCamera.transform.position;
		// One above the first screen camera's depth, so the main camera renders after it and the
		// FX is drawn over the screen.
		m_MainCamera.depth = m_ScreenCameras[0].depth + 1;
		
		m_ZoomIn.SetActive(!m_MagnifyToggle);
		m_ZoomOut.SetActive(m_MagnifyToggle);
		
		MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		
		m_Timer = new PersistentTimer("FriendScan");
		// The timer is only created here; no listener is attached until an FX coroutine finishes
		// its wait, so expiry cannot fire before the code is shown.
		m_Timer.Duration = TimeSpan.FromSeconds(PowerSharer.QR_CODE_TIME_DELAY);
		
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Friend_QR");
		
		AnalyticsManager.ScreenAnalytics.StartLogSharePowerScreenEvent();
		
		// Unregistered in both QuitScreen and OnDestroy.
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonClicked);
	}
	
	/// <summary>
	/// Loads the FX asset, places it at y -0.75, the same point a zoom-out restores, and gives it
	/// the power texture, code and background colour. Only after the FX duration does magnifying
	/// open and the expiry timer start.
	/// </summary>
	private IEnumerator StartPowerShare()
	{
		yield return m_PowerShareFX.Load();
		
		m_PowerShareFXInstance = Instantiate(m_PowerShareFX.target) as GameObject;
		m_PowerShareFXInstance.transform.position = new Vector3(0, -0.75f, 0);
		FriendScanPowerShareFX powerShareFX = m_PowerShareFXInstance.GetComponent<FriendScanPowerShareFX>();
		powerShareFX.SetCode(m_PowerTexture, m_CodeTexture, m_CodeBGColor);
		
		yield return new WaitForSeconds(m_PowerShareFXDuration);
		m_CanMagnify = true;
		
		MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_Timer, HandleTimerComplete, true);
	}
	
	/// <summary>
	/// Same steps as StartPowerShare with the forbidden FX asset; its own instance field is what
	/// OnMagnifyButtonClick checks to pick the forbidden zoom position.
	/// </summary>
	private IEnumerator StartForbiddenPowerShare()
	{
		yield return m_ForbiddenPowerShareFX.Load();
		
		m_ForbiddenPowerShareFXInstance = Instantiate(m_ForbiddenPowerShareFX.target) as GameObject;
		m_ForbiddenPowerShareFXInstance.transform.position = new Vector3(0, -0.75f, 0);
		FriendScanPowerShareFX powerShareFX = m_ForbiddenPowerShareFXInstance.GetComponent<FriendScanPowerShareFX>();
		powerShareFX.SetCode(m_PowerTexture, m_CodeTexture, m_CodeBGColor);
		
		yield return new WaitForSeconds(m_PowerShareFXDuration);
		m_CanMagnify = true;
		
		MonoSingleton<TimeManager>.Instance.RegisterTimerListener(m_Timer, HandleTimerComplete, true);
	}
	
	private void HandleTimerComplete(PersistentTimer aTimer)
	{
		// Guards against a second call after the timer was cleared below.
		if (m_Timer == null)
		{
			return;
		}
		
		if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(m_Timer))
		{
			MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_Timer, HandleTimerComplete);
		}
		// Clearing the timer also makes OnDestroy skip its unregister.
		m_Timer = null;
		
		m_CanMagnify = false;
		
		// Closing this popup quits the screen.
		MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(m_QRCodeExpired_Title.Text, m_QRCodeExpired_Desc.Text, OnClosedExpiredPopup);
	}
	
	private void OnClosedExpiredPopup()
	{
		QuitScreen();
	}
	
	/// <summary>
	/// Everything here, including QR generation, runs only when colour data exists for the power's
	/// colour; otherwise the screen stays unfilled and no code is made. Both branches set rotation,
	/// position and fill origin, so a later call with a different power resets the layout.
	/// </summary>
	public void SetPower(EPower aPower)
	{
		m_Power = aPower;
		GenericPowerData powerData = PowerUtil.GetPowerData(aPower);
		PowerColorData powerColorData = EPowerColorMap.GetPowerColorData(powerData.PowerColor);
		if (powerColorData != null)
		{
			m_PowerName.text = powerData.m_PowerNameLocID.Text;
			m_PowerName.color = powerColorData.m_TextColor;
			m_PowerName.colorGradient = new VertexGradient(powerColorData.m_TextGradientColorTop, powerColorData.m_TextGradientColorTop, powerColorData.m_TextGradientColorBottom, powerColorData.m_TextGradientColorBottom);
			m_PowerName.fontMaterial = MonoSingleton<FontConfigManager>.Instance.GetLocalizedMaterial(powerColorData.m_TextOutlineMaterial);			

			if (powerData.m_IsForbiddenPower)
			{
				if (m_PowerFrame != null)
				{
					 // Forbidden powers turn the frame and slider upside down and raise them by
					 // FORBIDDEN_Y_OFFSET.
					 m_PowerFrame.rectTransform.localRotation = Quaternion.Euler(0, 0, 180);
					 m_PowerFrame.rectTransform.localPosition = m_FrameForbiddenPos;
				}
				
				if (m_Slider != null)
				{
					RectTransform sliderRect = m_Slider.gameObject.GetComponent<RectTransform>();
					if (sliderRect != null)
					{
						sliderRect.localRotation = Quaternion.Euler(0, 0, 180);
						sliderRect.localPosition = m_FrameXpForbiddenPos;
					}
				}
				
				if (m_FrameExp != null)
				{
					m_FrameExp.fillOrigin = (int) Image.OriginVertical.Top;
				}
			}
			else
			{
				if (m_PowerFrame != null)
				{
					m_PowerFrame.rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
					m_PowerFrame.rectTransform.localPosition = m_FramePos;
				}
				
				if (m_Slider != null)
				{
					RectTransform sliderRect = m_Slider.gameObject.GetComponent<RectTransform>();
					if (sliderRect != null)
					{
						sliderRect.localRotation = Quaternion.Euler(0, 0, 0);
						sliderRect.localPosition = m_FrameXpPos;
					}
				}
				
				if (m_FrameExp != null)
				{
					m_FrameExp.fillOrigin = (int) Image.OriginVertical.Bottom;
				}
			}
					
			m_Icon.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddSpriteReference(MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(powerData.PowerNameID));
			m_Slider.value = ProgressionManager.PowerProgressionManager.GetProgression(aPower).PowerXP;
			// The star is hidden first, so only XP of 100 or more turns it on; XP 99 leaves it
			// off.
			m_IconFamilyColor.SetActive(false);
			
			if (ProgressionManager.PowerProgressionManager.GetProgression(aPower).PowerXP >= 100)
			{
				m_IconFamilyColor.SetActive(true);
				DisplayStar(powerData);
			}			

			m_PowerTexture = powerData.PowerShieldTexture.target as Texture2D;
			// Set before GenerateQRCode, since OnQRCodeGenerated reads it to pick the FX
			// coroutine.
			m_IsForbiddenPower = powerData.m_IsForbiddenPower;
			m_CodeBGColor = powerColorData.m_QRCodeBGColor;
			PowerSharer.GenerateQRCode(aPower, powerColorData.m_QRCodeBGColor, powerColorData.m_QRCodeFGColor, m_PowerShareFXDuration, OnQRCodeGenerated);
		}
	}
	
	/// <summary>
	/// A null code starts nothing: the timer is never registered and magnifying stays off, so only
	/// the back button leaves.
	/// </summary>
	private void OnQRCodeGenerated(Texture2D aCode)
	{
		if (aCode != null)
		{
			m_CodeTexture = aCode;
			if (m_IsForbiddenPower)
			{
				StartCoroutine(StartForbiddenPowerShare());
			}
			else
			{
				StartCoroutine(StartPowerShare());
			}
		}
	}
	
	/// <summary>
	/// A colour not listed keeps the image's current sprite.
	/// </summary>
	private void DisplayStar(GenericPowerData aPowerData)
	{
		ImageIgloo iconFamilyColorImage = m_IconFamilyColor.GetComponent<ImageIgloo>();
		switch (aPowerData.PowerColor)
		{
			case EPowerColor.BLUE:
				iconFamilyColorImage.ChangeSprite(BLUE_STAR_NAME);
				break;
			case EPowerColor.GREEN:
				iconFamilyColorImage.ChangeSprite(GREEN_STAR_NAME);
				break;
			case EPowerColor.RED:
				iconFamilyColorImage.ChangeSprite(RED_STAR_NAME);
				break;
			case EPowerColor.WHITE:
				iconFamilyColorImage.ChangeSprite(WHITE_STAR_NAME);
				break;
			case EPowerColor.YELLOW:
				iconFamilyColorImage.ChangeSprite(YELLOW_STAR_NAME);
				break;
		}
	}
	
	public void OnBackButtonClicked()
	{
		// Back is ignored while the help video plays or the button is not interactable.
		if (m_BackButton.interactable && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
		{
			QuitScreen();
		}
	}
	
	/// <summary>
	/// Covers destruction without QuitScreen: the back handler and any still-registered timer
	/// listener are removed so neither calls into a destroyed screen.
	/// </summary>
	protected void OnDestroy()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonClicked);
		
		if (m_Timer != null)
		{
			if (MonoSingleton<TimeManager>.Instance.IsTimerListenerRegistered(m_Timer))
			{
				MonoSingleton<TimeManager>.Instance.UnregisterTimerListener(m_Timer, HandleTimerComplete);
			}
			m_Timer = null;
		}
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Dispose runs only for an FX that was instantiated, meaning its asset had loaded.
	/// </summary>
	private void QuitScreen()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonClicked);

		if (m_PowerShareFXInstance != null)
		{
			GameObject.Destroy(m_PowerShareFXInstance);
			m_PowerShareFX.Dispose();
		}
		if (m_ForbiddenPowerShareFXInstance != null)
		{
			GameObject.Destroy(m_ForbiddenPowerShareFXInstance);
			m_ForbiddenPowerShareFX.Dispose();
		}
		
		MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InFortexMenuMusic);
		// Subscribed before GoBack so the handler sees the next screen load.
		ScreenManager.OnScreenLoaded += OnPowerCollectionScreenLoaded;
		MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(false);
		AnalyticsManager.ScreenAnalytics.EndLogSharePowerScreenEvent(m_Power, m_PowerLevel);
	}
	
	/// <summary>
	/// Loads of other screens are ignored and the subscription stays until the power collection
	/// screen loads, which then preselects this power.
	/// </summary>
	private void OnPowerCollectionScreenLoaded(RData aRData, UIScreen aScreen)
	{
		if (aRData == EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen)
		{
			ScreenManager.OnScreenLoaded -= OnPowerCollectionScreenLoaded;
			
			//update selected power
			PowerCollectionScreen powerCollectionScreen = (PowerCollectionScreen)aScreen;
			powerCollectionScreen.FirstPowerToSelect = m_Power;
		}
	}
	#endregion	
	
	public void OnHelpButtonClick()
	{
		PlayVideo();
	}
	
	public void OnMagnifyButtonClick()
	{
		if (m_CanMagnify)
		{
			Vector3 position = Vector3.zero;
			// Zooming in moves the FX to the origin and the camera to the magnify point; zooming
			// out puts the FX back at y -0.75 and the camera at its saved start.
			if (!m_MagnifyToggle)
			{
				if (m_PowerShareFXInstance != null)
				{
					m_PowerShareFXInstance.transform.position = Vector3.zero;
				}
				if (m_ForbiddenPowerShareFXInstance != null)
				{
					m_ForbiddenPowerShareFXInstance.transform.position = Vector3.zero;
				}
			
				position = m_ForbiddenPowerShareFXInstance != null ? MAGNIFY_FORBIDDEN_POSITION : MAGNIFY_POSITION;
			}
			else
			{
				if (m_PowerShareFXInstance != null)
				{
					m_PowerShareFXInstance.transform.position = new Vector3(0, -0.75f, 0);
				}
				if (m_ForbiddenPowerShareFXInstance != null)
				{
					m_ForbiddenPowerShareFXInstance.transform.position = new Vector3(0, -0.75f, 0);
				}
			
				position = m_MainCameraPosition;
			}
		
			m_MagnifyToggle = !m_MagnifyToggle;
		
			m_ZoomIn.SetActive(!m_MagnifyToggle);
			m_ZoomOut.SetActive(m_MagnifyToggle);
			
			StartCoroutine(GoToCameraPosition(position));
		}
	}
	
	/// <summary>
	/// Each frame lerps from the current position by the curve's value at the elapsed time, so the
	/// step is a fraction of the remaining distance: a value of 0.5 takes a camera 2 units away to
	/// 1. It stops within 0.1 units, snaps to the target, and blocks magnifying meanwhile.
	/// </summary>
	private IEnumerator GoToCameraPosition(Vector3 aPosTogo)
	{
		float time = 0;
		float curveValue = 0;
		
		m_CanMagnify = false;
		
		while (Vector3.Distance(m_MainCamera.transform.position, aPosTogo) > 0.1f)
		{
			time += Time.deltaTime;
			curveValue = m_LerpCurve.Evaluate(time);
			m_MainCamera.transform.position = Vector3.Lerp (m_MainCamera.transform.position, aPosTogo, curveValue);

			yield return 0;
		}
		
		m_MainCamera.transform.position = aPosTogo;
		
		m_CanMagnify = true;
	}
	
	/// <summary>
	/// Plays the help video; while it runs the back button is ignored.
	/// </summary>
	private void PlayVideo()
	{
		string videoName = VIDEO_NAME;
		MonoSingleton<VideoPlaybackManager>.Instance.PlayVideo(videoName);
	}

}
