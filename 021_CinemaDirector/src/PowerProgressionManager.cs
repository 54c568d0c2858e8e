using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using BelmeZa;
using ObreVik;

// Child of Progression Manager; keeps track of power progression data.
[System.Serializable]
public class PowerProgressionManager : ISavedGameDataApplicator
{
    // How much a scan costs, based on the scanned power's current level.
    [Tooltip("How much a scan costs, based on the scanned power's current level.")]
    public int[] m_PowerUpgradeCosts;

    [Tooltip("Maximum power upgrades")]
    public int m_MaxPowerUpgrade = 100;

    [Tooltip("The XP value for rescanning a power.")]
    public int m_RescanPowerXP = 5;

    [Tooltip("The XP value for using a power in battle.")]
    public int m_BattleXP = 10;

    // XP granted per star of the legacy star progression.
    private const int LEGACY_STAR_XP_CONVERSION = 20;

    // We must store the Power Progression Data here because Serialization
    // attribute does not support dictionaries.
    Dictionary<EPower, PowerProgression> mPowerProgression
        = new Dictionary<EPower, PowerProgression>();

    List<int> mUnlockedPowers
        = new List<int>();

    // signal emitted on success scan
    public event Action OnScanPowerSuccessfull;

    public PowerEnhancesData DamageStatsEnhances;
    public PowerEnhancesData DurationStatsEnhances;
    public PowerEnhancesData RechargeRateEnhances;
    public PowerEnhancesData EffectEnhances;

    public bool FAKE_FORBIDDEN_SCAN_HACK;

    /// <summary>
    /// variable to know is we should debug pass NexPower button to activate instantly
    /// </summary>
    public bool m_DebugNexPowerButtonActivate;

    public bool IsPopupPoppedUp
    {
        get;
        set;
    }

    // Count of unlocked powers.
    public int UnlockedPowerCount
    { 
        get { return CalculateUnlockedPower(); }
    }

    // Count of unlocked Powers which are not merlok powers.
	public int UnlockedNonMerlokPowerCount
	{
		get { return CalculateUnlockedPower(aIgnoreMerloks: true); }
	}

    // ID's of all the unlocked powers.
    public ReadOnlyCollection<EPower> UnlockedPower 
    {
        get
        {
            List<EPower> availablePowersToUse = new List<EPower>();
            int unlockedPowerCount = mUnlockedPowers.Count;
            GenericPowerData aPowerData = null;
            for (int i = 0; i < unlockedPowerCount; ++i)
            {
                EPower aPower = (EPower) mUnlockedPowers[i];
                aPowerData = PowerUtil.GetPowerData(aPower);

                // Forbidden powers are listed only once their 3-minute lock has elapsed. The
                // unlock count below applies the same rule.
                if(aPowerData.m_IsForbiddenPower)
                {
                    if(IsForbiddenTimerCompleted(aPower))
                        availablePowersToUse.Add(aPower);
                }
                else
                {
                    availablePowersToUse.Add(aPower);
                }
            }

            return availablePowersToUse.AsReadOnly();
        }
    }

    /// <summary>
    /// Returns a dictionary of all available powers 
    /// (including those not yet unlocked) by EPower.
    /// </summary>
    public ObreVik.ReadOnlyDictionary<EPower, PowerProgression> 
        AvailablePowerProgresionByEPower
    {
        get
        {
            // This wraps the live dictionary, so later unlocks appear in it without a copy.
            return new ObreVik.ReadOnlyDictionary<EPower, PowerProgression>(
                mPowerProgression);
        }
    }

    /// <summary>
    /// Check if actually any power is ready to be mastered
    /// </summary>
    /// <returns><c>true</c>, if power is ready to be met was ised, <c>false</c> otherwise.</returns>
    public bool IsPowerReadyToBeMastered()
    {
        for(int i = 0; i < mPowerProgression.Values.Count; ++i)
        {
            PowerProgression aProgress = mPowerProgression.Values.ElementAt(i);
            if(!aProgress.IsPowerMastered)
            {
                // This compares against the shared manager's maximum with exact equality, so XP
                // above the maximum would not count.
                if (aProgress.PowerXP == ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade)
                {
                    return true;
                }
            }
        }

        return false;        
    }

    // Get the progression of a specific power.
    public PowerProgression GetProgression(EPower aPower)
    {
        PowerProgression aResult = null;
        if (!mPowerProgression.TryGetValue(aPower, out aResult))
        {
            return null;
        }

        return aResult;
    }

