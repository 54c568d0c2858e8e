/*
 * Video hub built on HubItemsLoader. It loads a featured and a normal item template, then requests
 * the video list from HubData. The first NB_VIDEO_FEATURED videos go into the top horizontal
 * container with the featured template, and the rest go into the bottom grid with the normal one.
 * A failed request navigates back the same way HubScreen's back button does, and an empty list
 * shows an info popup.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class HubVideosScreen : HubItemsLoader
{
    public HorizontalLayoutGroup m_VideoContainerTop;
    public GridLayoutGroup m_VideoContainerBottom;

    public RData m_VideoItem;
    public RData m_VideoFeaturedItem;
    public const int NB_VIDEO_FEATURED = 3;

    /// <summary>
    /// Same as the base method, except that the cap comes from the video setting of the host
    /// config.
    /// </summary>
    protected override void SetupMaxVisibleItem()
    {
        if (m_UseMaxItemFromAppConfig)
        {
            m_MaxItemsCount = Where2GoManager.HostConfig.m_DisplayedVideoItem;
        }
    }

    protected override IEnumerator LoadItems()
    {
        yield return m_VideoItem.Load();
        yield return m_VideoFeaturedItem.Load();
    }

    protected override void DisposeItems()
    {
        m_VideoItem.Dispose();
        m_VideoFeaturedItem.Dispose();
        // Called after the templates are disposed so the assets they alone held can be unloaded.
        Resources.UnloadUnusedAssets();
    }

    protected override void LoadContents()
    {
        HubData.Instance.GetVideoItems(false, delegate (EAsyncResult result, HubItemData[] aHubItemData)
        {
            if (result == EAsyncResult.SUCCESS)
            {
                if (aHubItemData.Length <= 0)
                {
                    MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(I2.Loc.LocalizationManager.GetTermTranslation("NEXOBladeBonus/ErrorPopup/Title"), I2.Loc.LocalizationManager.GetTermTranslation("MainMenu/BriefVideosDefault"));
                }
                else
                {
                    List<HubItemData> featuredVideos = new List<HubItemData>();
                    List<HubItemData> normalVideos = new List<HubItemData>();
                    // Example: 5 videos give 3 featured and 2 normal; 2 videos give 2 featured and
                    // no normal ones.
                    for (int i = 0; i < aHubItemData.Length; i++)
                    {
                        if (i < NB_VIDEO_FEATURED)
                        {
                            featuredVideos.Add(aHubItemData[i]);
                        }
                        else
                        {
                            normalVideos.Add(aHubItemData[i]);
                        }
                    }
                    // m_MaxItemsCount applies to each call separately, so a cap of 4 with 10
                    // videos builds 3 featured items plus 4 normal ones.
                    PopulateContainer(featuredVideos.ToArray(), m_VideoContainerTop, GetItemForTopContainer);
                    PopulateContainer(normalVideos.ToArray(), m_VideoContainerBottom, GetItemForBottomContainer);
                }
                // Also runs for an empty list, so the loading state clears behind the popup; a
                // failed request never reaches it.
                StartCoroutine(OnInitializationComplete());
            }
            else // Something went wrong, get the H.O.M.E. back to main menu
            {
                // If going back to main menu, play worldmap main menu music
                bool isTop = MonoSingleton<UnityScreenManagerGame>.Instance.IsTopOfNavigationStackWorldMap();

                MonoSingleton<UnityScreenManagerGame>.Instance.HideCurrentScreen();
                MonoSingleton<UnityScreenManagerGame>.Instance.GoBack();
                MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubVideo);

                if (isTop)
                {
                    MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap);
                }
            }
            return;
        });

        // Snapping scrollvew, set to the first video
        m_VideoContainerTop.transform.parent.GetComponent<HorizontalScrollSnap>().Invalidate();
    }

    /// <summary>
    /// Every entry gets the same template, and the data argument is unused.
    /// </summary>
    private RData GetItemForTopContainer(HubItemData aHubItemData)
    {
        return m_VideoFeaturedItem;
    }

    private RData GetItemForBottomContainer(HubItemData aHubItemData)
    {
        return m_VideoItem;
    }
}
