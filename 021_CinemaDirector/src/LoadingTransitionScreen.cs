/*
 * Sets up the loading screen on Awake. It shows a random tip or hides the tip box as the
 * transition manager says, and picks the background from the current mission's sprite. With no
 * mission, it hides the extra image and chooses the background from the world map zone. Awake
 * starts a loading-screen analytics event that OnDestroy ends, and routes back presses to the
 * forbidden-back popup. OnDestroy unregisters that handler and unloads both atlas textures.
 */
using UnityEngine;
using TMPro;
using BelmeZa;

public class LoadingTransitionScreen : UIScreen
{
    public TextMeshProUGUI LoadingLabel;
    public GameObject TipsContainer;
    public TextMeshProUGUI TipsLabel;
    public ImageIgloo m_LoadingScreenSprite;
    public ImageIgloo m_LoadingAtlasRef;
	public GameObject m_LegoNexoImage;

    void Awake()
    {
        if (MonoSingleton<LoadingTransitionManager>.Instance.ShowLoadingTips)
        {
            ShowLoadingTip(MonoSingleton<LoadingTransitionManager>.Instance.GetRandomLoadingTip());
        }
        else
        {
            HideLoadingTip();
        }

        MissionData lCurrentMission = MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData;

        if (lCurrentMission != null)
        {
            // The current mission's sprite takes precedence; the extra image stays active only on
            // this path.
            m_LoadingScreenSprite.ChangeAtlasAndSprite(LoadingScreenSpriteMap.GetValue(lCurrentMission.m_LoadingScreenSprite).m_Atlas, LoadingScreenSpriteMap.GetValue(lCurrentMission.m_LoadingScreenSprite).m_SpriteName);
        }
        else
        {
			m_LegoNexoImage.SetActive(false);
			ELoadingScreenSprite lLoadingScreen = SetLoadingScreenSprite();
            // NONE leaves whatever sprite the screen already had.
            if (lLoadingScreen != ELoadingScreenSprite.NONE)
            {
                m_LoadingScreenSprite.ChangeAtlasAndSprite(LoadingScreenSpriteMap.GetValue(lLoadingScreen).m_Atlas, LoadingScreenSpriteMap.GetValue(lLoadingScreen).m_SpriteName);
            }
        }
		AnalyticsManager.ScreenAnalytics.StartLogLoadingScreenEvent();

		// The handler is removed before being added, so a repeated Awake does not attach it twice.
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnForbiddenBack);
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnForbiddenBack);
    }

	void Destroy()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnForbiddenBack);
	}
	
    /// <summary>
    /// Maps the world map zone to a loading sprite; for example, Lavaland gives LOADING_AARON. It
    /// returns NONE when no world map manager exists yet or the zone has no case.
    /// </summary>
    ELoadingScreenSprite SetLoadingScreenSprite()
    {
        if (!MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            return ELoadingScreenSprite.NONE;
        }

        EZone lFortrexZone = MonoSingleton<WorldMapManager>.Instance.m_FortrexZone;

        ELoadingScreenSprite lLoadingSprite = ELoadingScreenSprite.NONE;
        switch (lFortrexZone)
        {
            case EZone.Knightonia:
                lLoadingSprite = ELoadingScreenSprite.LOADING_CLAY;
            break;

            case EZone.Aurumville:
                lLoadingSprite = ELoadingScreenSprite.LOADING_LANCE;
            break;

            case EZone.Wasteland:
                lLoadingSprite = ELoadingScreenSprite.LOADING_MACY;
            break;

            case EZone.Rockland:
                lLoadingSprite = ELoadingScreenSprite.LOADING_AXL;
            break;

            case EZone.Lavaland:
                lLoadingSprite = ELoadingScreenSprite.LOADING_AARON;
            break;
        }

        return lLoadingSprite;
    }

    /// <summary>
    /// Unloads the texture of each atlas at the best resolution index, then ends the analytics
    /// event started in Awake, after base.OnDestroy has run.
    /// </summary>
    protected void OnDestroy()
    {
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnForbiddenBack);

        AtlasData lAtlasData = null;

        if (m_LoadingScreenSprite != null)
        {
            lAtlasData = m_LoadingScreenSprite.m_Atlas.GetEntry(ResolutionManager.BestResolutionIndex).target as AtlasData;
            Resources.UnloadAsset(lAtlasData.m_Texture.target as Texture);
        }

        if (m_LoadingAtlasRef != null)
        {
            lAtlasData = m_LoadingAtlasRef.m_Atlas.GetEntry(ResolutionManager.BestResolutionIndex).target as AtlasData;
            Resources.UnloadAsset(lAtlasData.m_Texture.target as Texture);
        }

        base.OnDestroy();

        AnalyticsManager.ScreenAnalytics.EndLogLoadingScreenEvent();
    }

	public override void InitInfos(object a_Infos){}

	void OnForbiddenBack()
	{
		MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
	}
	
    /// <summary>
    /// A null tip keeps the label's current text but still shows the container.
    /// </summary>
    void ShowLoadingTip(string aLoadingTips = null)
    {
        if (aLoadingTips != null)
        {
            TipsLabel.text = aLoadingTips;
        }

        TipsContainer.SetActive(true);
    }

    void HideLoadingTip()
    {
        TipsContainer.SetActive(false);
    }
}
