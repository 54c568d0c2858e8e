/*
 * Fills one shop entry's widgets from a ShopItem and handles its buy button. Init stores the item
 * and then runs three steps. SetupLabels sets the text, what is visible for each shop type, and
 * the cached price. SetupImages loads textures from Resources. SetupPurchaseButtonInteraction sets
 * the Animator state from ownership and affordability. OnPurchaseClicked buys the item when the
 * wallet's MemoryBit amount covers the cached price, then asks the parent ShopUIScreen to refresh.
 * RefreshLabel reruns only the label step.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BelmeZa;

public class ShopItemUIPanel : MonoBehaviour
{
	public Animator m_Animator;
	public ShopUIScreen m_ShopUIScreen;

	public TextMeshProUGUI m_ItemTitle;
	public TextMeshProUGUI m_ItemOwned;
	public TextMeshProUGUI m_PriceText;
	public GameObject m_ItemOwnedTextBackground;
	public GameObject m_ItemOwnedText;
	public NexProgressBar m_ProgressBar;
	public TextMeshProUGUI m_ItemLevelText;
	public GameObject m_ItemLevelGameObject;
	public GameObject m_GarageItemGameObject;
	public GameObject m_NotifIconGameObject;

	public RawImage m_ItemImage;
	public RawImage m_ItemImageBackground;
	public ImageIgloo m_KnightImage;

	public ShopItem m_ShopItem;
	/// <summary>
	/// Cached by SetupLabels and read by both the affordability check and the purchase handler, so
	/// it is zero until SetupLabels has run.
	/// </summary>
	private int m_Price;

	private const string BASE_TEXTURE_LINKAGE = "Screens/ResultScreen/Images/{0}/";

	/// <summary>
	/// ItemBuy and NotBuyable are driven as Animator bools through SetBool, while AlreadyPurchased
	/// is fired with SetTrigger.
	/// </summary>
	private const string ITEM_BUYED_TRIGGER = "ItemBuy";
	private const string LOCKED_TRIGGER = "Locked";
	private const string NOT_BUYABLE_TRIGGER = "NotBuyable";
	private const string ALREADY_PURCHASED = "AlreadyPurchased";
	private const string SOUND_BUY = "ShopBuy_SFX";

	/// <summary>
	/// SetupLabels must run before SetupPurchaseButtonInteraction, because it fills m_Price, which
	/// the affordability check compares against.
	/// </summary>
	public void Init(ShopItem aShopItem)
	{
		m_ShopItem = aShopItem;
		SetupLabels();
		SetupImages();
		SetupPurchaseButtonInteraction();
	}

	private void SetupLabels()
	{
		string nItemTitleId = m_ShopItem.GetItemTitleID();
		m_ItemTitle.text = I2.Loc.LocalizationManager.GetTermTranslation(nItemTitleId);

		// The owned count and its background appear only in the StudShop.
		m_ItemOwnedTextBackground.SetActive(m_ShopItem.m_ParentShopData.m_ShopType == EShopType.StudShop);
		m_ItemOwnedText.SetActive(m_ShopItem.m_ParentShopData.m_ShopType == EShopType.StudShop);

		m_ItemOwned.text = m_ShopItem.GetOwnedItemsText();

		// Knight and mech blueprint shops show a level, and together with vehicle blueprint shops
		// they show the collection progress bar.
		bool isCurrentShopEquipementsOrMech = m_ShopItem.m_ParentShopData.m_ShopType == EShopType.KnightBlueprintShop || m_ShopItem.m_ParentShopData.m_ShopType == EShopType.MechBlueprintShop;

		m_ProgressBar.gameObject.SetActive(isCurrentShopEquipementsOrMech || m_ShopItem.m_ParentShopData.m_ShopType == EShopType.VehicleBlueprintShop);
		if (m_ProgressBar)
		{
			m_ProgressBar.SetProgressBarInstant(m_ShopItem.GetOwnedItemRatio());

			// A ratio of 1 or more turns the meter green; for example, a ratio of 0.5 stays
			// yellow.
			if (m_ShopItem.GetOwnedItemRatio() >= 1.0f)
			{
				m_ProgressBar.MeterFrontground.ChangeSprite("UiMeterGreen_Ui");
			}
			else
			{
				m_ProgressBar.MeterFrontground.ChangeSprite("UiMeterYellow_Ui");
			}
		}

		if (isCurrentShopEquipementsOrMech)
		{
			m_ItemLevelGameObject.SetActive(true);
			m_ItemLevelText.gameObject.SetActive(true);
			int nItemCurrentLevel = m_ShopItem.GetCurrentItemLevel();
			m_ItemLevelText.text = nItemCurrentLevel.ToString();

			m_GarageItemGameObject.SetActive(false);
		}
		else
		{
			// Outside knight and mech shops, the level frame shows for every shop except StudShop,
			// with no number, and the garage marker shows only for vehicle blueprints.
			m_ItemLevelGameObject.SetActive(m_ShopItem.m_ParentShopData.m_ShopType != EShopType.StudShop);
			m_ItemLevelText.gameObject.SetActive(false);
			m_GarageItemGameObject.SetActive(m_ShopItem.m_ParentShopData.m_ShopType == EShopType.VehicleBlueprintShop);
		}

		// The notification icon flags a blueprint item whose owned ratio has reached 1; other shop
		// types never show it.
		if (isCurrentShopEquipementsOrMech || m_ShopItem.m_ParentShopData.m_ShopType == EShopType.VehicleBlueprintShop)
		{
			m_NotifIconGameObject.SetActive(m_ShopItem.GetOwnedItemRatio() >= 1.0f);
		}
		else
		{
			m_NotifIconGameObject.SetActive(false);
		}

		m_Price = m_ShopItem.GetPrice();
		m_PriceText.text = m_Price.ToString();
	}

	private void SetupImages()
	{
		string nKnightSpriteName = m_ShopItem.GetKnightPortraitSpriteName();
		// The resource path starts with the upper-cased retina value. For example, "hd" gives
		// "Screens/ResultScreen/Images/HD/", and the sprite name is then appended.
		string nKnightTextureNameBase = string.Format(BASE_TEXTURE_LINKAGE, AssetBundleManager.Instance.CurrentRetinaValue.ToUpper());
		string nItemTextureNameBase = string.Format(BASE_TEXTURE_LINKAGE, AssetBundleManager.Instance.CurrentRetinaValue.ToUpper());

		string nItemSpriteName = m_ShopItem.GetItemSpriteName();
		string nItemFlashSpriteName = m_ShopItem.GetFlashSpriteName();

		nKnightTextureNameBase += nItemSpriteName;
		nItemTextureNameBase += nItemFlashSpriteName;

		// The main image uses the item sprite name and the background uses the flash sprite name.
		// When Resources.Load finds nothing, the cast yields null and the slot is left without a
		// texture.
		m_ItemImage.texture = Resources.Load(nKnightTextureNameBase) as Texture;
		m_ItemImageBackground.texture = Resources.Load(nItemTextureNameBase) as Texture;

		// The knight portrait is hidden when the item has no portrait sprite name, and shown
		// otherwise.
		bool bHasKnightIcon = string.IsNullOrEmpty(nKnightSpriteName);
		m_KnightImage.gameObject.SetActive(!bHasKnightIcon);
		m_KnightImage.ChangeSprite(nKnightSpriteName);
	}

	public void OnPurchaseClicked()
	{
		int nMemoryBit = InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);

		// When the player cannot afford the item, the click does nothing.
		if (nMemoryBit >= m_Price)
		{
			GameAudioManager.Instance.Play2DSound(SOUND_BUY);

			m_ShopItem.PurchaseItem();
			m_Animator.SetBool(ITEM_BUYED_TRIGGER, true);
			m_ShopUIScreen.RefreshItemsCount();
			m_ShopUIScreen.SetRefreshButton();
			m_ShopUIScreen.RefreshItemsUi();

			// The progress bar animates only while it is active, because StartCoroutine is called
			// on this panel with the bar's routine.
			if (m_ProgressBar && m_ProgressBar.isActiveAndEnabled)
			{
				StartCoroutine(m_ProgressBar.SetProgressBar(m_ShopItem.GetOwnedItemRatio()));
			}
		}
	}

	public void RefreshLabel()
	{
		SetupLabels();
	}

	public void SetupPurchaseButtonInteraction()
	{
		// An owned item skips the affordability check completely.
		if (m_ShopItem.m_Owned)
		{
			m_Animator.SetTrigger(ALREADY_PURCHASED);
			return;
		}

		int nMemoryBit = InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);

		// This only ever sets NotBuyable to true.
		if (nMemoryBit < m_Price)
		{
			m_Animator.SetBool(NOT_BUYABLE_TRIGGER, true);
		}
	}
}
