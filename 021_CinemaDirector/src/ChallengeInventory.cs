using System;
using System.Collections.Generic;

/// <summary>
/// The studs won from challenges, the sonar and chests, spent on crafting gems. Rare studs are
/// counted by EChallengeRarity, common studs by EPowerColor.
/// </summary>
public class ChallengeInventory
{
    private int[] m_StudsByRarity = new int[(int)EChallengeRarity.COUNT];
    private int[] m_StudsByColor = new int[(int)EPowerColor.YELLOW + 1];

    public void AddStudsWithQuantity(EChallengeRarity aRarity, int aQuantity, bool aLogCollected = true)
    {
        m_StudsByRarity[(int)aRarity] += aQuantity;
        if (aLogCollected)
        {
            AnalyticsManager.EconomyAnalytics.LogStudCollected(aRarity.ToString());
        }
    }

    public void AddStudsWithQuantity(EPowerColor aColor, int aQuantity, bool aLogCollected = true)
    {
        m_StudsByColor[(int)aColor] += aQuantity;
        if (aLogCollected)
        {
            AnalyticsManager.EconomyAnalytics.LogStudCollected(aColor.ToString());
        }
    }

    /// <summary>
    /// A COMMON offer gives studs of its colour, any other rarity studs of that rarity.
    /// </summary>
    public void AddStudsWithQuantity(StudsShopItemData aItemData, int aQuantity, bool aLogCollected = true)
    {
        if (aItemData.m_ChallengeRarity == EChallengeRarity.COMMON)
        {
            AddStudsWithQuantity(aItemData.m_CommonColor, aQuantity, aLogCollected);
        }
        else
        {
            AddStudsWithQuantity(aItemData.m_ChallengeRarity, aQuantity, aLogCollected);
        }
    }

    /// <summary>
    /// A requirement list holds one entry per stud.
    /// </summary>
    public void AddStuds(List<EChallengeRarity> aStuds)
    {
        aStuds.ForEach(s => m_StudsByRarity[(int)s]++);
    }

    public void AddStuds(List<EPowerColor> aStuds)
    {
        aStuds.ForEach(s => m_StudsByColor[(int)s]++);
    }

    /// <summary>
    /// Counts never go below zero.
    /// </summary>
    public void RemoveStuds(EChallengeRarity aRarity, int aQuantity)
    {
        m_StudsByRarity[(int)aRarity] = Math.Max(0, m_StudsByRarity[(int)aRarity] - aQuantity);
    }

    public void RemoveStuds(EPowerColor aColor, int aQuantity)
    {
        m_StudsByColor[(int)aColor] = Math.Max(0, m_StudsByColor[(int)aColor] - aQuantity);
    }

    public void RemoveStuds(List<EChallengeRarity> aStuds)
    {
        aStuds.ForEach(s => RemoveStuds(s, 1));
    }

    public void RemoveStuds(List<EPowerColor> aStuds)
    {
        aStuds.ForEach(s => RemoveStuds(s, 1));
    }

    /// <summary>
    /// True when every stud of the list is owned, counting repeated entries.
    /// </summary>
    public bool HasRessources(List<EChallengeRarity> aStuds)
    {
        return HasRessources(aStuds.ConvertAll(s => (int)s), m_StudsByRarity);
    }

    public bool HasRessources(List<EPowerColor> aStuds)
    {
        return HasRessources(aStuds.ConvertAll(s => (int)s), m_StudsByColor);
    }

    private bool HasRessources(List<int> aStuds, int[] aOwned)
    {
        return aStuds.TrueForAll(s => aStuds.FindAll(o => o == s).Count <= aOwned[s]);
    }

    public int GetStudsQuantity(EChallengeRarity aRarity)
    {
        return m_StudsByRarity[(int)aRarity];
    }

    public int GetStudsQuantity(EPowerColor aColor)
    {
        return m_StudsByColor[(int)aColor];
    }

    public int GetStudsQuantity(StudsShopItemData aItemData)
    {
        return aItemData.m_ChallengeRarity == EChallengeRarity.COMMON ? GetStudsQuantity(aItemData.m_CommonColor) : GetStudsQuantity(aItemData.m_ChallengeRarity);
    }

    public void Reset()
    {
        Array.Clear(m_StudsByRarity, 0, m_StudsByRarity.Length);
        Array.Clear(m_StudsByColor, 0, m_StudsByColor.Length);
    }

    /// <summary>
    /// A save without stud counts leaves the inventory as it is.
    /// </summary>
    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        Copy(aSaveData.m_InventoryData.m_StudsByRarity, m_StudsByRarity);
        Copy(aSaveData.m_InventoryData.m_StudsByColor, m_StudsByColor);
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        aSaveData.m_InventoryData.m_StudsByRarity = (int[])m_StudsByRarity.Clone();
        aSaveData.m_InventoryData.m_StudsByColor = (int[])m_StudsByColor.Clone();
    }

    /// <summary>
    /// Each count takes the larger of the two saves, as the blueprint tallies do.
    /// </summary>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        aMergedSaveData.m_InventoryData.m_StudsByRarity = Merge(aLocalSaveData.m_InventoryData.m_StudsByRarity, aCloudSaveData.m_InventoryData.m_StudsByRarity);
        aMergedSaveData.m_InventoryData.m_StudsByColor = Merge(aLocalSaveData.m_InventoryData.m_StudsByColor, aCloudSaveData.m_InventoryData.m_StudsByColor);
    }

    private static void Copy(int[] aFrom, int[] aTo)
    {
        if (aFrom != null)
        {
            Array.Copy(aFrom, aTo, Math.Min(aFrom.Length, aTo.Length));
        }
    }

    private static int[] Merge(int[] aLocal, int[] aCloud)
    {
        if (aLocal == null || aCloud == null)
        {
            return aLocal ?? aCloud;
        }
        int[] merged = (int[])(aLocal.Length >= aCloud.Length ? aLocal : aCloud).Clone();
        for (int i = 0; i < Math.Min(aLocal.Length, aCloud.Length); i++)
        {
            merged[i] = Math.Max(aLocal[i], aCloud[i]);
        }
        return merged;
    }
}
