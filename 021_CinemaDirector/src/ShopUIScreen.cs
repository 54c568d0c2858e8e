using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using BelmeZa;

public class ShopUIScreen : UIScreen
{
	public TextMeshProUGUI m_Title;
	public TextMeshProUGUI m_OwnedMemoryBits;
	public TextMeshProUGUI m_ShopCountdown;
	public TextMeshProUGUI m_ShopRefreshPrice;
	public TextMeshProUGUI m_RefreshOrText;

	public Button m_RefreshButton;
	public ShopItemUIPanel[] m_ShopItemUIPanels;

	public GameObject m_ItemPanel;
	public GameObject m_CompletionPanel;
	public GameObject m_TimerPanel;
	public GameObject m_CurrencyPanel;

	public GameObject[] m_AllBlueprintPanel;

	private Shop        m_CurrentShop;
	private int         m_RefreshPrice;

	public int         m_ItemsRemainingInShop;

	private float 		m_RefreshDelayCounter;
	private const float REFRESH_DELAY 					= 1f;

	private const int   MINIMUM_COUNT_FOR_REFRESH 		= 3;

	private const string SOUND_COMPLETE     = "ShopComplete_SFX";
	private const string SOUND_REFRESH      = "ShopRefresh_SFX";

	private bool m_HasRefreshed;

	private int m_ExternalRefreshCallbackCount;

	private void Awake()
	{
		m_HasRefreshed = true;
	}

	public override void InitInfos(object aInfos)
	{
		EShopType lShopType = (EShopType)aInfos;

		m_CurrentShop       = ShopManager.Instance.GetShopWithType( lShopType );
		m_RefreshPrice      = m_CurrentShop.GetRefreshPrice();

		if( m_CurrentShop.GetItemCountRemainingInShop() >= MINIMUM_COUNT_FOR_REFRESH )
		{
			m_CurrentShop.RefreshCurrentItems();
		}
	}

	public void Show( EShopType aShop )
	{
		gameObject.SetActive(true);

		ShopManager.Instance.OnShopRefresh += OnShopRefresh;

		#if ENABLE_ANALYTICS

		AnalyticsManager.ScreenAnalytics.StartLogShopVisitEvent( aShop );

		#endif // ENABLE_ANALYTICS

		m_CurrentShop       = ShopManager.Instance.GetShopWithType( aShop );
		m_RefreshPrice      = m_CurrentShop.GetRefreshPrice();

		if( m_CurrentShop.GetItemCountRemainingInShop() >= MINIMUM_COUNT_FOR_REFRESH )
		{
			m_CurrentShop.RefreshCurrentItems();
		}

		if( InputManager.IsInstantiated )
		{
			InputManager.Instance.RegisterBackButton( OnBackButtonPress );
		}

		RefreshUI();
	}

	private void RefreshUI( float aRefreshDelay = -1f )
	{
		m_ExternalRefreshCallbackCount = 0;

		RefreshItemsCount();
		SetActiveShopUIPanels( false );
		SetShopUIPanelContent();
		SetLabel();
		SetRefreshButton(aRefreshDelay);
		SetShopItemLabel();
		SetCompletionPanel();
	}


	public void RefreshItemsCount()
	{
		m_ItemsRemainingInShop = m_CurrentShop.GetItemCountRemainingInShop();
	}

	private void SetShopUIPanelContent()
	{
		for( int i = 0; i < m_ShopItemUIPanels.Length; i++ )
		{
			ShopItem lShopItem              = m_CurrentShop.GetShopItemWithIndex(i);
			ShopItemUIPanel lShopItemUIPanel= m_ShopItemUIPanels[i];

			if( lShopItem == null )
			{
				lShopItemUIPanel.gameObject.SetActive( false );
				continue;
			}

			lShopItemUIPanel.gameObject.SetActive( true );
			lShopItemUIPanel.Init( lShopItem );
		}
	}

