/*
 * Drives the knight equipment upgrade screen: on start it reads the current knight from the spawn
 * manager, fills that knight's stats, and pushes its per-slot progression into each slot view and
 * the description panel. Slot clicks, wallet changes, upgrade completions and knight switches
 * arrive as events subscribed in Init and removed in OnDestroy, and each one refreshes the views
 * from the progression manager. The next, previous and back buttons are switched by unlocked
 * knight count, tutorial step and a flag held while a full equipment upgrade plays. Leaving
 * through scan or back saves game data only if an upgrade completed while the screen was open.
 */
#define ENABLE_ANALYTICS

using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class KnightEquipmentScreen : BelmeZa.UIScreen
{		
	public KnightEquipmentDescriptionView		DescriptionPanel;
	/// <summary>
	/// Order matters: the element at index i is treated as the slot of EBlueprintEquipmentSlotType
	/// value i and is filled from ProgressionByEquipmentSlot[i].
	/// </summary>
	public List<KnightEquipmentSlotView>		EquipmentSlotList;
	
	public ButtonIgloo							m_NextKnightButton;
	public ButtonIgloo							m_PreviousKnightButton;
	public ButtonIgloo							m_BackButton;
	
	private KnightEquipmentProgressionManager	mProgressionManager;
	private InventoryManager					mInventoryManager;
	private EKnightType							mCurrentKnightType;
	/// <summary>
	/// One stats object reused for every knight; it is refilled in place on init and on each knight
	/// change, then handed to the description panel.
	/// </summary>
	private CharacterStats						mKnightStats = new CharacterStats();
	
	/// <summary>
	/// Last slot data picked by the player; null until a slot is clicked, and read when the wallet
	/// changes so that slot can be refreshed.
	/// </summary>
	private KnightEquipmentProgressionData		mSelectedSlotData;
	
	/// <summary>
	/// Completed upgrade count per slot, indexed by the slot type value, with room for four slot
	/// types.
	/// </summary>
	private int[] m_UpgradeCount = new int[4];
	
	/// <summary>
	/// True while a full equipment upgrade is playing; LateUpdate uses it to keep all buttons off.
	/// </summary>
	private bool m_EquipmentUpgradeGoingOn;
	/// <summary>
	/// Set once any upgrade completes; scan and back save game data only when it is true.
	/// </summary>
	private bool m_UpdateSave;
	
	private void Awake()
	{
		// Reserves one instance of the upgrade loop effect in a UI pool before the pools are
		// loaded; OnDestroy removes these pools.
		BelmeZa.MonoSingleton <FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_NOTCH_UPGRADE_LOOP] , 1);	
		BelmeZa.MonoSingleton<FXManager>.Instance.LoadUISPecificPools(null);	
	}
	
	private void Start()
	{
		m_UpdateSave = false;
		StartCoroutine(Init());
		BelmeZa.MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBackButton;
	}

	private void LateUpdate()
	{
		// Runs after the frame's other updates, so any EnableKnightButtons call made during an
		// upgrade, such as from OnKnightReady, is overridden until the coroutine clears the flag.
		if (m_EquipmentUpgradeGoingOn)
		{
			DisableKnightButtons();
		}
	}
	
	/// <summary>
	/// Does all its work in the first step and only yields once at the very end.
	/// </summary>
	private System.Collections.IEnumerator Init()
	{
		BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		
		mCurrentKnightType	= BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.CurrentKnightType;
		mProgressionManager	= BelmeZa.MonoSingleton<ProgressionManager>.Instance.EquipmentProgression;
		mInventoryManager	= BelmeZa.MonoSingleton<InventoryManager>.Instance;
		
		KnightEquipmentProgression		progression = mProgressionManager.GetKnightProgression(mCurrentKnightType);		
		
		// Stats must be filled before the panel and slots below read them.
		BelmeZa.MonoSingleton<ProgressionManager>.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(mKnightStats, mCurrentKnightType);
		
		DescriptionPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progression);
		RegisterSlotSelectedListeners();		
		// Quiet update, so slot views show the current state without level-up effects.
		UpdateSlotsDisplay(true);		
		
		BelmeZa.MonoSingleton<InventoryManager>.Instance.Wallet.OnWalletUpdate	+= OnMemoryBitUpdated;
		mProgressionManager.OnKnightEquipmentUpgradeComplete						+= OnUpgradeCompleted;
		
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.OnKnightChanged					+= OnKnightChanged;
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.OnKnightMovedToIdlePosition		+= OnKnightReady;
		
		EnableKnightButtons();
		
		AnalyticsManager.ScreenAnalytics.StartLogKnightUpgradeScreenEvent();
		
		ETutorialStep tutoStep			= BelmeZa.MonoSingleton<TutorialManager>.Instance.GetCurrentMainStep();
		ETutorialStep singleTutoStep	= BelmeZa.MonoSingleton<TutorialManager>.Instance.GetCurrentSingleMainStep();
		
		
		// The single tutorial starts only while the main tutorial is active, the main step is none
		// of the listed equipment or mission steps, and this single tutorial is not already the
		// current single step.
		if (BelmeZa.MonoSingleton<TutorialManager>.Instance.IsTutorialActive
			// Should not start a singletuto during certain mandatory specific mission tutorial
			&& tutoStep != ETutorialStep.EquipmentImprovement
			&& tutoStep != ETutorialStep.EquipmentUpgrade
			&& tutoStep != ETutorialStep.ToMission7
			&& tutoStep != ETutorialStep.TutorialMission7
			&& tutoStep != ETutorialStep.PowerScan3					
			// Should not start a singletuto if singletuto already running
			&& singleTutoStep != ETutorialStep.MacyEquipmentUpgradeSingleTuto)
		{
			BelmeZa.MonoSingleton<TutorialManager>.Instance.StartSingleTutorialStep(ETutorialStep.MacyEquipmentUpgradeSingleTuto);
		}
		
		yield return null;
	}
	
	private void EnableKnightButtons()
	{
		// Next and previous need at least two unlocked knights; with only one knight, just back is
		// enabled.
		bool		enableButtons		= BelmeZa.MonoSingleton<ProgressionManager>.Instance.GetUnlockedKnightList().Count > 1;
		
		m_NextKnightButton.interactable		= enableButtons;
		m_PreviousKnightButton.interactable = enableButtons;
		m_BackButton.interactable			= true;
		
		// Relies on ETutorialStep ordering: any sub-step declared before EquipmentUpgrade turns
		// all three buttons off, back included.
		if (BelmeZa.MonoSingleton<TutorialManager>.IsInstantiated
			&& BelmeZa.MonoSingleton<TutorialManager>.Instance.IsTutorialActive
			&& BelmeZa.MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() < ETutorialStep.EquipmentUpgrade)
		{
			DisableKnightButtons();
		}
	}
	
	private void DisableKnightButtons()
	{
		m_NextKnightButton.interactable		= false;
		m_PreviousKnightButton.interactable = false;
		m_BackButton.interactable			= false;
	}
	
	private void OnKnightChanged(EKnightType aNewKnight)
	{
		// The knight type is read from the spawn manager rather than the argument; stats are
		// refilled before the quiet slot refresh so the panel shows the new knight.
		mCurrentKnightType = BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.CurrentKnightType;
		
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(mCurrentKnightType);

		BelmeZa.MonoSingleton<ProgressionManager>.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(mKnightStats, mCurrentKnightType);
		UpdateSlotsDisplay(true);
	}
	
	private void OnKnightReady()
	{
		// Buttons come back only once the knight reaches its idle position, not when the switch
		// begins.
		EnableKnightButtons();
	}
	
	// ----------------------------------------------------------------------------
	public void OnNextKnightButtonClick()
	{
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.SelectNextKnight();
	}
	
	// ----------------------------------------------------------------------------
	public void OnPreviousKnightButtonClick()
	{
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.SelectPreviousKnight();
	}
	
	// ----------------------------------------------------------------------------
	private void RegisterSlotSelectedListeners()
	{
		// OnDestroy removes these same handlers by walking the same list.
		for(int i = 0; i< EquipmentSlotList.Count; i++)
		{
			KnightEquipmentSlotView		slot = EquipmentSlotList[i];
			slot.OnSlotSelected						+= OnSlotClick;
		}
	}
	
	// ----------------------------------------------------------------------------
	private void UpdateSlotsDisplay(bool aQuietImmediateUpdate = false)
	{
		KnightEquipmentProgression		progression		= mProgressionManager.GetKnightProgression(mCurrentKnightType);
		
		for(int i = 0; i< EquipmentSlotList.Count; i++)
		{
			KnightEquipmentSlotView		slot = EquipmentSlotList[i];	
			
			// Each slot is re-initialised on every refresh because the knight may have changed
			// since the last one.
			slot.Init(mProgressionManager, mInventoryManager, mCurrentKnightType, (EBlueprintEquipmentSlotType)i, FormatSpriteName(mCurrentKnightType, (EBlueprintEquipmentSlotType)i));			
			slot.UpdateSlotInfo(progression.ProgressionByEquipmentSlot[i], aQuietImmediateUpdate);			
		}
		
		DescriptionPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progression);
		
	}
	
	// ----------------------------------------------------------------------------
		// The sprite name to send into VAS for S3 expect ":ObjectLeftBazooka" instead of LeftHandBazooka so we must strip out the "Pads" slot prefix from the
		//   property name
	private string FormatSpriteName(EKnightType aKnightType, EBlueprintEquipmentSlotType aBlueprintEquipmentType)
	{
		string		propertyName	= aKnightType.ToString() + aBlueprintEquipmentType.ToString();		
		
		// IndexOf returns -1 when "Pads" is absent, which passes this test and makes Replace a
		// no-op; only a name starting with "Pads" skips it. Replace removes every occurrence, so
		// "AbcPadsX" becomes "AbcX".
		if (propertyName.IndexOf("Pads") != 0)
		{
			propertyName = propertyName.Replace("Pads", string.Empty);		
		}
		
		return propertyName;
	}
	
	protected void OnDestroy()
	{
		for(int i = 0; i< EquipmentSlotList.Count; i++)
		{
			KnightEquipmentSlotView		slot		= EquipmentSlotList[i];
			slot.OnSlotSelected						-= OnSlotClick;
		}
		
		// Removes the handlers Init and Start added; removing the back handler again after
		// OnClickBackButton already removed it has no effect on the delegate.
		BelmeZa.MonoSingleton<InventoryManager>.Instance.Wallet.OnWalletUpdate	-= OnMemoryBitUpdated;
		mProgressionManager.OnKnightEquipmentUpgradeComplete						-= OnUpgradeCompleted;
		
		BelmeZa.MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();
		
		BelmeZa.MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBackButton;		
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.OnKnightChanged -= OnKnightChanged;
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.OnKnightMovedToIdlePosition -= OnKnightReady;
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.UnloadSoundBanks();
		
		
		base.OnDestroy();
	}

	// ----------------------------------------------------------------------------
	private void OnMemoryBitUpdated(ECurrencyType aCurrencyType, int aTotal)
	{
		// Only memory bit changes matter, and only after a slot is selected; SlotType equal to
		// Count is treated as no slot, since it is not a valid list index.
		if ((mSelectedSlotData != null) && (aCurrencyType == ECurrencyType.MemoryBit) && (mSelectedSlotData.SlotType != EBlueprintEquipmentSlotType.Count))
		{
			// The selected slot is updated first, then every slot is refreshed; both updates are
			// non-quiet, so a changed level can show its effect.
			EquipmentSlotList[(int)mSelectedSlotData.SlotType].UpdateSlotInfo(mSelectedSlotData, false);
			UpdateSlotsDisplay();
		}
	}
	
	// ----------------------------------------------------------------------------
	public void OnClickScanButton()
	{
		// Nothing happens when the camera restriction check fails.
		if (BelmeZa.MonoSingleton<ApplicationManager>.Instance.ValidateCameraRestriction())
		{		
			BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.UnloadSoundBanks();
			
			BelmeZa.MonoSingleton<CombatTransitionManager>.Instance.BeginScan();	
			AnalyticsManager.ScreenAnalytics.EndLogKnightUpgradeScreenEvent();
			
			if (m_UpdateSave)
			{
				BelmeZa.MonoSingleton<SaveManager>.Instance.SaveGameData();
			}
		}
	}

	public void OnClickBackButton()
	{
		BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.UnloadSoundBanks();
		
		// While the tutorial is watching this screen and no video plays, back only unsubscribes
		// the back handler and does not navigate.
		if (BelmeZa.MonoSingleton<TutorialManager>.Instance.IsTutorialActive &&
			BelmeZa.MonoSingleton<TutorialManager>.Instance.CurrentMonitoredScreen == EScreen.KnightUpgradeScreen &&
			!BelmeZa.MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying) {
			BelmeZa.MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBackButton;
		}
		else if (m_BackButton.interactable) {			
			// Navigation is refused while a loading screen is present or a video plays; the
			// handler stays subscribed so a later press can try again.
			if (!BelmeZa.ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) && !BelmeZa.MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
			{
				BelmeZa.MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBackButton;
				BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.GoBack();
				AnalyticsManager.ScreenAnalytics.EndLogKnightUpgradeScreenEvent();
				
				if (m_UpdateSave)
				{
					BelmeZa.MonoSingleton<SaveManager>.Instance.SaveGameData();
				}
			}
		}
		
		// Close current singletuto when leaving page
		if (BelmeZa.MonoSingleton<TutorialManager>.Instance.GetCurrentSingleMainStep() == ETutorialStep.MacyEquipmentUpgradeSingleTuto) {
			// Runs whichever branch above was taken, even when navigation was refused.
			BelmeZa.MonoSingleton<TutorialManager>.Instance.CompleteSingleTutorial(ETutorialStep.MacyEquipmentUpgradeSingleTuto);
		}
	}
	
	
	
	// ----------------------------------------------------------------------------
	private void OnSlotClick(KnightEquipmentProgressionData aSlotData)
	{
		// Kept so wallet updates can refresh this slot; the panel shows only this slot's stats
		// until the next full refresh.
		mSelectedSlotData = aSlotData;
		
		DescriptionPanel.UpdateStatDisplayData(mCurrentKnightType, mKnightStats, aSlotData, true);
	}
	
	// ----------------------------------------------------------------------------
	private void OnUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData, bool aFullEquipmentUpgrade)
	{
		// Views refresh only for the knight on screen, while the save flag and counter below
		// update for any knight.
		if (aKnightType == mCurrentKnightType)
		{
			KnightEquipmentProgression		progression	= mProgressionManager.GetKnightProgression(mCurrentKnightType);
			
			DescriptionPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progression);
			
			if (mSelectedSlotData != null)
			{
			}
			
			DescriptionPanel.ShowLevelUpAnim(mCurrentKnightType, mKnightStats, progression.ProgressionByEquipmentSlot[(int)aSlotType]);	
			
			if (aFullEquipmentUpgrade)
			{
				// A full equipment upgrade keeps the buttons locked until the knight's upgrade
				// animation finishes.
				StartCoroutine(BlockInputWhileEquipmentUpgrade());
			}
		}
		
		m_UpdateSave = true;
		// The slot type value must be below 4, or this indexing throws.
		m_UpgradeCount[(int)aSlotType]++;
		
	}
	
	// ----------------------------------------------------------------------------
	private System.Collections.IEnumerator BlockInputWhileEquipmentUpgrade()
	{
		m_EquipmentUpgradeGoingOn = true;
		
		// The flag is already set, so LateUpdate holds the buttons off during this one-frame wait.
		yield return null;		
		
		KnightVisualController			visualController = BelmeZa.MonoSingleton<EquipmentKnigthSpawnManager>.Instance.CurrentKnight.GetComponent<KnightVisualController>();
			
		// Without a visual controller the lock is released right after that single frame.
		if (visualController)
		{
			// Polls once per frame until the knight reports that its upgrade is over.
			while (visualController.UpgradingKnight)
			{
				yield return null;
			}
		}
		
		m_EquipmentUpgradeGoingOn = false;
		// Restores the buttons by the usual knight count and tutorial rules instead of turning all
		// of them on.
		EnableKnightButtons();
		
		yield break;
	}
}
