/*
 * Shared shop settings; Shop sizes its slot array from m_MaximumShopItems.
 */
using UnityEngine;

public class ShopData : ScriptableObject
{
    public string m_ShopTitle;
    public EShopType m_ShopType;
    public int m_MaximumShopItems = 3;
    public int m_RefreshCost = 10000;
}
