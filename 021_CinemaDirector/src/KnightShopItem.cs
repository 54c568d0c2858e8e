/*
 * Prices and sells knight equipment blueprints. Init casts the generic item and shop data to their
 * knight forms, copies the knight and equipment slot into the inherited fields, calls the base
 * Init, then picks a title by slot. SetPrice reads the knight's current slot progression and owned
 * blueprint count to find the level those blueprints could reach. It then charges the rarity cost
 * for that level. PurchaseItem records the purchase on the shop manager and in analytics before
 * deferring to the base purchase.
 */
using BelmeZa;

[System.Serializable]
public class KnightShopItem : BlueprintShopItem
{
    private KnightShopItemData m_ItemData;
    private KnightShopData m_ShopData;

    public KnightShopItem()
    { }

    /// <summary>
    /// Both casts throw InvalidCastException if the shop passes data of another type. The knight
    /// and slot types are assigned before base.Init runs, and the title only after it.
    /// </summary>
    public override void Init(ShopItemData aItemData, ShopData aShopData)
    {
        m_ItemData = (KnightShopItemData)aItemData;
        m_ShopData = (KnightShopData)aShopData;
        m_KnightType = m_ItemData.m_KnightType;
        m_EquipmentType = m_ItemData.m_EquipmentType;

        base.Init(aItemData, aShopData);

        m_ItemTitleID = GetTitleByEquipmentType(m_EquipmentType);
    }

    private string GetTitleByEquipmentType(EBlueprintEquipmentSlotType aEquipmentType)
    {
        // The title array is indexed by the slot enum's integer value, so its entries must follow
        // the enum's order.
        return m_ShopData.m_KnightShopItemTitleByType[(int)aEquipmentType].m_TitleID;
    }

    /// <summary>
    /// aBlueprintSold is not used here; the price depends on slot progression and owned blueprints
    /// instead.
    /// </summary>
    public override void SetPrice(int aBlueprintSold)
    {
        KnightEquipmentProgressionData lProgressionData = ProgressionManager.EquipmentProgressionManager.GetEquipmentSlotProgressionForKnight(m_EquipmentType, m_KnightType);
        EquipmentProgressionTable lProgressionTable = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetProgressionTableBySlotType(m_EquipmentType, m_KnightType);

        int lBlueprintOwned = GetBluePrintOwnedCount();
        int lNewBlueprintOwned = lBlueprintOwned;
        int lNewItemLevel = lProgressionData.Level;

        // Spends owned blueprints level by level, from the current level up to MaxLevel, stopping
        // at the first level that costs more than what is left. E.g. level 2 with 7 owned,
        // Table[2] costing 3 and Table[3] costing 5: level 3 is reached with 4 left, the loop then
        // stops, so lNewItemLevel is 3.
        for (int lLevelIterator = lProgressionData.Level; lLevelIterator < lProgressionData.MaxLevel; lLevelIterator++)
        {
            if (lNewBlueprintOwned >= lProgressionTable.Table[lLevelIterator].BlueprintCost)
            {
                lNewBlueprintOwned -= lProgressionTable.Table[lLevelIterator].BlueprintCost;
                lNewItemLevel = lLevelIterator + 1;
            } 
            else
            {
                break;
            }
        }

        // A slot whose owned blueprints already reach MaxLevel is priced at zero. Otherwise the
        // rarity array is read at lNewItemLevel - 1, which is index 2 in the example above.
        if (lNewItemLevel >= lProgressionData.MaxLevel)
        {
            m_Price = 0;
        } 
        else
        { 
            m_Price = GetPriceCostByRarity(lProgressionData.Rarity)[lNewItemLevel - 1]; 
        }
    }

    private int[] GetPriceCostByRarity(ERarity aRarity)
    {
        // The as cast gives null if the cost asset is not KnightBlueprintCostData. Rarities other
        // than the three handled return null.
        KnightBlueprintCostData lShopCostData = m_ShopData.m_CostData.target as KnightBlueprintCostData;

        switch (aRarity)
        {
            case ERarity.BRONZE:
                return lShopCostData.m_BronzeBlueprintCost;
            case ERarity.SILVER:
                return lShopCostData.m_SilverBlueprintCost;
            case ERarity.GOLD:
                return lShopCostData.m_GoldBlueprintCost;
        }

        return null;
    }

    public override string GetItemSpriteName()
    {
        return GetEquipmentItemSpriteName();
    }

    public override string GetFlashSpriteName()
    {
        return GetEquipmentFlashSpriteName();
    }

    public override int GetBluePrintOwnedCount()
    {
        return MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForKnightEquipmentSlot(m_KnightType, m_EquipmentType);
    }

    public override void PurchaseItem()
    {

        // The bought counter for the current blueprint's knight is incremented before the base
        // purchase runs.
        AnalyticsManager.ProgressionAnalytics.LogShopItemBoughtByShop(EShopType.KnightBlueprintShop);
        MonoSingleton<ShopManager>.Instance.GetBlueprintBoughtByKnight(m_CurrentBlueprint.m_Knight).m_KnightBlueprintBought++;
        AnalyticsManager.ProgressionAnalytics.LogBlueprintBoughtByKnightInShop(m_CurrentBlueprint.m_Knight, EShopType.KnightBlueprintShop);
        base.PurchaseItem();
    }
}
