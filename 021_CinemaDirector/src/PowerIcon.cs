/*
 * Drives one power slot in a power collection UI. SetPower binds a power, fetches its progression,
 * picks the click FX and places the XP slider. The state setters change the frame sprite, button
 * interactivity and alpha. Each frame change runs RefreshIconState, which compares the frame
 * sprite name with the configured names to decide whether the XP slider and star are visible.
 * Onboarding state can re-enable the button, block clicks or show a tutorial arrow. A selected FX
 * is taken from FXManager's pool and returned on deselect or destroy. UpdateOffsets should run
 * before SetPower, because the cached slider positions stay at zero until then.
 */
using System;
using System.Collections;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerIcon : GenericPowerIcon
{
    /// <summary>
    /// Raised by OnPowerClick with this icon, unless onboarding sub-step 3 blocks the click.
    /// </summary>
    public event Action<PowerIcon> OnPowerSelected;
    /// <summary>
    /// Raised only through NotifRemoved.
    /// </summary>
    public event Action<EPowerColor> OnPowerNotifRemoved;

    public GameObject m_MerlokIcon;
    public GameObject m_MerlokPowerBorder_On;
    public GameObject m_MerlokPowerBorder_Off;

    public ButtonIgloo PowerButton;
    public ImageIgloo PowerLevelImage;

    public TextMeshProUGUI m_PowerLevelLabel;

    /// <summary>
    /// Overwritten by SetSelectedFX with the FX object's own layer so that DisableSelectedFX can
    /// restore it before pooling.
    /// </summary>
    public int m_DefaultLayer;

    /// <summary>
    /// Local position of the selected FX under the frame for forbidden powers; other powers use (0,
    /// -100, 0).
    /// </summary>
    public Vector3 m_ForbiddenSelectedFXPos = new Vector3(0, 145, 0);
    /// <summary>
    /// Added to the cached slider position in UpdateOffsets. For example, a slider at (10, -50, 0)
    /// with the default (0, 4) gives a forbidden position of (10, -46, 0).
    /// </summary>
    public Vector2 m_ForbiddenFrameXpOffset = new Vector2(0, 4);

    public GameObject m_Star;

    /// <summary>
    /// SetIsSelected and SetIsCurrentlySelected return early when this already holds their state;
    /// the other setters reapply every time.
    /// </summary>
    public EPowerIconState m_CurrentState;

    public SliderIgloo m_XpSlider;
    public RectTransform rectTransform { get { return transform as RectTransform; } }

    /// <summary>
    /// These frame sprite names also act as state keys: RefreshIconState compares them with the
    /// current frame by string equality, so states that share a name get the same slider and star
    /// visibility.
    /// </summary>
    [SerializeField]
    protected string m_FrameSelectedSprite;
    [SerializeField]
    protected string m_FrameCurrentlySelectedSprite;
    [SerializeField]
    protected string m_FrameAvailableSelectedSprite;
    [SerializeField]
    protected string m_FrameLockedSelectedSprite;
    [SerializeField]
    protected string m_FrameEmptySpriteName;

    /// <summary>
    /// Null while no FX is borrowed; SetSelectedFX creates one only when this is null, so repeated
    /// calls don't stack effects.
    /// </summary>
    protected PlayingFX m_SelectedFX;
    protected PowerProgression m_PowerProgression;
    protected string m_PowerSpriteName = "UiStar{0}_Ui";

    /// <summary>
    /// Delay in PlayUnlockAnimation after the alpha change and before the onboarding arrow check.
    /// </summary>
    protected float m_WaitingTimeScanCelebrationFX = 3f;
    /// <summary>
    /// How long the rescan star FX plays before it goes back to the pool.
    /// </summary>
    protected float m_WaitingTimeRescanStarFX = 3f;

    /// <summary>
    /// When false, OnDestroy keeps the icon sprite reference; the getter is private, so only this
    /// class reads it.
    /// </summary>
    private bool m_AutoCleanResource = true;

    public bool AutoCleanResource
    {
        private get { return m_AutoCleanResource; }
        set { m_AutoCleanResource = value; }
    }

    /// <summary>
    /// Cached by UpdateOffsets; both remain Vector3.zero until it runs.
    /// </summary>
    private Vector3 m_FrameXpPos;
    private Vector3 m_FrameXpForbiddenPos;

    /// <summary>
    /// Takes the slider's current local position as the normal position and adds the forbidden
    /// offset. If this runs after SetPower has moved the slider for a forbidden power, the shifted
    /// position is cached as the normal one.
    /// </summary>
    public override void UpdateOffsets()
    {
        if (m_XpSlider != null)
        {
            RectTransform frameXpRect = m_XpSlider.gameObject.GetComponent<RectTransform>();
            if (frameXpRect != null)
            {
                m_FrameXpPos = frameXpRect.localPosition;
                m_FrameXpForbiddenPos = m_FrameXpPos;
                m_FrameXpForbiddenPos.x += this.m_ForbiddenFrameXpOffset.x;
                m_FrameXpForbiddenPos.y += this.m_ForbiddenFrameXpOffset.y;
            }
        }

        base.UpdateOffsets();
    }

    /// <summary>
    /// aComboUI is not passed to the base. Merlok borders are hidden here and come back only
    /// through AutoSetMerlokBorder or SetMerlokBorder.
    /// </summary>
    public override void SetPower(EPower aPower, bool aIsComboPower = false, bool aComboUI = false)
    {
        base.SetPower(aPower, aIsComboPower);
        HideAllMerlokBorder();
        UpdateProgression();
        // For NONE, the progression is cleared and the slider rotation, position and click FX keep
        // whatever the previous power left.
        if (aPower == EPower.NONE)
        {
            m_PowerProgression = null;
            return;
        }

        m_PowerProgression = ProgressionManager.PowerProgressionManager.GetProgression(Power);

        var clickFX = PowerButton.GetComponent<ClickFX>();

        if (clickFX != null)
        {
            // Forbidden powers play a separate click effect.
            clickFX.m_FXToPlay = (PowerData.m_IsForbiddenPower ? EFX.UI_FORBIDDEN_CLICK : EFX.UI_CLICK);
        }

        if (PowerData.m_IsForbiddenPower)
        {
            if (m_XpSlider != null)
            {
                RectTransform frameXpRect = m_XpSlider.gameObject.GetComponent<RectTransform>();
                if (frameXpRect != null)
                {
                    // Forbidden powers get the slider flipped 180 degrees about Z and moved to the
                    // cached forbidden position. The other branch resets both, so an icon reused
                    // for a normal power is restored.
                    frameXpRect.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
                    frameXpRect.localPosition = m_FrameXpForbiddenPos;
                }
            }
        }
        else
        {
            if (m_XpSlider != null)
            {
                RectTransform frameXpRect = m_XpSlider.gameObject.GetComponent<RectTransform>();
                if (frameXpRect != null)
                {
                    frameXpRect.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                    frameXpRect.localPosition = m_FrameXpPos;
                }
            }
        }

        // Onboarding gate, repeated in SetIsSelected and SetIsCurrentlySelected: the arrow and
        // re-enabled button apply only while PowerMastery is incomplete, the main step is past
        // DialogAvaScanVideo, the single sub-step is 2, and this icon holds the first power ready
        // to master.
        if(!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery)   &&
           MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo           &&
           MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2                                     &&
           aPower == ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster())
        {
            // Points a downward arrow at this frame, using the first camera of the power
            // collection screen.
            MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(m_Frame.transform, ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen).m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0f);
        }
    }

    /// <summary>
    /// Does nothing when the power is neither a Merlok power nor linked to one, so earlier border
    /// state stays. The border turns on only when this power, its linked Merlok power and that
    /// linked power's unlock all check out. The M icon shows only when this power is not itself the
    /// Merlok one. A Merlok power with no link gets the off border.
    /// </summary>
    public void AutoSetMerlokBorder()
    {
        if (PowerUtil.GetPowerData(Power).m_IsMerlokPower || PowerUtil.GetLinkedMerlokPower(Power) != EPower.NONE)
        {
            if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(Power) &&
                PowerUtil.GetLinkedMerlokPower(Power) != EPower.NONE && MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(PowerUtil.GetLinkedMerlokPower(Power)))
            {
                SetMerlokBorder(true, !PowerUtil.GetPowerData(Power).m_IsMerlokPower);
            }
            else
            {
                SetMerlokBorder(false);
            }
        }
    }

    /// <summary>
    /// Hides all three objects, unlike SetMerlokBorder(false), which shows the off border.
    /// </summary>
    public void HideAllMerlokBorder()
    {
        if (m_MerlokIcon != null)
            m_MerlokIcon.SetActive(false);
        if (m_MerlokPowerBorder_On != null)
            m_MerlokPowerBorder_On.SetActive(false);
        if (m_MerlokPowerBorder_Off != null)
            m_MerlokPowerBorder_Off.SetActive(false);
    }

    /// <summary>
    /// Exactly one of the On and Off borders ends up active; unassigned references are skipped.
    /// </summary>
    public void SetMerlokBorder(bool aActivate, bool aDisplayM = false)
    {
        if (m_MerlokIcon != null)
            m_MerlokIcon.SetActive(aDisplayM);
        if (m_MerlokPowerBorder_On != null)
            m_MerlokPowerBorder_On.SetActive(aActivate);
        if (m_MerlokPowerBorder_Off != null)
            m_MerlokPowerBorder_Off.SetActive(!aActivate);
    }
    /// <summary>
    /// The selected FX is detached and pooled before the base teardown. The sprite reference is
    /// released only when this icon loaded it, and the flag is cleared so the release happens once.
    /// </summary>
    protected void OnDestroy()
    {
        DisableSelectedFX();

        if (AutoCleanResource && m_Icon != null && m_Icon.sprite != null && Power != EPower.NONE && m_IsSpriteLoaded)
        {
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(SpriteResourcesManager.InstanceOrCreate.PowerIconPath(PowerUtil.GetPowerData(Power).PowerNameID));
            m_IsSpriteLoaded = false;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// During onboarding sub-step 3, clicks on any power other than the first one ready to master
    /// are ignored. Without subscribers, a click does nothing.
    /// </summary>
    public void OnPowerClick()
    {
        if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery)                  &&
                MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo        &&
                MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 3                                                  &&
                Power != ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster())
        {
            return;
        }

        if (OnPowerSelected != null)
        {
            OnPowerSelected(this);
        }
    }

    protected void NotifRemoved(EPowerColor aColor)
    {
        if (OnPowerNotifRemoved != null)
        {
            OnPowerNotifRemoved(aColor);
        }
    }

    /// <summary>
    /// Leaves the button enabled but not interactive, unless the onboarding gate re-enables it for
    /// the target power. The selected FX is not disabled here, so an effect from an earlier current
    /// selection stays.
    /// </summary>
    public void SetIsSelected()
    {
        if (m_CurrentState == EPowerIconState.SELECTED)
            return;
        m_CurrentState = EPowerIconState.SELECTED;

        SetFrameSprite(m_FrameSelectedSprite);

        PowerButton.enabled = true;
        PowerButton.interactable = false;

        SetAlphaForEverythingExceptImage(m_UnlockedAlpha);
        m_Icon.color = Color.white;

        if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery)                  &&
                MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo        &&
                MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2                                                  &&
                Power == ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster())
        {
            PowerButton.interactable = true;
        }
    }

    /// <summary>
    /// Interactivity and the selected FX are applied on every call, before the state check.
    /// Onboarding changes therefore take effect even when the icon is already current, and only the
    /// frame swap is skipped on a repeat.
    /// </summary>
    public void SetIsCurrentlySelected()
    {

        PowerButton.enabled = true;
        PowerButton.interactable = false;

        if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerMastery)                  &&
               MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.DialogAvaScanVideo        &&
               MonoSingleton<OnboardingManager>.Instance.CurrentSingleOnboardingSubStep == 2                                                  &&
               Power == ProgressionManager.PowerProgressionManager.GetFirstPowerReadyToMaster())
        {
            PowerButton.interactable = true;
        }

        // During the two arrow onboarding steps, any currently selected icon is clickable.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnPower ||
            MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower)
        {
            PowerButton.interactable = true;
        }

        SetSelectedFX();

        if (m_CurrentState == EPowerIconState.CURRENTLY_SELECTED)
            return;
        m_CurrentState = EPowerIconState.CURRENTLY_SELECTED;

        SetFrameSprite(m_FrameCurrentlySelectedSprite);
    }

    /// <summary>
    /// Borrows the effect from the UI pool, stores its layer, moves it to DEFAULT and parents it to
    /// the frame. It is then positioned for forbidden or normal powers and given the matching
    /// outline. The scale of 500 is relative to the frame; DisableSelectedFX resets it to one.
    /// </summary>
    private void SetSelectedFX()
    {
        if (m_SelectedFX == null)
        {
            m_SelectedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0f, FXManager.UI_SPECIFIC_POOL_GROUP_NAME);

            m_DefaultLayer = m_SelectedFX.gameObject.layer;
            MonoSingleton<FXManager>.Instance.ChangeLayers(m_SelectedFX.transform, LayerConstants.DEFAULT);
            m_SelectedFX.transform.SetParent(m_Frame.transform);
            m_SelectedFX.transform.localPosition = Vector3.zero;

            var powerFX = m_SelectedFX.gameObject.GetComponent<PowerChargedFX>();

            if (PowerData.m_IsForbiddenPower)
            {
                m_SelectedFX.transform.localPosition = m_ForbiddenSelectedFXPos;
            }
            else
            {
                m_SelectedFX.transform.localPosition = new Vector3(0, -100, 0);
            }

            powerFX.m_Outline.SetActive(!PowerData.m_IsForbiddenPower);
            powerFX.m_ForbiddenOutline.SetActive(PowerData.m_IsForbiddenPower);

            m_SelectedFX.transform.localScale = new Vector3(500, 500, 500);
        }
    }

    /// <summary>
    /// Undoes SetSelectedFX: restores the layer, unparents, returns the effect to the pool, resets
    /// the scale and clears the reference so a later SetSelectedFX borrows a fresh one.
    /// </summary>
    public void DisableSelectedFX()
    {
        if (m_SelectedFX != null)
        {
            MonoSingleton<FXManager>.Instance.ChangeLayers(m_SelectedFX.transform, m_DefaultLayer);

            m_SelectedFX.transform.SetParent(null);
            m_SelectedFX.AddToPool();
            m_SelectedFX.transform.localScale = Vector3.one;
            m_SelectedFX = null;
        }
    }

    /// <summary>
    /// Drops any selected FX and makes the button clickable. The available frame makes
    /// RefreshIconState show the XP slider.
    /// </summary>
    public void SetIsAvailable()
    {
        m_CurrentState = EPowerIconState.AVAILABLE;
        DisableSelectedFX();

        if (PowerButton != null)
        {
            PowerButton.enabled = true;
            PowerButton.interactable = true;
        }

        SetFrameSprite(m_FrameAvailableSelectedSprite);

        SetImageAlpha(m_UnlockedAlpha);
        SetAlphaForEverythingExceptImage(m_UnlockedAlpha);
    }

    /// <summary>
    /// The icon image always uses the locked alpha. The frame and level image use the locked alpha
    /// only until the PowerSelection onboarding step is complete, and the unlocked alpha after it.
    /// </summary>
    public void SetIsLocked()
    {
        m_CurrentState = EPowerIconState.LOCKED;
        DisableSelectedFX();

        SetFrameSprite(m_FrameLockedSelectedSprite);

        if (PowerButton != null)
        {
            PowerButton.enabled = true;
            PowerButton.interactable = true;
        }

        SetImageAlpha(m_LockedAlpha);

        if (!MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.PowerSelection))
        {
            SetAlphaForEverythingExceptImage(m_LockedAlpha);
        }
        else
        {
            SetAlphaForEverythingExceptImage(m_UnlockedAlpha);
        }
    }

    /// <summary>
    /// Needs PowerButton assigned. Hides the icon image and leaves any selected FX in place.
    /// </summary>
    public void SetIsEmpty()
    {
        m_CurrentState = EPowerIconState.EMPTY;
        SetFrameSprite(m_FrameEmptySpriteName);

        PowerButton.interactable = false;

        SetImageActive(false);
    }

    /// <summary>
    /// Shares the available frame name, so the XP slider and star logic treat it like an available
    /// icon, but the button stays non-interactive.
    /// </summary>
    public void SetIsUnlocked()
    {
        m_CurrentState = EPowerIconState.UNLOCKED;

        SetFrameSprite(m_FrameAvailableSelectedSprite);

        PowerButton.interactable = false;

        SetImageActive(true);
    }

    /// <summary>
    /// Every frame change refreshes the slider and star for the new frame name.
    /// </summary>
    public override void SetFrameSprite(string aSpriteName)
    {
        base.SetFrameSprite(aSpriteName);
        RefreshIconState(aSpriteName);
    }

    /// <summary>
    /// Re-reads progression for the current power and refreshes against the frame's current sprite
    /// name.
    /// </summary>
    public void UpdateProgression()
    {
        m_PowerProgression = ProgressionManager.PowerProgressionManager.GetProgression(Power);
        RefreshIconState(m_Frame.SpriteName);
    }

    /// <summary>
    /// Needs m_XpSlider and m_Star assigned. On the available frame, the slider shows the power's
    /// XP, or 0 without progression. The star shows on the available, currently selected or
    /// selected frames only when the power is mastered and PowerData exists. Locked and empty
    /// frames hide both.
    /// </summary>
    protected virtual void RefreshIconState(string aCurrentFrame)
    {
        if (aCurrentFrame == m_FrameAvailableSelectedSprite)
        {
            m_XpSlider.gameObject.SetActive(true);
            m_XpSlider.value = m_PowerProgression != null ? m_PowerProgression.PowerXP : 0;
        }
        else
        {
            m_XpSlider.gameObject.SetActive(false);
        }

        if (aCurrentFrame == m_FrameAvailableSelectedSprite ||
            aCurrentFrame == m_FrameCurrentlySelectedSprite ||
            aCurrentFrame == m_FrameSelectedSprite)
        {
            if (m_PowerProgression != null && m_PowerProgression.IsPowerMastered && PowerData != null)
            {
                PowerLevelImage.ChangeSprite(PowerUtil.GetStarIconLinkageByColor(PowerData));
                m_Star.SetActive(true);
            }
            else
            {
                m_Star.SetActive(false);
            }
        }
        else
        {
            m_Star.SetActive(false);
        }
    }

    /// <summary>
    /// Starts with the level image hidden and keeps it hidden when there is no progression. It is
    /// shown when the power is mastered or when aForceShowStartCount is true.
    /// </summary>
    public void DisplayPowerLevel(bool aForceShowStartCount = false)
    {
        PowerLevelImage.gameObject.SetActive(false);

        PowerProgression progression = ProgressionManager.PowerProgressionManager.GetProgression(Power);

        if (progression == null)
            return;

        if (progression.IsPowerMastered || aForceShowStartCount)
        {
            SetVisiblePowerColorImage(PowerData.PowerColor);
        }
    }

    /// <summary>
    /// Activates this object and the level image, then applies the outline material for the power's
    /// colour from PowerData.
    /// </summary>
    void SetVisiblePowerColorImage(EPowerColor aEPowerColor)
    {
        gameObject.SetActive(true);
        PowerLevelImage.gameObject.SetActive(true);
        ChangeLabelColorMaterial(PowerData.PowerColor, m_PowerLevelLabel);
    }

    /// <summary>
    /// When the colour data or the label is missing, the label's material is left unchanged.
    /// </summary>
    void ChangeLabelColorMaterial(EPowerColor aEPowerColor, TextMeshProUGUI aStarLabel)
    {
        PowerColorData powerColorData = EPowerColorMap.GetPowerColorData(aEPowerColor);
        if (powerColorData != null && aStarLabel != null)
        {
            aStarLabel.fontMaterial = MonoSingleton<FontConfigManager>.Instance.GetLocalizedMaterial(powerColorData.m_TextOutlineMaterial);
        }
    }

    /// <summary>
    /// Coroutine: shows the icon at the locked alpha for 0.5 s, then the unlocked alpha. After
    /// m_WaitingTimeScanCelebrationFX (3 s by default, so 3.5 s in all), it shows the arrow only
    /// during the arrow onboarding steps.
    /// </summary>
    public IEnumerator PlayUnlockAnimation()
    {
        SetImageActive(true);
        SetImageAlpha(m_LockedAlpha);
        yield return new WaitForSeconds(0.5f);
        SetImageAlpha(m_UnlockedAlpha);

        yield return new WaitForSeconds(m_WaitingTimeScanCelebrationFX);

        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnPower     ||
            MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnSecondPower)
        {
            MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(m_Frame.transform, ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen).m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0f);
        }
    }

    /// <summary>
    /// Coroutine: plays the rescan sound and effect, attached at the star's origin with unit scale.
    /// After m_WaitingTimeRescanStarFX, it pools the effect and refreshes progression so the star
    /// and slider show the new values.
    /// </summary>
    public IEnumerator PlayFamilyIncrementAnimation()
    {
        AudioManager.Instance.PlaySound("Rescan_Star_SFX");
        PlayingFX readyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.RESCAN_STAR, Vector3.zero, Vector3.zero, 0f, "UISpecific");
        (readyFX.gameObject.GetComponentInChildren(typeof(RescanStarEffect)) as RescanStarEffect).Activate_OnIcon();
        readyFX.transform.parent = m_Star.transform;
        readyFX.transform.localPosition = Vector3.zero;
        readyFX.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(m_WaitingTimeRescanStarFX);

        if (readyFX != null)
        {
            readyFX.AddToPool();
            readyFX = null;
        }

        UpdateProgression();
    }

    /// <summary>
    /// Changes only the alpha channel; the colour channels are kept.
    /// </summary>
    void SetPowerLevelLabelAlpha(float aAlpha)
    {
        if (PowerLevelImage != null)
            PowerLevelImage.color = new Color(PowerLevelImage.color.r, PowerLevelImage.color.g, PowerLevelImage.color.b, aAlpha);
    }

    /// <summary>
    /// The frame and the power level image share one alpha; the icon image is set separately
    /// through SetImageAlpha.
    /// </summary>
    public void SetAlphaForEverythingExceptImage(float aAlpha)
    {
        SetFrameAlpha(aAlpha);
        SetPowerLevelLabelAlpha(aAlpha);
    }

    /// <summary>
    /// NONE is the default until a state setter runs.
    /// </summary>
    public enum EPowerIconState
    {
        NONE,
        SELECTED,
        CURRENTLY_SELECTED,
        AVAILABLE,
        LOCKED,
        EMPTY,
        UNLOCKED
    }
}
