/*
 * Fills a vertical list with hub video entries. LoadItems loads the single item template and
 * DisposeItems releases it. LoadContents shows loading and asks HubData for video items; on
 * success it hides the error text and builds the list, and otherwise it shows the error text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class HubBriefVideosPanel : HubItemsLoader
{
	public VerticalLayoutGroup m_Container;
    public RData m_BriefItem;

	public GameObject m_ConnexionErrorText;

	protected override IEnumerator LoadItems()
	{
		yield return m_BriefItem.Load();
	}

	protected override void DisposeItems()
	{
		m_BriefItem.Dispose();
	}

	protected override void LoadContents()
	{
		ShowLoading ();

        HubData.Instance.GetVideoItems(false, (result, items) =>
		{
			if (result == EAsyncResult.SUCCESS)
			{
				if (m_ConnexionErrorText != null)
					m_ConnexionErrorText.SetActive (false);
				
				PopulateContainer (items, m_Container, GetItem);
			}
			else
			{
				if (m_ConnexionErrorText != null)
					m_ConnexionErrorText.SetActive (true);
			}
		});
	}

    RData GetItem(HubItemData aHubItemData)
	{
		// Every entry uses the same template, whatever its data.
		return m_BriefItem;
	}


}
