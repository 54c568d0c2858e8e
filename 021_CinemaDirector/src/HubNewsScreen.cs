using System.Collections;
using BelmeZa;
using UnityEngine;

/// <summary>
/// News screen of the hub.
/// </summary>
public class HubNewsScreen : HubItemsLoader
{
	///< Text object.
	public RData m_TextItem;
	///< Image object.
	public RData m_ImageItem;
	///< Image with text above it.
	public RData m_ImageTextItem;

	#region Items and loading implementation

	/// <summary>
	/// Setups the max visible item.
	/// </summary>
	protected override void SetupMaxVisibleItem()
	{
		if(m_UseMaxItemFromAppConfig == true)
		{
			m_MaxItemsCount = Where2GoManager.HostConfig.m_DisplayedNewsItem;
		}
	}

	/// <summary>
	/// Loads the items.
	/// </summary>
	protected override IEnumerator LoadItems()
	{
		yield return m_TextItem.Load();
		yield return m_ImageItem.Load();
		yield return m_ImageTextItem.Load();
	}

	/// <summary>
	/// Disposes the items.
	/// </summary>
	protected override void DisposeItems()
	{
		m_TextItem.Dispose();
		m_ImageItem.Dispose();
		m_ImageTextItem.Dispose();
		// Unloads assets freed by disposing the three templates.
		Resources.UnloadUnusedAssets ();
	}
	
	/// <summary>
	/// Loads the contents.
	/// </summary>
	protected override void LoadContents()
	{
		HubData.Instance.GetNewsItems(false, (result, aHubItemData) => {
			if (result == EAsyncResult.SUCCESS)
			{
				// An empty list shows an info popup, but initialization still completes.
				if(aHubItemData.Length > 0)
				{
					PopulateContainer(aHubItemData, null, GetItem);
				}
				else
				{
					MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(I2.Loc.LocalizationManager.GetTermTranslation("NEXOBladeBonus/ErrorPopup/Title"), I2.Loc.LocalizationManager.GetTermTranslation("MainMenu/BriefNewsDefault"));
				}
				StartCoroutine(OnInitializationComplete());
			}
			else
			{
				DebugNex.LogWarning ("HubVideosScreen::LoadContents - LoadContents failed (" + result + ")");
				// On failure the screen goes back, hides both hub widgets and ends the hub
				// analytics event.
				MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(true);
				MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubNews);
				MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubVideo);
				AnalyticsManager.ScreenAnalytics.EndLogIPHUBScreenEvent();
				return;
			}
		});
	}
	
	#endregion

	/// <summary>
	/// Gets the screen to show for the specified item data.
	/// </summary>
	/// <param name="aHubItemData">A hub item data.</param>
	private RData GetItem(HubItemData aHubItemData)
	{
		// An item with neither text nor image URL gets null.
		RData _Item = null;
		if(string.IsNullOrEmpty(aHubItemData.m_Text) == false)
		{
			if(string.IsNullOrEmpty ( aHubItemData.m_ImageUrl) == false)
			{
				_Item = m_ImageTextItem;
			}
			else
			{
				_Item = m_TextItem;
			}
		}
		else if(string.IsNullOrEmpty ( aHubItemData.m_ImageUrl) == false)
		{
			_Item = m_ImageItem;		
		}		
		return _Item;
	}

}
