/*
 * Caches news and video item arrays per language and answers requests from that cache. Each getter
 * compares the stored language code with the current one (text language for news, voice-over
 * language for videos); a change marks the cache stale and records the new code. A stale or empty
 * cache answers ERROR with null, otherwise SUCCESS with the cached array. ClearVideoAndNewsItem
 * empties both caches, LoadData sends a request through the web request manager, and ParseItem
 * turns one JSON object into an item.
 */
using UnityEngine;
using BelmeZa;
using I2.Loc;
using I2.Loc.SimpleJSON;
using System;

public class HubData
{

    private HubItemData[] m_NewsItems;
    private HubItemData[] m_VideoItems;
    /// <summary>
    /// Both codes start empty, so the first call with any non-empty language code counts as a
    /// change.
    /// </summary>
    private string m_NewsLanguage = string.Empty;
    private string m_VideosLanguage = string.Empty;

    private static HubData instance;

    public HubData()
    {
    }

    public static HubData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HubData();
            }
            return instance;
        }
    }

    public void GetNewsItems(bool aForceReload, Action<EAsyncResult, HubItemData[]> aResponseHandler)
    {
        EAsyncResult result = EAsyncResult.SUCCESS;

        bool forceReload = false;
        // Example: cached under "en" with current "fr", the code becomes "fr" and this call
        // answers ERROR with null; the next call answers with whatever array is still stored.
        if (m_NewsLanguage != LocalizationManager.CurrentLanguageCode)
        {
            forceReload = true;
            m_NewsLanguage = LocalizationManager.CurrentLanguageCode;
        }
        if (m_NewsItems != null && forceReload == false)
        {
            if (aResponseHandler != null)
            {
                aResponseHandler(result, m_NewsItems);
            }
        }
        else
        {
            result = EAsyncResult.ERROR;
            if (aResponseHandler != null)
            {
                aResponseHandler(result, null);
            }
        }
    }

    public void GetVideoItems(bool aForceReload, Action<EAsyncResult, HubItemData[]> aResponseHandler)
    {
        EAsyncResult result = EAsyncResult.SUCCESS;

        bool forceReload = false;
        // Videos follow the voice-over language code, which is tracked apart from the news
        // language.
        if (m_VideosLanguage != LocalizationManager.CurrentLanguageCodeVO)
        {
            forceReload = true;
            m_VideosLanguage = LocalizationManager.CurrentLanguageCodeVO;
        }
        if (m_VideoItems != null && forceReload == false)
        {
            if (aResponseHandler != null)
            {
                aResponseHandler(result, m_VideoItems);
            }
        }
        else
        {
            result = EAsyncResult.ERROR;
            if (aResponseHandler != null)
            {
                aResponseHandler(result, null);
            }
        }
    }

    public void ClearVideoAndNewsItem()
    {
        // The language codes are kept, so after clearing the getters answer ERROR until the arrays
        // are set again.
        m_NewsItems = null;
        m_VideoItems = null;
    }

    private void LoadData(string aUrl, WWWForm aFormData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null)
    {
        if (aFormData != null)
        {
            aFormData.AddField("Content-Type", "application/json");
        }
        MonoSingleton<WebRequestManager>.Instance.Request(aUrl, aFormData, aResponseHandler, false);
    }

    private HubItemData ParseItem(JSONNode aJSON)
    {
        HubItemData item = null;
        // A node that is not an object gives null; a missing PrimaryImage or Media leaves those
        // URLs unset.
        if (aJSON.AsObject != null)
        {
            item = new HubItemData();
            item.m_Title = (string)aJSON["Title"];
            item.m_Text = (string)aJSON["Text"];
            JSONNode primaryImageNode = aJSON["PrimaryImage"];
            if (primaryImageNode != null)
            {
                item.m_ImageUrl = (string)primaryImageNode["Url"];
            }
            JSONNode videoNode = aJSON["Media"];
            if (videoNode != null)
            {
                // AdaptiveUrl is stored as the main video link and Url as the fallback.
                item.m_VideoUrl = (string)videoNode["AdaptiveUrl"];
                item.m_VideoFallbackUrl = (string)videoNode["Url"];
            }
        }
        return item;
    }
}
