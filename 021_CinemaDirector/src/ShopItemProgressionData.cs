/*
 * Serializable record of one shop item's index and whether it is owned.
 */
using System;

[Serializable]
public class ShopItemProgressionData
{
    public int m_ItemIndex;
    public bool m_Owned;
}