    // Unlock the power and adds to the current XP
    // Returns true if this is the first time power is scanned 
    public bool ScanPower(EPower aPowerID, int aInitialXP = 0, System.Action<bool> aCallback = null, bool aIsSharedPower = false)
    {
        bool firstTimePowerScan = false;
        bool scanSuccessful = false;
        bool aIsFullXP = false;
        string aError = string.Empty;
        string aTitle = I2.Loc.LocalizationManager.GetTermTranslation("Scanning/TITLE_ERROR");
        // Check if it is not first time scanned power 
        bool aIsRescan = IsPowerUnlocked(aPowerID);

        // Set that the quest unavailable card can't be shown anymore.
        if(!aIsRescan)
            m_FirstTimeScanned = true;

        /// Make sure the power is active; this is for
        /// inactive merlok powers and anything that is released 
        /// in the data but hasn't been activated.
        /// Triggered by admin menu button to unlock all powers 
        /// without unlocking these, so we need the bool is set true
        GenericPowerData aPowerData = PowerUtil.GetPowerData(aPowerID);
        // Testing wether the game is release version or we run cheats
        if (PowerUtil.IsPowerReleased(aPowerID) || PowerUtil.m_CanScanLife)
        {
            if(aPowerData.PreScanCheck())
            {
                PowerProgression aProgression = GetProgression(aPowerID);
                // A first scan always proceeds. A rescan proceeds only when progression exists and
                // XP is below the maximum. Otherwise it falls through to the max-XP popup.
                if (!aIsRescan || (aProgression != null && !PowerIsFullXP(aPowerID)))
                {
                    /// We dont want to add XP on autounlock of powers
                    if (aIsRescan)
                    {
                        RescanPower(aPowerID, aInitialXP, aIsSharedPower);
                        AnalyticsManager.ScreenAnalytics.LogPowerScan(false);
                    }
                    else
                    {
                        UnlockPower(aPowerID, aInitialXP);  
                        AnalyticsManager.ScreenAnalytics.LogPowerScan(true);                      

                        firstTimePowerScan = true;
                    }

                    scanSuccessful = true;
                 
                    if (aIsSharedPower)
                    {
                        MonoSingleton<QuestManager>.Instance.AddShareProgression(aPowerData);
                    }   
                
                }
                else if(!PowerUtil.IsMerlokPower(aPowerData) || (PowerUtil.IsMerlokPower(aPowerData) && !m_FirstTimeScanned))
                {
                    // No need to show this popup for Merlok powers that are disabled if it's not the first time scanning the NPC.
                    aError = I2.Loc.LocalizationManager.GetTermTranslation("Scanning/MAX_POWER");
                    aIsFullXP = true;
                }
            }
        }
        else
        {
            aError = I2.Loc.LocalizationManager.GetTermTranslation("Scanning/UNRELEASED_POWER");
        }

        // emit an global signal the power was scanned
        if (scanSuccessful && OnScanPowerSuccessfull != null)
        {
            OnScanPowerSuccessfull();
        }

        // With no error, the callback runs immediately. With an error, it runs only after the
        // max-level popup or info popup closes.
        if (string.IsNullOrEmpty(aError))
        {
            if (aCallback != null)
            {
                aCallback(scanSuccessful);
            }
        }
        else
        {
            if (aIsFullXP)
            {
                if (aCallback != null)
                {
                    BelmeZa.MonoSingleton<CoroutineManager>.Instance.StopCoroutine(ShowMaxPowerLevelPopup(() =>
                    {
                        aCallback(scanSuccessful);
                    }));

                    BelmeZa.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShowMaxPowerLevelPopup(() =>
                    {
                        aCallback(scanSuccessful);
                    }));
                    BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("MerlokRewardPopUp_SFX", 1f, 0, 0);
                }
            }
            else
            {
                // This flag is set only on the info-popup path, even when no callback was given.
                IsPopupPoppedUp = true;
                if (aCallback != null)
                {
                    BelmeZa.MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(aTitle, aError, () =>
                    {
                        aCallback(scanSuccessful);
                    });
                }
            }
        }
        
