/*
 * Prices and sells mech equipment blueprints, reusing the knight item data layout with
 * mech-specific shop data, cost arrays and title table. Init casts the inputs, copies the knight
 * and slot types, calls base Init and then sets a slot title. SetPrice creates the knight's
 * progression when none exists yet. It then walks the progression table with the owned blueprint
 * count to find the reachable level, and charges the rarity cost for that level. Owned blueprints
 * are counted under the mech type mapped from the knight type, and purchases bump the per-knight
 * mech counter before the base purchase.
 */
using BelmeZa;

[System.Serializable]
public class MechShopItem : BlueprintShopItem
{
    private KnightShopItemData m_ItemData;
    private MechShopData m_ShopData;

    public MechShopItem()
    { }

    public override void Init(ShopItemData aItemData, ShopData aShopData)
    {
        // The item data is cast to KnightShopItemData, the same type the knight shop uses; a
        // mismatched type throws InvalidCastException.
        m_ItemData = (KnightShopItemData)aItemData;
        m_ShopData = (MechShopData)aShopData;
        m_KnightType = m_ItemData.m_KnightType;
        m_EquipmentType = m_ItemData.m_EquipmentType;

        base.Init(aItemData, aShopData);

        m_ItemTitleID = GetTitleByEquipmentType(m_EquipmentType);
    }

    private string GetTitleByEquipmentType(EBlueprintEquipmentSlotType aEquipementType)
    {
        // Indexed by the slot enum's integer value, so the title entries must follow that enum's
        // order.
        return m_ShopData.m_MechShopItemTitleByType[(int)aEquipementType].m_TitleID;
    }

    public override void SetPrice(int aBlueprintSold)
    {
        KnightEquipmentProgressionData lProgressionData = ProgressionManager.EquipmentProgressionManager.GetEquipmentSlotProgressionForKnight(m_EquipmentType, m_KnightType);

        // Progression may not exist yet for this knight. In that case it is initialized, with
        // false passed as the second argument, and fetched again.
        if (lProgressionData == null)
        {
            ProgressionManager.EquipmentProgressionManager.InitKnightProgression(m_KnightType, false);
            lProgressionData = ProgressionManager.EquipmentProgressionManager.GetEquipmentSlotProgressionForKnight(m_EquipmentType, m_KnightType);
        }

        EquipmentProgressionTable lProgressionTable = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetProgressionTableBySlotType(m_EquipmentType, m_KnightType);

        int lBlueprintOwned = GetBluePrintOwnedCount();
        int lNewBlueprintOwned = lBlueprintOwned;
        int lNewItemLevel = lProgressionData.Level;

        // Same walk as the knight shop: each affordable level's BlueprintCost is taken from the
        // remaining count until one level is not affordable. E.g. level 1 with 4 owned and costs
        // of 2 then 3: level 2 is reached with 2 left, and the loop stops.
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

        // Reaching MaxLevel makes the item free. Otherwise the rarity cost array is read at
        // lNewItemLevel - 1, which is index 1 in the example above.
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
        // Cost arrays come from MechBlueprintCostData. Rarities outside bronze, silver and gold
        // return null.
        MechBlueprintCostData lShopCostData = m_ShopData.m_CostData.target as MechBlueprintCostData;

        switch (aRarity)
        {
            case ERarity.BRONZE:
                return lShopCostData.m_BronzeblueprintCost;
            case ERarity.SILVER:
                return lShopCostData.m_SilverblueprintCost;
            case ERarity.GOLD:
                return lShopCostData.m_GoldblueprintCost;
        }

        return null;
    }

    public override string GetItemSpriteName()
    {
        return GetMechItemSpriteName();
    }

    public override string GetFlashSpriteName()
    {
        // The flash sprite uses the same name as the item sprite.
        return GetMechItemSpriteName();
    }

    public override int GetBluePrintOwnedCount()
    {
        // The inventory stores these blueprints under the mech's own type, so the knight type is
        // converted before the lookup.
        EKnightType lMechType = MechUtil.GetMechTypeByKnightType(m_KnightType);
        return MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForKnightEquipmentSlot(lMechType, m_EquipmentType);
    }

    public override void PurchaseItem()
    {

        AnalyticsManager.ProgressionAnalytics.LogShopItemBoughtByShop(EShopType.MechBlueprintShop);
        // Updates the mech counter, not the knight counter, for the current blueprint's knight.
        MonoSingleton<ShopManager>.Instance.GetBlueprintBoughtByKnight(m_CurrentBlueprint.m_Knight).m_MechBlueprintBought++;
        AnalyticsManager.ProgressionAnalytics.LogBlueprintBoughtByKnightInShop(m_CurrentBlueprint.m_Knight, EShopType.MechBlueprintShop);
        base.PurchaseItem();
    }
}
