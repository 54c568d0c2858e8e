/*
 * Drop chance and drop-count range for loot. Because this is a struct, the setters change only the
 * copy they are called on, so calling them on a copied value leaves the original unchanged.
 */
using UnityEngine;
using BelmeZa;

public struct LootStats
{
    public float m_DropChance;
    public int m_MinDrop;
    public int m_MaxDrop;

    public void SetDropChance(float aDropChance)
    {
        m_DropChance = aDropChance;
    }

    public void SetMinDrop(int aMinDrop)
    {
        m_MinDrop = aMinDrop;
    }

    public void SetMaxDrop(int aMAxDrop)
    {
        m_MaxDrop = aMAxDrop;
    }
}