        // The return value reports a first unlock, not success. A successful rescan returns false.
        return firstTimePowerScan;
    }

    /// <summary>
    /// if player has full power xp
    /// </summary>
    public bool PowerIsFullXP(EPower aPower)
    {
        PowerProgression aProgress = GetProgression(aPower);
        // There is no null check here, so the power must already have a progression entry.
        return aProgress.PowerXP >= m_MaxPowerUpgrade;
    }

    // Update the powers' progression.
    public void ComputePowerXPGain()
    {
        // We need to assume the NEXT Knight here. 
        ReadOnlyCollection<EPower> aPowerList;

        // The equipped list comes from the combo manager when the next combat is a mech, otherwise
        // from the inventory.
        if(BelmeZa.MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatMech)
            aPowerList = BelmeZa.MonoSingleton<ComboPowerManager>.Instance.GetEquippedPowers();
        else
            aPowerList = BelmeZa.MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();

        // evaluate from array end to beginning cause we have merloks on the front of list
        for (int i = aPowerList.Count - 1; i >= 0; i--)
        {
            if (aPowerList[i] == EPower.NONE)
            {
                continue;
            }

            switch(aPowerList[i])
            {
                case EPower.STRONGHOLD_OF_RESOLUTION:
                case EPower.RUSHING_STRIKE:
                case EPower.POISON_BURST:
                    AddPowerXP(aPowerList[i], 30);
                    break;
                default:
                    AddPowerXP(aPowerList[i], m_BattleXP);
                    break;
            }
        }
    }

    // Calculate aggregate unlocked powers.
    int CalculateUnlockedPower(bool aIgnoreMerloks = false)
    {
		int aNumberOfPowers = 0;

		int aNumberOfUnlockedPowers = mUnlockedPowers.Count;

		GenericPowerData aPowerData = null;

		for (int i = 0; i < aNumberOfUnlockedPowers; ++i)
		{
			EPower aPower = (EPower) mUnlockedPowers[i];
			aPowerData = PowerUtil.GetPowerData(aPower);
			// Merlok powers are skipped only when requested, and the forbidden lock still applies.
			if (aIgnoreMerloks && aPowerData.m_IsMerlokPower)
			{
				continue;
			}

            if(aPowerData.m_IsForbiddenPower)
            {
                if(IsForbiddenTimerCompleted(aPower))
                    aNumberOfPowers += 1;
            }
            else
            {
                aNumberOfPowers += 1;
            }
		}

		return aNumberOfPowers;
    }

    
    IEnumerator ShowMaxPowerLevelPopup(System.Action aCallback)
    {
        Coroutine<UIScreen> screenLoad = BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.PowerMaxLevelPopup, new object[] { aCallback });
        yield return screenLoad.coroutine;
    }

    public bool m_FirstTimeScanned;

    // We rescan a power.
    public void RescanPower(EPower aPower, int aInitialXP, bool aIsSharedPower)
    {
        PowerProgression aProgress = null;
        if (mPowerProgression.TryGetValue(aPower, out aProgress))
        {
            if (aIsSharedPower)
            {
                // For shared scans, XP at or above the shared value gets the normal rescan bonus.
                // XP below it is reset and set to the shared amount, which equals the shared value
                // after clamping.
                if (aProgress.PowerXP >= aInitialXP)
                    AddPowerXP(aProgress, m_RescanPowerXP);
                else
                {
                    // reset PowerXP for powers with higher progression.
                    // this is how it's working for NPC scans too
                    // to not break the game logics!
                    aProgress.PowerXP = 0;
                    AddPowerXP(aProgress, aInitialXP);
                }
            }
            else
                AddPowerXP(aProgress, m_RescanPowerXP);
        }
    }

    // We unlock a power (add XP to the corresponding power XP as well).
    public void UnlockPower(EPower aPower, int aInitialXP = 0)
    {
        GenericPowerData aPowerData = PowerUtil.GetPowerData(aPower);

        // If we couldn't find power data (e.g. the mapping is not yet supported), then abort
        if (aPowerData == null)
        {
            return;
        }

        // Testing wether the game is release version or we run cheats (merlok states disabled, or the simple release list)
        if (PowerUtil.IsPowerReleased(aPower) || PowerUtil.m_CanScanLife)
        {
            // if it is firsttimeunlock of the power
            bool firstTimePowerUnlock = false;
            // The unlocked list holds each power only once. Mech unlocks and the creation of
            // progression entries happen only on the first unlock.
            if (!mUnlockedPowers.Contains((int)aPower))
            {
                mUnlockedPowers.Add((int)aPower);
                firstTimePowerUnlock = true;

                // check if any power is unlocked, that
                // SHOULD unlock some hero mechs
                UnlockMechWithPowerScan(aPower);
            }

            PowerProgression aProgressionData = null;
            if (firstTimePowerUnlock)
            {
                aProgressionData = AddPowerProgression(aPower);
            }
            else
            {
                aProgressionData = GetProgression(aPower);
            }

            // Add XP; we do the same regardless if the 
            // power has just been unlocked or already existed.
            if (aInitialXP > 0)
            {
                AddPowerXP(aProgressionData, aInitialXP);
            }

            UpdatePowerCardDataBonuses(aPower);
            
            // initialize cleansing progression if needed.
            if(firstTimePowerUnlock)
                InitCleansingProgression(aPower, aPowerData); 
        }
    }

    // Recompute the power card bonuses granted by the unlocked powers linked to a merlok power.
    public void UpdatePowerCardDataBonuses(EPower aPower)
    {
        GenericPowerData aPowerData = PowerUtil.GetPowerData(aPower);
        GenericPowerData aMerlokData = null;
        bool aHasMerlokData = false;

        if (aPowerData.m_IsMerlokPower)
        {
            // Unlocking a Merlok power forces it to full XP and marks it mastered.
            SetPowerMastered(aPower, true);
            aMerlokData = PowerUtil.GetPowerData(aPower);
            aHasMerlokData = true;
        }
        else
        {
            EPower aLinkedMerlokPower = PowerUtil.GetLinkedMerlokPower(aPower);
            if (aLinkedMerlokPower != EPower.NONE && IsPowerUnlocked(aLinkedMerlokPower))
            {
                aMerlokData = PowerUtil.GetPowerData(aLinkedMerlokPower);
                aHasMerlokData = true;
            }
        }

        if (aMerlokData != null)
        {
            // Bonuses and effects are rebuilt from zero on each call. Only unlocked linked powers
            // contribute, and each effect is added once.
            aMerlokData.m_PowerCardData.m_AddedEffectsFromMerlokPowers.Clear();
        }

        if (aHasMerlokData && aMerlokData != null)
        {
            aMerlokData.m_PowerCardData.m_AttackAttributeBonus = 0;
            aMerlokData.m_PowerCardData.m_DefenseAttributeBonus = 0;
            aMerlokData.m_PowerCardData.m_HealingAttributeBonus = 0;

            for (int i = 0; i < aMerlokData.m_LinkedPowers.Length; ++i)
            {
                if (IsPowerUnlocked(aMerlokData.m_LinkedPowers[i].LinkedPower))
                {
                    aMerlokData.m_PowerCardData.m_AttackAttributeBonus += aMerlokData.m_LinkedPowers[i].PowerCardAttackBonus;
                    aMerlokData.m_PowerCardData.m_DefenseAttributeBonus += aMerlokData.m_LinkedPowers[i].PowerCardDefenseBonus;
                    aMerlokData.m_PowerCardData.m_HealingAttributeBonus += aMerlokData.m_LinkedPowers[i].PowerCardHealBonus;

                    foreach (EffectAttribute aEffect in aMerlokData.m_LinkedPowers[i].m_AddedEffectList)
                    {
                        if (!aMerlokData.m_PowerCardData.m_AddedEffectsFromMerlokPowers.Contains(aEffect))
                        {
                            aMerlokData.m_PowerCardData.m_AddedEffectsFromMerlokPowers.Add(aEffect);
                        }
                    }
                }
            }
        }
    }

    //unlock the sharing mechs
    void UnlockMechWithPowerScan(EPower aPower)
    {
        // Each mech unlocks on the first scan of any of its five listed powers. A power listed
        // under several mechs unlocks all of them.
        if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.MacyMech))
        {
            //unlock knights if first time power get scanned
            if (aPower == EPower.IRON_DRAGON
                || aPower == EPower.BATTLE_CRY
                || aPower == EPower.MIGHTINESS
                || aPower == EPower.SLIME_BLAST
                || aPower == EPower.WRECKING_BALL)
            {
               MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.MacyMech);
            }
        }

        if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.AaronMech))
        {
            //unlock knights if first time power get scanned
            if (aPower == EPower.IRON_DRAGON
                || aPower == EPower.SPIRIT_FOX
                || aPower == EPower.DROP_THE_BEAT
                || aPower == EPower.MAGNETIZE
                || aPower == EPower.ORBITAL_STRIKE)
            {
                MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.AaronMech);
            }
        }

        if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.AxlMech))
        {
            //unlock knights if first time power get scanned
            if (aPower == EPower.METAL_MINOTAUR
                || aPower == EPower.TONE_OF_POWER
                || aPower == EPower.CHARGING_ATTACK
                || aPower == EPower.BANANA_BOMB
                || aPower == EPower.SHINING_AXE)
            {
                MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.AxlMech);
            }
        }

        if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.LanceMech))
        {
            //unlock knights if first time power get scanned
            if (aPower == EPower.STANDING_OVATION
                || aPower == EPower.DIAMOND_SPEAR
                || aPower == EPower.DYNAMIGHTY
                || aPower == EPower.SILVER_PEGASUS
                || aPower == EPower.WHIRLWIND)
            {
                MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.LanceMech);
            }
        }
    }

    // Initialize cleansing progression if the unlocked power needs to, at first unlock
    void InitCleansingProgression(EPower aPowerID, GenericPowerData aGenericData)
    {
        if(aGenericData.m_IsForbiddenPower)
            MonoSingleton<ProgressionManager>.Instance.PowerProgression.InitForbiddenDateTime(aPowerID);
    }
    
    // the power was shared, so it's available directly
    public void ForceDateTimeUnlock(EPower aPower)
    {
        // Unlike UnlockPower, this skips the cheat flag, mech unlocks, card bonuses and timer
        // initialization.
        if (PowerUtil.IsPowerReleased(aPower))
        {
            // if it is firsttimeunlock of the power
            bool firstTimePowerUnlock = false;
            if (!mUnlockedPowers.Contains((int)aPower))
            {
                mUnlockedPowers.Add((int)aPower);
                firstTimePowerUnlock = true;
            }

            PowerProgression aProgressionData = null;
            if (firstTimePowerUnlock)
            {
                aProgressionData = AddPowerProgression(aPower);
            }
            else
            {
                aProgressionData = GetProgression(aPower);
            }

            // hack the time to the next year, to fake an insta unlock
            System.DateTime low = System.DateTime.MinValue;
            aProgressionData.m_ForbiddenDateTime = new System.DateTime(low.Year + 1, 1, 1);
        }
    }

    public void SetPowerHasBeenSeen(EPower aPower)
    {
        PowerProgression aProgression = GetProgression(aPower);
        if (aProgression != null)
        {
            aProgression.m_HasBeenSeen = true;
        }
    }

    // Check if the power is already unlocked.
    public bool IsPowerUnlocked(EPower aPower)
    {
        // Powers are stored as their int values, so a lookup casts the same way.
        return mUnlockedPowers.IndexOf((int)aPower) != -1;
    }

    //  Create a new powerprogression data for acquiring the corresponding power.
    PowerProgression AddPowerProgression(EPower aPower)
    {
        PowerProgression aNewPower = new PowerProgression();
        aNewPower.Power = aPower;
        aNewPower.PowerXP = 0;
        aNewPower.IsPowerMastered = false;
        aNewPower.m_ForbiddenDateTime = System.DateTime.MinValue;   // initialize time to the low point !
        aNewPower.m_HasBeenSeen = false; // we didn't "see" (aka init the animation) the power yet
        mPowerProgression.Add(aPower, aNewPower);
        return aNewPower;
    }    

    // Reset the progression.
    public void ClearProgression()
    {
        // Set Count to 0 to clear list
        mUnlockedPowers.Clear();
        mPowerProgression.Clear();
    }

    public void SetXPCount(EPower aPower, int aXPCount)
    {        
        PowerProgression aProgressionData = GetProgression(aPower);
        if (aProgressionData != null)
        {
            // The notification fires only when crossing into the maximum from below, not when XP
            // is already at the maximum.
            if (aProgressionData.PowerXP < m_MaxPowerUpgrade
                && aProgressionData.PowerXP + aXPCount >= m_MaxPowerUpgrade)
            {
                BelmeZa.MonoSingleton<NotifIconManager>.Instance.AddFlow(ENotifIconFlow.PowerUnlocked);
            }
            // The stored value is the new total, not an increment, clamped to the range 0 to
            // m_MaxPowerUpgrade.
            aProgressionData.PowerXP = Mathf.Clamp(aXPCount, 0, m_MaxPowerUpgrade);
        }
    }

    public void SetPowerMastered(EPower aPower, bool aForced = false)
    {
		PowerProgression aProgressionData = GetProgression(aPower);
        if (aProgressionData != null)
        {
            if(aForced)
                aProgressionData.PowerXP = m_MaxPowerUpgrade;

            // Mastery needs XP exactly at the maximum. Forcing sets XP to the maximum first.
            if (aProgressionData.PowerXP == m_MaxPowerUpgrade)
            {
                aProgressionData.IsPowerMastered = true;
            }
        }
    }

    public EPower GetFirstPowerReadyToMaster()
    {
        for (int i = 0; i < mUnlockedPowers.Count; ++i)
        {
            EPower aPower = (EPower)mUnlockedPowers[i];
            if (IsPowerReadyToMaster(aPower))
            {
                return aPower;
            }
        }
        return EPower.NONE;
    }

    /// <summary>
    /// Return if the mastery of the power is available
    /// </summary>
    /// <returns><c>true</c> if specified aPower is ready to master; otherwise, <c>false</c>.</returns>
    /// <param name="aPower">A power.</param>
    public bool IsPowerReadyToMaster(EPower aPower)
    {
        PowerProgression aProgressionData = GetProgression(aPower);
        if (aProgressionData != null)
        {
            if (!aProgressionData.IsPowerMastered && aProgressionData.PowerXP == m_MaxPowerUpgrade)
            {
                return true;
            }
        }
        return false;
    }

    // Init Cleansing Timer
    public bool InitForbiddenDateTime(EPower aPower)
    {
        PowerProgression aProgress = GetProgression(aPower);
        if(aProgress == null)
            return false;

        // requested to init forbidden date time
        if(aProgress.m_ForbiddenDateTime == System.DateTime.MinValue)
        {
            // The timer starts only once. Later calls leave an existing timestamp as it is, so
            // rescans do not restart the lock.
            aProgress.m_ForbiddenDateTime = UnbiasedTime.Instance.Now();
            return true;
        }

        return false;
    }

    public const double FORBIDDEN_LOCK_TIME = 60*3; // 3 minutes

    // Check if cleansing timer is finished.
    public bool IsForbiddenTimerCompleted(EPower aPower)
    {
        PowerProgression aProgress = GetProgression(aPower);
        if(aProgress == null)
            return true;

        // not initialized
        if(aProgress.m_ForbiddenDateTime == System.DateTime.MinValue)
            return false;

        // The remaining lock time is 180 s minus the elapsed time. For example, for a start at
        // 10:00:00, the remaining time at 10:02:00 is 60 s, and from 10:03:00 on it is 0 or less,
        // which counts as done.
        TimeSpan diff = TimeSpan.FromSeconds(FORBIDDEN_LOCK_TIME) - (UnbiasedTime.Instance.Now() - aProgress.m_ForbiddenDateTime);
        bool isTimerFinished = (diff.TotalSeconds <= 0);
        return isTimerFinished;
    }
    
    // update power progression if it's not locked
    void AddPowerXP(EPower aPower, int aGainedXP)
    {
        AddPowerXP(GetProgression(aPower), aGainedXP);
    }

    // update power progression by instance
    void AddPowerXP(PowerProgression aProgression, int aGainedXP)
    {
        if (aProgression != null)
        {
            // XP always stays within 0 to m_MaxPowerUpgrade. A null progression, meaning the power
            // is not unlocked, is ignored.
            aProgression.PowerXP = Mathf.Clamp(aProgression.PowerXP + aGainedXP, 0, m_MaxPowerUpgrade);
        }
    }

    //
    // ISavedGameDataApplicator implementation
    //

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        PowerProgressionSaveData aPSaveData = aSaveData.m_ProgressionData.m_PowerProgression;

        // reset the progression before to apply further progression
        ClearProgression();
           
        PowerSelectorManager.PowerUnlocked = aPSaveData.m_PowerUnlockedToDisplay;

        if (aPSaveData.m_PowerProgressionList.Count > 0)
        {           
            int aPowerDataCount = aPSaveData.m_PowerProgressionList.Count;         
            for (int i = 0; i < aPowerDataCount; ++i)
            {
                PowerProgressionData aData = aPSaveData.m_PowerProgressionList[i];
                // Each entry goes through UnlockPower with 0 XP. This unlocks mechs, recomputes
                // card bonuses and starts forbidden timers, and only then is XP overwritten from
                // the save.
                UnlockPower(aData.m_Power);
                PowerProgression aResult = GetProgression(aData.m_Power);
                if (aResult != null)
                {
                    // legacy saves stored stars instead of XP
                    if (aData.m_StartCount != 0)
                        aResult.PowerXP = Mathf.Clamp(aData.m_StartCount * LEGACY_STAR_XP_CONVERSION, 0, m_MaxPowerUpgrade);
                    else
                        aResult.PowerXP = Mathf.Clamp(aData.m_PowerXP, 0, m_MaxPowerUpgrade);

                    if (aData.m_IsPowerMastered)
                        aResult.IsPowerMastered = true;

                    // The saved timestamp replaces the one InitCleansingProgression just set, so a
                    // forbidden power's lock resumes from its original start time.
                    aResult.m_ForbiddenDateTime = aData.m_ForbiddenDateTime;

                    aResult.m_HasBeenSeen = aData.m_HasBeenSeen;
                }
            }
        }
        else
        {
            int powerDataCount = aPSaveData.m_PowerProgressionList.Count;

            for (int i = 0; i < powerDataCount; ++i)
            {
                PowerStarProgressionData aOldData = (PowerStarProgressionData)(object) aPSaveData.m_PowerProgressionList[i];
                UnlockPower(aOldData.m_Power);
                PowerProgression aResult = GetProgression(aOldData.m_Power);
                if (aResult != null)
                {
                    aResult.PowerXP = aOldData.m_PowerXP;
                    aResult.IsPowerMastered = aOldData.m_IsPowerMastered;

                    aResult.m_ForbiddenDateTime = aOldData.m_ForbiddenDateTime;

                    aResult.m_HasBeenSeen = aOldData.m_HasBeenSeen;
                }
            }
        }

        // This runs after the save's powers are applied, so quest-owned powers are unlocked on top
        // of them. Entries 0, 1 and 2 of the quest list map to fixed powers.
        CheckForUnlockedPowersFromQuests(aSaveData);
    }

    //
    // ISavedGameDataApplicator implementation
    //

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        PowerProgressionSaveData aPSaveData = aSaveData.m_ProgressionData.m_PowerProgression;
        aPSaveData.m_PowerProgressionList.Clear();
        aPSaveData.m_PowerUnlockedToDisplay = PowerSelectorManager.PowerUnlocked;
        
        // Porting back the powers to the list
        PowerProgressionData aNewElementData;
        ObreVik.ReadOnlyDictionary<EPower, PowerProgression> aLoadedDictionary = AvailablePowerProgresionByEPower;

        foreach (KeyValuePair<EPower, PowerProgression> aKV in aLoadedDictionary)
        {
            PowerProgression pP = aKV.Value;
            aNewElementData = new PowerProgressionData(
                aKV.Key, pP.PowerXP, pP.IsPowerMastered, pP.m_ForbiddenDateTime, pP.m_HasBeenSeen);
            
            aPSaveData.m_PowerProgressionList.Add(aNewElementData);
        }
    }

    /// <summary>
    /// Merges the local save game data with the CloudBackup save game data.
    /// </summary>
    /// <param name="aLocalSaveData">The saved save game data.</param>
    /// <param name="aCloudSaveData">The fetched save game data.</param>
    /// <param name="aMergedSaveData">The merged save game data.</param>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        PowerProgressionSaveData aLocalProgressionData = aLocalSaveData.m_ProgressionData.m_PowerProgression;
        PowerProgressionSaveData aCloudProgressionData = aCloudSaveData.m_ProgressionData.m_PowerProgression;
        PowerProgressionSaveData aMergedProgressionData = aMergedSaveData.m_ProgressionData.m_PowerProgression;

        // The merged list is rebuilt from scratch, so entries existing only in the old merged data
        // are dropped.
        aMergedProgressionData.m_PowerProgressionList.Clear();
        
        // A zero value counts as unset, so local data is preferred unless it is 0, in which case
        // the cloud value is used.
        aMergedProgressionData.m_PowerUnlockedToDisplay = (aLocalProgressionData.m_PowerUnlockedToDisplay != 0) ? aLocalProgressionData.m_PowerUnlockedToDisplay : aCloudProgressionData.m_PowerUnlockedToDisplay;

        // Use an intermediate data structure to add the progression lists.
        // If a power is in both lists, keep the higher Star count or power XP.
        // If a power is only in one list, just add it.
        MergePowerProgressionList(aMergedProgressionData, aLocalProgressionData);
        // Order matters: local entries are added first, then cloud entries are merged into them,
        // which decides the mastery rule above.
        MergePowerProgressionList(aMergedProgressionData, aCloudProgressionData);
    }

    // Hack to unlock powers which were contained in quests
    private void CheckForUnlockedPowersFromQuests(SaveGameData aSaveData)
    {
        List<OwnedQuestData> aOwnedQuestData = aSaveData.m_OwnedQuestOwnData != null ? aSaveData.m_OwnedQuestOwnData : new List<OwnedQuestData>();

        if (aOwnedQuestData != null)
        {
            if (aOwnedQuestData.Count > 0 && aOwnedQuestData[0].m_IsOwned)
            {
                ProgressionManager.PowerProgressionManager.UnlockPower(EPower.CHILI_CON_CARNAGE);
            }
            if (aOwnedQuestData.Count > 1 && aOwnedQuestData[1].m_IsOwned)
            {
                ProgressionManager.PowerProgressionManager.UnlockPower(EPower.PRUNE_JUICE);
            }
            if (aOwnedQuestData.Count > 2 && aOwnedQuestData[2].m_IsOwned)
            {
                ProgressionManager.PowerProgressionManager.UnlockPower(EPower.LONG_GONG);
            }
        }
    }

    private void MergePowerProgressionList(PowerProgressionSaveData aMergeInto, PowerProgressionSaveData aToBeMerged)
    {
        List<PowerProgressionData> progressionDataToBeMergedList = aToBeMerged.m_PowerProgressionList;

        if (progressionDataToBeMergedList != null && progressionDataToBeMergedList.Count > 0)
        {
            List<PowerProgressionData> progressionDataTargetList = aMergeInto.m_PowerProgressionList;

            int progressionDataCount = progressionDataToBeMergedList.Count;
            PowerProgressionData progressionDataFound;
            PowerProgressionData loaded;
            for (int i = 0; i < progressionDataCount; ++i)
            {
                loaded = progressionDataToBeMergedList[i];

                if (TryFindPowerStarProgressionDataInList(progressionDataTargetList, loaded, out progressionDataFound))
                {
                    PowerProgressionData target = progressionDataFound;
                    PowerProgressionData source = loaded;

                    if (loaded.m_StartCount != 0)
                    {
                        // A legacy star count in the incoming entry is converted at 20 XP per star
                        // and never lowers XP. For example, 4 stars gives 80, and max(80, 60)
                        // keeps 80. The conversion is used whenever the incoming entry holds a
                        // nonzero star count.
                        int convertedXP = loaded.m_StartCount * LEGACY_STAR_XP_CONVERSION;
                        target.m_PowerXP = Math.Max(convertedXP, target.m_PowerXP);
                    }
                    else if (target.m_PowerXP < source.m_PowerXP)
                    {
                        target.m_PowerXP = source.m_PowerXP;
                    }

                    // Mastery is combined with OR: if either save has mastered the power, the
                    // merged save has too.
                    target.m_IsPowerMastered = (source.m_IsPowerMastered || target.m_IsPowerMastered);
                    // The seen flag is sticky: if either save has seen the power, the merged save
                    // has too.
                    target.m_HasBeenSeen = (source.m_HasBeenSeen || target.m_HasBeenSeen);
                }
                else
                {
                    PowerProgressionData source = loaded;
                    // New merged entries start at 0 XP and keep the source forbidden timestamp.
                    // Mastery is copied only when XP comes from the non-legacy branch, so a
                    // star-only entry merges as not mastered.
                    PowerProgressionData target = new PowerProgressionData(loaded.m_Power, 0, loaded.m_ForbiddenDateTime.Ticks);
                    if (loaded.m_StartCount != 0)
                    {
                        int convertedXP = loaded.m_StartCount * LEGACY_STAR_XP_CONVERSION;
                        target.m_PowerXP = Math.Max(target.m_PowerXP, convertedXP);
                    }
                    else if (source.m_PowerXP != 0)
                    {
                        target.m_PowerXP = source.m_PowerXP;
                        target.m_IsPowerMastered = source.m_IsPowerMastered;
                    }

                    // This clears the star count on the source entry itself, so the source save
                    // data is changed by merging.
                    loaded.m_StartCount = 0;
                    progressionDataTargetList.Add(target);
                }
            }
        }
    }

    private bool TryFindPowerStarProgressionDataInList(List<PowerProgressionData> aPowerProgressionList, PowerProgressionData aPowerProgressionToLookFor, out PowerProgressionData aFoundData)
    {
        aFoundData = null;
        bool foundPowerStarProgressionData = false;

        int powerDataCount = aPowerProgressionList.Count;
        for (int i = 0; i < powerDataCount; ++i)
        {
            PowerProgressionData progressionData = aPowerProgressionList[i];

            if (progressionData.m_Power == aPowerProgressionToLookFor.m_Power)
            {
                foundPowerStarProgressionData = true;
                aFoundData = progressionData;
                break;
            }
        }

        return foundPowerStarProgressionData;
    }
}

public class PowerProgression
{
    public EPower Power;
    public int PowerXP;

    private bool m_IsPowerMastered;
    public bool IsPowerMastered
    {
        get
        {
            return m_IsPowerMastered;
        }

        set
        {
            // The mastered list is notified only on a false-to-true change. Setting it to true
            // again adds nothing.
            if (!m_IsPowerMastered 
                && value)
            {
                PowerUtil.AddMasteredPower(Power);
            }

            m_IsPowerMastered = value;
        }    
    }

    public System.DateTime m_ForbiddenDateTime;
    public bool m_HasBeenSeen = false;

    public bool HasNotification(bool aIncludesMastery = true)
    {
        // A notification shows while the power is unseen or, when mastery is included, while it
        // sits at max XP without being mastered.
        return !m_HasBeenSeen || (aIncludesMastery && !IsPowerMastered && PowerXP == ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade);
    }
}

[System.Serializable]
public class PowerEnhancesData
{
    public int StarCount;
    [Range(0f, 1f)]
    public float Percent;
}

[System.Serializable]
public class MaxEnergyPerKnightLevel
{
    public float m_KnightLevel;
    public float m_MaxEnergy;
}
