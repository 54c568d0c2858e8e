/*
 * Brief news panel that loads a text and an image item template, then fills its vertical container
 * with news entries from HubData. If a language change or a configuration initialisation is in
 * progress, the fetch waits for the configuration event; otherwise it runs at once.
 */
using System.Collections;
using BelmeZa;
using UnityEngine.UI;

public class HubBriefNewsPanel : HubItemsLoader
{
	public VerticalLayoutGroup m_Container;
	public RData m_TextItem;
	public RData m_ImageItem;

	#region FrimaScreen implementation

	/// <summary>
	/// Loads the items.
	/// </summary>
	/// <returns>The items.</returns>
	protected override IEnumerator LoadItems()
	{
		yield return m_TextItem.Load();
		yield return m_ImageItem.Load();
	}
	
	/// <summary>
	/// Disposes the items.
	/// </summary>
	protected override void DisposeItems()
	{
		m_TextItem.Dispose();
		m_ImageItem.Dispose();
	}

	protected override void LoadContents()
	{
		ShowLoading();
		// Both the ready and the error event trigger the fetch, so news is still requested when
		// configuration fails.
		if( MonoSingleton<OptionsManager>.Instance.m_IsChangingLanguage || MonoSingleton<LegoIdManager>.Instance.m_IsInitializeConfiguration )
		{
			MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationReady += GetNewItems;
			MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationError += GetNewItems;
		}
		else
		{
			GetNewItems();
		}
	}

	private void GetNewItems()
	{
		// Unsubscribing first stops a later configuration event from fetching again; removing a
		// handler that was never added does nothing.
		MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationReady -= GetNewItems;
		MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationError -= GetNewItems;

		HubData.Instance.GetNewsItems(false, (result, aHubItemData) => {
			if (result == EAsyncResult.SUCCESS)
			{
				PopulateContainer(aHubItemData, m_Container, GetItem);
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
		// Every entry uses the text template, whatever its data holds.
		return m_TextItem;
	}

}
