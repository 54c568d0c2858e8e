/*
 * An item loot entry that tags itself as ITEM and carries display, localization, knight and level
 * data along with a stack counter. Stack methods compare m_CurrentStackSize against
 * m_MaxStackSize, and only stackable items are grown or reset.
 */
using UnityEngine;

public class Item : LootInfo
{
    [ReadOnly]
    public string m_ItemName;
    public string m_SpriteName;
    public LocalizationID m_NameId;
    public LocalizationID m_DescriptionId;
    public EKnightType m_Knight;
    public int m_RequiredItemLevel;
    [ReadOnly]
    public EItemType m_ItemType;
    public bool m_IsUnique;
    public bool m_IsStackable;
    public int m_MaxStackSize;
    [ReadOnly]
    public int m_CurrentStackSize;
    [UniqueIdentifier]
    public string m_ItemId;

    public Item()
    {
        LootType = ELootType.ITEM;
    }

    public EItemType GetItemType()
    {
        return m_ItemType;
    }

    public void AddItemToStack()
    {
        // Non-stackable or full items are left unchanged, so repeated calls stop at
        // m_MaxStackSize.
        if (m_IsStackable && !IsStackFull())
        {
            m_CurrentStackSize++;
        }
    }

    public bool IsStackFull()
    {
        return m_CurrentStackSize >= m_MaxStackSize;
    }

    /// <summary>
    /// True when adding aExtra would reach or pass the limit; with a max of 10, current 7 and extra
    /// 3, it returns true.
    /// </summary>
    public bool IsStackFullWithExtra(int aExtra)
    {
        return m_CurrentStackSize + aExtra >= m_MaxStackSize;
    }

    public void ResetStackSize()
    {
        if (m_IsStackable)
        {
            m_CurrentStackSize = 0;
        }
    }

    /// <summary>
    /// With a max of 10 and current 3, this returns 7.
    /// </summary>
    public int GetStackCountRemaining()
    {
        return m_MaxStackSize - m_CurrentStackSize;
    }
}
