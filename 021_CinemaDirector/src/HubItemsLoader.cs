/*
 * Base for hub screens that build their items from HubItemData. Awake caps the item count, hides
 * the loading and message boxes and starts Initialize. Initialize shows loading, waits for the
 * subclass's LoadItems, then calls LoadContents and DisposeItems back to back. Subclasses populate
 * through PopulateContainer, which fills either a virtual scroll list or a layout group, and call
 * OnInitializationComplete to close the loading popup and box. Items created here receive this
 * loader and report each thumbnail download through the image counters.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class HubItemsLoader : MonoBehaviour
{
    private const float WAITING_TIME_LOAD = 0.5f;

    public GameObject m_LoadingBox;
    public GameObject m_MessageBox;
    public bool m_UseMaxItemFromAppConfig;
    public VirtualScrollList m_ScrollList;

    /// <summary>
    /// int.MaxValue means no cap, because Mathf.Min with the data length then takes every item.
    /// SetupMaxVisibleItem replaces it from the host config when m_UseMaxItemFromAppConfig is set.
    /// </summary>
    public int m_MaxItemsCount = int.MaxValue;
    private int m_VideoImageCount;

    /// <summary>
    /// Placeholder size for each scroll-list entry; HubItem.UnPool replaces it when the entry is
    /// shown.
    /// </summary>
    private Vector2 DEFAULT_ITEMS_SIZE = new Vector2(1788f, 1080f);
    protected abstract IEnumerator LoadItems();
    protected abstract void DisposeItems();
    protected abstract void LoadContents();

    protected void OnDestroy()
    {
        System.GC.Collect();
    }

    public void Awake()
    {
        SetupMaxVisibleItem();
        HideLoading();
        HideMessage();
        StartCoroutine(Initialize());
    }

    protected virtual void SetupMaxVisibleItem()
    {
        if (m_UseMaxItemFromAppConfig)
        {
            m_MaxItemsCount = Where2GoManager.HostConfig.m_DisplayedNewsItem;
        }
    }

    private IEnumerator Initialize()
    {
        ShowLoading();
        yield return StartCoroutine(LoadItems());
        LoadContents();
        DisposeItems();
    }

    protected IEnumerator OnInitializationComplete()
    {
        yield return new WaitForSeconds(WAITING_TIME_LOAD);

        MonoSingleton<PopupManagerGame>.Instance.CloseLoadingPopup();
        HideLoading();
    }

    /// <summary>
    /// Instantiates up to m_MaxItemsCount items without parenting them and returns them in aItems;
    /// the message box is switched on even when the array is empty.
    /// </summary>
    protected void PopulateCollection(HubItemData[] aHubItemData, out List<HubItem> aItems, ItemProvider aItemProvider)
    {
        int itemsCount = Mathf.Min(m_MaxItemsCount, aHubItemData.Length);

        aItems = new List<HubItem>();

        if (m_MessageBox != null)
        {
            m_MessageBox.SetActive(true);
        }

        for (int i = 0; i < itemsCount; i++)
        {
            HubItemData lData = aHubItemData[i];
            GameObject lItem = Instantiate(aItemProvider(lData).target) as GameObject;
            HubItem lHubItem = lItem.GetComponentInChildren<HubItem>();

            lHubItem.SetHubItemData(lData, this);
            aItems.Add(lHubItem);
        }
    }

    protected void PopulateContainer(HubItemData[] aHubItemData, LayoutGroup aContainer, ItemProvider aItemProvider)
    {
        // The scroll list takes precedence when it is assigned, and aContainer is then unused.
        if (m_ScrollList != null)
        {
            PopulateScrollList(aHubItemData, aContainer, aItemProvider);
        }
        else
        {
            PopulateLayoutGroup(aHubItemData, aContainer, aItemProvider);
        }
    }

    protected void PopulateLayoutGroup(HubItemData[] aHubItemData, LayoutGroup aContainer, ItemProvider aItemProvider)
    {
        int lItemsCount = Mathf.Min(m_MaxItemsCount, aHubItemData.Length);

        for (int i = 0; i < lItemsCount; i++)
        {
            HubItemData lData = aHubItemData[i];
            RData lRData = aItemProvider(lData);
            // A provider may return null to skip an entry; skipped entries still count toward the
            // cap, so a cap of 3 with the second entry skipped builds two items.
            if (lRData == null)
            {
                continue;
            }
            GameObject lItem = Instantiate(lRData.target) as GameObject;

            if (aContainer != null)
            {
                // Passing false keeps the prefab's local layout inside the container.
                lItem.transform.SetParent(aContainer.transform, false);
            }

            HubItem lHubItem = lItem.GetComponentInChildren<HubItem>();
            lHubItem.SetHubItemData(lData, this);
        }
    }

    private void PopulateScrollList(HubItemData[] aHubItemData, LayoutGroup aContainer, ItemProvider aItemProvider)
    {
        // Empties the list first, so afterwards it holds only this call's entries.
        while (m_ScrollList.Count > 0)
        {
            m_ScrollList.RemoveItemAt(0);
        }

        int itemsCount = Mathf.Min(m_MaxItemsCount, aHubItemData.Length);

        for (int i = 0; i < itemsCount; i++)
        {
            aHubItemData[i].m_Text = aHubItemData[i].m_Text;
            VirtualScrollEntry lNewsEntry = new VirtualScrollEntry(aItemProvider(aHubItemData[i]), aHubItemData[i]);
            m_ScrollList.AddItem(lNewsEntry);
            IVirtualScrollItemMetaData lNewsItemMetaData = m_ScrollList.GetItemAt(i);
            // The metadata is fetched by index, which matches the entry just added because the
            // list was emptied above.
            lNewsItemMetaData.UpdateSize(DEFAULT_ITEMS_SIZE);
        }
    }

    protected void HideMessage()
    {
        if (m_MessageBox != null)
        {
            m_MessageBox.SetActive(false);
        }
    }

    protected void ShowLoading()
    {
        if (m_LoadingBox != null)
        {
            m_LoadingBox.SetActive(true);
        }
    }

    protected void HideLoading()
    {
        if (m_LoadingBox != null)
        {
            m_LoadingBox.SetActive(false);
        }
    }

    public delegate RData ItemProvider(HubItemData aHubItemData);

    public void IncrementImageToLoadCount()
    {
        m_VideoImageCount++;
    }

    public void DecrementImageToLoadCount()
    {
        m_VideoImageCount--;
        // Fires whenever the count drops to zero or below, for example once three overlapping
        // downloads have all finished.
        if (m_VideoImageCount <= 0)
        {
            TextureScale.NullArrays();
        }
    }
}
