/*
 * Drives the equipment upgrade screen for one knight or mech at a time. Start picks the knight
 * type, loads its stats and hands each KnightUpgradeSlot its managers and progression data. It
 * then subscribes to wallet, upgrade-complete and knight-change events, which refresh the slots
 * and the stat panel. Slot clicks come back through OnSlotSelected into the stat panel, while a
 * completed upgrade locks navigation for half a second and marks the game for saving. Leaving by
 * the back or scan button ends the screen analytics and saves only when an upgrade happened.
 * During onboarding, InitOnboarding runs on each completed step and limits the buttons to the
 * tutorial path.
 */
#define ENABLE_ANALYTICS

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine.UI;

public class KnightUpgradeScreen : UIScreen
{
    [SerializeField]
    public KnightUpgradeStat KnightStatPanel;
        
    /// <summary>
    /// A slot's index doubles as its EBlueprintEquipmentSlotType value, so list order must match
    /// that enum; the onboarding code also addresses entry 3 directly.
    /// </summary>
    public List<KnightUpgradeSlot> EquipmentSlotList;

    public ButtonIgloo m_NextKnightButton;
    public ButtonIgloo m_PreviousKnightButton;
    public ButtonIgloo m_BackButton;
    public ButtonIgloo m_ScanButton;

    /// <summary>
    /// Chooses EMechBlueprintEquipmentSlotType for sprite naming, the unlocked mech list for
    /// navigation and the mech analytics events.
    /// </summary>
    public bool m_IsMechUpgrade = false;
    /// <summary>
    /// True for the half second after an upgrade completes; LateUpdate keeps navigation disabled
    /// while it is set, and KnightUpgradeSlot.OnUpgradeClick ignores clicks during that time.
    /// </summary>
    public bool m_EquipmentUpgradeGoingOn = false;

    private KnightEquipmentProgressionManager mProgressionManager;
    private InventoryManager mInventoryManager;
    private EKnightType mCurrentKnightType;
    private CharacterStats mKnightStats = new CharacterStats();
    /// <summary>
    /// Progression data of the last clicked slot; null until a slot is clicked, and
    /// OnMemoryBitUpdated uses it to refresh that slot.
    /// </summary>
    private KnightEquipmentProgressionData mSelectedSlotData;

    /// <summary>
    /// Set by any completed upgrade, including one for another knight; the back and scan exits save
    /// game data only when it is true.
    /// </summary>
    bool m_UpdateSave = false;

