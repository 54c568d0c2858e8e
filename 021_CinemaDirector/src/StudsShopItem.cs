/*
 * Sells challenge studs for MemoryBit. Init casts the data to the stud types and picks a title by
 * item index. Sprite names, price and owned count all derive from the item's challenge rarity and
 * common color. A purchase adds one stud to the challenge inventory and logs analytics before the
 * base class handles the wallet.
 */
using BelmeZa;

[System.Serializable]
public class StudsShopItem : ShopItem
{
    private StudsShopItemData   m_ItemData;
    private StudsShopData       m_ShopData;
    private const string        BASE_REWARD_TEXTURE_LINKAGE = "UiIconChallenge{0}_Ui";
    private const string        BASE_FLASH_REWARD_TEXTURE_LINKAGE = "UiIconChallenge{0}FlashFx_Ui";
    
    //--- PUBLIC METHODS ---\\

    #region Init
    public StudsShopItem()
    { }

    public override void Init(ShopItemData aItemData, ShopData aShopData)
    {
        m_ItemData = (StudsShopItemData)aItemData;
        m_ShopData = (StudsShopData)aShopData;

        base.Init(aItemData, aShopData);

        m_ItemTitleID = GetTitle(aItemData);
    }

    private string GetTitle(ShopItemData aData)
    {
        // m_ItemIndex indexes the shop's title array directly.
        return m_ShopData.m_TitleID[aData.m_ItemIndex];
    }
    #endregion

    #region Getters
    public override string GetItemSpriteName()
    {
        string lResourcesName = GetStudsToString();

        return string.Format(BASE_REWARD_TEXTURE_LINKAGE, lResourcesName);
    }
    public override string GetFlashSpriteName()
    {
        string lResourcesName = GetStudsToString();

        return string.Format(BASE_FLASH_REWARD_TEXTURE_LINKAGE, lResourcesName);
    }

    private string GetStudsToString()
    {
        EChallengeRarity lOwnedRarity = m_ItemData.m_ChallengeRarity;
        EPowerColor lCommonColor = m_ItemData.m_CommonColor;
        // Common studs are named by their power color, converted with 1 as the second argument;
        // other rarities use the rarity's name. The result fills the {0} slot of both icon
        // formats.
        string lResourcesName = lOwnedRarity == EChallengeRarity.COMMON ? ChallengeManager.ConvertPowerColorToString(lCommonColor, 1) : MonoSingleton<ChallengeManager>.Instance.ConvertChallengeRarityToString(lOwnedRarity);

        return lResourcesName;
    }
    #endregion

    #region Actions
    public override void SetPrice(int aBlueprintSold)
    {
        // The per-rarity cost array is indexed by the rarity enum's integer value. aBlueprintSold
        // does not affect stud prices.
        StudsCostData lShopCostData = m_ShopData.m_CostData.target as StudsCostData;
        EChallengeRarity lStudsRarity = m_ItemData.m_ChallengeRarity;
        m_Price = lShopCostData.m_StudsCost[(int)lStudsRarity].m_Cost; 
    }

    public override void PurchaseItem()
    {
        // The stud is added here, before base.PurchaseItem checks and debits the MemoryBit wallet.
        InventoryManager.Challenge.AddStudsWithQuantity(m_ItemData, 1, false);
        AnalyticsManager.ProgressionAnalytics.LogShopItemBoughtByShop(EShopType.StudShop);
        AnalyticsManager.ProgressionAnalytics.LogStudBoughtByRarityInShop(m_ItemData);
        base.PurchaseItem();
    }

    public override string GetOwnedItemsText()
    {
        // Shows only the quantity of studs held, with no maximum.
        return InventoryManager.Challenge.GetStudsQuantity(m_ItemData).ToString();
    }

    public override string GetKnightPortraitSpriteName()
    {
        // Studs show no knight portrait, so the base portrait name is replaced with an empty
        // string.
        return string.Empty;
    }
    #endregion
}
