using System;
using System.Collections.Generic;

[Serializable]
public class ShopProgressionData
{
    public bool m_HaveNewInventory;
    public List<ShopItemProgressionData> m_ItemsProgression = new List<ShopItemProgressionData>();

    /// <summary>
    /// Shop item indices in saved order.
    /// </summary>
    public List<int> GetItemOrder()
    {
        return m_ItemsProgression.ConvertAll(x => x.m_ItemIndex);
    }

    public List<bool> GetOwnedList()
    {
        return m_ItemsProgression.ConvertAll(x => x.m_Owned);
    }

    /// <summary>
    /// The entry for the same shop item index, or null.
    /// </summary>
    public ShopItemProgressionData FindItem(ShopItemProgressionData aItem)
    {
        return m_ItemsProgression.Find(x => x.m_ItemIndex == aItem.m_ItemIndex);
    }
}
