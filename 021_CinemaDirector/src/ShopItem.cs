/*
 * Base class for a shop entry. It holds the parent shop data, item data, ownership flag, title,
 * sprite names and price, and provides the MemoryBit purchase plus placeholder getters that
 * subclasses override. Init only stores the two data references. SetPrice does nothing here, so
 * m_Price stays at its 9999 default unless a subclass sets it.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class ShopItem
{
    // --- SHOP ITEM MEMBERS
    protected EKnightType       m_KnightType;
    public ShopData             m_ParentShopData;
    public ShopItemData         m_ShopItemData;
    public bool                 m_Owned;
    protected string            m_ItemTitleID;
    protected string            m_ItemSpriteName;
    protected string            m_ItemBackgroundSpriteName;
    protected int               m_Price = 9999;
    private const string        KNIGHT_PORTRAIT_NAME_FORMAT = "UiKnightPict{0}_Ui";

    //--- PUBLIC METHODS ---\\

    #region Init
    public ShopItem()
    { }

    public virtual void Init (ShopItemData aItemData, ShopData aShopData)
    {
        m_ParentShopData = aShopData;
        m_ShopItemData = aItemData;
    }
    #endregion

    #region Actions
    public virtual void PurchaseItem()
    {
        // The item is marked owned and the wallet debited only when it can cover m_Price in
        // MemoryBit; otherwise nothing changes.
        if (MonoSingleton<InventoryManager>.Instance.Wallet.CanDebitCurrencyByType(ECurrencyType.MemoryBit, m_Price))
        {
            m_Owned = true;
            MonoSingleton<InventoryManager>.Instance.Wallet.DebitCurrencyByType(ECurrencyType.MemoryBit, m_Price, EEconomyEventLocation.Shop); 
        }
    }

    public virtual void SetPrice(int aBlueprintSold)
    { }
    #endregion

    #region Getters
    public int GetPrice()
    {
        return m_Price;
    }

    public string GetItemTitleID()
    {
        return m_ItemTitleID;
    }

    /// <summary>
    /// The getters from here on return fixed placeholder values unless a subclass overrides them.
    /// </summary>
    public virtual string GetItemSpriteName()
    {
        return "Not defined";
    }

    public virtual string GetFlashSpriteName()
    {
        return "Not defined";
    }

    public virtual string GetKnightPortraitSpriteName()
    {
        // m_KnightType is passed through the mech-to-knight mapping before being formatted into
        // the portrait name.
        return string.Format(KNIGHT_PORTRAIT_NAME_FORMAT, MechUtil.GetKnightTypeByMechType(m_KnightType));
    }

    public virtual string GetOwnedItemsText()
    {
        return "99/99";
    }

    public virtual float GetOwnedItemRatio()
    {
        return 0;
    }

    public virtual int GetCurrentItemLevel()
    {
        return 1;
    }
    #endregion
}
