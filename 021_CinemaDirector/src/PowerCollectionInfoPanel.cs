/*
 * Runs a power detail panel in a collection screen. Selecting a power loads its preview image,
 * sets up the icon and stat bars, and chooses what to show: the stats view, a hunt panel for
 * locked powers, or a countdown view for forbidden powers whose timer is not finished. Three
 * coroutines (preview load, forbidden countdown, linked preview cycle) are kept in fields and
 * stopped whenever the power changes, so a coroutine left over from the previous power cannot
 * write to the panel. The panel owns the preview resource it currently shows and releases it
 * through UnloadCurPreview before replacing it and when it is destroyed. Mastery events from the
 * contained icon are raised again through the panel's own event.
 */
using BelmeZa;
using BelmeZa.Extension.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerCollectionInfoPanel : PowerInfoPanel
{
    /// <summary>
    /// Raised again for each mastery the contained icon reports; the handler is hooked in Start and
    /// unhooked in OnDestroy.
    /// </summary>
    public event Action<GenericPowerData, PlayingFX> OnPowerMastered;

    [Header("Power Collection")]
    public PowerCollectionInfoIcon m_PowerIcon;
    public RawImage m_PowerPreview;
    public RawImage m_NextMerlokPowerPreview;
    public ButtonIgloo m_TryItButton;
    public CanvasGroup m_StatsPanel;
    public PowerHuntPanel m_PowerHuntPanel;
    /// <summary>
    /// Seconds to wait on each image in the linked preview cycle before the next crossfade starts.
    /// </summary>
    public float m_PauseBetweenMerlokPowerPreviews = 3.0f;
    public float m_MerlokPowerPreviewFadeTransition = 1.0f;

    public GameObject m_PowerInfoPanel;
    public GameObject m_ForbiddenTimerContainer;
    public TextMeshProUGUI m_ForbiddenTimerLabel;
    public GenericPowerIcon m_ForbiddenTimerIconBG;
    public GenericPowerIcon m_ForbiddenTimerIcon;
    public SliderIgloo m_ForbiddenTimerSlider;

    /// <summary>
    /// Position in the cycle's list of unlocked linked powers; a value equal to the list count
    /// means the power's own preview comes next. ShowPowerPreview resets it to 0.
    /// </summary>
    private int m_CurrentDisplayedMerlokPreview = 0;
    /// <summary>
    /// Preview resource that this panel currently owns and must release through UnloadCurPreview.
    /// </summary>
    private RData m_CurLoadedPreview = null;
    private EPower m_CurrentPower = EPower.NONE;
    private Coroutine m_ForbiddenTimerCoroutine = null;
    private Coroutine m_ShowPowerCoroutine = null;
    private Coroutine m_MerlokPowerPreviewCoroutine = null;

    private const float UNLOCKED_ALPHA = 1.0f;
    private const float LOCKED_ALPHA = 0.5f;

    /// <summary>
    /// Kept so that SetButtons and the icon setup in SetPower apply the last interactivity state,
    /// including for powers selected after that call.
    /// </summary>
    private bool m_IsButtonInteractive = true;

    protected override void Start()
    {
        base.Start();
        m_PowerIcon.OnPowerMastered += ForwardPowerMastered;
    }

    private void ForwardPowerMastered(GenericPowerData aPowerData, PlayingFX aFX)
    {
        if (OnPowerMastered != null)
        {
            OnPowerMastered(aPowerData, aFX);
        }
    }

    private void OnDestroy()
    {
        if (m_ForbiddenTimerCoroutine != null)
        {
            StopCoroutine(m_ForbiddenTimerCoroutine);
        }
        
        // Releases the owned preview so the resource does not stay loaded after the panel is gone.
        UnloadCurPreview();

        m_PowerIcon.OnPowerMastered -= ForwardPowerMastered;
        m_PowerIcon.Destroy();
    }

    public void SetPowerInfoInteractivity(bool aIsActive)
    {
        m_IsButtonInteractive = aIsActive;

        // Turning interactivity on resets the icon and recomputes button states. Turning it off
        // only deactivates the icon; the buttons pick up the stored flag the next time SetButtons
        // runs.
        if(aIsActive)
        {
            m_PowerIcon.ResetPowerInteraction();
            SetButtons(m_CurrentPower);
        }
        else
        {
            m_PowerIcon.DeactivatePower();
        }
    }

    public override void SetPower(EPower aPower)
    {
        // Selecting the same power again returns early, so the preview is not reloaded and the
        // running coroutines continue.
        if (m_CurrentPower == aPower)
        {
            return;
        }

        m_CurrentPower = aPower;

        base.SetPower(m_CurrentPower);

        // All tracked coroutines are stopped before new ones start, so an earlier power's timer or
        // preview cycle cannot overwrite this power's UI.
        if (m_ShowPowerCoroutine != null)
        {
            StopCoroutine(m_ShowPowerCoroutine);
            m_ShowPowerCoroutine = null;
        }

        if (m_ForbiddenTimerCoroutine != null)
        {
            StopCoroutine(m_ForbiddenTimerCoroutine);
            m_ForbiddenTimerCoroutine = null;
        }

        if (m_MerlokPowerPreviewCoroutine != null)
        {
            StopCoroutine(m_MerlokPowerPreviewCoroutine);
            m_MerlokPowerPreviewCoroutine = null;
        }

        m_PowerData = PowerUtil.GetPowerData(m_CurrentPower);
        if (m_PowerData != null)
        {
            if (!string.IsNullOrEmpty(m_PowerData.TexturePreview.path))
            {
                // StopAllCoroutines also ends any untracked coroutine on this component, such as a
                // running UpdateFamilyLevel. The preview stays hidden until ShowPowerPreview
                // finishes loading.
                StopAllCoroutines();
                m_PowerPreview.gameObject.SetActive(false);
                
                m_ShowPowerCoroutine = StartCoroutine(ShowPowerPreview(m_PowerData.TexturePreview, m_PowerData));
            }

            m_PowerIcon.SetPower(m_CurrentPower, m_IsButtonInteractive);

            // This only hides the hunt panel early; the unlock check further down makes the final
            // choice between hunt panel and stats.
            if (m_PowerData.m_IsForbiddenPower || MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsForbiddenTimerCompleted(m_CurrentPower))
            {
                SetPanelHuntVisibility(false);
            }

            // The countdown is shown only while the power is forbidden and its timer has not yet
            // completed.
            bool lIsForbidden = m_PowerData.m_IsForbiddenPower && !MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsForbiddenTimerCompleted(m_CurrentPower);

            if (lIsForbidden)
            {
                SetForbiddenTimer(true);
                m_ForbiddenTimerCoroutine = StartCoroutine(UpdateForbiddenTimer(m_PowerData));
            }
            else
            {
                SetForbiddenTimer(false);
            }

            // Locked powers hide the preview and show the hunt panel, filled with this power's
            // hunt categories.
            if (!ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_CurrentPower))
            {
                m_PowerPreview.gameObject.SetActive(false);
                SetPanelHuntVisibility(true, m_PowerData);
            }
            else
            {
                SetPanelHuntVisibility(false);
            }
        }
    }

    /// <summary>
    /// Shows either the hunt panel or the stats panel together with its attribute displays and
    /// buttons, never both. The hunt description is updated only when power data is passed.
    /// </summary>
    private void SetPanelHuntVisibility(bool aActive, GenericPowerData aCurrentPowerData = null)
    {
        m_StatsPanel.gameObject.SetActive(!aActive);
        m_PowerHuntPanel.gameObject.SetActive(aActive);

        if (aCurrentPowerData != null)
        {
            m_PowerHuntPanel.SetDescriptionText(aCurrentPowerData.m_PowerHuntCategories);
        }

        m_AttackAttributesGreen.gameObject.SetActive(!aActive);
        m_DefenseAttributesGreen.gameObject.SetActive(!aActive);
        m_HealingAttributesGreen.gameObject.SetActive(!aActive);
        m_FriendButton.gameObject.SetActive(!aActive);
        m_TryItButton.gameObject.SetActive(!aActive);
    }

    public override void DisplayBar(float aMaxLevel)
    {
		// Locked powers get zeroed card amounts and a stats panel dimmed to 0.5 alpha instead of
		// drawn bars; unlocked powers get full alpha and the base bar display.
		bool lIsUnlocked = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_CurrentPower);

        if (lIsUnlocked)
        {
            m_StatsPanel.alpha = UNLOCKED_ALPHA;

            base.DisplayBar(aMaxLevel);
        }
        else
        {
            m_PowerCardAttackAmount = 0.0f;
            m_PowerCardDefenseAmount = 0.0f;
            m_PowerCardHealingAmount = 0.0f;

            m_StatsPanel.alpha = LOCKED_ALPHA;
        }
    }

	/// <summary>
	/// Meant to run through StartCoroutine. It recounts mastered powers of this power's color into
	/// the family level slot for that color, plays a star effect attached to the family icon at its
	/// local origin, waits 0.6 seconds, redraws the family level and returns the effect to its
	/// pool.
	/// </summary>
	public IEnumerator UpdateFamilyLevel(GenericPowerData aPowerData)
	{
        m_FamilyLevelByColor[(int)aPowerData.PowerColor] = PowerUtil.GetMasteredPowerCountByColor(aPowerData.PowerColor, false);

        PlayingFX readyFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.RESCAN_STAR, Vector3.zero, Vector3.zero, 3.0f, "UISpecific", -1.0f, false, false);
        readyFX.gameObject.GetComponentInChildren<RescanStarEffect>().Activate_OnFamilyIcon();
        readyFX.transform.parent = m_PowerFamilyLevelIcon.transform;
        readyFX.transform.localPosition = Vector3.zero;
        readyFX.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.6f);

        DisplayFamilyLevel(aPowerData);

        PlayingFX fx = readyFX.gameObject.GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

	protected override void DisplayKeyWord()
    {
        // For locked powers the keyword text is cleared, so no keyword shows before unlock.
        bool lIsUnlocked = false;

        lIsUnlocked = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_CurrentPower);

        if (lIsUnlocked)
        {
            base.DisplayKeyWord();
            base.DisplayAddedKeyWord();
        }
        else
        {
            m_PowerKeyWord.text = string.Empty;
        }
    }

    protected override void Update()
    {
        base.Update();
        // The icon has no update of its own here and is driven once per frame from this panel.
        m_PowerIcon.Update();
    }

    /// <summary>
    /// Counts down a fixed 180-second window from the progression's forbidden timestamp, read
    /// through UnbiasedTime, once per frame. For example, 45 seconds elapsed leaves 135, so the
    /// label shows "02:15" and the slider is 1 - 135/180 = 0.25. The label is not written once the
    /// remainder goes negative. The loop ends when 1 second or less is left and then hides the
    /// countdown.
    /// </summary>
    IEnumerator UpdateForbiddenTimer(GenericPowerData a_PowerData)
    {
        TimeSpan defaultTimeSpan = TimeSpan.FromSeconds(180.0);
        // Starting at the full window makes the loop body run at least once.
        TimeSpan timeSpan = TimeSpan.FromSeconds(180.0);

        while (timeSpan.TotalSeconds > 1.0)
        {
            timeSpan = defaultTimeSpan - (UnbiasedTime.Instance.Now() - m_CurrentPowerProgression.m_ForbiddenDateTime);
            if(timeSpan.TotalSeconds >= 0.0)
            {
                m_ForbiddenTimerLabel.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
            }
            m_ForbiddenTimerSlider.value = 1.0f - (float)(timeSpan.TotalSeconds / defaultTimeSpan.TotalSeconds);
            
            yield return 0;
        }

        SetForbiddenTimer(false);
    }

    public override void SetButtons(EPower aPower)
    {
        GenericPowerData lPowerData = PowerUtil.GetPowerData(aPower);
        bool lIsUnlocked = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower);

        bool lIsLocked = false;
        // Buttons are enabled only when the power is unlocked, is not a forbidden power with an
        // unfinished timer, and panel interactivity is on.
        lIsLocked |= lPowerData.m_IsForbiddenPower && !MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsForbiddenTimerCompleted(m_CurrentPower);
        if (!lIsLocked && lIsUnlocked && m_IsButtonInteractive)
        {
            SetButtonDisablerController(true);
        }
        else
        {
            SetButtonDisablerController(false);
        }
    }

    void SetButtonDisablerController(bool a_IsEnabled)
    {
        m_FriendButton.interactable = a_IsEnabled;
        m_TryItButton.interactable = a_IsEnabled;
    }

    /// <summary>
    /// Resets the linked cycle and unloads the old preview before loading, so at most one preview
    /// resource is owned at a time.
    /// </summary>
    private IEnumerator ShowPowerPreview(RData aPreviewTexture, GenericPowerData aData)
    {
        m_NextMerlokPowerPreview.gameObject.SetActive(false);
        m_CurrentDisplayedMerlokPreview = 0;

        UnloadCurPreview();

        yield return aPreviewTexture.Load();

        // Bars are refreshed only after the load completes, with 5 as the maximum level.
        DisplayBar(5.0f);

        // The coroutine is about to finish, so its handle is cleared and SetPower will not try to
        // stop it.
        m_ShowPowerCoroutine = null;
        m_CurLoadedPreview = aPreviewTexture;
        m_PowerPreview.texture = m_CurLoadedPreview.target as Texture2D;
        m_PowerPreview.gameObject.SetActive(true);

        // The linked preview cycle starts only for unlocked powers that have the m_IsMerlokPower
        // flag.
        if(MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aData.PowerID) && aData.m_IsMerlokPower)
        {
            m_MerlokPowerPreviewCoroutine = StartCoroutine(ShowNextLinkedPowerPreview(aData));
        }
    }

    /// <summary>
    /// Takes the linked powers that are unlocked at start, then loops without end: it waits, moves
    /// to the next entry that is still unlocked, loads its image into the second image at zero
    /// alpha and crossfades to it. With two unlocked links the order is link 0, link 1, the power's
    /// own preview, then link 0 again. With no unlocked links only the waiting repeats.
    /// </summary>
    private IEnumerator ShowNextLinkedPowerPreview(GenericPowerData aData)
    {
        List<LinkedMerlokPowers> unlockedLinkedPowers = new List<LinkedMerlokPowers>();
        for (int i = 0; i < aData.m_LinkedPowers.Length; i++)
        {
            if(MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aData.m_LinkedPowers[i].LinkedPower))
            {
                unlockedLinkedPowers.Add(aData.m_LinkedPowers[i]);
            }
        }

        while(true)
        {
            bool isUnlocked = false;

            RData textureToShow = null;

            yield return new WaitForSeconds(m_PauseBetweenMerlokPowerPreviews);

            while (!isUnlocked && unlockedLinkedPowers.Count > 0 && m_CurrentDisplayedMerlokPreview <= unlockedLinkedPowers.Count)
            {
                if(m_CurrentDisplayedMerlokPreview == unlockedLinkedPowers.Count)
                {
                    // Setting -1 here makes the increment below land on 0, so the cycle starts
                    // over after the power's own preview.
                    m_CurrentDisplayedMerlokPreview = -1;
                    isUnlocked = true;
                    textureToShow = m_PowerData.TexturePreview;
                    yield return textureToShow.Load();
                    m_NextMerlokPowerPreview.texture = textureToShow.target as Texture2D;
                    m_NextMerlokPowerPreview.gameObject.SetActive(true);
                    m_NextMerlokPowerPreview.CrossFadeAlpha(0.0f, 0.0f, true);
                }
                else if(MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(unlockedLinkedPowers[m_CurrentDisplayedMerlokPreview].LinkedPower))
                {
                    isUnlocked = true;
                    textureToShow = unlockedLinkedPowers[m_CurrentDisplayedMerlokPreview].MerlokTexturePreview;
                    yield return textureToShow.Load();
                    m_NextMerlokPowerPreview.texture = textureToShow.target as Texture2D;
                    m_NextMerlokPowerPreview.gameObject.SetActive(true);
                    m_NextMerlokPowerPreview.CrossFadeAlpha(0.0f, 0.0f, true);
                }

                m_CurrentDisplayedMerlokPreview++;
            }

            if(isUnlocked)
            {
                m_PowerPreview.CrossFadeAlpha(0.0f, m_MerlokPowerPreviewFadeTransition, false);
                m_NextMerlokPowerPreview.CrossFadeAlpha(1.0f, m_MerlokPowerPreviewFadeTransition, false);
                yield return new WaitForSeconds(m_MerlokPowerPreviewFadeTransition);

                // The previous resource is released only after the fade ends. The new texture
                // moves to the main image, which is restored to full alpha at once, and the new
                // resource becomes the owned one that the next swap or OnDestroy releases.
                UnloadCurPreview();
                m_PowerPreview.texture = m_NextMerlokPowerPreview.texture;
                m_PowerPreview.CrossFadeAlpha(1.0f, 0.0f, false);
                m_NextMerlokPowerPreview.texture = null;

                m_CurLoadedPreview = textureToShow;
            }
        }
    }

    /// <summary>
    /// A second call does nothing, because the field is cleared after releasing.
    /// </summary>
    public void UnloadCurPreview()
    {
        if (m_CurLoadedPreview != null)
        {
            Resources.UnloadAsset(m_CurLoadedPreview.target);
            m_CurLoadedPreview.Dispose();
            m_CurLoadedPreview = null;
        }
    }
    
    /// <summary>
    /// Switches between the countdown container and the info panel with its buttons, and resets the
    /// slider to 0. Turning it on sets each countdown icon to the current power only if that icon
    /// has an image; turning it off sets both to NONE.
    /// </summary>
    void SetForbiddenTimer(bool aActivate)
    {
        m_ForbiddenTimerContainer.SetActive(aActivate);
        m_PowerInfoPanel.SetActive(!aActivate);
        m_FriendButton.gameObject.SetActive(!aActivate);
        m_TryItButton.gameObject.SetActive(!aActivate);
        m_ForbiddenTimerSlider.value = 0.0f;

        if(aActivate)
        {
            if(m_ForbiddenTimerIconBG.m_Icon != null)
            {
                m_ForbiddenTimerIconBG.SetPower(m_CurrentPower, false, false);
            }
            
            if(m_ForbiddenTimerIcon.m_Icon != null)
            {
                m_ForbiddenTimerIcon.SetPower(m_CurrentPower, false, false);
            }
        }
        else
        {
            m_ForbiddenTimerIconBG.SetPower(EPower.NONE, false, false);
            m_ForbiddenTimerIcon.SetPower(EPower.NONE, false, false);
        }
    }

	/// <summary>
	/// Returns null for NONE or when no power data is found; otherwise returns the card data of the
	/// current power.
	/// </summary>
	protected override PowerCardData GetSelectedPowerCardData()
	{
        if (m_CurrentPower == EPower.NONE)
        {
            return null;
        }
        GenericPowerData lPowerData = PowerUtil.GetPowerData(m_CurrentPower);

        if (lPowerData != null)
        {
            return lPowerData.m_PowerCardData;
        }
		return null;
	}
}
