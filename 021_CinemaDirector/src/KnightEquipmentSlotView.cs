/*
 * One knight equipment slot in the upgrade UI: it shows the equipment sprite for the current tier,
 * the blueprint requirement, and the improve, upgrade, confirm or completed state that applies.
 * Init must run before UpdateSlotInfo, which stores the progression data and refreshes the
 * progression, blueprint, build, icon and button displays in that order. Upgrade and confirm
 * clicks raise OnSlotSelected and ask the progression manager to upgrade. Blueprint-paid upgrades
 * subscribe to the manager's ready and complete events, which refresh the slot for the matching
 * slot and knight. Each frame the tutorial blocker overlay is re-evaluated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using BelmeZa;

public class KnightEquipmentSlotView : UnityBehaviour
{
	/// <summary>
	/// Raised with this slot's stored progression data when the player selects, upgrades or
	/// confirms.
	/// </summary>
	public event Action<KnightEquipmentProgressionData> OnSlotSelected;

	// UNITY REFERENCES
	public KnightEquipmentBlueprintView BlueprintView;

	public TextMeshProUGUI ImproveCostLabel;
	public TextMeshProUGUI UpgradeCostLabel;
	public ButtonIgloo ImproveButton;
	public ButtonIgloo ConfirmButton;
	public ButtonIgloo UpgradeButton;
	public ButtonIgloo m_UpgradeButton_MissBlueprints;
	public ButtonIgloo ItemSelectionButton;
	public ImageIgloo ItemImage;
	public ImageIgloo m_BluePrintIcon;
	public LinkImageIgloo m_BuildBluePrintIcon;
	public LinkImageIgloo m_LootIcon;  
	public ImageIgloo LockIcon;
	public KnightEquipmentBuildView BuildView;
	
	public GameObject TutorialSlotDisabledDisplay;
	public List<ETutorialStep> FromTutorialStepToDisplay;
	
	public GameObject Completed;

    // PRIVATE REFERENCES
    private KnightEquipmentSlotProgressionView mSlotProgressionView;
    private KnightEquipmentProgressionManager mProgressionManager;
	private InventoryManager mInventoryManager;
	private KnightEquipmentProgressionData mSlotProgression;
	private EKnightType mKnightType;
	private EBlueprintEquipmentSlotType mSlotType;
	private string m_EquipmentSriteName;
	
	/// <summary>
	/// Sprite code per displayed tier, so the tier used in UpdateIconDisplay must stay within
	/// indices 0 to 5.
	/// </summary>
	private readonly string[] EQUIPMENT_SPRITE_CODE_BY_TIER = new string[6]{ "05", "15", "30", "50", "74", "75" };

	/// <summary>
	/// Alpha given to a cost label when its button's requirements are not met; fulfilled labels get
	/// alpha 1.
	/// </summary>
	public float m_OpacityFactorAreRequirementFulfilled = 0.35f;

	/// <summary>
	/// Makes both buttons interactable, shows the loot and build blueprint icons, hides them the
	/// next frame, shows them again a frame later, then restores each button's previous
	/// interactable state.
	/// </summary>
	private IEnumerator WaitOneFrame()
	{
		bool isImproveInteractable = ImproveButton.interactable;
		ImproveButton.interactable = true;

		bool isUpgradeInteractable = UpgradeButton.interactable;
		UpgradeButton.interactable = true;

		m_LootIcon.gameObject.SetActive(true);
		m_BuildBluePrintIcon.gameObject.SetActive(true);
		yield return null;

		m_LootIcon.gameObject.SetActive(false);
		m_BuildBluePrintIcon.gameObject.SetActive(false);
		yield return null;

		m_LootIcon.gameObject.SetActive(true);
		m_BuildBluePrintIcon.gameObject.SetActive(true);

		ImproveButton.interactable = isImproveInteractable;
		UpgradeButton.interactable = isUpgradeInteractable;
	}

    /// <summary>
    /// Caches the dependencies and identity of this slot; the progression view is taken from the
    /// same GameObject, so that component must exist before UpdateSlotInfo runs.
    /// </summary>
    public void Init(KnightEquipmentProgressionManager aProgressionManager, InventoryManager aInventoryManager, EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType, string aEquipmentSpriteName)
    {
		mSlotProgressionView = GetComponent<KnightEquipmentSlotProgressionView>();
		mProgressionManager = aProgressionManager;
		mInventoryManager = aInventoryManager;
		mKnightType = aKnightType;
		mSlotType = aSlotType;
		m_EquipmentSriteName = aEquipmentSpriteName;
    }
	
	private void ValidateTutorialBlockerDisplay()
	{
		if (MonoSingleton<TutorialManager>.IsInstantiated && MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
		{
			ETutorialStep currentSubStep = MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep();
			ETutorialStep currentSingleSubStep = MonoSingleton<TutorialManager>.Instance.GetCurrentSingleSubStep();
			// The blocker shows while the main step or single main step is in
			// FromTutorialStepToDisplay, except on the back-button and switch-to-Macy sub-steps;
			// the single-tutorial branch also requires that the Macy equipment upgrade single step
			// is not completed.
			bool requireColliderEnabled =(FromTutorialStepToDisplay.Contains(MonoSingleton<TutorialManager>.Instance.GetCurrentMainStep()) && currentSubStep != ETutorialStep.EquipmentUpgradeBackButton && currentSubStep != ETutorialStep.EquipmentSwitchKnightToMacy && currentSubStep != ETutorialStep.MacyUpgradeBackButton) || 
				(FromTutorialStepToDisplay.Contains(MonoSingleton<TutorialManager>.Instance.GetCurrentSingleMainStep()) && currentSingleSubStep != ETutorialStep.EquipmentUpgradeBackButton && currentSingleSubStep != ETutorialStep.EquipmentSwitchKnightToMacy && currentSingleSubStep != ETutorialStep.MacyUpgradeBackButton && !MonoSingleton<TutorialManager>.Instance.CompletedSingleTutorialStep.Contains(ETutorialStep.MacyEquipmentUpgradeSingleTuto));	
				
			TutorialSlotDisabledDisplay.SetActive(requireColliderEnabled);
		
			// When not blocked, and outside the switch-to-Macy sub-step, the buttons are rebuilt
			// every frame, which rereads the wallet balance.
			if (!requireColliderEnabled && currentSubStep != ETutorialStep.EquipmentSwitchKnightToMacy && currentSingleSubStep != ETutorialStep.EquipmentSwitchKnightToMacy)
			{
				UpdateButtonDisplay();
			}
		}
	}
    
	/// <summary>
	/// The quiet flag only reaches the progression view. Order matters: UpdateBlueprintDisplay
	/// writes the required blueprint count into the stored data, and UpdateButtonDisplay later
	/// compares the inventory against that count.
	/// </summary>
	public void UpdateSlotInfo(KnightEquipmentProgressionData aSlotProgression, bool aQuietImmediateUpdate = false)
	{
		mSlotProgression = aSlotProgression;
        
		mSlotProgressionView.UpdateDisplay(aSlotProgression, aQuietImmediateUpdate);
		
        UpdateBlueprintDisplay();
		UpdateBuildViewDisplay();
        UpdateIconDisplay();
        UpdateButtonDisplay();
	}
	
	public void OnBuildFailClick()
	{
        // Opens the blueprint popup, passing true and this knight's sprite name as screen
        // arguments.
        ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.BlueprintPopup].m_Screen, new object[]{true, (EKnightMap.Value[mKnightType].target as KnightData).m_KnightSpriteName});
	}
	
	public void OnUpgradeClick()
	{
		// Clicks are ignored while a tutorial is active and its current sub-step data has not
		// finished loading.
		if(MonoSingleton<TutorialManager>.Instance.IsTutorialActive && !MonoSingleton<TutorialManager>.Instance.GetCurrentTutorielStepScript().CurrentSubStepData.IsLoaded)
		{
			return;
		}
		
		// Listeners receive the progression object held before the upgrade, since
		// StartEquipmentUpgrade may replace it through UpdateSlotInfo.
		Select();
    	StartEquipmentUpgrade();
		AnalyticsManager.ScreenAnalytics.OnKnightUpgradeBought((int)mKnightType);
	}
	
	public void OnConfirmClick()
	{
		Select();
    	// Upgrades with a quiet display refresh, then tells the manager to pick up the finished
    	// equipment for this slot and knight.
    	StartEquipmentUpgrade(true);
        mProgressionManager.PickupUpgradedEquipment(mSlotType, mKnightType);    
		AnalyticsManager.ScreenAnalytics.OnKnightUpgradeBought((int)mKnightType);
	}
	
	public void OnSelectedClick()
	{
		Select();
	}
	
	private void Select()
	{
		if (OnSlotSelected != null)
        {
            OnSlotSelected(mSlotProgression);
        }
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public EBlueprintEquipmentSlotType GetSlotType()
	{
		return mSlotType;
	}

	private void StartEquipmentUpgrade(bool aQuietUpgrade = false)
	{
		// Captured before UpgradeEquipment, because the manager may change the stored data during
		// the upgrade.
		bool checkBluePrint = mSlotProgression.BlueprintCostPaidForNextTier;
		
		if (mProgressionManager.UpgradeEquipment(mSlotType, mKnightType))
		{
			// With blueprints already paid, the slot waits for the manager's ready and complete
			// events; otherwise it refreshes at once with the manager's new progression.
			if(checkBluePrint)
			{
				mProgressionManager.OnKnightEquipmentUpgradeReady += OnUpgradeReadyToPickup;
				mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
			}
			else
			{
				UpdateSlotInfo(mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType), aQuietUpgrade);
			}
						
			// Shown only for a blueprint-paid upgrade whose timer has a positive duration; in that
			// case no refresh happened, so the timer read is on the previously stored object.
			if (mSlotProgression.UpgradeTimer.Duration > TimeSpan.Zero && checkBluePrint)
			{
				Hide();
				BuildView.Show(mSlotProgression);
			}
		}
		else
		{
			// A refused upgrade detaches both handlers.
			mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
			mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
		}
					
	}

	private void UpdateBlueprintDisplay()
	{	
		// The out argument writes the next level's blueprint requirement straight into the stored
		// progression data; a requirement of 0 hides the blueprint view.
		mProgressionManager.GetNextLevelProgressionInfoForSlot(mSlotType, mKnightType, out mSlotProgression.BlueprintCount);
		
		if (mSlotProgression.BlueprintCount > 0)
		{
			BlueprintView.Show();
			// Shows the blueprints owned for this knight and slot against the required count.
			BlueprintView.UpdateBlueprintDisplay(mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(mKnightType, mSlotType), mSlotProgression.BlueprintCount);
		}
		else
		{
			BlueprintView.Hide();
		}
	}
    
	private void UpdateBuildViewDisplay()
	{
		// A running upgrade hides the slot behind the build view; a collectable one keeps the slot
		// visible and hides the build view. Removing each handler before adding it stops repeated
		// refreshes from stacking another subscription each time.
		if (mSlotProgression.UpgradeTimer.Ongoing)
		{
			Hide();
			BuildView.Show(mSlotProgression);

			mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
			mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;

			mProgressionManager.OnKnightEquipmentUpgradeReady += OnUpgradeReadyToPickup;
			mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
		}
		else if (mSlotProgression.IsUpgradeReadyToCollect)
		{
			BuildView.Hide();

			mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
			mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;

			mProgressionManager.OnKnightEquipmentUpgradeReady += OnUpgradeReadyToPickup;
			mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
		}
		else
		{
			// Idle: the slot is visible and the build view hidden.
			Show();
			BuildView.Hide();
		}
	}

    private void UpdateIconDisplay()
	{
		// The icon index follows the level, as on KnightUpgradeSlot.
		int equipmentTier = mSlotProgression.Level;

		// A collectable upgrade already shows the next tier: level 2 ready to collect gives tier
		// 3, the sprite code at index 3.
		if (mSlotProgression.IsUpgradeReadyToCollect)
		{
			equipmentTier++;
		}
		
		int equipmentImageTier = equipmentTier;
		
		// First tier of knight type 0 is hidden, as on KnightUpgradeSlot
		if((int)mKnightType == 0 && equipmentImageTier == 1)
		{
			equipmentImageTier--;
		}

		// Example: sprite name Helm at tier 2 builds UiHelm30_Ui.
		string spriteName = "Ui" + m_EquipmentSriteName + EQUIPMENT_SPRITE_CODE_BY_TIER[equipmentImageTier] + "_Ui";
		ItemImage.ChangeSprite(spriteName);

		// The lock icon marks an upgrade waiting to be collected.
		LockIcon.gameObject.SetActive(mSlotProgression.IsUpgradeReadyToCollect);

		string strBluePrintIcon = string.Format("UiIconBluePrint{0}_Ui", m_EquipmentSriteName);

		m_BluePrintIcon.ChangeSprite(strBluePrintIcon);
		m_BuildBluePrintIcon.ChangeSprite(strBluePrintIcon);
	}
    
	private void UpdateButtonDisplay()
	{
		// Every button and the completed marker start hidden, and the branch for the current state
		// switches its own pieces back on; null progression data leaves all of them hidden.
		ImproveButton.gameObject.SetActive(false);
		ConfirmButton.gameObject.SetActive(false);
		UpgradeButton.gameObject.SetActive(false);
		m_UpgradeButton_MissBlueprints.gameObject.SetActive(false);
		
        Completed.SetActive(false);
		
		if (mSlotProgression != null)
        {
			if (!mSlotProgression.HasReachMaximumLevel())
			{
				// If upgrade is not ongoing
				if (!mSlotProgression.UpgradeTimer.Ongoing)
				{
                    // The MemoryBit balance is the only currency compared with the next level's
                    // cost.
                    int coins = mInventoryManager.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
					
					bool isAffordable = coins >= mSlotProgression.NextLevelCurrencyCost;

					// Priority: a collectable upgrade shows Confirm; no blueprint cost or
					// blueprints already paid shows a currency-only button; anything else shows
					// Upgrade with a blueprint check.
					if (mSlotProgression.IsUpgradeReadyToCollect)
					{
						ConfirmButton.gameObject.SetActive(true);
					}
					else if (mSlotProgression.NextLevelBlueprintCost == 0 || mSlotProgression.BlueprintCostPaidForNextTier)
					{
						// No blueprint cost uses the Improve button and label; blueprints already
						// paid use the Upgrade pair.
						ButtonIgloo moneyButton = mSlotProgression.NextLevelBlueprintCost == 0 ? ImproveButton : UpgradeButton;
						TextMeshProUGUI moneyCostLabel = mSlotProgression.NextLevelBlueprintCost == 0 ? this.ImproveCostLabel : UpgradeCostLabel;

						moneyButton.gameObject.SetActive(true);
						moneyCostLabel.text = mSlotProgression.NextLevelCurrencyCost.ToString();
						moneyButton.interactable = true;
						moneyButton.interactable = isAffordable;
						
						SetAlphaLabel(moneyCostLabel, isAffordable);

						// Outside an active tutorial any ButtonDisablerController on the chosen
						// button is turned off; during a tutorial it is left as it is.
						if(MonoSingleton<TutorialManager>.IsInstantiated && !MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
						{
							ButtonDisablerController buttonDisablerController = moneyButton.GetComponent<ButtonDisablerController>();
							if (buttonDisablerController != null)
							{
								buttonDisablerController.enabled = false;
							}
						}
					}
					else
					{
						UpgradeButton.gameObject.SetActive(true);
						UpgradeCostLabel.text = mSlotProgression.NextLevelCurrencyCost.ToString();
						
						// Requires both enough owned blueprints for the count set by
						// UpdateBlueprintDisplay and enough MemoryBit. Example: owning 3 of 5
						// blueprints fails even with enough coins, and the missing-blueprints
						// button appears.
						bool areRequirementFulfilled =
						        mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(mKnightType, mSlotType) >= mSlotProgression.BlueprintCount
						        && isAffordable;
						
						UpgradeButton.interactable = true;
						UpgradeButton.interactable = areRequirementFulfilled;
						
						if (!areRequirementFulfilled)
						{
							m_UpgradeButton_MissBlueprints.gameObject.SetActive(true);
						}
						
						SetAlphaLabel(UpgradeCostLabel, areRequirementFulfilled);
					}
				}
			}
			else
			{
                // At maximum level only the completed marker is shown.
                Completed.SetActive(true);
            }
        }
    }
	
	private void SetAlphaLabel(TextMeshProUGUI aLabel, bool aAreRequirementFulfilled)
	{
		// Keeps the label's RGB and replaces only alpha: 1 when fulfilled, otherwise
		// m_OpacityFactorAreRequirementFulfilled, 0.35 by default.
		float newAlpha = aAreRequirementFulfilled ? 1 : m_OpacityFactorAreRequirementFulfilled;
		
		Color newColor = new Color(aLabel.color.r, aLabel.color.g, aLabel.color.b, newAlpha);
		
		aLabel.color = newColor;
	}
    
    private void OnUpgradeReadyToPickup(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgression)
    {
        // The handler reacts only to its own slot and knight. It removes just the ready handler,
        // so the complete handler stays attached.
        if (aSlotType == mSlotType && aKnightType == mKnightType)
        {
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            UpdateSlotInfo(mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType));
            UpdateIconDisplay();
            Show();
            BuildView.Hide();
        }
    }

    private void OnUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgression, bool aFullEquipmentUpgrade)
    {
        if (aSlotType == mSlotType && aKnightType == mKnightType)
        {
            // Refreshes from the manager, detaches both handlers and returns from the build view
            // to the slot.
            UpdateSlotInfo(mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType));
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
            Show();
            BuildView.Hide();

			// A level equal to the current tier's minimum level means the upgrade entered a new
			// tier, so the effect plays and the blueprint-paid flag is cleared, making the next
			// tier ask for blueprints again.
			if (mSlotProgression.CurrentTierMinLevel == mSlotProgression.Level)
			{
				mSlotProgressionView.PlayUpgradeEffect();
				mSlotProgression.BlueprintCostPaidForNextTier = false;	
			}						
        }
    }
	
	private void Update()
	{
		// Polling each frame lets the blocker follow tutorial step changes within one frame.
		ValidateTutorialBlockerDisplay();
	}
    
	protected void OnDestroy()
	{
        // Handlers are detached only in the running or collectable states, the ones in which
        // UpdateBuildViewDisplay attaches them.
        if (mSlotProgression != null && (mSlotProgression.UpgradeTimer.Ongoing || mSlotProgression.IsUpgradeReadyToCollect))
		{
			mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
		}

        mSlotProgression = null;
        base.OnDestroy();
	}
}
