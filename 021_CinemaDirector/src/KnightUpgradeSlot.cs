/*
 * Shows one equipment slot of the upgrade screen and runs its upgrade. The screen calls Init and
 * then UpdateSlotInfo, which stores the progression entry and refreshes the level, blueprint
 * count, sprites and buttons in a fixed order. The upgrade button is enabled only when blueprints,
 * memory bits and a full progress meter all suffice; the meter's finished event turns the meter
 * green and plays effects. A click selects the slot for the screen, starts the upgrade through the
 * progression manager and, on the completion event, reloads this slot's data. Handlers are removed
 * before each subscription so that repeated refreshes do not stack them.
 */
using UnityEngine;
using BelmeZa;
using System;
using TMPro;
using UnityEngine.UI;

public class KnightUpgradeSlot : UnityBehaviour
{
    /// <summary>
    /// Raised with this slot's progression entry on a click or an upgrade; the screen uses it to
    /// update the stat panel.
    /// </summary>
    public event Action<KnightEquipmentProgressionData> OnSlotSelected;

    // ================================================================
    // Knight Upgrade Journey Related Fields
    // ================================================================
    public GameObject m_BlueprintParent;
    public TextMeshProUGUI m_BlueprintLabel;
    public ImageIgloo m_BluePrintIcon;
    public TextMeshProUGUI UpgradeCostLabel;

    public ButtonIgloo UpgradeButton;
    public ButtonIgloo m_UpgradeButton_MissBlueprints;
    public ButtonIgloo ItemSelectionButton;
    public ImageIgloo ItemImage;
    public LinkImageIgloo m_BuildBluePrintIcon;
    public LinkImageIgloo m_LootIcon;
    public GameObject TutorialSlotDisabledDisplay;
    public GameObject Completed;

    public KnightUpgradeSlotMeter m_UpgradeMeter;
    public ParticleSystem m_UpgradeIconFX;
    public GameObject m_UpgradeLevelFX;
    public GameObject m_UpgradeButtonPixelsFX;
    public TextMeshProUGUI m_UpgradeLevelLabel;
    public Animator m_Animator;
    public Animator m_UpgradeBarAnimator;

    // ================================================================
    // Data Fields
    // ================================================================
    private KnightEquipmentProgressionManager mProgressionManager;
    private InventoryManager mInventoryManager;
    /// <summary>
    /// Entry held by the progression data; UpdateBlueprintDisplay writes the next-level blueprint
    /// count into it.
    /// </summary>
    private KnightEquipmentProgressionData mSlotProgression;
    private EKnightType mKnightType;
    private EBlueprintEquipmentSlotType mSlotType;
    private string m_EquipmentSriteName;
    private bool m_IsMechUpgrade;

    /// <summary>
    /// Sprite suffixes indexed by tier 0 to 5; UpdateIconDisplay clamps the slot level so the index
    /// stays in range.
    /// </summary>
    private readonly string[] EQUIPMENT_SPRITE_CODE_BY_TIER = { "05","15", "30", "50", "74", "100" };
    /// <summary>
    /// Alpha given to the cost label when the upgrade requirements are not met.
    /// </summary>
    public float m_OpacityFactorAreRequirementFulfilled = 0.35f;

    // ================================================================
    // Initialization
    // ================================================================
    public void Init(KnightEquipmentProgressionManager aProgressionManager,
                    InventoryManager aInventoryManager,
                    EKnightType aKnightType,
                    EBlueprintEquipmentSlotType aSlotType, string aEquipmentSpriteName, bool aIsMechUpgrade)
    {
        mProgressionManager = aProgressionManager;
        mInventoryManager = aInventoryManager;
        mKnightType = aKnightType;
        mSlotType = aSlotType;
        m_EquipmentSriteName = aEquipmentSpriteName;
        m_IsMechUpgrade = aIsMechUpgrade;
    }

    public void UpdateSlotInfo(KnightEquipmentProgressionData aSlotProgression, bool aQuietImmediateUpdate = false)
    {
        mSlotProgression = aSlotProgression;

        // Order matters: the level and meter take the new entry first, and UpdateButtonDisplay
        // reads the meter's fill amount last.
        UpdateUpgradeLevel(aSlotProgression, aQuietImmediateUpdate);
        UpdateBlueprintDisplay();
        UpdateBuildViewDisplay();
        UpdateIconDisplay();
        UpdateButtonDisplay();
    }

