/*
 * Tracks earned and spent amounts per currency in containers indexed by ECurrencyType, and Init
 * must run before any other call. Adding or debiting memory bits wraps the container update in
 * CraftingManager calls and economy analytics, and every add or debit raises OnWalletUpdate with
 * the container's new value.
 */
using System;
using BelmeZa;

public class Wallet
{
    #region events
    /// <summary>
    /// Raised after each add or debit with the currency type and the value the container returned.
    /// </summary>
    public Action<ECurrencyType, int> OnWalletUpdate;
    #endregion events


    // Memory Bits currency slot will contain how many coints I EARNED from the start. 
    // The runscore currency stores how many memory bits I want to use to play the game.
    // Only money purchase turns into actual memorybits.
    // cheats should set up the abilities for the user to have when playing.
    private CurrencyContainer[] mEarnedCurrencyByCurrencyType;

    public void Init()
    {
        // Three slots indexed by the enum's integer value, but only the MemoryBit slot gets a
        // container here.
        mEarnedCurrencyByCurrencyType = new CurrencyContainer[3];

        mEarnedCurrencyByCurrencyType[(int)ECurrencyType.MemoryBit] = new CurrencyContainer();
    }

    public int GetStoredCurrencyByType(ECurrencyType aType)
    {
        return mEarnedCurrencyByCurrencyType[(int)aType].GetStoredCurrency();
    }
    public void SetEarnedCurrencyByType(ECurrencyType aType, uint aValue)
    {
        mEarnedCurrencyByCurrencyType[(int)aType].EarnedCurrency = aValue;
    }

    public void SetSpentCurrencyByType(ECurrencyType aType, uint aValue)
    {
        mEarnedCurrencyByCurrencyType[(int)aType].SpentCurrency = aValue;
    }

    public uint GetEarnedCurrencyByType(ECurrencyType aType)
    {
        return mEarnedCurrencyByCurrencyType[(int)aType].EarnedCurrency;
    }

    public uint GetSpentCurrencyByType(ECurrencyType aType)
    {
        return mEarnedCurrencyByCurrencyType[(int)aType].SpentCurrency;
    }

    public int AddCurrencyByType(ECurrencyType aType, int aValue, EEconomyEventLocation aLocation)
    {
        bool isWalletUpdateMemoryBit = (aType == ECurrencyType.MemoryBit);
        if (isWalletUpdateMemoryBit)
        {
            // Crafting registration runs before the balance changes; the gem flow update runs
            // after it.
            MonoSingleton<CraftingManager>.Instance.RegisterCraftableGem();
        }

        int newValue = mEarnedCurrencyByCurrencyType[(int)aType].AddCurrency(aValue);
        // Listeners are notified before analytics logging and the gem flow update.
        if (OnWalletUpdate != null)
        {
            OnWalletUpdate(aType, newValue);
        }

        if (isWalletUpdateMemoryBit)
        {
            AnalyticsManager.EconomyAnalytics.LogAddedMemoryBitsEvent(aValue, newValue, aLocation);
            MonoSingleton<CraftingManager>.Instance.AddNewCraftableGemFlow();
        }

        return newValue;
    }

    /// <summary>
    /// Same sequence as AddCurrencyByType, with a debit, spend logging and
    /// RemoveOldCraftableGemFlow in place of their add counterparts.
    /// </summary>
    public int DebitCurrencyByType(ECurrencyType aType, int aValue, EEconomyEventLocation aLocation)
    {
        bool isWalletUpdateMemoryBit = (aType == ECurrencyType.MemoryBit);
        if (isWalletUpdateMemoryBit)
        {
            MonoSingleton<CraftingManager>.Instance.RegisterCraftableGem();
        }

        int newValue = mEarnedCurrencyByCurrencyType[(int)aType].DebitCurrency(aValue);
        if (OnWalletUpdate != null)
        {
            OnWalletUpdate(aType, newValue);
        }

        if (isWalletUpdateMemoryBit)
        {
            AnalyticsManager.EconomyAnalytics.LogSpentMemoryBitsEvent(aValue, newValue, aLocation);
            MonoSingleton<CraftingManager>.Instance.RemoveOldCraftableGemFlow();
        }

        return newValue;
    }

    public bool CanDebitCurrencyByType(ECurrencyType aType, int aValue)
    {
        // Only asks the container; no event or crafting call happens.
        return mEarnedCurrencyByCurrencyType[(int)aType].CanDebitCurrency(aValue);
    }
}
