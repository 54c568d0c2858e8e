/*
 * Drives the garage view where a finished vehicle can be played with. While enabled it owns the
 * back button, loads a sound bank and a localized voice bank, and shows the play or shoot icon
 * only for fully built vehicles. Quote and appear sounds wait for the voice bank callback. Back
 * and the action button both lock input; back waits for the vehicle's revert animation, except for
 * Clay, then switches to the upgrade view, while DoAction unlocks input once the vehicle's current
 * state animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using BelmeZa;

public class GarageInteractionScreenPart : AbstractGarageScreenPart
{
	public string m_CelebrationSound;
	public SoundBankInfo m_SoundBankInfo;
	public TextMeshProUGUI m_VehicleName;
	public TextMeshProUGUI m_TapToPlayText;
	
	public GameObject m_VehicleFinishedCelebration;
	public GameObject m_VehicleZoneUnlocked;
	public TextMeshProUGUI m_VehicleZoneUnlockedText;
	public float m_DelayBeforeShowingZoneUnlocked = 1f;
	public float m_ShowingZoneUnlockedLength = 3f;
	public ButtonIgloo m_InteractionButton;
	public GameObject m_IconPlay;
	public GameObject m_IconShoot;
	public Animator m_PlacerTutorialAnimator;
	
	private const string POSITIVE_QUOTE_SUFFIX = "_Positive_Quote";
	private const string VEHICLE_TOP_SPEED_SFX_SUFFIX = "Vehicle_Top_Speed";
	private const string VEHICLE_APPEAR_SFX = "Garage_VehiclePart_Appear_SFX";
	private const string VEHICLE_COMPLETED_LOC = "Garage/VehicleCompleted";
	private const string CHARACTER_NAME_LOC_PREFIX = "Cutscene/Character/";
	
	public SoundBankVO m_SoundBankVO;
	/// <summary>
	/// Reset on each enable and set only by the voice bank load callback.
	/// </summary>
	private bool m_SoundBankLoaded;
	
	
	#region engine
	private void OnEnable()
	{
		MonoSingleton<InputManager>.Instance.RegisterBackButton(BackButtonClick);
		m_GarageScreen.m_BackButton.onClick.AddListener(BackButtonClick);
		
		MonoSingleton<AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, null);
		
		bool isVehiculeFullyBuilded = MonoSingleton<GarageManager>.Instance.CurrentVehiculeProgression.IsVehiculeFullyBuilded();
		m_InteractionButton.gameObject.SetActive(isVehiculeFullyBuilded);
		if(isVehiculeFullyBuilded)
		{
			// Clay and Aaron get the shoot icon; every other knight gets play.
			bool isShooter = MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Clay || MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Aaron;
			m_IconPlay.SetActive(!isShooter);
			m_IconShoot.SetActive(isShooter);
		}
		
		// Stops coroutines left from a previous enable, including a pending zone-unlocked display,
		// before the voice bank load starts.
		StopAllCoroutines();
		StartCoroutine(LoadSoundBankVO());
	}
	
	private IEnumerator LoadSoundBankVO()
	{
		m_SoundBankLoaded = false;

		SoundBankInfo soundBankInfo = new SoundBankInfo(m_SoundBankVO.LocalizedSoundBank, SoundCategory.SFX.ToString());
		yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(soundBankInfo, SoundBankLoaded);		
	}
	
	private void SoundBankLoaded(SoundBankInfo aSoundBankInfo)
	{
		m_SoundBankLoaded = true;
	}
	
	private void OnDisable()
	{
		// Unregistering and unloading happen only when the manager exists.
		if (MonoSingleton<InputManager>.IsInstantiated)
		{
			MonoSingleton<InputManager>.Instance.UnregisterBackButton(BackButtonClick);
		}
		m_GarageScreen.m_BackButton.onClick.RemoveListener(BackButtonClick);
		
		if(MonoSingleton<AudioManager>.IsInstantiated)
		{
			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankVO.LocalizedSoundBank);
		}

		// Turning the object off and on restarts its Animator from the default state unless it
		// keeps state on disable; the children are then hidden.
		m_PlacerTutorialAnimator.gameObject.SetActive(false);
		m_PlacerTutorialAnimator.gameObject.SetActive(true);
		foreach(Transform child in m_PlacerTutorialAnimator.transform)
		{
			child.gameObject.SetActive(false);
		}
	}
	#endregion
	
	public void PlayCelebration(EKnightType aKnight)
	{
		// Vehicle name, a line break, then the completed text, both upper-cased.
		m_VehicleName.text = MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.m_NameLocID.Text.ToUpper() + "\n " + MonoSingleton<GarageManager>.Instance.m_CompletedID.Text.ToUpper();
		m_VehicleFinishedCelebration.SetActive(true);
		StartCoroutine(ShowZoneUnlockedTextDelayed(aKnight, m_DelayBeforeShowingZoneUnlocked));
		
		MonoSingleton<AudioManager>.Instance.PlaySound(m_CelebrationSound, 1f, 0f, 0);
	}
	
	/// <summary>
	/// Shows the unlocked text after aDelay, with the knight's name put in place of "{0}", then
	/// hides both celebration objects after m_ShowingZoneUnlockedLength.
	/// </summary>
	private IEnumerator ShowZoneUnlockedTextDelayed(EKnightType aKnight, float aDelay)
	{
		yield return new WaitForSeconds(aDelay);
		
		string knightName = I2.Loc.LocalizationManager.GetTermTranslation(CHARACTER_NAME_LOC_PREFIX + MechUtil.GetKnightTypeByMechType(aKnight).ToString());
		m_VehicleZoneUnlockedText.text = I2.Loc.LocalizationManager.GetTermTranslation(VEHICLE_COMPLETED_LOC).Replace("{0}",knightName); 
		m_VehicleZoneUnlocked.SetActive(true);
		
		yield return new WaitForSeconds(m_ShowingZoneUnlockedLength);
		m_GarageScreen.m_InteractionPart.m_VehicleZoneUnlocked.SetActive(false);
		m_GarageScreen.m_InteractionPart.m_VehicleFinishedCelebration.SetActive(false);
	}
	
	public void PlayKnightTopSpeedSFX(EKnightType aKnight, float aTimeBeforeFade)
	{
		// The sound name is the knight name plus the suffix, so Clay plays
		// "ClayVehicle_Top_Speed".
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(aKnight.ToString() + VEHICLE_TOP_SPEED_SFX_SUFFIX, 1f, aTimeBeforeFade);
	}
	
	public void PlayPositiveQuote(EKnightType aKnight)
	{
		if (m_SoundBankLoaded)
		{
			// For Clay this plays "Clay_Positive_Quote".
			MonoSingleton<AudioManager>.Instance.PlaySound(aKnight.ToString() + POSITIVE_QUOTE_SUFFIX, 1f, 0f, 0);
		}
	}

	public void PlayVehicleAppearSFX()
	{
		if (m_SoundBankLoaded)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(VEHICLE_APPEAR_SFX, 1f, 0f, 0);
		}
	}

	/// <summary>
	/// Both buttons stay disabled; the switch to the upgrade view follows.
	/// </summary>
	public override void BackButtonClick()
	{
		m_InteractionButton.interactable = false;
		m_GarageScreen.m_BackButton.interactable = false;

		StartCoroutine(SwitchToUpgradeWhenPossible());
	}
	
	private IEnumerator SwitchToUpgradeWhenPossible()
	{
		// Clay skips the revert animation and switches at once.
		if (MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType != EKnightType.Clay)
		{
			yield return MonoSingleton<GarageManager>.Instance.CurrentVehicule.GetComponent<VehiculeInteraction>().RevertToInitialStateAnim();
		}
		
		MonoSingleton<GarageManager>.Instance.SwitchScreenToUpgradeView();
	}
	
	public void DoAction()
	{
		m_InteractionButton.interactable = false;
		m_GarageScreen.m_BackButton.interactable = false;
		
		// The coroutine waits one frame first, so the animation StartAnim begins is in place
		// before it is waited on.
		StartCoroutine(WaitForCurrentStateAnim());
		MonoSingleton<GarageManager>.Instance.CurrentVehicule.GetComponent<VehiculeInteraction>().StartAnim();
	}
	
	private IEnumerator WaitForCurrentStateAnim()
	{
		yield return null;
		yield return MonoSingleton<GarageManager>.Instance.CurrentVehicule.GetComponent<VehiculeInteraction>().WaitForCurrentStateAnim();
		m_InteractionButton.interactable = true;
		m_GarageScreen.m_BackButton.interactable = true;
	}
}
