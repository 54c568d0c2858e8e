/*
 * Drives a knight's life bar: it tracks one KnightController's HP, animates the fill meters with a
 * white flash on each HP change, and swaps the portrait when the active knight changes.
 * SetCharacter moves the HPChanged subscription to the new controller, fades the old portraits out
 * and the new ones in, and then refreshes the switch button. OnHPChanged and SetCharacter both
 * cancel any running animation on this bar before starting their own, so only one chain of
 * coroutines drives the meters at a time. The fill colour moves from green to orange to red as the
 * HP fraction falls.
 */
using BelmeZa;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KnightLifeBar : NexProgressBar
{
	/// <summary>
	/// The knight whose HP the bar shows; it is set only through SetCharacter, and the bar listens
	/// to this controller's HPChanged event.
	/// </summary>
	public KnightController CharacterController { get; private set; }
	private const float WHITE_FLASH_DURATION = 8f;

	private const float WHITE_FADEOUT_DURATION = 5f;

	private const float ADJUST_LIFEBAR_CURRENTCHARACTER_DURATION = 2f;

	private const float LIFEBAR_ORANGE_PERCENT = 0.5f;

	private const float LIFEBAR_RED_PERCENT = 0.2f;

	private const string KNIGHT_SPRITENAME = "UiKnightPict{0}_Ui";

	private const string KNIGHT_SPRITENAME_REPLACE_STRING = "{0}";

	public Image KnightImage;

	public Image SecondKnightImage;

	public GameObject KnightSwitchButton;

	public GameObject KnightSwitchArrow;

	public ImageIgloo MeterWhiteFX;

	public TweenScale m_SecondKnightTweenScale;

	public TweenColor m_SecondKnightTweenColor;

	public TextMeshProUGUI KnightName;

	public ButtonIgloo m_SwapButton;

	/// <summary>
	/// When true, SetKnightsSwitchable keeps the switch button and arrow hidden whatever value it
	/// is asked for.
	/// </summary>
	public bool m_IsPowerActive;

	/// <summary>
	/// The controller must not be null, because its HPChanged event is subscribed without a check.
	/// The old subscription is removed first so that HP changes from the previous knight no longer
	/// reach this bar.
	/// </summary>
	public virtual IEnumerator SetCharacter(KnightController aCharacterController, float aFlashDelay = 0f)
	{
		base.StopAllCoroutines();
		if (this.CharacterController != null)
		{
			this.CharacterController.HPChanged -= new System.Action(this.OnHPChanged);
		}
		this.CharacterController = aCharacterController;
		this.CharacterController.HPChanged += new System.Action(this.OnHPChanged);
		// Hides the white flash overlay so that a flash cut off by StopAllCoroutines does not stay
		// on screen.
		this.MeterWhiteFX.color = new Color(this.MeterWhiteFX.color.r, this.MeterWhiteFX.color.g, this.MeterWhiteFX.color.b, 0f);
		this.MeterWhiteFX.gameObject.SetActive(false);
		yield return new WaitForSeconds(aFlashDelay);
		this.KnightName.text = string.Empty;
		float alpha = 1f;
		float timer = 0f;
		// The portrait's current size is read once, then used as the full size of the grow
		// animation below.
		float minWidth = this.KnightImage.rectTransform.sizeDelta.x;
		float minHeight = this.KnightImage.rectTransform.sizeDelta.y;
		float maxWidth = minWidth * 0.8f;
		float maxHeight = minHeight * 0.8f;
		// Read before the fade, while the second portrait's active state still reflects the
		// previous setup, so that both fades treat the reserve portrait the same way.
		bool hasReservedKnight = this.HasReservedKnight();
		// Fades the portraits out by running the eased value up to 1 and taking alpha as one minus
		// it; the loop runs until alpha reaches zero.
		while (alpha > 0f)
		{
			timer += Time.deltaTime;
			alpha = 1f - Easing.QuadEaseOut(timer, 0f, 1f, 0.3f);
			this.KnightImage.color = new Color(this.KnightImage.color.r, this.KnightImage.color.g, this.KnightImage.color.b, alpha);
			if (hasReservedKnight)
			{
				this.SecondKnightImage.color = new Color(this.SecondKnightImage.color.r, this.SecondKnightImage.color.g, this.SecondKnightImage.color.b, alpha);
			}
			yield return null;
		}
		EKnightType knightType = aCharacterController.GetKnightType();
		// The type goes through MechUtil.GetKnightTypeByMechType before it picks both the portrait
		// sprite and the display name.
		knightType = MechUtil.GetKnightTypeByMechType(knightType);
		// The path is built from the retina folder and the name pattern with {0} replaced by the
		// type name, so a type X loads Combat/UI/Portraits/<retina>/UiKnightPictX_Ui.
		this.KnightImage.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue + "/" + "UiKnightPict{0}_Ui".Replace("{0}", knightType.ToString()));
		if (hasReservedKnight)
		{
			this.SecondKnightImage.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue + "/" + "UiKnightPict{0}_Ui".Replace("{0}", MonoSingleton<CombatManager>.Instance.GetReserveKnightType().ToString()));
		}
		this.SetHPToCurrentCharacter();
		this.KnightName.text = EKnightMap.GetKnightData(knightType).LocalizedFirstName;
		timer = 0f;
		// Fades the new portraits back in while their size eases from 80% of the recorded size up
		// to the full size.
		while (alpha < 1f)
		{
			timer += Time.deltaTime;
			alpha = Easing.QuadEaseOut(timer, 0f, 1f, 0.3f);
			this.KnightImage.color = new Color(this.KnightImage.color.r, this.KnightImage.color.g, this.KnightImage.color.b, alpha);
			this.KnightImage.rectTransform.sizeDelta = new Vector2(Easing.QuadEaseOut(timer, maxWidth, minWidth - maxWidth, 0.3f), Easing.QuadEaseOut(timer, maxHeight, minHeight - maxHeight, 0.3f));
			if (hasReservedKnight)
			{
				this.SecondKnightImage.color = new Color(this.SecondKnightImage.color.r, this.SecondKnightImage.color.g, this.SecondKnightImage.color.b, alpha);
				this.SecondKnightImage.rectTransform.sizeDelta = new Vector2(Easing.QuadEaseOut(timer, maxWidth, minWidth - maxWidth, 0.3f), Easing.QuadEaseOut(timer, maxHeight, minHeight - maxHeight, 0.3f));
			}
			yield return null;
		}
		// Switching is offered only when the party has more than one member and the mission is not
		// a mech mission.
		this.SetKnightsSwitchable(MonoSingleton<ProgressionManager>.Instance.GetPartyCount() > 1 && !MechUtil.IsMechMission(MonoSingleton<CombatManager>.Instance.MissionData), false);
		yield break;
	}

	/// <summary>
	/// Sets the visibility of the switch button, arrow and reserve portrait. Switching counts as
	/// impossible with one party member or fewer, or on a mech mission. In that case, or while
	/// m_IsPowerActive is set, aValue is forced to false. a_SecondKnightForced shows the reserve
	/// portrait even when aValue is false, but only if switching is possible.
	/// </summary>
	public void SetKnightsSwitchable(bool aValue, bool a_SecondKnightForced = false)
	{
		bool switchImpossible = MonoSingleton<ProgressionManager>.Instance.GetPartyCount() <= 1 || MechUtil.IsMechMission(MonoSingleton<CombatManager>.Instance.MissionData);
		if ((aValue && switchImpossible) || this.m_IsPowerActive)
		{
			aValue = false;
		}
		this.KnightSwitchButton.SetActive(aValue);
		this.KnightSwitchArrow.SetActive(aValue);
		if (a_SecondKnightForced && !switchImpossible)
		{
			this.SecondKnightImage.gameObject.SetActive(true);
		}
		else
		{
			this.SecondKnightImage.gameObject.SetActive(!switchImpossible && aValue);
		}
		this.m_SwapButton.interactable = aValue;
		this.m_SecondKnightTweenScale.enabled = aValue;
		this.m_SecondKnightTweenColor.enabled = aValue;
	}

	/// <summary>
	/// Hides the switch controls and the reserve portrait, which also makes HasReservedKnight
	/// return false afterwards.
	/// </summary>
	public void RemoveReserveKnight()
	{
		this.SetKnightsSwitchable(false, false);
		this.KnightSwitchButton.SetActive(false);
		this.KnightSwitchArrow.SetActive(false);
		this.SecondKnightImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reports a reserve knight by whether the second portrait is active in the hierarchy, so the
	/// answer depends on SetKnightsSwitchable or RemoveReserveKnight having set that portrait.
	/// </summary>
	public bool HasReservedKnight()
	{
		bool result = false;
		if (this.SecondKnightImage != null)
		{
			result = this.SecondKnightImage.gameObject.activeInHierarchy;
		}
		return result;
	}

	/// <summary>
	/// Flashes the white overlay to full, then snaps the front fill and the FX slider to the new
	/// value behind it. The white fade-out runs alongside the slower background meter animation,
	/// and the bar is recoloured once the background animation finishes.
	/// </summary>
	protected override IEnumerator PlayProgressBarAnim(float aValue, EProgressAnim aAnimType)
	{
		yield return base.StartCoroutine(this.WhiteFlashAnim());
		this.MeterFrontground.fillAmount = aValue;
		if (MeterFXSlider != null)
		{
			MeterFXSlider.value = aValue;
		}
		base.StartCoroutine(this.FadeOutWhiteFlashAnim(aValue));
		yield return base.StartCoroutine(this.BackgroundMeterAnim(aValue, AdjustBackgroundDuration));
		this.OnPlayProgressBarAnimDone();
		yield break;
	}

	protected override IEnumerator FrontgroundMeterAnim(float aValue, float aFrontGroundDuration)
	{
		yield return base.StartCoroutine(this.MeterAnim(aValue, this.MeterFrontground, aFrontGroundDuration));
		yield break;
	}

	protected override IEnumerator BackgroundMeterAnim(float aValue, float aBackgroundDuration)
	{
		yield return base.StartCoroutine(this.MeterAnim(aValue, this.MeterBackground, aBackgroundDuration));
		yield break;
	}

	/// <summary>
	/// Recolours the bar from the current HP fraction before the base completion logic runs.
	/// </summary>
	protected override void OnPlayProgressBarAnimDone()
	{
		this.SetLifeBarColor(this.CharacterController.HP / (float)this.CharacterController.MaxHP);
		base.OnPlayProgressBarAnimDone();
	}

	/// <summary>
	/// Starts the front, background and FX meters together, each over 2 seconds toward HP/MaxHP,
	/// and sets the colour at once instead of waiting for the animations.
	/// </summary>
	private void SetHPToCurrentCharacter()
	{
		base.StartCoroutine(this.FrontgroundMeterAnim(this.CharacterController.HP / (float)this.CharacterController.MaxHP, 2f));
		base.StartCoroutine(this.BackgroundMeterAnim(this.CharacterController.HP / (float)this.CharacterController.MaxHP, 2f));
		if (MeterFXSlider != null)
		{
			base.StartCoroutine(this.MeterFXAnim(this.CharacterController.HP / (float)this.CharacterController.MaxHP, this.MeterFXSlider, 2f));
		}
		this.SetLifeBarColor(this.CharacterController.HP / (float)this.CharacterController.MaxHP);
	}

	/// <summary>
	/// Called on every HP change of the tracked knight. Each call stops the animation already
	/// running and hides the white overlay, so rapid hits restart the sequence from a clean state.
	/// </summary>
	private void OnHPChanged()
	{
		base.StopAllCoroutines();
		this.MeterWhiteFX.color = new Color(this.MeterWhiteFX.color.r, this.MeterWhiteFX.color.g, this.MeterWhiteFX.color.b, 0f);
		this.MeterWhiteFX.gameObject.SetActive(false);
		base.StartCoroutine(this.PlayProgressBarAnim(this.CharacterController.HP / (float)this.CharacterController.MaxHP, EProgressAnim.FrontgroundFirst));
	}

	/// <summary>
	/// Raises the overlay's alpha by 0.125 per fixed update; starting from 0, it reaches 1 after 8
	/// steps.
	/// </summary>
	private IEnumerator WhiteFlashAnim()
	{
		this.MeterWhiteFX.gameObject.SetActive(true);
		do
		{
			this.MeterWhiteFX.color = new Color(this.MeterWhiteFX.color.r, this.MeterWhiteFX.color.g, this.MeterWhiteFX.color.b, this.MeterWhiteFX.color.a + 0.125f);
			yield return new WaitForFixedUpdate();
		}
		while (this.MeterWhiteFX.color.a < 1f);
		yield break;
	}

	/// <summary>
	/// Lowers alpha by 0.2 per fixed update, about five steps from full. Only then does it set the
	/// overlay's fill to the new value and hide it.
	/// </summary>
	private IEnumerator FadeOutWhiteFlashAnim(float aValue)
	{
		do
		{
			this.MeterWhiteFX.color = new Color(this.MeterWhiteFX.color.r, this.MeterWhiteFX.color.g, this.MeterWhiteFX.color.b, this.MeterWhiteFX.color.a - 0.2f);
			yield return new WaitForFixedUpdate();
		}
		while (this.MeterWhiteFX.color.a > 0f);
		this.MeterWhiteFX.fillAmount = aValue;
		this.MeterWhiteFX.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Thresholds are strict: below 0.2 is red, below 0.5 is orange, anything else is green. For
	/// example, 30 of 100 HP gives 0.3, which is orange, and exactly 0.5 is green.
	/// </summary>
	private void SetLifeBarColor(float aFillAmount)
	{
		if (aFillAmount < 0.2f)
		{
			this.MeterFrontground.ChangeSprite(PROGRESSBAR_RED_SPRITENAME);
			if (this.MeterFX != null)
			{
				this.MeterFX.ChangeSprite(FXMETER_RED_SPRITENAME);
			}
		}
		else if (aFillAmount < 0.5f)
		{
			this.MeterFrontground.ChangeSprite(PROGRESSBAR_ORANGE_SPRITENAME);
			if (this.MeterFX != null)
			{
				this.MeterFX.ChangeSprite(FXMETER_ORANGE_SPRITENAME);
			}
		}
		else
		{
			this.MeterFrontground.ChangeSprite(PROGRESSBAR_GREEN_SPRITENAME);
			if (this.MeterFX != null)
			{
				this.MeterFX.ChangeSprite(FXMETER_GREEN_SPRITENAME);
			}
		}
	}

	private void OnDestroy()
	{
		if (this.CharacterController != null)
		{
			this.CharacterController.HPChanged -= new System.Action(this.OnHPChanged);
		}
	}
}