    private void Awake()
    {
        // Reserves a UI pool holding one upgrade loop effect before the UI pools are loaded;
        // OnDestroy removes these pools.
        FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_NOTCH_UPGRADE_LOOP], 1);
        FXManager.Instance.LoadUISPecificPools(null);

    }

    private void Start()
    {
        m_UpdateSave = false;
        UnityScreenManagerGame.Instance.HideTransition();

        // An explicit selection stored on ProgressionManager wins; OnKnightChanged resets it to
        // None, so later openings follow the spawn manager's current knight.
        if (ProgressionManager.Instance.m_SelectedKnightType != EKnightType.None)
            mCurrentKnightType = ProgressionManager.Instance.m_SelectedKnightType;
        else
            mCurrentKnightType = EquipmentKnigthSpawnManager.Instance.CurrentKnightType;

        mProgressionManager = ProgressionManager.Instance.EquipmentProgression;
        mInventoryManager = InventoryManager.Instance;

        // Fills mKnightStats in place; the stat panel reads this same object on every refresh, so
        // it must be recomputed whenever the knight changes.
        ProgressionManager.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(mKnightStats, mCurrentKnightType);

        RegisterSlotSelectedListeners();

        // Quiet update, so the first display plays no level-change effects.
        UpdateSlotsDisplay(true);

        mInventoryManager.Wallet.OnWalletUpdate += OnMemoryBitUpdated;
        mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
        EquipmentKnigthSpawnManager.Instance.OnKnightChanged += OnKnightChanged;

        EnableKnightButtons();

        if (m_IsMechUpgrade)
            AnalyticsManager.ScreenAnalytics.StartLogMechUpgradeScreenEvent();
        else
            AnalyticsManager.ScreenAnalytics.StartLogKnightUpgradeScreenEvent();

        InputManager.Instance.RegisterBackButton(OnClickBackButton);

        // InitOnboarding is both called now and subscribed to step completion, so each later step
        // is checked again while the screen is open.
        if (OnboardingManager.Instance.IsOnboardingActive)
        {
            OnboardingManager.Instance.OnOnboardingStepCompleted += InitOnboarding;

            InitOnboarding();
        }
    }

    private void InitOnboarding()
    {
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.UpgradeLvl01)
        {
            // Tops up memory bits only when the wallet cannot already afford the scripted amount,
            // so running this step again does not keep adding currency.
            int memoryBitAmount = ProgressionManager.Instance.m_DesignData.m_MechUpgradeMemoryBitsGivenByMerlok;
            if (!mInventoryManager.Wallet.CanDebitCurrencyByType(ECurrencyType.MemoryBit, memoryBitAmount))
            {
                InventoryManager.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, memoryBitAmount, EEconomyEventLocation.TutorialStep);
            }

            KnightEquipmentProgression slotProgression = mProgressionManager.GetKnightProgression(EKnightType.ClayMech);
            KnightEquipmentProgressionData currentBodyProgression = slotProgression.ProgressionByEquipmentSlot[(int)EBlueprintEquipmentSlotType.Weapon];

            int blueprintCount = mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(EKnightType.ClayMech, EBlueprintEquipmentSlotType.Weapon);

            // Gives exactly the shortfall: a cost of 5 with 2 blueprints owned grants 3, which
            // makes the weapon upgrade affordable.
            if (blueprintCount < currentBodyProgression.NextLevelBlueprintCost)
            {
                int blueprintMissing = currentBodyProgression.NextLevelBlueprintCost - blueprintCount;
                LootManager.Instance.GiveMissingBlueprintsForOnboarding(blueprintMissing);
            }

            // Blocks every exit and every slot's upgrade button, so the arrowed slot is the only
            // action left.
            m_NextKnightButton.interactable = false;
            m_PreviousKnightButton.interactable = false;
            m_BackButton.interactable = false;
            m_ScanButton.interactable = false; 

            for (int i = 0; i < EquipmentSlotList.Count; i++)
            {
                EquipmentSlotList[i].UpgradeButton.interactable = false;
            }

            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(EquipmentSlotList[3].UpgradeButton.transform,
                                m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        
        
            // The arrowed slot 3 is set up again after its upgrade button was disabled, so its state
            // comes from UpdateButtonDisplay instead of the blanket disable above.
            int slotIndex = 3;

            KnightEquipmentProgression progData = mProgressionManager.GetKnightProgression(mCurrentKnightType);

            string spriteName = FormatSpriteName(mCurrentKnightType, slotIndex);
            EquipmentSlotList[slotIndex].Init(mProgressionManager, mInventoryManager, mCurrentKnightType, (EBlueprintEquipmentSlotType)slotIndex, spriteName, m_IsMechUpgrade);
            EquipmentSlotList[slotIndex].UpdateSlotInfo(progData.ProgressionByEquipmentSlot[slotIndex]);
        } 
        else if(OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_3) 
        {

            // Restores navigation and the scan button, refreshes the slots without the quiet flag
            // so they match the inventory after the tutorial upgrade, then points the arrow at the
            // back button.
            EnableKnightButtons();     
            m_ScanButton.interactable = true;
            UpdateSlotsDisplay(false);

            OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_BackButton.transform,
            m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Up);


        }
    }

    private void RegisterSlotSelectedListeners()
    {
        for (int i = 0; i < EquipmentSlotList.Count; i++)
        {
            KnightUpgradeSlot slot = EquipmentSlotList[i];

            slot.OnSlotSelected += OnSlotClick;
        }
    }

    /// <summary>
    /// Runs after Update, so while an upgrade is in progress it overrides any re-enabling done
    /// elsewhere in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        if (m_EquipmentUpgradeGoingOn)
        {
            DisableKnightButtons();
        }
    }

    /// <summary>
    /// Re-initialises every slot for the current knight before pushing its progression entry, then
    /// refreshes the stat panel; passing true suppresses level-change effects.
    /// </summary>
    private void UpdateSlotsDisplay(bool aQuietImmediateUpdate = false)
    {
        KnightEquipmentProgression progData = mProgressionManager.GetKnightProgression(mCurrentKnightType);

        for (int i = 0; i < EquipmentSlotList.Count; i++)
        {
            KnightUpgradeSlot upSlot = EquipmentSlotList[i];
            string spriteName = FormatSpriteName(mCurrentKnightType, i);
            upSlot.Init(mProgressionManager, mInventoryManager, mCurrentKnightType, (EBlueprintEquipmentSlotType)i, spriteName, m_IsMechUpgrade);
            upSlot.UpdateSlotInfo(progData.ProgressionByEquipmentSlot[i], aQuietImmediateUpdate);
        }

        KnightStatPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progData);
    }

    private string FormatSpriteName(EKnightType aKnightType, int aSlotIndex)
    {
        string sSpriteName;

        // The name is the knight type name followed by the slot enum name; for mechs the index is
        // mapped through the mech enum instead.
        if (m_IsMechUpgrade)
            sSpriteName = aKnightType.ToString() + ((EMechBlueprintEquipmentSlotType)aSlotIndex).ToString();
        else
            sSpriteName = aKnightType.ToString() + ((EBlueprintEquipmentSlotType)aSlotIndex).ToString();

        // IndexOf returns -1 when Pads is absent, and Replace then changes nothing; a name that
        // starts with Pads is kept whole, and any other name loses every Pads substring.
        if (sSpriteName.IndexOf("Pads") != 0)
        {
            sSpriteName = sSpriteName.Replace("Pads", string.Empty);
        }

        return sSpriteName;
    }

    #region Button Management

    private void EnableKnightButtons()
    {
        bool unlocked;

        if (m_IsMechUpgrade)
            unlocked = ProgressionManager.Instance.GetUnlockedMechList().Count > 1;
        else
            unlocked = ProgressionManager.Instance.GetUnlockedKnightList().Count > 1;

        m_NextKnightButton.interactable = unlocked;
        m_PreviousKnightButton.interactable = unlocked;
        m_BackButton.interactable = true;
    }

    private void DisableKnightButtons()
    {
        m_NextKnightButton.interactable = false;
        m_PreviousKnightButton.interactable = false;
        m_BackButton.interactable = false;
    }

    #endregion

    #region Callback Management

    public void OnNextKnightButtonClick()
    {
        EquipmentKnigthSpawnManager.Instance.SelectNextKnight();
    }

    public void OnPreviousKnightButtonClick()
    {
        EquipmentKnigthSpawnManager.Instance.SelectPreviousKnight();
    }

    public void OnClickScanButton()
    {
        // The scan proceeds only through the success callback, so nothing in
        // ValidateCameraRestrictionSuccess runs if the camera check fails.
        ApplicationManager.Instance.ValidateCameraRestriction(ValidateCameraRestrictionSuccess, this);
    }

    void ValidateCameraRestrictionSuccess()
    {
        // Sound banks are released before the scan transition starts.
        EquipmentKnigthSpawnManager.Instance.UnloadSoundBanks();

        CombatTransitionManager.Instance.BeginScan(false);

        if (m_IsMechUpgrade)
            AnalyticsManager.ScreenAnalytics.EndLogMechUpgradeScreenEvent();
        else
            AnalyticsManager.ScreenAnalytics.EndLogKnightUpgradeScreenEvent();

        if (m_UpdateSave)
            SaveManager.Instance.SaveGameData();
    }

    public void OnClickBackButton()
    {
        // Ignored while the camera check started by the scan button is pending, so back and scan
        // cannot both leave the screen.
        if (ApplicationManager.Instance.IsValidateCameraRestrictionCoroutineRunning)
            return;

        // This method is also registered for the device back key, so this check applies the
        // onboarding and upgrade locks to that key too.
        if (m_BackButton.interactable)
        {
            // Leaving is refused while the loading screen, either blueprint popup or a video is
            // showing.
            if (!UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen))
            {
                if (!UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.BlueprintPopup).m_Screen))
                {
                    if (!UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.BlueprintMissingPopup).m_Screen))
                    {
                        if (!VideoPlaybackManager.Instance.IsPlaying)
                        {
                            if(OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_3)
                            {
                                OnboardingManager.Instance.HideTutorialArrow();

                            }

                            EquipmentKnigthSpawnManager.Instance.UnloadSoundBanks();

                            // Unregistered before GoBack so the device back key no longer reaches
                            // this screen once it is leaving.
                            InputManager.Instance.UnregisterBackButton(OnClickBackButton);

                            UnityScreenManagerGame.Instance.GoBack();

                            if (m_IsMechUpgrade)
                                AnalyticsManager.ScreenAnalytics.EndLogMechUpgradeScreenEvent();
                            else
                                AnalyticsManager.ScreenAnalytics.EndLogKnightUpgradeScreenEvent();

                            if (m_UpdateSave)
                                SaveManager.Instance.SaveGameData();
                        }
                    }

                }
            }
        }
    }

    #endregion

    #region Listener Management

    private void OnKnightChanged(EKnightType aNewKnight)
    {
        // Clears the explicit selection and reads the type from the spawn manager, then reloads
        // the stats before the quiet slot refresh.
        ProgressionManager.Instance.m_SelectedKnightType = EKnightType.None;
        mCurrentKnightType = EquipmentKnigthSpawnManager.Instance.CurrentKnightType;

        GameAudioManager.Instance.PlayKnightRandomQuote(mCurrentKnightType);

        ProgressionManager.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(mKnightStats, mCurrentKnightType);
        
        UpdateSlotsDisplay(true);
    }

    void OnMemoryBitUpdated(ECurrencyType aCurrencyType, int aTotal)
    {
        // SlotType Count is rejected because it is not a valid index into EquipmentSlotList.
        if (mSelectedSlotData != null && aCurrencyType == ECurrencyType.MemoryBit && mSelectedSlotData.SlotType != EBlueprintEquipmentSlotType.Count)
        {
            EquipmentSlotList[(int)mSelectedSlotData.SlotType].UpdateSlotInfo(mSelectedSlotData);
            // The full refresh follows because a wallet change can alter whether every slot is
            // affordable, not only the selected one.
            UpdateSlotsDisplay();
        }
    }

    void OnSlotClick(KnightEquipmentProgressionData aSlotData)
    {
        mSelectedSlotData = aSlotData;
        KnightStatPanel.UpdateStatDisplayData(mCurrentKnightType, mKnightStats, aSlotData, true);
    }

    void OnUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData, 
        bool aFullEquipmentUpgrade)
    {       
        // An upgrade for a knight that is not on screen only sets the save flag.
        if (aKnightType == mCurrentKnightType)
        {
            KnightEquipmentProgression progData = mProgressionManager.GetKnightProgression(mCurrentKnightType);
            KnightStatPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progData);
            
            // The level-up animation uses the upgraded slot's entry, read fresh from the manager
            // after the panel refresh.
            KnightStatPanel.ShowLevelUpAnim(mCurrentKnightType, mKnightStats, progData.ProgressionByEquipmentSlot[(int)aSlotType]);

            StartCoroutine(BlockInputWhileEquipmentUpgrade());
        }

        m_UpdateSave = true;
    }

    IEnumerator BlockInputWhileEquipmentUpgrade()
    {
        m_EquipmentUpgradeGoingOn = true;

        // WaitForSeconds uses scaled time, so a time scale of zero keeps the lock on.
        yield return new WaitForSeconds(0.5f);

        m_EquipmentUpgradeGoingOn = false;

        // Only the navigation and back buttons come back; the scan button keeps its state.
        EnableKnightButtons();
    }

    #endregion

    protected void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so this runs even when onboarding
        // was inactive.
        OnboardingManager.Instance.OnOnboardingStepCompleted -= InitOnboarding;

        for (int i = 0; i < EquipmentSlotList.Count; i++)
        {
            KnightUpgradeSlot slot = EquipmentSlotList[i];

            slot.OnSlotSelected -= OnSlotClick;
        }

        mInventoryManager.Wallet.OnWalletUpdate -= OnMemoryBitUpdated;
        mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;

        FXManager.Instance.RemoveUISpecificPools();
        InputManager.Instance.UnregisterBackButton(OnClickBackButton);

        // The spawn manager is touched only while IsInstantiated reports that it exists.
        if (EquipmentKnigthSpawnManager.IsInstantiated)
        {
            EquipmentKnigthSpawnManager.Instance.OnKnightChanged -= OnKnightChanged;
            EquipmentKnigthSpawnManager.Instance.UnloadSoundBanks();
        }
        base.OnDestroy();
    }
}