    void UpdateUpgradeLevel(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        string levelStr = aProgressionData.Level.ToString();
        
        if(m_UpgradeLevelFX != null)
        {
            // Compared with the label before it is overwritten below, so the effect plays only on
            // a real level change outside quiet updates, for example when the label shows 2 and
            // the new level is 3.
            if(levelStr != m_UpgradeLevelLabel.text && !aQuietImmediateUpdate)
            {
               m_UpgradeLevelFX.SetActive(true);
            }
            else
            {
                m_UpgradeLevelFX.SetActive(false);
            }
        }

        m_UpgradeLevelLabel.text = aProgressionData.Level.ToString();
        m_UpgradeMeter.UpdateProgressionDisplay(aProgressionData, aQuietImmediateUpdate, mInventoryManager, mKnightType, mSlotType, m_BlueprintLabel, mSlotProgression.HasReachMaximumLevel());
    }

    void UpdateBlueprintDisplay()
    {
        // The out argument writes straight into the stored entry's BlueprintCount; a negative
        // result hides the blueprint group.
        mProgressionManager.GetNextLevelProgressionInfoForSlot(mSlotType, mKnightType, out mSlotProgression.BlueprintCount);

        if (mSlotProgression.BlueprintCount >= 0)
        {
            m_BlueprintParent.SetActive(true);
        }
        else
        {
            m_BlueprintParent.SetActive(false);
        }    
    }

    void UpdateBuildViewDisplay()
    {
        // Removing and then adding keeps exactly one subscription per handler, even though every
        // UpdateSlotInfo call passes through here.
        mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
        mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
        m_UpgradeMeter.OnProgressBarFinished -= OnProgressBarFinished;
        m_UpgradeMeter.OnProgressBarFinished += OnProgressBarFinished;
    }

    void OnProgressBarFinished(float progress)
    {
        // Only a full bar refreshes the buttons and turns the meter green; the click effect, sound
        // and pixel effect also need enough memory bits for the next level.
        if (progress >= 1)
        {
            UpdateButtonDisplay();
            m_UpgradeBarAnimator.SetTrigger("Complete");

            // shake button
            int memoryBitAmount = mInventoryManager.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
            bool currencyReq = memoryBitAmount >= mSlotProgression.NextLevelCurrencyCost;
            m_UpgradeMeter.ProgressBar.ChangeSprite("UiMeterGreen_Ui");

            if (currencyReq)
            {
                FXManager.Instance.PlayFX(EFX.UI_CLICK, UpgradeButton.transform.position, Vector3.zero, 0f, FXManager.GENERIC_POOL_GROUP_NAME);
                BelmeZa.AudioManager.Instance.PlaySound("GemCrafting_SFX");
                m_Animator.SetBool("State", true);
                m_UpgradeButtonPixelsFX.SetActive(true);
            }

        }
    }
    
    void UpdateIconDisplay()
    {
        int slotLevel = mSlotProgression.Level;
		int tierIndex = slotLevel;
        // index de sprite 4 active les piste (donc dernier index utilisable => 3), index de sprite 6 pour Miroir
        // ne correspond pas au index des niveaux de progression (donc dernier niveau progression => 7) 
        // On cherche alors la meilleure image basé sur le niveau du slot
		
		if (m_IsMechUpgrade)		
		    tierIndex = Math.Min(tierIndex, 3);
		else
		    tierIndex = Math.Min(tierIndex, 5);
		
        // Needed for ClayMech
        if (mKnightType == 0 && tierIndex == 1)
        {
            // Knight type 0 at tier 1 falls back to the tier 0 sprite.
            tierIndex -= 1;
        }

        // Builds Ui, the equipment name, the tier suffix and _Ui; a non-mech slot at level 7
        // clamps to tier 5 and suffix 100, and a mech slot at level 7 clamps to tier 3 and suffix
        // 50.
        string spriteName = "Ui" + m_EquipmentSriteName + EQUIPMENT_SPRITE_CODE_BY_TIER[tierIndex] + "_Ui";

        ItemImage.ChangeSprite(spriteName);
        string bpSpriteName;

        // Mech blueprint icon names omit the _Ui suffix.
        if(m_IsMechUpgrade)
            bpSpriteName = string.Format("UiIconBluePrint{0}", m_EquipmentSriteName);
        else
            bpSpriteName = string.Format("UiIconBluePrint{0}_Ui", m_EquipmentSriteName);

        m_BluePrintIcon.ChangeSprite(bpSpriteName);
    }