	private void SetLabel()
	{
		m_ShopRefreshPrice.text     = m_RefreshPrice.ToString();
		m_Title.text                = m_CurrentShop.GetTitleID();
	}

	public void SetRefreshButton(float aRefreshDelay = -1f)
	{
		// Check how many visible shop items are owned.
		int lPanelVisibleCount = GetPanelVisibleCount(true);
		int lTotalRemainingItemCount = m_ItemsRemainingInShop + lPanelVisibleCount;
		// If all item is visible and not owned show the refresh button
		bool lTotalRemainingItemCountIsEnough = lTotalRemainingItemCount > MINIMUM_COUNT_FOR_REFRESH;
		m_RefreshButton.gameObject.SetActive(lTotalRemainingItemCountIsEnough );
		m_RefreshOrText.gameObject.SetActive(lTotalRemainingItemCountIsEnough);

		if (aRefreshDelay == -1f)
		{
			
			m_RefreshButton.interactable =  m_RefreshPrice <= InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
			m_ShopRefreshPrice.alpha =  m_RefreshPrice <= InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit) ? 1f : 0.35f;
		}
		else
		{
			m_RefreshButton.interactable = false;
			m_ShopRefreshPrice.alpha = 0.35f;
			m_HasRefreshed = false;
		}
	}

	public void RefreshItemsUi()
	{
		for (int i = 0; i < m_ShopItemUIPanels.Length; i++)
		{
			ShopItem lShopItem              = m_CurrentShop.GetShopItemWithIndex(i);
			ShopItemUIPanel lShopItemUIPanel= m_ShopItemUIPanels[i];

			if( lShopItem == null )
			{
				continue;
			}
			else
			{
				lShopItemUIPanel.SetupPurchaseButtonInteraction();
			}
			
		}
	}

	private void Update()
	{
		m_ShopCountdown.text        = FormatTimer();
		m_OwnedMemoryBits.text      = InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit).ToString();

		if (m_RefreshDelayCounter > 0)
		{
			m_RefreshDelayCounter -= Time.deltaTime;
		}
		else if (!m_HasRefreshed)
		{
			m_HasRefreshed = true;
			SetRefreshButton();
		}
	}

	private string FormatTimer()
	{
		TimeSpan lTimeSpan          = ShopManager.Instance.m_RefreshTimer.RemainingTime;

		//This check should not be needed , but the dialog needs to pause the shop...
		bool lHourBroken            = lTimeSpan.Hours < 0;
		bool lMinuteBroken          = lTimeSpan.Minutes < 0;

		bool lTimeIsBroken          = lHourBroken || lMinuteBroken;

		if( lTimeIsBroken )
		{
			ShopManager.Instance.RefreshAllShops( true );
			lTimeSpan = ShopManager.Instance.m_RefreshTimer.RemainingTime;
		}

		return string.Format("{0:D1}{2}{1:D2}{3}", lTimeSpan.Hours, lTimeSpan.Minutes, TimeManager.Instance.GetHourLocalized(), TimeManager.Instance.GetMinuteLocalized() );
	}


	public void OnBackButtonPress()
	{
		Hide();
	}

	public void OnRefreshButtonClicked()
	{
		InventoryManager.Instance.Wallet.DebitCurrencyByType(ECurrencyType.MemoryBit, m_RefreshPrice, EEconomyEventLocation.Shop );
		ShopManager.Instance.RefreshShopWithType( m_CurrentShop.m_ShopType );

		OnShopRefresh();
	}

	private void OnShopRefresh()
	{
		GameAudioManager.Instance.Play2DSound( SOUND_REFRESH, 1.0f, 0.0f );

		//Prevent to spam button, disable refresh button
		m_RefreshDelayCounter = REFRESH_DELAY;
		RefreshUI( m_RefreshDelayCounter );
		ShopManager.Instance.RemoveShopNewInventoryStatus (m_CurrentShop.m_ShopType);
	}

    public void SetShopItemLabel()
	{
		for (int i = 0; i < m_ShopItemUIPanels.Length; i++)
		{
			ShopItemUIPanel lShopItemUIPanel = m_ShopItemUIPanels[i];
			if(!lShopItemUIPanel.gameObject.activeInHierarchy){ continue; }
			lShopItemUIPanel.RefreshLabel();
		}
	}

	public void SetCompletionPanel(bool aExternalRefresh = false)
	{
		//Display either nothing left in store or success panel
		bool lHideCompletionPanel       = (m_ItemsRemainingInShop != 0);

		if( aExternalRefresh )
		{
			m_ExternalRefreshCallbackCount++;

			//Check if number of callback is same as number of items
			int lItemCount = GetPanelVisibleCount();
			bool lAllItemsCalledBack = lItemCount == m_ExternalRefreshCallbackCount;

			lHideCompletionPanel = lHideCompletionPanel || !lAllItemsCalledBack;

			//Do lofic only if completion panel must be shown
			if( !lHideCompletionPanel )
			{
				ShopManager.Instance.RefreshShopWithType( m_CurrentShop.m_ShopType );
				GameAudioManager.Instance.Play2DSound( SOUND_COMPLETE, 1.0f, 0.0f );
			}
		}

		m_ItemPanel.SetActive( lHideCompletionPanel );
		m_TimerPanel.SetActive( lHideCompletionPanel );
		m_CurrencyPanel.SetActive( lHideCompletionPanel );

		m_CompletionPanel.SetActive( !lHideCompletionPanel );

		for (int i = 0; i < m_AllBlueprintPanel.Length; i++)
		{
			m_AllBlueprintPanel[i].SetActive(false);
		}

		switch (m_CurrentShop.m_ShopType)
		{
			case EShopType.KnightBlueprintShop:
				m_AllBlueprintPanel[0].SetActive(true);
				break;
			case EShopType.VehicleBlueprintShop:
				m_AllBlueprintPanel[1].SetActive(true);
				break;
			case EShopType.MechBlueprintShop:
				m_AllBlueprintPanel[2].SetActive(true);
				break;
			default:
				break;
		}
	}

	public Shop GetShop()
	{
		return m_CurrentShop;
	}

	public void Hide()
	{
		ShopManager.Instance.OnShopRefresh -= OnShopRefresh;

		if (InputManager.IsInstantiated)
		{
			InputManager.Instance.UnregisterBackButton(OnBackButtonPress);
		}

		if ( m_CurrentShop != null )
		{
#if ENABLE_ANALYTICS

			AnalyticsManager.ScreenAnalytics.EndLogShopVisitEvent( m_CurrentShop.m_ShopType );

#endif // ENABLE_ANALYTICS
		}

		SaveManager.Instance.SaveGameData();

		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (InputManager.IsInstantiated)
		{
			InputManager.Instance.UnregisterBackButton(OnBackButtonPress);
		}

		base.OnDestroy();
	}

	private void SetActiveShopUIPanels( bool aActive )
	{
		for( int i = 0; i < m_ShopItemUIPanels.Length; i++ )
		{
			ShopItemUIPanel lShopItemUIPanel    = m_ShopItemUIPanels[i];
			lShopItemUIPanel.gameObject.SetActive( aActive );
		}
	}

	private int GetPanelVisibleCount( bool aGetOwnedCount = false )
	{
		int lVisibilityCount = 0;

		for( int i = 0; i < m_ShopItemUIPanels.Length; i++ )
		{
			ShopItemUIPanel lPanel    = m_ShopItemUIPanels[i];

			if( lPanel.gameObject.activeInHierarchy )
			{
				if( aGetOwnedCount )
				{
					if( lPanel.m_ShopItem.m_Owned )
					{
						lVisibilityCount++;
					}
				}
				else
				{
					lVisibilityCount++;
				}
			}
		}

		return lVisibilityCount;
	}

}
