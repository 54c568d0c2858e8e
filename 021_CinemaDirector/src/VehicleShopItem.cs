/*
 * Prices and sells vehicle part blueprints for each knight. Init casts the data, copies the knight
 * and part type, and calls base Init. It then looks up the title in the per-knight vehicle part
 * table held by the shop's cost data. Unlike the equipment shops, the price depends on how many
 * blueprints have been sold, read from the part's cost array. Ownership display compares the owned
 * blueprint count with what the vehicle manager says the part requires. Purchases bump the
 * per-knight vehicle counter before the base purchase.
 */
using BelmeZa;

[System.Serializable]
public class VehicleShopItem : BlueprintShopItem
{
    private VehicleShopItemData m_ItemData;
    private VehicleShopData     m_ShopData;

    //--- PUBLIC METHODS ---\\

	#region Init
    public VehicleShopItem()
    { }

    public override void Init(ShopItemData aItemData, ShopData aShopData)
    {
        m_ItemData = (VehicleShopItemData)aItemData;
        m_ShopData = (VehicleShopData)aShopData;
        m_KnightType = m_ItemData.m_KnightType;
        m_VehiclePartType = m_ItemData.m_VehiclePart;

        base.Init(aItemData, aShopData);

        m_ItemTitleID = GetTitle(m_KnightType, m_VehiclePartType);
    }

    private string GetTitle(EKnightType aKnightType, EBlueprintVehiclePartType aPartType)
    {
        return GetVehiclePartShopData(aKnightType, aPartType).m_TitleID;
    }

    /// <summary>
    /// Picks the knight's part array, then indexes it by the part enum's integer value, so the
    /// array order must match that enum.
    /// </summary>
    private VehiclePartShopData GetVehiclePartShopData(EKnightType aKnight, EBlueprintVehiclePartType aPartType)
    {
        VehiclePartShopData[] lVehiclePart = GetVehiclePartShopDataByKnight(aKnight);
        return lVehiclePart[(int)aPartType];
    }

    /// <summary>
    /// Only the five knights listed have vehicle data; any other type returns null.
    /// </summary>
    private VehiclePartShopData[] GetVehiclePartShopDataByKnight(EKnightType aKnightType)
    {
        // The as cast gives null when the cost asset is not VehicleBlueprintCostData.
        VehicleBlueprintCostData lShopCostData = m_ShopData.m_CostData.target as VehicleBlueprintCostData;

        switch (aKnightType)
        {
            case EKnightType.Axl:
                return lShopCostData.m_AxlVehicleShopData;
            case EKnightType.Clay:
                return lShopCostData.m_ClayVehicleShopData;
            case EKnightType.Aaron:
                return lShopCostData.m_AaronVehicleShopData;
            case EKnightType.Lance:
                return lShopCostData.m_LanceVehicleShopData;
            case EKnightType.Macy:
                return lShopCostData.m_MacyVehicleShopData;
        }

        return null;
    }
    #endregion

	#region Getters

    public override string GetItemSpriteName()
    {
        return GetVehicleItemSpriteName();
    }

    public override string GetFlashSpriteName()
    {
        return GetVehicleFlashSpriteName();
    }

    public override void SetPrice(int aBlueprintSold)
    {
        int[] lVehiclePartCostData = GetVehiclePartShopData(m_KnightType, m_VehiclePartType).m_VehicleBluePrintCost;
        // The sold count indexes the cost array, clamped to its last entry. E.g. a 4-entry array
        // with 6 sold uses index 3, so the price stops rising after the last step.
        int lCurrentPrice = aBlueprintSold;
        int lLength = lVehiclePartCostData.Length;

        if (aBlueprintSold >= lLength)
        { lCurrentPrice = lLength - 1; }

        m_Price = lVehiclePartCostData[lCurrentPrice];
    }

    public override float GetOwnedItemRatio()
    {
        // Float division gives the fill ratio. E.g. 3 owned of 10 required gives 0.3.
        float lOwned = GetBluePrintOwnedCount();
        VehiculePart lVehiclePart = MonoSingleton<VehiculeManager>.Instance.GetSpecificVehiclePartPerKnight(m_KnightType, m_VehiclePartType);
        float lMax = lVehiclePart.BlueprintCountRequired;
        return lOwned / lMax;
    }

    public override string GetOwnedItemsText()
    {
        VehiculePart lVehiclePart = MonoSingleton<VehiculeManager>.Instance.GetSpecificVehiclePartPerKnight(m_KnightType, m_VehiclePartType);
        float lRequired = lVehiclePart.BlueprintCountRequired;
        int lOwned = GetBluePrintOwnedCount();
        // Builds text such as 3/10 from the owned count and the required count.
        return lOwned + "/" + lRequired;
    }

    public override int GetBluePrintOwnedCount()
    {
        return MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(m_KnightType, m_VehiclePartType);
    }

    public override void PurchaseItem()
    {
        AnalyticsManager.ProgressionAnalytics.LogShopItemBoughtByShop(EShopType.VehicleBlueprintShop);
        // Increments the vehicle counter for the current blueprint's knight before the base
        // purchase.
        MonoSingleton<ShopManager>.Instance.GetBlueprintBoughtByKnight(m_CurrentBlueprint.m_Knight).m_VehicleBlueprintBought++;
        AnalyticsManager.ProgressionAnalytics.LogBlueprintBoughtByKnightInShop(m_CurrentBlueprint.m_Knight, EShopType.VehicleBlueprintShop);
        base.PurchaseItem();
    }
    #endregion
}