    void UpdateButtonDisplay()
    {
        // Resets every element to the upgradable default before the checks below narrow it down.
        UpgradeButton.gameObject.SetActive(true);
        m_UpgradeButton_MissBlueprints.gameObject.SetActive(false);
        UpgradeCostLabel.gameObject.SetActive(true);
        m_BuildBluePrintIcon.gameObject.SetActive(true);

        m_UpgradeMeter.ResetUpgradeForMeter(mSlotProgression, mInventoryManager);

        Completed.SetActive(false);
        m_UpgradeMeter.ProgressBar.ChangeSprite("UiMeterYellow_Ui");

        // slot is unlocked
        if (mSlotProgression != null)
        {
            if (!mSlotProgression.HasReachMaximumLevel())
            {
                // blueprint management
                int blueprintCount = mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(mKnightType, mSlotType);
                // With 3 blueprints against a cost of 4 this check fails, which disables upgrading
                // and shows the missing-blueprints button.
                bool blueprintReq = blueprintCount >= mSlotProgression.NextLevelBlueprintCost;
                // memory bits management
                int memoryBitAmount = mInventoryManager.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
                bool currencyReq = memoryBitAmount >= mSlotProgression.NextLevelCurrencyCost;

                // The meter must also be full; OnProgressBarFinished calls back into this method
                // once it fills.
                bool progressBarReq = m_UpgradeMeter.ProgressBar.fillAmount >= 1;

                bool upgradeEnabled = blueprintReq && currencyReq && progressBarReq;

                UpgradeCostLabel.text = mSlotProgression.NextLevelCurrencyCost.ToString();
                UpgradeButton.interactable = true;
                UpgradeButton.interactable = upgradeEnabled;
                m_Animator.SetBool("State", progressBarReq);
                string spriteName = progressBarReq ? "UiMeterGreen_Ui" : "UiMeterYellow_Ui";
                m_UpgradeMeter.ProgressBar.ChangeSprite(spriteName) ;
                SetAlphaLabel(UpgradeCostLabel, upgradeEnabled);
                m_UpgradeButtonPixelsFX.SetActive(upgradeEnabled);

                if (!blueprintReq)
                {
                    m_UpgradeButton_MissBlueprints.gameObject.SetActive(true);
                }
            }
            else
            {                
                // At maximum level the slot shows as completed, with the button disabled and the
                // cost label and blueprint icon hidden.
                m_Animator.SetBool("State", true);
                m_UpgradeMeter.ProgressBar.ChangeSprite("UiMeterGreen_Ui");
                Completed.SetActive(true);
                UpgradeButton.interactable = false;
                UpgradeCostLabel.gameObject.SetActive(false);
                m_BuildBluePrintIcon.gameObject.SetActive(false);
                m_UpgradeMeter.FinishUpgradeForMeter(mSlotProgression, mInventoryManager);
            }           
        }

        // During mech onboarding up to UpgradeLvl02, only the weapon slot can be used.
        if(m_IsMechUpgrade && mSlotType != EBlueprintEquipmentSlotType.Weapon && OnboardingManager.Instance.CurrentOnboardingStep <= EOnboardingStep.UpgradeLvl02)
        {
            UpgradeButton.interactable = false;
            m_UpgradeButton_MissBlueprints.interactable = false;
        }
    }

    #region Button Handling

