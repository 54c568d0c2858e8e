/*
 * Keeps the player's inventory state in one singleton: three equipped power slots, a 5-by-3 grid
 * of saved power combos, the blueprints currently held with their stack sizes, running earned and
 * spent blueprint tallies, a wallet and a challenge inventory. Blueprints come in through
 * AddBlueprintToInventory, which grows stacks and may raise notification icons. They leave through
 * the two Consume methods, which record spent counts and fire OnBluePrintSpent. The earned and
 * spent tallies are saved, not the held list, and loading rebuilds held stacks as earned minus
 * spent. Saving, loading and merging local with cloud data handle combos first, then currency,
 * powers and blueprints, and hand off to the challenge inventory last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;

public class InventoryManager : MonoSingleton<InventoryManager>, ISavedGameDataApplicator
{
    /// <summary>
    /// Raised once per blueprint unit spent from an equipment slot, and once per whole stack
    /// consumed for a vehicle slot; in the vehicle case it fires before the stack is reset and
    /// removed.
    /// </summary>
    public event Action<Blueprint> OnBluePrintSpent;

    /// <summary>
    /// Always three entries, one per slot; slots are overwritten by index and never added or
    /// removed, with EPower.NONE marking an empty slot.
    /// </summary>
    private List<EPower> mEquippedPowerList;
    /// <summary>
    /// Rows are combos and columns are the three powers of each; row 0 is compared against rows 1
    /// to 4 by IsComboPowerNeedToBeSaved, and a row counts as empty when its first power is
    /// EPower.NONE.
    /// </summary>
    private EPower[,] m_SavedComboPower;

    [ReadOnly]
    public List<Blueprint> mBlueprintList;
    private Wallet mWallet;
    /// <summary>
    /// One entry per item id with a running count; this tally, not mBlueprintList, is what gets
    /// written to the save.
    /// </summary>
    private List<BlueprintInfo> m_EarnedBlueprintList;
    /// <summary>
    /// Same shape as the earned tally; loading subtracts these counts from the earned ones to
    /// rebuild held stacks.
    /// </summary>
    private List<BlueprintInfo> m_SpentBlueprintList;
    private ChallengeInventory m_Challenge;

    /// <summary>
    /// Static shortcut through the singleton instance; the field is null until Init has run,
    /// because the constructor does not create it.
    /// </summary>
    public static ChallengeInventory Challenge { get { return Instance.m_Challenge; } set { Instance.m_Challenge = value; } }

    public InventoryManager()
    {
        // Three NONE slots give GetPowerAtIndex, SetPowerAtIndex and ClearEquipedPower fixed
        // indices 0 to 2 to work with.
        mEquippedPowerList = new List<EPower>() { EPower.NONE, EPower.NONE, EPower.NONE };
        // Five combos of three powers each; entries start at the default EPower value until they
        // are loaded or set.
        m_SavedComboPower = new EPower[5, 3];
        mBlueprintList = new List<Blueprint>();
        // The wallet exists from construction but is only initialized later, in Init.
        mWallet = new Wallet();
        m_EarnedBlueprintList = new List<BlueprintInfo>();
        m_SpentBlueprintList = new List<BlueprintInfo>();
    }

    protected override void Init()
    {
        // Wallet setup and challenge creation happen here rather than in the constructor, so
        // Challenge stays null until the singleton has been initialized.
        mWallet.Init();
        m_Challenge = new ChallengeInventory();
    }

    public bool IsPowerEquipped(EPower aPower)
    {
        // Uses the list's default equality, so asking about EPower.NONE returns true whenever any
        // slot is empty.
        return mEquippedPowerList.IndexOf(aPower) != -1;
    }

    public EPower GetNextAvailablePower()
    {
        // Stays NONE when every unlocked power is already equipped or not yet released.
        EPower aNextPower = EPower.NONE;
        // The order of the unlocked list decides the result: the first power that is both
        // unequipped and released is returned.
        ReadOnlyCollection<EPower> aUsefulPowerList = ProgressionManager.PowerProgressionManager.UnlockedPower;

        foreach (EPower aPower in aUsefulPowerList)
        {
            if (!IsPowerEquipped(aPower) && PowerUtil.IsPowerReleased(aPower))
            {
                aNextPower = aPower;
                break;
            }
        }

        return aNextPower;
    }

    public void SwapPower(int aIndex1, int aIndex2)
    {
        // Both powers are read before either write, so the second write does not pick up the
        // result of the first.
        EPower aPower1 = GetPowerAtIndex(aIndex1);
        EPower aPower2 = GetPowerAtIndex(aIndex2);

        // Each write goes through SetPowerAtIndex's unlock and release check on its own, so a
        // power that fails the check leaves its target slot unchanged.
        SetPowerAtIndex(aIndex1, aPower2);
        SetPowerAtIndex(aIndex2, aPower1);
    }

    public int GetEquippedPowerIndex(EPower aEpower)
    {
        // Powers not held return early; if the same power sits in several slots, the loop below
        // returns the lowest index.
        if (!IsPowerEquipped(aEpower))
        {
            return -1;
        }

        for (int aPowerIndex = 0; aPowerIndex < mEquippedPowerList.Count; aPowerIndex++)
        {
            if (mEquippedPowerList[aPowerIndex] == aEpower)
            {
                return aPowerIndex;
            }
        }

        return -1;
    }

    public int GetMerlokPowerEquippedSlot()
    {
        for (int aPowerIndex = 0; aPowerIndex < mEquippedPowerList.Count; aPowerIndex++)
        {
            // NONE slots are skipped before the power-data lookup; the first slot whose power is
            // flagged as a Merlok power wins, or -1 is returned when none is.
            if (mEquippedPowerList[aPowerIndex] != EPower.NONE && EPowerMap.GetPowerData(mEquippedPowerList[aPowerIndex]).m_IsMerlokPower)
            {
                return aPowerIndex;
            }
        }
        return -1;
    }

    public EPower GetPowerAtIndex(int aIndex)
    {
        // Indices past the last slot read as empty instead of throwing; a negative index still
        // reaches the list indexer, which throws.
        if (aIndex >= mEquippedPowerList.Count)
        {
            return EPower.NONE;
        }

        return mEquippedPowerList[aIndex];
    }

    public void SetPowerAtIndex(int aIndex, EPower aPower)
    {
        // A power is written only when it is unlocked and released, unless life scanning is
        // switched on, which bypasses both checks; otherwise the call changes nothing and reports
        // nothing. The index must be 0, 1 or 2.
        if ((ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower) && PowerUtil.IsPowerReleased(aPower))
            || PowerUtil.m_CanScanLife)
        {
            mEquippedPowerList[aIndex] = aPower;
        }
    }

    public void SetComboPowerSaved(int aIndex, EPower[] aPowers)
    {
        // Copies the given powers into row aIndex; aIndex must be below 5 and aPowers at most 3
        // long, or the grid indexer throws. A shorter array leaves the remaining columns as they
        // were.
        for (int aPwIndex = 0; aPwIndex < aPowers.Length; aPwIndex++)
        {
            m_SavedComboPower[aIndex, aPwIndex] = aPowers[aPwIndex];
        }
    }

    public void AddStaffComboPower()
    {
        // The new layout is built in a scratch array, so reading the old rows is not disturbed by
        // writing the shifted ones.
        EPower[,] combos = new EPower[5, 3];
        // Casting of the staff will always be at position two
        combos[1, 0] = EPower.THE_STAFF_OF_MERLOK;
        combos[1, 1] = EPower.RUSHING_STRIKE;
        combos[1, 2] = EPower.LONG_GONG;

        // Old rows 1, 2 and 3 slide down to rows 2, 3 and 4, and old row 4 is dropped. Row 0 ends
        // at the default EPower value because combos never sets it.
        combos[2, 0] = m_SavedComboPower[1, 0];
        combos[2, 1] = m_SavedComboPower[1, 1];
        combos[2, 2] = m_SavedComboPower[1, 2];

        combos[3, 0] = m_SavedComboPower[2, 0];
        combos[3, 1] = m_SavedComboPower[2, 1];
        combos[3, 2] = m_SavedComboPower[2, 2];

        combos[4, 0] = m_SavedComboPower[3, 0];
        combos[4, 1] = m_SavedComboPower[3, 1];
        combos[4, 2] = m_SavedComboPower[3, 2];

        // The grid is replaced rather than edited, so an array handed out earlier by
        // GetSavedComboPowers keeps the old layout.
        m_SavedComboPower = new EPower[,]
        {{combos[0, 0], combos[0, 1], combos[0, 2]}, {combos[1, 0], combos[1, 1], combos[1, 2]},
          {combos[2, 0], combos[2, 1], combos[2, 2]}, {combos[3, 0], combos[3, 1], combos[3, 2]},
          {combos[4, 0], combos[4, 1], combos[4, 2]}};
    }

    public ReadOnlyCollection<EPower> GetEquippedPowers()
    {
        return mEquippedPowerList.AsReadOnly();
    }

    public EPower[,] GetSavedComboPowers()
    {
        return m_SavedComboPower;
    }

    public bool IsComboPowerNeedToBeSaved()
    {
        // Row 0 is compared with each of rows 1 to 4 column by column; a match on all three powers
        // means it is already stored. For example, row 0 {A,B,C} against row 2 {A,B,C} gives
        // false, while {A,B,C} against {A,C,B} keeps searching.
        for (int i = 1; i < m_SavedComboPower.GetLength(0); i++)
        {
            if (m_SavedComboPower[0, 0] == m_SavedComboPower[i, 0] &&
                m_SavedComboPower[0, 1] == m_SavedComboPower[i, 1] &&
                m_SavedComboPower[0, 2] == m_SavedComboPower[i, 2])
            {
                return false;
            }
        }

        return true;
    }

    public int GetComboSaveEmptySlot()
    {
        EPower[,] aCombos = GetSavedComboPowers();

        // Row 0 is never offered as a slot; the first of rows 1 to 4 whose first power is NONE is
        // returned, or -1 when all four are taken.
        for (int i = 1; i < aCombos.GetLength(0); i++)
        {
            if (aCombos[i, 0] == EPower.NONE)
            {
                return i;
            }
        }

        return -1;
    }

    public Wallet Wallet
    {
        get
        {
            return mWallet;
        }
    }

    public void AddBlueprintToInventory(Blueprint aBlueprintToAdd, EEconomyEventLocation aLocation)
    {
        // Contains keeps duplicate blueprint objects out of the list, while repeated calls still
        // grow the stack below.
        if (!mBlueprintList.Contains(aBlueprintToAdd))
        {
            mBlueprintList.Add(aBlueprintToAdd);
        }

        // Loading passes LoadSaveGame, so the earned tally, already restored from the save, is not
        // counted twice and no analytics event is logged.
        if (aLocation != EEconomyEventLocation.LoadSaveGame)
        {
            AddEarnedBlueprint(aBlueprintToAdd.m_ItemId, 1);
            AnalyticsManager.EconomyAnalytics.LogAddItemToInventory(aBlueprintToAdd.m_ItemName, aLocation);
        }

        // The max stack size is refreshed before the item is pushed, so the stack is measured
        // against the current limit.
        aBlueprintToAdd.UpdateMaxStackSize();
        aBlueprintToAdd.AddItemToStack();
        // No icons are raised while loading; ApplyFromSaveGameData instead asks the progressions
        // to initialize notifications when the save manager's flags request it.
        if (aLocation != EEconomyEventLocation.LoadSaveGame)
        {
            CheckForAddingNotifIcon(aBlueprintToAdd);
        }
    }

    private void CheckForAddingNotifIcon(Blueprint aBlueprint)
    {
        // Equipment blueprints raise an icon when the progression says the knight's slot can be
        // upgraded. Vehicle blueprints raise one when their stack reaches the max of the matching
        // part in the knight's vehicle data. Other blueprint types raise nothing.
        switch (aBlueprint.m_BlueprintType)
        {
            case EBlueprintType.Equipment:
                {
                    EquipmentBlueprint aEquipmentBlueprint = (EquipmentBlueprint)aBlueprint;
                    if (ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(aEquipmentBlueprint.m_SlotType, aEquipmentBlueprint.m_Knight))
                    {
                        AddNotifIcon(aBlueprint);
                    }
                }
                break;

            case EBlueprintType.Vehicle:
                {
                    VehicleBlueprint aVehicleBlueprint = (VehicleBlueprint)aBlueprint;
                    VehiculeData aData = VehiculeManager.Instance.GetVehiculeDataByKnightType(aVehicleBlueprint.m_Knight);

                    for (int i = 0; i < aData.m_VehiculePart.Count; i++)
                    {
                        // Each part's blueprint reference is resolved and matched by item id, so
                        // only the part that was just earned is tested against its own max stack
                        // size.
                        VehicleBlueprint aBpToCheck = aData.m_VehiculePart[i].BlueprintRef.target as VehicleBlueprint;
                        if (aBpToCheck.m_ItemId == aBlueprint.m_ItemId)
                        {
                            if (aBlueprint.m_CurrentStackSize >= aBpToCheck.m_MaxStackSize)
                            {
                                AddNotifIcon(aBlueprint);
                            }
                        }
                    }
                }
                break;
        }
    }

    private void AddNotifIcon(Blueprint aBlueprint)
    {
        // Maps blueprint type, then slot or part, then knight, to one notification flow; any
        // combination not listed adds nothing.
        switch (aBlueprint.m_BlueprintType)
        {
            case EBlueprintType.Equipment:
                {
                    EquipmentBlueprint aEquipmentBlueprint = (EquipmentBlueprint)aBlueprint;
                    // Mech knights reuse the four equipment slot types for mech parts: helmet
                    // gives arms, shoulder pads give weapon, armor gives torso and weapon gives
                    // legs.
                    switch (aEquipmentBlueprint.m_SlotType)
                        {
                        case EBlueprintEquipmentSlotType.Helmet:
                            switch (aEquipmentBlueprint.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronHelmet); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlHelmet); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayHelmet); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyHelmet); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceHelmet); break;

                                case EKnightType.AaronMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechArms); break;
                                case EKnightType.AxlMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechArms); break;
                                case EKnightType.ClayMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechArms); break;
                                case EKnightType.MacyMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechArms); break;
                                case EKnightType.LanceMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechArms); break;
                            }
                            break;
                        case EBlueprintEquipmentSlotType.ShoulderPads:
                            switch (aEquipmentBlueprint.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronChest); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlChest); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayChest); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyChest); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceChest); break;

                                case EKnightType.AaronMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechWeapon); break;
                                case EKnightType.AxlMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechWeapon); break;
                                case EKnightType.ClayMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechWeapon); break;
                                case EKnightType.MacyMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechWeapon); break;
                                case EKnightType.LanceMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechWeapon); break;
                            }
                            break;
                        case EBlueprintEquipmentSlotType.Armor:
                            switch (aEquipmentBlueprint.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronPants); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlPants); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayPants); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyPants); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LancePants); break;

                                case EKnightType.AaronMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechTorso); break;
                                case EKnightType.AxlMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechTorso); break;
                                case EKnightType.ClayMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechTorso); break;
                                case EKnightType.MacyMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechTorso); break;
                                case EKnightType.LanceMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechTorso); break;
                            }
                            break;
                        case EBlueprintEquipmentSlotType.Weapon:
                            switch (aEquipmentBlueprint.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronWeapon); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlWeapon); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayWeapon); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyWeapon); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceWeapon); break;

                                case EKnightType.AaronMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronMechLegs); break;
                                case EKnightType.AxlMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlMechLegs); break;
                                case EKnightType.ClayMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayMechLegs); break;
                                case EKnightType.MacyMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyMechLegs); break;
                                case EKnightType.LanceMech: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceMechLegs); break;
                            }
                            break;
                    }
                }
                break;

            case EBlueprintType.Vehicle:
                {
                    VehicleBlueprint aVehicleBlueprint = (VehicleBlueprint)aBlueprint;
                    // The full-stack test is repeated here, so a vehicle part raises no icon while
                    // its stack is below its max.
                    if (aVehicleBlueprint.m_CurrentStackSize >= aVehicleBlueprint.m_MaxStackSize)
                    {
                        // Which car section a part number maps to differs per knight, as listed,
                        // and only the five non-mech knights have vehicle flows.
                        switch (aVehicleBlueprint.m_VehiclePartType)
                        {
                            case EBlueprintVehiclePartType.VehiclePart1:
                                switch (aVehicleBlueprint.m_Knight)
                                {
                                    case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronCarTopPart); break;
                                    case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlCarTopPart); break;
                                    case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayCarMiddlePart); break;
                                    case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyCarDownPart); break;
                                    case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceCarMiddlePart); break;
                                }
                                break;
                            case EBlueprintVehiclePartType.VehiclePart2:
                                switch (aVehicleBlueprint.m_Knight)
                                {
                                    case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronCarMiddlePart); break;
                                    case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlCarMiddlePart); break;
                                    case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayCarDownPart); break;
                                    case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyCarMiddlePart); break;
                                    case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceCarTopPart); break;
                                }
                                break;
                            case EBlueprintVehiclePartType.VehiclePart3:
                                switch (aVehicleBlueprint.m_Knight)
                                {
                                    case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronCarDownPart); break;
                                    case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlCarDownPart); break;
                                    case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayCarTopPart); break;
                                    case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyCarTopPart); break;
                                    case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceCarDownPart); break;
                                }
                                break;
                        }
                    }
                }
                break;
        }
    }

    public bool IsBlueprintAlreadyUnlocked(Blueprint aBlueprint)
    {
        // Checks presence in the held list only, so a blueprint that was fully consumed and
        // removed reports false again.
        return mBlueprintList.Contains(aBlueprint);
    }

    public bool IsBlueprintStackFull(Blueprint aBlueprint)
    {
        // The max is refreshed first so the fullness test uses the current limit rather than an
        // outdated one.
        aBlueprint.UpdateMaxStackSize();
        return aBlueprint.IsStackFull();
    }

    public bool IsBlueprintStackFullWithExtra(Blueprint aBlueprint, int aExtra)
    {
        // Refreshes the max first, as IsBlueprintStackFull does, then passes aExtra to the
        // blueprint's own test.
        aBlueprint.UpdateMaxStackSize();
        return aBlueprint.IsStackFullWithExtra(aExtra);
    }

    public int GetStackCountLeft(Blueprint aBlueprint)
    {
        // Unlike the two checks above, this does not refresh the max stack size first.
        return aBlueprint.GetStackCountRemaining();
    }

    public int GetMaxBlueprintCountForVehiculeSlot(EKnightType aKnightType, EBlueprintVehiclePartType aVehiculePartType)
    {
        int aCount = 0;

        // Only blueprints still held are searched, so the result is 0 when the knight holds no
        // blueprint for that part, not the part's configured max; the first match wins.
        foreach (Blueprint aBlueprint in mBlueprintList)
        {
            if (aBlueprint.m_Knight == aKnightType && aBlueprint.m_BlueprintType == EBlueprintType.Vehicle)
            {
                VehicleBlueprint aVehiculeBlueprint = aBlueprint as VehicleBlueprint;
                if (aVehiculePartType == aVehiculeBlueprint.m_VehiclePartType)
                {
                    aCount = aBlueprint.m_MaxStackSize;
                    break;
                }
            }
        }

        return aCount;
    }

    public int GetBlueprintCountForVehiculeSlot(EKnightType aKnightType, EBlueprintVehiclePartType aVehiculePartType)
    {
        int aCount = 0;

        // Same search as the max-count lookup, but it returns the current stack size, or 0 when
        // nothing matching is held.
        foreach(Blueprint aBlueprint in mBlueprintList)
        {
            if (aBlueprint.m_Knight == aKnightType && aBlueprint.m_BlueprintType == EBlueprintType.Vehicle)
            {
                VehicleBlueprint aVehiculeBlueprint = aBlueprint as VehicleBlueprint;
                if (aVehiculePartType == aVehiculeBlueprint.m_VehiclePartType)
                {
                    aCount = aBlueprint.m_CurrentStackSize;
                    break;
                }
            }
        }

        return aCount;
    }

    public bool ConsumeBlueprintForVehiculeSlot(EKnightType aKnightType, EBlueprintVehiclePartType aVehiculePartType)
    {
        bool aReturnValue = false;

        // Consumes the whole stack of the first matching vehicle blueprint at once and returns
        // true, or returns false when none is held.
        for (int aIndexBlueprint = 0; aIndexBlueprint < mBlueprintList.Count; aIndexBlueprint++)
        {
            Blueprint aBlueprint = mBlueprintList[aIndexBlueprint];
            if (aBlueprint.m_Knight == aKnightType && aBlueprint.m_BlueprintType == EBlueprintType.Vehicle)
            {
                VehicleBlueprint aVehiculeBlueprint = aBlueprint as VehicleBlueprint;
                if (aVehiculePartType == aVehiculeBlueprint.m_VehiclePartType)
                {
                    // Listeners see the blueprint before its stack is reset and it leaves the
                    // list.
                    if (OnBluePrintSpent != null)
                    {
                        OnBluePrintSpent(aBlueprint);
                    }

                    // The entire current stack is recorded as spent in one step; for example, a
                    // stack of 4 adds 4 to that id's spent count.
                    AddSpentBlueprint(mBlueprintList[aIndexBlueprint].m_ItemId, (uint)mBlueprintList[aIndexBlueprint].m_CurrentStackSize);
                    // Resetting and removing together keep the held list and the stack in step; a
                    // later AddBlueprintToInventory re-adds the same object and grows its stack
                    // again.
                    mBlueprintList[aIndexBlueprint].ResetStackSize();
                    mBlueprintList.RemoveAt(aIndexBlueprint);
                    
                    aReturnValue = true;

                    AnalyticsManager.EconomyAnalytics.LogSpentBluePrintEvent(aBlueprint.m_BlueprintType.ToString());

                    // Only one blueprint is consumed per call.
                    break;
                }
            }
        }
        return aReturnValue;
    }

    public int GetBlueprintCountForKnightEquipmentSlot(EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType)
    {
        int aCount = 0;

        foreach (Blueprint aBlueprint in mBlueprintList)
        {
            if (aBlueprint.m_Knight == aKnightType && aBlueprint.m_BlueprintType == EBlueprintType.Equipment)
            {
                EquipmentBlueprint aEquipmentBlueprint = aBlueprint as EquipmentBlueprint;
                if (aEquipmentBlueprint.m_SlotType == aSlotType)
                {
                    aCount = aBlueprint.m_CurrentStackSize;
                    break;
                }
            }
        }

        return aCount;
    }

    public bool ConsumeBlueprintForKnightEquipmentSlot(EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType, int aCost)
    {
        // Spends aCost units one at a time from the matching blueprint, recording, logging and
        // notifying for each unit.
        for (int aIndexBlueprint = 0; aIndexBlueprint < mBlueprintList.Count; aIndexBlueprint++)
        {
            Blueprint aBlueprint = mBlueprintList[aIndexBlueprint];
            if (aBlueprint.m_Knight == aKnightType && aBlueprint.m_BlueprintType == EBlueprintType.Equipment)
            {
                EquipmentBlueprint aEquipmentBlueprint = aBlueprint as EquipmentBlueprint;
                if (aEquipmentBlueprint.m_SlotType == aSlotType)
                {
                    // Each unit adds 1 to the spent tally; for example, a stack of 3 with cost 2
                    // leaves a stack of 1 and adds 2 to spent. If the stack reaches 0 first, the
                    // blueprint leaves the list and the rest of the cost is not taken.
                    for (int aIndex = 0; aIndex < aCost; aIndex++)
                    {
                        AddSpentBlueprint(mBlueprintList[aIndexBlueprint].m_ItemId, 1);
                        aBlueprint.m_CurrentStackSize--;
                        AnalyticsManager.EconomyAnalytics.LogSpentBluePrintEvent(aBlueprint.m_BlueprintType.ToString());
                        if (OnBluePrintSpent != null)
                        {
                            OnBluePrintSpent(aBlueprint);
                        }

                        if (aBlueprint.m_CurrentStackSize == 0)
                        {
                            mBlueprintList.RemoveAt(aIndexBlueprint);
                            break;
                        }
                    }
                    // Runs after the unit loop whether or not the blueprint was removed.
                    aBlueprint.UpdateMaxStackSize();
                }
            }
        }

        // The result is true on every path, including when no matching blueprint exists.
        return true;
    }

    public void AddSpentBlueprint(string aItemID, uint aCount)
    {
        // Entries are matched by item id, so each id has a single entry whose count grows; an
        // unseen id appends a new entry.
        for (int aIndex = 0; aIndex < m_SpentBlueprintList.Count; aIndex++)
        {
            if (m_SpentBlueprintList[aIndex].m_ItemId == aItemID)
            {
                m_SpentBlueprintList[aIndex].m_Count += aCount;
                return;
            }
        }

        m_SpentBlueprintList.Add(new BlueprintInfo(aItemID, aCount));
    }

    public void AddEarnedBlueprint(string aItemID, uint aCount)
    {
        // Same id-keyed tally as AddSpentBlueprint, kept in the earned list.
        for (int aIndex = 0; aIndex < m_EarnedBlueprintList.Count; aIndex++)
        {
            if (m_EarnedBlueprintList[aIndex].m_ItemId == aItemID)
            {
                m_EarnedBlueprintList[aIndex].m_Count += aCount;
                return;
            }
        }

        m_EarnedBlueprintList.Add(new BlueprintInfo(aItemID, aCount));
    }

    public int GetEarnedBlueprintAmount()
    {
        int aBluePrintAmount = 0;
        // Sums all counts, casting each unsigned count to int; for example, entries of 3 and 5
        // give 8.
        for (int aIndex = 0; aIndex < m_EarnedBlueprintList.Count; aIndex++)
        {
            aBluePrintAmount += (int)m_EarnedBlueprintList[aIndex].m_Count;
        }

        return aBluePrintAmount;
    }

    public int GetSpentBlueprintAmount()
    {
        int aBluePrintAmount = 0;
        // Reads through the read-only wrapper rather than the field; the sum is the same.
        for (int aIndex = 0; aIndex < SpentBlueprintList.Count; aIndex++)
        {
            aBluePrintAmount += (int)SpentBlueprintList[aIndex].m_Count;
        }

        return aBluePrintAmount;
    }

    public void SetupPowerForTutorialStart()
    {
        // Power progression is cleared first, then all three slots are emptied.
        ProgressionManager.PowerProgressionManager.ClearProgression();

        ClearEquipedPower();
    }

    public void UnloadSpecificPowersDatas()
    {
        for (int aPowerEquippedIndex = 0; aPowerEquippedIndex < mEquippedPowerList.Count; aPowerEquippedIndex++)
        {
            // Empty slots are skipped; for each equipped power, its specific data bundle is closed
            // by name.
            if (mEquippedPowerList[aPowerEquippedIndex] != EPower.NONE)
            {
                AssetBundleManager.Instance.CloseBundle(PowerUtil.GetPowerData(mEquippedPowerList[aPowerEquippedIndex]).m_SpecificDataResource.AssetBundleName);
            }
        }
    }

    public void ClearEquipedPower()
    {
        // Writes directly rather than through SetPowerAtIndex, so the unlock check can never block
        // clearing.
        mEquippedPowerList[0] = EPower.NONE;
        mEquippedPowerList[1] = EPower.NONE;
        mEquippedPowerList[2] = EPower.NONE;
    }

    public Blueprint GetBlueprintById(string aItemId)
    {
        Blueprint aBlueprint = null;

        // The item id is handed to RData and its target is cast with as, so an id whose target is
        // not a Blueprint yields null.
        RData aData = new RData(aItemId);
        aBlueprint = aData.target as Blueprint;

        return aBlueprint;
    }

    public ReadOnlyCollection<Blueprint> BlueprintList
    {
        get
        {
            // The read-only wrapper stops callers from adding or removing entries, though the
            // blueprint objects inside stay mutable.
            return mBlueprintList.AsReadOnly();
        }
    }

    public ReadOnlyCollection<BlueprintInfo> EarnedBlueprintList
    {
        get
        {
            return m_EarnedBlueprintList.AsReadOnly();
        }
    }

    public ReadOnlyCollection<BlueprintInfo> SpentBlueprintList
    {
        get
        {
            return m_SpentBlueprintList.AsReadOnly();
        }
    }

    public void Clear()
    {
        // Resets held blueprints, both tallies and the slots; the wallet, saved combos and
        // challenge inventory are left as they are.
        mBlueprintList.Clear();
        m_EarnedBlueprintList.Clear();
        m_SpentBlueprintList.Clear();
        ClearEquipedPower();
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        // Combos load first; currency, powers, the spent tally, the earned tally and held stacks
        // follow, and challenge data comes last.
        LoadSavedCombo(aSaveData);

        InventoryData aInventoryData = aSaveData.m_InventoryData;
        mWallet.SetEarnedCurrencyByType(ECurrencyType.MemoryBit, aInventoryData.m_EarnedMemoryBits);
        mWallet.SetSpentCurrencyByType(ECurrencyType.MemoryBit, aInventoryData.m_SpentMemoryBits);

        // Saved powers go through SetPowerAtIndex, so a power that is no longer unlocked or
        // released is not restored, and its slot keeps its current value.
        if (aInventoryData.m_EquippedPowerList != null)
        {
            for (int aIndex = 0; aIndex < aInventoryData.m_EquippedPowerList.Length; aIndex++)
            {
                SetPowerAtIndex(aIndex, aInventoryData.m_EquippedPowerList[aIndex]);
            }
        }

        // Spent counts are restored into the tally exactly as saved.
        for (int aIndex = 0; aIndex < aInventoryData.m_SpentBlueprintList.Count; aIndex++)
        {
            AddSpentBlueprint(aInventoryData.m_SpentBlueprintList[aIndex].m_BlueprintId, aInventoryData.m_SpentBlueprintList[aIndex].m_StackCount);
        }

        string aItemId = string.Empty;
        uint aStackCount = 0;
        for (int aIndex = 0; aIndex < aInventoryData.m_EarnedBlueprintList.Count; aIndex++)
        {
            aItemId = aInventoryData.m_EarnedBlueprintList[aIndex].m_BlueprintId;
            aStackCount = aInventoryData.m_EarnedBlueprintList[aIndex].m_StackCount;
            // The earned tally takes the full saved count; only the local copy used for held
            // stacks is reduced below.
            AddEarnedBlueprint(aItemId, aStackCount);

            // The held stack is earned minus spent for the same id, clamped at 0 because the count
            // is unsigned: earned 5 and spent 3 gives 2, earned 5 and spent 7 gives 0. If an id
            // appears in several spent entries, each one is subtracted in turn.
            for (int aSpentBpIndex = 0; aSpentBpIndex < aInventoryData.m_SpentBlueprintList.Count; aSpentBpIndex++)
            {
                if (aItemId == aInventoryData.m_SpentBlueprintList[aSpentBpIndex].m_BlueprintId)
                {
                    if (aInventoryData.m_SpentBlueprintList[aSpentBpIndex].m_StackCount > aStackCount)
                    {
                        aStackCount = 0;
                    }
                    else
                    {
                        aStackCount -= aInventoryData.m_SpentBlueprintList[aSpentBpIndex].m_StackCount;
                    }
                }
            }

            Blueprint aBlueprint = GetBlueprintById(aItemId);

            // Ids that no longer resolve to a Blueprint stay in the earned tally but add nothing
            // to the held list.
            if (aBlueprint == null)
            {
                continue;
            }

            // The stack is reset before re-adding so it holds exactly the loaded count rather than
            // adding to an earlier one.
            aBlueprint.ResetStackSize();

            // One add per unit, each flagged as loading, so the earned tally, analytics and icons
            // stay untouched while the stack grows.
            for (int aCount = 0; aCount < aStackCount; aCount++)
            {
                AddBlueprintToInventory(aBlueprint, EEconomyEventLocation.LoadSaveGame);
            }
        }

        // Notifications are rebuilt only when the save manager asks for it, since loading itself
        // raises no icons.
        if (SaveManager.Instance.m_NeedToInitializeEquipmentNotifs)
        {
            ProgressionManager.Instance.EquipmentProgression.InitializeNotificationsAfterSaveMerge();
        }

        if (SaveManager.Instance.m_NeedToInitializeVehicleNotifs)
        {
            ProgressionManager.Instance.GarageProgression.InitializeNotificationsAfterSaveMerge();
        }

        m_Challenge.ApplyFromSaveGameData(aSaveData);
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        // Save combos
        SaveSavedCombo(aSaveData);

        InventoryData aInventoryData = aSaveData.m_InventoryData;

        // Only the MemoryBit currency is written here; other wallet currencies are not stored by
        // this method.
        aInventoryData.m_EarnedMemoryBits = mWallet.GetEarnedCurrencyByType(ECurrencyType.MemoryBit);
        aInventoryData.m_SpentMemoryBits = mWallet.GetSpentCurrencyByType(ECurrencyType.MemoryBit);

        BlueprintData aBluePrintData;
        BlueprintInfo aBlueprintInfo;

        ReadOnlyCollection<EPower> aCollection = GetEquippedPowers();
        // A fresh array sized to the slot count, so the save holds a copy rather than the live
        // list.
        aInventoryData.m_EquippedPowerList = new EPower[aCollection.Count];
        for (int aIndex = 0; aIndex < aCollection.Count; aIndex++)
        {
            aInventoryData.m_EquippedPowerList[aIndex] = aCollection[aIndex];
        }

        // Earned and spent tallies are appended to the lists already present on the save data, not
        // written into new lists.
        for (int aIndex = 0; aIndex < m_EarnedBlueprintList.Count; aIndex++)
        {
            aBluePrintData = new BlueprintData();
            aBlueprintInfo = m_EarnedBlueprintList[aIndex];
            aBluePrintData.m_StackCount = aBlueprintInfo.m_Count;
            aBluePrintData.m_BlueprintId = aBlueprintInfo.m_ItemId;
            aInventoryData.m_EarnedBlueprintList.Add(aBluePrintData);
        }

        for (int aIndex = 0; aIndex < m_SpentBlueprintList.Count; aIndex++)
        {
            aBluePrintData = new BlueprintData();
            aBlueprintInfo = m_SpentBlueprintList[aIndex];
            aBluePrintData.m_StackCount = aBlueprintInfo.m_Count;
            aBluePrintData.m_BlueprintId = aBlueprintInfo.m_ItemId;
            aInventoryData.m_SpentBlueprintList.Add(aBluePrintData);
        }

        m_Challenge.ApplyToSaveGameData(aSaveData);
    }

    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // Combos merge first; each later section then picks or combines values from local and
        // cloud into the merged data.
        MergeSavedCombo(aLocalSaveData, aCloudSaveData, aMergedSaveData);

        InventoryData aMergedInventoryData = aMergedSaveData.m_InventoryData;
        InventoryData aLocalInventoryData = aLocalSaveData.m_InventoryData;
        InventoryData aCloudInventoryData = aCloudSaveData.m_InventoryData;

        // memory bits
        if (aLocalInventoryData.m_EarnedMemoryBits + aLocalInventoryData.m_SpentMemoryBits > aCloudInventoryData.m_EarnedMemoryBits + aCloudInventoryData.m_SpentMemoryBits)
        {
            // The side with the larger earned-plus-spent total supplies both values together; for
            // example, local 100+40 against cloud 120+10 picks local, and a tie picks cloud.
            aMergedInventoryData.m_EarnedMemoryBits = aLocalInventoryData.m_EarnedMemoryBits;
            aMergedInventoryData.m_SpentMemoryBits = aLocalInventoryData.m_SpentMemoryBits;
        }
        else
        {
            aMergedInventoryData.m_EarnedMemoryBits = aCloudInventoryData.m_EarnedMemoryBits;
            aMergedInventoryData.m_SpentMemoryBits = aCloudInventoryData.m_SpentMemoryBits;
        }

        // equipped powers list
        if (aLocalSaveData.IsNewest(aCloudSaveData))
        {
            // The whole slot array comes from whichever side IsNewest favours, copied element by
            // element so the merged array shares no storage with it.
            aMergedInventoryData.m_EquippedPowerList = new EPower[aLocalInventoryData.m_EquippedPowerList.Length];
            for (int i = 0; i < aLocalInventoryData.m_EquippedPowerList.Length; i++)
            {
                aMergedInventoryData.m_EquippedPowerList[i] = aLocalInventoryData.m_EquippedPowerList[i];
            }
        }
        else
        {
            aMergedInventoryData.m_EquippedPowerList = new EPower[aCloudInventoryData.m_EquippedPowerList.Length];
            for (int i = 0; i < aCloudInventoryData.m_EquippedPowerList.Length; i++)
            {
                aMergedInventoryData.m_EquippedPowerList[i] = aCloudInventoryData.m_EquippedPowerList[i];
            }
        }

        // earned BP
        aMergedInventoryData.m_EarnedBlueprintList = new List<BlueprintData>(aLocalInventoryData.m_EarnedBlueprintList);
        // Earned counts merge per id by taking the larger count, not the sum: local 4 and cloud 6
        // for one id gives 6, and ids found only in cloud are appended. The merged list is new but
        // holds the local data's entry objects, so raising a count here also changes that entry in
        // the local data.
        for (int i = 0; i < aCloudInventoryData.m_EarnedBlueprintList.Count; i++)
        {
            bool aFound = false;
            for (int j = 0; j < aMergedInventoryData.m_EarnedBlueprintList.Count; j++)
            {
                if (aCloudInventoryData.m_EarnedBlueprintList[i].m_BlueprintId == aMergedInventoryData.m_EarnedBlueprintList[j].m_BlueprintId)
                {
                    aFound = true;
                    uint aGreaterStackCount = 0;
                    if (aCloudInventoryData.m_EarnedBlueprintList[i].m_StackCount > aMergedInventoryData.m_EarnedBlueprintList[j].m_StackCount)
                    {
                        aGreaterStackCount = aCloudInventoryData.m_EarnedBlueprintList[i].m_StackCount;
                    }
                    else
                    {
                        aGreaterStackCount = aMergedInventoryData.m_EarnedBlueprintList[j].m_StackCount;
                    }
                    aMergedInventoryData.m_EarnedBlueprintList[j].m_StackCount = aGreaterStackCount;
                    break;
                }
            }

            if (!aFound)
            {
                BlueprintData aMissingBlueprint = new BlueprintData();
                aMissingBlueprint.m_BlueprintId = aCloudInventoryData.m_EarnedBlueprintList[i].m_BlueprintId;
                aMissingBlueprint.m_StackCount = aCloudInventoryData.m_EarnedBlueprintList[i].m_StackCount;
                aMergedInventoryData.m_EarnedBlueprintList.Add(aMissingBlueprint);
            }
        }

        // spent BP
        aMergedInventoryData.m_SpentBlueprintList = new List<BlueprintData>(aLocalInventoryData.m_SpentBlueprintList);
        // Spent counts merge the same way, so after loading, earned minus spent is computed from
        // the larger of each side's counts.
        for (int i = 0; i < aCloudInventoryData.m_SpentBlueprintList.Count; i++)
        {
            bool aFound = false;
            for (int j = 0; j < aMergedInventoryData.m_SpentBlueprintList.Count; j++)
            {
                if (aCloudInventoryData.m_SpentBlueprintList[i].m_BlueprintId == aMergedInventoryData.m_SpentBlueprintList[j].m_BlueprintId)
                {
                    aFound = true;
                    uint aGreaterStackCount = 0;
                    if (aCloudInventoryData.m_SpentBlueprintList[i].m_StackCount > aMergedInventoryData.m_SpentBlueprintList[j].m_StackCount)
                    {
                        aGreaterStackCount = aCloudInventoryData.m_SpentBlueprintList[i].m_StackCount;
                    }
                    else
                    {
                        aGreaterStackCount = aMergedInventoryData.m_SpentBlueprintList[j].m_StackCount;
                    }
                    aMergedInventoryData.m_SpentBlueprintList[j].m_StackCount = aGreaterStackCount;
                    break;
                }
            }

            if (!aFound)
            {
                BlueprintData aMissingBlueprint = new BlueprintData();
                aMissingBlueprint.m_BlueprintId = aCloudInventoryData.m_SpentBlueprintList[i].m_BlueprintId;
                aMissingBlueprint.m_StackCount = aCloudInventoryData.m_SpentBlueprintList[i].m_StackCount;
                aMergedInventoryData.m_SpentBlueprintList.Add(aMissingBlueprint);
            }
        }

        // Challenge data merges last, after combos, currency, powers and blueprints.
        m_Challenge.MergeSaveGameData(aLocalSaveData, aCloudSaveData, aMergedSaveData);
    }

    private void LoadSavedCombo(SaveGameData aSaveData)
    {
        // A save without combos leaves the current grid untouched; otherwise each saved row is
        // copied into the grid row with the same index.
        if(aSaveData.m_InventoryData.m_SavedComboPowers != null)
        {
            for (int i = 0; i < aSaveData.m_InventoryData.m_SavedComboPowers.GetLength(0); i++)
            {
                SetComboPowerSaved(i, aSaveData.m_InventoryData.m_SavedComboPowers[i]);
            }
        }
    }

    private void SaveSavedCombo(SaveGameData aSaveData)
    {
        // Save combos
        EPower[,] aSavedComboPower = GetSavedComboPowers();

        if(aSavedComboPower.GetLength(0) < 4)
        {
            aSavedComboPower[4, 0] = EPower.NONE;
            aSavedComboPower[4, 1] = EPower.NONE;
            aSavedComboPower[4, 2] = EPower.NONE;
        }

        // The 5-by-3 grid is converted into a jagged array with one three-element row per combo,
        // the shape the save data stores.
        aSaveData.m_InventoryData.m_SavedComboPowers = new EPower[aSavedComboPower.GetLength(0)][];
        for (int aIndex = 0; aIndex < aSavedComboPower.GetLength(0); ++aIndex)
        {
            if(aSaveData.m_InventoryData.m_SavedComboPowers[aIndex] == null)
            {
                aSaveData.m_InventoryData.m_SavedComboPowers[aIndex] = new EPower[3];
            }

            // Columns are copied up to the grid's second dimension, which is 3.
            for (int aComboIndex = 0; aComboIndex < aSavedComboPower.GetLength(1); ++aComboIndex)
            {
                aSaveData.m_InventoryData.m_SavedComboPowers[aIndex][aComboIndex] = aSavedComboPower[aIndex, aComboIndex];
            }
        }
    }

    private void MergeSavedCombo(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // When both sides hold combos, the newer save wins whole; when only one does, that one is
        // taken; when neither does, the merged data keeps the combos it already had. The merged
        // data references the chosen side's jagged array instead of a copy, so later steps write
        // into those same rows.
        if (!IsSavedComboEmpty(aLocalSaveData.m_InventoryData.m_SavedComboPowers) && !IsSavedComboEmpty(aCloudSaveData.m_InventoryData.m_SavedComboPowers))
        {
            if (aLocalSaveData.IsNewest(aCloudSaveData))
            {
                aMergedSaveData.m_InventoryData.m_SavedComboPowers = aLocalSaveData.m_InventoryData.m_SavedComboPowers;
            }
            else
            {
                aMergedSaveData.m_InventoryData.m_SavedComboPowers = aCloudSaveData.m_InventoryData.m_SavedComboPowers;
            }
        }
        else if (!IsSavedComboEmpty(aLocalSaveData.m_InventoryData.m_SavedComboPowers))
        {
            aMergedSaveData.m_InventoryData.m_SavedComboPowers = aLocalSaveData.m_InventoryData.m_SavedComboPowers;
        }
        else if (!IsSavedComboEmpty(aCloudSaveData.m_InventoryData.m_SavedComboPowers))
        {
            aMergedSaveData.m_InventoryData.m_SavedComboPowers = aCloudSaveData.m_InventoryData.m_SavedComboPowers;
        }

        // Runs after the pick, so a staff combo lost by choosing the other side can be put back,
        // and before slot filling. It indexes row 1 of all three saves, so each must hold at least
        // two rows.
        CheckForMerlokComboMerge(aLocalSaveData, aCloudSaveData, aMergedSaveData);

        FillEmptySlotsIfNecessary(aLocalSaveData, aCloudSaveData, aMergedSaveData);
    }

    private void CheckForMerlokComboMerge(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // at this point the two files are merged, if one or the both of the local/cloud
        // combo has a Merlok Power at first index, we need to verify if it exist in the merged save.
        if ((aLocalSaveData.m_InventoryData.m_SavedComboPowers[1][0] == EPower.THE_STAFF_OF_MERLOK
            || aCloudSaveData.m_InventoryData.m_SavedComboPowers[1][0] == EPower.THE_STAFF_OF_MERLOK)
            && aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][0] != EPower.THE_STAFF_OF_MERLOK)
        {
            // the Combo IS remove from the local/cloud? then the Merlok is also remove in the merged save, we need to slide down all combo
            if (aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][0] == EPower.NONE || aMergedSaveData.m_InventoryData.m_SavedComboPowers[4][0] == EPower.NONE)
            {
                // Rows 1 to 3 shift down to rows 2 to 4, copied from the bottom up so no row is
                // overwritten before it is read. This happens only when row 3 or row 4 starts
                // empty; otherwise row 1 is simply overwritten below. For example, rows
                // {A},{B},{C},{NONE} become {staff},{A},{B},{C}.
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[4][0] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][0];
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[4][1] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][1];
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[4][2] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][2];

                aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][0] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[2][0];
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][1] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[2][1];
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[3][2] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[2][2];

                aMergedSaveData.m_InventoryData.m_SavedComboPowers[2][0] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][0];
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[2][1] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][1];
                aMergedSaveData.m_InventoryData.m_SavedComboPowers[2][2] = aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][2];
            }

            // now that we have move the combo, we put back the merlok combo in place
            aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][0] = EPower.THE_STAFF_OF_MERLOK;
            aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][1] = EPower.RUSHING_STRIKE;
            aMergedSaveData.m_InventoryData.m_SavedComboPowers[1][2] = EPower.LONG_GONG;
        }
    }

    private void FillEmptySlotsIfNecessary(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        if(aMergedSaveData.m_InventoryData.m_SavedComboPowers == null)
        {
            return;
        }

        // Rows 1 to 4 are checked; the loop stops at the first index that any of the three saves
        // lacks.
        for (int aCurrentCombo = 1; aCurrentCombo < 5; ++aCurrentCombo)
        {
            if (aCurrentCombo >= aMergedSaveData.m_InventoryData.m_SavedComboPowers.Length
                || aCurrentCombo >= aLocalSaveData.m_InventoryData.m_SavedComboPowers.Length
                || aCurrentCombo >= aCloudSaveData.m_InventoryData.m_SavedComboPowers.Length)
            {
                return;
            }
            // A merged row is filled only when its first power is NONE. Local is copied first and
            // cloud second, so cloud wins when both have a combo there; for example, local {A,B,C}
            // and cloud {D,E,F} leave {D,E,F}.
            if (aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0] == EPower.NONE)
            {
                // if the local combo is non-empty, copy the combo in the merged save data
                if (aLocalSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0] != EPower.NONE)
                {

                    aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0] = aLocalSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0];
                    aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][1] = aLocalSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][1];
                    aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][2] = aLocalSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][2];
                }
                // if the cloud combo is non-empty, copy the combo in the merged save data
                if (aCloudSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0] != EPower.NONE)
                {

                    aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0] = aCloudSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][0];
                    aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][1] = aCloudSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][1];
                    aMergedSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][2] = aCloudSaveData.m_InventoryData.m_SavedComboPowers[aCurrentCombo][2];
                }
            }
        }
    }

    private bool IsSavedComboEmpty(EPower[][] aSavedCombo)
    {
        // Emptiness is judged by the first power of row 1, not row 0; a null array or a null row 0
        // also counts as empty. For example, a save whose row 1 starts with NONE is treated as
        // having no combos even if later rows are filled.
        if (aSavedCombo == null || aSavedCombo[0] == null || aSavedCombo[1][0] == EPower.NONE)
        {
            return true;
        }

        return false;
    }
}
