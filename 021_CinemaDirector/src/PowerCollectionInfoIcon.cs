/*
 * Drives one UI slot showing a power's icon, frame, XP slider and mastery state. SetPower releases
 * the previous icon's sprite reference and loads the new one. It flips the frame for forbidden
 * powers and picks one of three looks: a pulsing mastery button, the mastered star, or the dimmed
 * locked look. Each frame, Update eases the slider toward m_CurrentPowerXpFill. ShowXPGain reuses
 * that easing to replay a rescan's XP gain with a sparkle FX. InitInfoIcon must run before
 * SetPower, because SetPower and DeactivatePower use the tween, star image and positions it
 * caches; OnMasterPowerClick records mastery, plays FX and raises OnPowerMastered.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PowerCollectionInfoIcon : MonoBehaviour
{
	/// <summary>
	/// Raised at the end of OnMasterPowerClick with the power's data and the level-up star FX it
	/// just started, so listeners receive that FX.
	/// </summary>
	public event System.Action<GenericPowerData, PlayingFX> OnPowerMastered;

	public Image m_PowerIcon;
	public ImageIgloo m_PowerFrame;

	public SliderIgloo m_PowerXpAttributes;
	public ImageIgloo m_FrameExp;

    public GameObject m_PowerMasterStar;
	public GameObject m_PowerMasterShineFX;
	public ButtonIgloo m_PowerMasteryButton;
	public GameObject m_MasteryTweenFX;

	public float m_ProgressBarFillAnimationSpeed = 2f;
	public float m_ProgressBarScanAnimationSpeed = 0.2f;
	/// <summary>
	/// Added to the slider's cached local position in InitInfoIcon to give its position when a
	/// forbidden power is shown.
	/// </summary>
	public Vector2 m_ForbiddenFrameXpOffset = new Vector2 (0f, 12f);
	public Vector2 m_ForbiddenFrameOffset = new Vector2 (0f, 12f);

	/// <summary>
	/// While true, Update leaves the slider alone; ShowXPGain sets it back to false after its first
	/// delay.
	/// </summary>
	public bool m_RescanningPower = false;

	/// <summary>
	/// Sparkle started by ShowXPGain; Update returns it to the pool and clears this field once the
	/// bar reaches its target.
	/// </summary>
	private PlayingFX m_SparkleFX = null;

	/// <summary>
	/// Speed Update uses; ShowXPGain switches it to the scan speed and later restores the fill
	/// speed.
	/// </summary>
	private float m_ProgressAnimationSpeed;

	private const string POWER_MASTERY_CLICK_SFX = "PowerMasteryClickPower";
	private const float UNLOCKED_ALPHA = 1f;
	private const float LOCKED_ALPHA = 0.25f;
    /// <summary>
    /// Cast to EOnboardingStep and compared with the current onboarding step to decide whether
    /// mastery can be offered.
    /// </summary>
    private const int POWER_MASTERY_TUTORIAL_INDEX = 14;

    /// <summary>
    /// SetPower does nothing when asked for this same value, and UnloadIcon releases a sprite only
    /// when this is not EPower.NONE.
    /// </summary>
    private EPower m_CurrentPower;

	/// <summary>
	/// Target value for the slider; Update moves the slider toward it rather than jumping.
	/// </summary>
	private float m_CurrentPowerXpFill = 0f;

	private TweenScale m_TweenScript;
	private ImageIgloo m_PowerMasterStarIcon;

	private Vector3 m_FramePos;
	private Vector3 m_FrameForbiddenPos;
	private Vector3 m_FrameXpPos;
	private Vector3 m_FrameXpForbiddenPos;

	[SerializeField]
	private string m_FrameEmptyBorder = string.Empty;

	[SerializeField]
	private string m_FrameAvailableSelectedSprite = string.Empty;

	/// <summary>
	/// Caches the unrotated frame and slider positions; forbidden positions are these plus the
	/// offsets, e.g. a slider at (0, -40) with offset (0, 12) gets (0, -28).
	/// </summary>
	public void InitInfoIcon()
	{
		m_TweenScript = gameObject.GetComponent<TweenScale> ();
		m_PowerMasterStarIcon = m_PowerMasterStar.GetComponent<ImageIgloo> ();

		m_ProgressAnimationSpeed = m_ProgressBarFillAnimationSpeed;

		if(m_PowerXpAttributes != null)
		{
			var tRectTransform = m_PowerXpAttributes.gameObject.GetComponent<RectTransform> ();
			if(tRectTransform != null)
			{
				m_FrameXpPos = tRectTransform.localPosition;
				m_FrameXpForbiddenPos = m_FrameXpPos;
				m_FrameXpForbiddenPos.x += m_ForbiddenFrameXpOffset.x;
				m_FrameXpForbiddenPos.y += m_ForbiddenFrameXpOffset.y;
			}
		}

		if( m_PowerFrame != null )
		{
			m_FramePos = m_PowerFrame.rectTransform.localPosition;
			m_FrameForbiddenPos = m_FramePos;
			m_FrameForbiddenPos.x += m_ForbiddenFrameOffset.x;
			m_FrameForbiddenPos.y += m_ForbiddenFrameOffset.y;
		}
	}

	/// <summary>
	/// Balances the AddSpriteReference made in SetPower, building the same path from
	/// m_CurrentPower.
	/// </summary>
	private void UnloadIcon()
	{
		if(m_CurrentPower != EPower.NONE)
		{
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference( MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath (PowerUtil.GetPowerData (m_CurrentPower).PowerNameID));
		}
	}

	public void OnDestroy()
	{
		UnloadIcon();
	}


	public void SetPower(EPower aPower, bool aIsButtonInteractive)
	{
		//do not refresh every time, should reduce the garbage
		if(m_CurrentPower == aPower )
		{
			return;
		}

		// Must run before m_CurrentPower changes, since UnloadIcon derives the path to release
		// from it.
		UnloadIcon();

		m_CurrentPower = aPower;

		bool tIsAvailable = ProgressionManager.PowerProgressionManager.IsPowerUnlocked (aPower);
		GenericPowerData tPowerData = PowerUtil.GetPowerData (aPower);

		// Locked powers draw their icon at 0.25 alpha; only alpha changes, keeping the icon's
		// tint.
		float tAlpha = tIsAvailable ? UNLOCKED_ALPHA : LOCKED_ALPHA;

		m_PowerIcon.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddSpriteReference (MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath (tPowerData.PowerNameID));
		m_PowerIcon.color = new Color (m_PowerIcon.color.r, m_PowerIcon.color.g, m_PowerIcon.color.b, tAlpha);

		// Forbidden powers rotate frame and slider 180 degrees onto their offset positions and
		// fill the XP image from the other origin; both branches set every one of these, so a
		// reused slot keeps nothing from the previous power.
		if(tPowerData.m_IsForbiddenPower)
		{
			if(m_PowerFrame != null)
			{
				m_PowerFrame.rectTransform.localRotation = Quaternion.Euler (0.0f, 0.0f, 180f);
				m_PowerFrame.rectTransform.localPosition = m_FrameForbiddenPos;
			}

			if(m_PowerXpAttributes != null)
			{
				var tRectTransform = m_PowerXpAttributes.gameObject.GetComponent<RectTransform> ();
				if (tRectTransform != null) 
				{
					tRectTransform.localRotation = Quaternion.Euler (0.0f, 0.0f, 180f);
					tRectTransform.localPosition = m_FrameXpForbiddenPos;
				}
			}

			if(m_FrameExp != null)
			{
				m_FrameExp.fillOrigin = 1;
			}
		}
		else
		{
			if(m_PowerFrame != null)
			{
				m_PowerFrame.rectTransform.localRotation = Quaternion.Euler (0.0f, 0.0f, 0.0f);
				m_PowerFrame.rectTransform.localPosition = m_FramePos;
			}

			if(m_PowerXpAttributes != null)
			{
				var tRectTransform = m_PowerXpAttributes.gameObject.GetComponent<RectTransform> ();
				if (tRectTransform != null) 
				{
					tRectTransform.localRotation = Quaternion.Euler (0.0f, 0.0f, 0.0f);
					tRectTransform.localPosition = m_FrameXpPos;
				}
			}

			if(m_FrameExp != null)
			{
				m_FrameExp.fillOrigin = 0;
			}
		}


		if(tIsAvailable)
		{

			m_PowerFrame.ChangeSprite (m_FrameAvailableSelectedSprite);

			m_PowerXpAttributes.gameObject.SetActive (true);

			PowerProgression tPowerStatus = ProgressionManager.PowerProgressionManager.GetProgression (aPower);
			// Only the target is set here; Update animates the slider from wherever it currently
			// is.
			m_CurrentPowerXpFill = tPowerStatus.PowerXP;

            bool tIsPowerMasteryAvailable = IsPowerMasteryAvailable(aPower, tPowerStatus);

		    if(tIsPowerMasteryAvailable)
		    {
                // The mastery button is shown if the onboarding step is completed or, while it is
                // still running, once its sub-step is past 0.
                if(MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) || 
                    (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) && MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep > 0))
                {
                    m_PowerMasterShineFX.SetActive (false);
			        m_PowerMasterStar.SetActive (false);

			        m_MasteryTweenFX.SetActive(true);
			        m_PowerMasteryButton.interactable = aIsButtonInteractive;

			        m_TweenScript.PlayForward ();

                    // Early return keeps DeactivatePower below from hiding the tween and disabling
                    // the button just enabled.
                    return;
                }
            }

            // Reached when mastery isn't offered: clear mastery visuals first, then re-show the
            // star if the power is already mastered.
            DeactivatePower();

            if (tPowerStatus.IsPowerMastered)
            {
                m_PowerMasterStarIcon.ChangeSprite(PowerUtil.GetStarIconLinkageByColor(tPowerData));
                m_PowerMasterShineFX.SetActive(true);
                m_PowerMasterStar.SetActive(true);
            }
		}
		else
		{
			m_PowerFrame.ChangeSprite (m_FrameEmptyBorder);

			m_PowerXpAttributes.gameObject.SetActive (false);
			m_CurrentPowerXpFill = 0.0f;
			// Setting the value directly makes it equal the target, so Update does no animation
			// for locked powers.
			m_PowerXpAttributes.value = 0.0f;

			DeactivatePower();
		}
	}

	public void Update()
	{
		// At fill speed 2 and 60 fps each frame moves about 2 × 0.0167 × 100 ≈ 3.3 units; at scan
		// speed 0.2 about 0.33; once the gap is under 2 the value snaps to the target.
		if(m_PowerXpAttributes.value != m_CurrentPowerXpFill && !m_RescanningPower)
		{
			float tRange = m_CurrentPowerXpFill - m_PowerXpAttributes.value;
			float tSign = Mathf.Sign(tRange);
			tRange = System.Math.Abs (tRange);

			if(tRange < 2.0f)
			{
				m_PowerXpAttributes.value = m_CurrentPowerXpFill;
				
				// End of the bar's movement is also when the ShowXPGain sparkle is returned to the
				// pool.
				if(m_SparkleFX != null && m_SparkleFX.gameObject.activeInHierarchy)
				{
					m_SparkleFX.AddToPool();
					m_SparkleFX = null;
				}

				return;
			}


			float tSpeed = m_ProgressAnimationSpeed * Time.deltaTime * 100.0f;
			tRange -= tSpeed;

			m_PowerXpAttributes.value += tSpeed * tSign;
		}
	}

	public void OnMasterPowerClick()
	{
        // During the mastery tutorial (step not yet completed and the current step at or past 14),
        // clicks are ignored on sub-step 2 and hide the tutorial arrow on sub-step 3.
        if(!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery) &&
            MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep >= (EOnboardingStep)POWER_MASTERY_TUTORIAL_INDEX)
        {
            if(MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2)
            {
                return;
            }
            else if(MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 3)
            {
                MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
            }
        }

        // Mastery is recorded before any visuals change.
        ProgressionManager.PowerProgressionManager.SetPowerMastered (m_CurrentPower, false);

        GenericPowerData powerData = PowerUtil.GetPowerData(m_CurrentPower);
        // Both FX below are tinted with the top text-gradient color of this power's color.
        Color starColor = EPowerColorMap.GetPowerColorData(powerData.PowerColor).m_TextGradientColorTop;

        DeactivatePower();

		m_PowerMasterShineFX.SetActive(true);
		m_PowerMasterStarIcon.ChangeSprite (PowerUtil.GetStarIconLinkageByColor(powerData));
		m_PowerMasterStar.SetActive (true);

        PlayingFX tBurstFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STAR_SYSTEM_PIXEL_BURST, gameObject.transform.position, Vector3.zero, 
                                                                        1.0f, "UISpecific", -1.0f, false, false);

        tBurstFX.GetComponent<FXStartColor>().SetColor(FX_COLOR_INDEX.COLOR_01, starColor);
        // Parenting the burst to this icon makes it follow the icon's transform.
        tBurstFX.transform.parent = gameObject.transform;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(POWER_MASTERY_CLICK_SFX); 

        PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.STAR_SYSTEM_LEVELUP_STAR, m_PowerMasterStar.transform.position, Vector3.zero, 
                                                                        0.0f, "UISpecific", -1.0f, false, false);
        fx.GetComponent<FXStartColor>().SetColor(FX_COLOR_INDEX.COLOR_01, starColor);

		if(OnPowerMastered != null) OnPowerMastered.Invoke(powerData, fx);
	}

	/// <summary>
	/// Starts the bar at the pre-rescan XP, e.g. PowerXP 7 with m_RescanPowerXP 3 gives 4. Setting
	/// the value directly means there is no animation. After 0.5 s the target becomes 7 and
	/// rescanning is cleared, so Update fills at scan speed. The fill speed returns 2 s later.
	/// </summary>
	public IEnumerator ShowXPGain(EPower aPowerID)
	{
		GenericPowerData powerData = EPowerMap.GetPowerData (aPowerID);
		PowerProgression tl_Power = ProgressionManager.PowerProgressionManager.GetProgression (aPowerID);

		m_CurrentPowerXpFill = tl_Power.PowerXP - ProgressionManager.PowerProgressionManager.m_RescanPowerXP;
		m_PowerXpAttributes.value = m_CurrentPowerXpFill;
		m_ProgressAnimationSpeed = m_ProgressBarScanAnimationSpeed;

		//FX
		m_SparkleFX = MonoSingleton<FXManager>.Instance.PlayFX (EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0, "UISpecific", -1.0f, false, false);
		// Sparkle rides on the frame; forbidden frames are flipped, so it sits above (145) instead
		// of below (-100).
		m_SparkleFX.transform.SetParent(m_PowerFrame.transform);
		if (powerData.m_IsForbiddenPower) 
		{
			m_SparkleFX.transform.localPosition = new Vector3 (0.0f, 145.0f, 0.0f);
		} 
		else 
		{
			m_SparkleFX.transform.localPosition = new Vector3(0.0f, -100.0f, 0.0f);
		}

		m_SparkleFX.transform.localScale = new Vector3 (500, 500, 500);
		var tChargedFX = m_SparkleFX.gameObject.GetComponent<PowerChargedFX>();
		if(tChargedFX != null)
		{
			// Shows exactly one of the two outlines, matching whether the power is forbidden.
			tChargedFX.m_Outline.SetActive(!powerData.m_IsForbiddenPower);
			tChargedFX.m_ForbiddenOutline.SetActive(powerData.m_IsForbiddenPower);
		}

		//just for pretty feedback
		yield return new WaitForSeconds (0.5f);

		MonoSingleton<AudioManager>.Instance.PlaySound ("Rescan_Star_SFX");
		
		//FX End
		m_CurrentPowerXpFill = tl_Power.PowerXP;
		m_RescanningPower = false;
		yield return new WaitForSeconds (2.0f);
		m_ProgressAnimationSpeed = m_ProgressBarFillAnimationSpeed;
	}

    private bool IsPowerMasteryAvailable(EPower aPower, PowerProgression aProgression)
    {
        // Mastery is offered only when the power isn't mastered, its XP equals m_MaxPowerUpgrade
        // exactly, and onboarding has reached step 14.
        if(!aProgression.IsPowerMastered && aProgression.PowerXP == ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade && MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep >= (EOnboardingStep)POWER_MASTERY_TUTORIAL_INDEX)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hides every mastery visual, disables the button and rewinds the scale tween. It also snaps
    /// the transform to the tween's from scale, so a half-played pulse doesn't leave the icon
    /// enlarged.
    /// </summary>
    public void DeactivatePower()
    {
        m_MasteryTweenFX.SetActive(false);
        m_PowerMasterShineFX.SetActive(false);
        m_PowerMasterStar.SetActive(false);
        m_PowerMasteryButton.interactable = false;

        transform.localScale = m_TweenScript.from;
        m_TweenScript.tweenFactor = 0.0f;
        m_TweenScript.enabled = false;
    }

    /// <summary>
    /// Re-offers mastery for the current power if it still qualifies; unlike SetPower it skips the
    /// onboarding sub-step check, always makes the button interactable and leaves m_MasteryTweenFX
    /// unchanged.
    /// </summary>
    public void ResetPowerInteraction()
    {
        bool tIsAvailable = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_CurrentPower);
        if (tIsAvailable)
        {
            PowerProgression tPowerStatus = ProgressionManager.PowerProgressionManager.GetProgression(m_CurrentPower);
            bool tIsPowerMasteryAvailable = IsPowerMasteryAvailable(m_CurrentPower, tPowerStatus);

            if (tIsPowerMasteryAvailable)
            {
                m_PowerMasterStar.SetActive(true);
                m_PowerMasteryButton.interactable = true;
                m_TweenScript.PlayForward();
            }
        }
    }
}