    public void OnBuildFailClick()
    {
        // The missing-blueprint popup is shown once the shop is unlocked, and the plain blueprint
        // popup before that.
        if (OnboardingManager.Instance.IsShopUnlocked)
        {
            ScreenManager.Instance.ShowScreen(EScreenMap.GetValue(EScreen.BlueprintMissingPopup).m_Screen);
        }
        else
        {
            ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.BlueprintPopup].m_Screen);
        }
    }

    public void OnUpgradeClick()
    {
        // The same slot serves both the knight and the mech screen, so the lookup falls back to
        // the mech screen when the knight screen is not found.
        KnightUpgradeScreen knightUpgradeScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.KnightUpgradeScreen].m_Screen) as KnightUpgradeScreen;

        if (knightUpgradeScreen == null)
            knightUpgradeScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MechUpgradeScreen].m_Screen) as KnightUpgradeScreen;

        // Clicks during the half-second lock after an upgrade are ignored.
        if (knightUpgradeScreen.m_EquipmentUpgradeGoingOn)
            return;

        // Selecting first makes the screen store this slot's entry before the upgrade changes the
        // wallet and the progression.
        Select();

        StartEquipmentUpgrade(true);

        if (m_IsMechUpgrade)
        {
            AnalyticsManager.EconomyAnalytics.m_TotalMechBlueprintSpent += 1;
            AnalyticsManager.ScreenAnalytics.OnMechUpgradeBought((int)mKnightType);
        }
        else
        {
            AnalyticsManager.EconomyAnalytics.m_TotalKnightBlueprintSpent += 1;
            AnalyticsManager.ScreenAnalytics.OnKnightUpgradeBought((int)mKnightType);
        }

        // Finishing the tutorial upgrade advances onboarding by five steps in a row.
        if(OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.UpgradeLvl01)
        {
            OnboardingManager.Instance.HideTutorialArrow();
            OnboardingManager.Instance.CompleteCurrentStep();
            OnboardingManager.Instance.CompleteCurrentStep();
            OnboardingManager.Instance.CompleteCurrentStep();
            OnboardingManager.Instance.CompleteCurrentStep();
            OnboardingManager.Instance.CompleteCurrentStep();
        }
    }

    public void OnSelectedClick()
    {
        Select();
    }

    void SetAlphaLabel(TextMeshProUGUI aLabel, bool aAreRequirementFulfilled)
    {
        // Met requirements give white at full opacity; unmet requirements give red at the
        // configured alpha.
        float textAlpha = aAreRequirementFulfilled ? 1 : m_OpacityFactorAreRequirementFulfilled;
        Color textColor = aAreRequirementFulfilled ? Color.white : Color.red;
        aLabel.color = new Color(textColor.r, textColor.g, textColor.b, textAlpha);
    }

    void Select()
    {
        if (OnSlotSelected != null)
            OnSlotSelected(mSlotProgression);
    }

    void StartEquipmentUpgrade(bool aQuietUpgrade = false)
    {
        // The meter is reset for every upgrade except the one made from level MaxLevel - 1.
        if (mSlotProgression.Level != mSlotProgression.MaxLevel - 1)
        {
            m_UpgradeMeter.ResetMeter(mSlotProgression, mInventoryManager);
        }


        // The completion handler stays subscribed only when UpgradeEquipment returns true.
        if (mProgressionManager.UpgradeEquipment(mSlotType, mKnightType))
        {
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
            mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
        }
        else
        {
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
        }
    }

    void OnUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgression,
        bool aFullEquipmentUpgrade)
    {
        // Completion events for other slots or knights are ignored; a matching one reloads the
        // entry from the manager and unsubscribes, so the handler runs once per upgrade.
        if (aSlotType == mSlotType && aKnightType == mKnightType)
        {
            UpdateSlotInfo(mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType));

            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;

            if (m_UpgradeIconFX != null)
            {
                // Stop then Play restarts the icon effect even if it is still playing.
                m_UpgradeIconFX.Stop();
                m_UpgradeIconFX.Play();
            }
        }
    }

    #endregion

    protected void OnDestroy()
    {
        // Unsubscribes from the manager and the meter so that a destroyed slot receives no further
        // events.
        mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
        m_UpgradeMeter.OnProgressBarFinished -= OnProgressBarFinished;
        mSlotProgression = null;

        base.OnDestroy();
    }
}
