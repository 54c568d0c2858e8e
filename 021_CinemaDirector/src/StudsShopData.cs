/*
 * Stud shop asset; Shop sums m_StudsWeight in order against a 0 to 99 roll to pick item indices.
 */
using System;
using BelmeZa;

public class StudsShopData : ShopData
{
    public StudsShopItemData[] m_StudsShopItemData;
    public StudsWeightByRarityType[] m_StudsWeight;
    public string[] m_TitleID;
    public RData m_CostData;
}

[Serializable]
public class StudsWeightByRarityType
{
    public EChallengeRarity m_Rarity;
    public int m_Weight;
}
