/*
 * Drives the world minimap popup: it shows the zoomed-out world map, zooms into an unlocked zone
 * by loading that zone's atlas texture, and places the player icon and zone icons on whichever map
 * is visible. OnZoomIn and OnZoomOut only record the target, set m_IsZoomedIn and end by firing
 * the animator's Switch trigger. The visible swap is done in OnMapSwitch and finished in
 * OnMapSwitchDone, both forwarded by WorldMinimapAnim. m_LastZone is the shared state: EZone.Count
 * means the world view, and any other value is the zoomed zone whose icons, title and legend
 * entries are shown.
 */
using BelmeZa;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pairs a zone with the atlas reference that LoadNewMapAtlas loads for its zoomed-in map.
/// </summary>
[Serializable]
public class ZoneAtlas
{
    public EZone m_Zone;
    public RData m_Atlas;
}

public class WorldMinimapPopup : UIScreen
{
    public event Action OnClickCloseEvent;

    public RectTransform m_MapFrame;
    public TextMeshProUGUI m_Title;
    public TextMeshProUGUI m_ZoomedInZoneTitle;
    public ImageIgloo m_MapImageContainer;
    public RawImage m_MapZoomImageContainer;
    public GameObject m_MapLoadingBlocker;
    public GameObject m_WorldMapZoomOutParent;
    public GameObject m_WorldMapZoomInParent;
    public Animator m_MapAnimator;
    public Animator m_LegendAnimator;
    /// <summary>
    /// Indexed by (int)EMinimapIconType, so the array order must follow the enum order.
    /// </summary>
    public RectTransform[] m_IconObj;
    /// <summary>
    /// Also indexed by the icon-type enum, in the same order as m_IconObj.
    /// </summary>
    public GameObject[] m_LegendObj;
    public List<ZoneAtlas> m_ZoneAtlas;
    public ButtonIgloo m_AurumvilleZoomBtn;

    private const string TITLE_FAST_TRAVEL = "FastTravel/Title";
    private const string TITLE_KNIGHTONIA_MAP = "WorldMinimap/Title";
    private const float INTRO_DELAY = 0.4f;
    /// <summary>
    /// Shop-type icons stay hidden while the onboarding step's numeric value is below this
    /// threshold.
    /// </summary>
    private const int SHOP_ICONS_MIN_ONBOARDING_STEP = 64;

    /// <summary>
    /// Every MinimapIcon found in the scene at Awake; zone icons and legend checks read only this
    /// snapshot.
    /// </summary>
    MinimapIcon[] m_MapIcons;

    bool m_IsZoomedIn = false;

    /// <summary>
    /// EZone.Count stands for the zoomed-out world view; OnZoomOut restores it.
    /// </summary>
    EZone m_LastZone = EZone.Count;


    private void Awake()
    {
        m_MapIcons = FindObjectsOfType<MinimapIcon>();
    }

    private void Start()
    {
        // At open only the player icon is placed; zone icons appear after a zoom-in.
        PlaceIcon(EMinimapIconType.Player, EZone.Count, BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.gameObject);

        // During the PopupShop step a tutorial arrow points at the Aurumville zoom button, the
        // only zoom OnZoomIn accepts then.
        if (BelmeZa.MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.PopupShop)
        {
            BelmeZa.MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(m_AurumvilleZoomBtn.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);
        }

        BelmeZa.MonoSingleton<InputManager>.Instance.RegisterBackButton(OnClickClose);

        AnalyticsManager.ScreenAnalytics.WorldMinimapEvent("MiniMap Icon");
    }

    protected void PlaceIcon(EMinimapIconType aIconType, EZone aZone, GameObject aObj, int aIntroIndex = -1)
    {
        //We check if we should show any mystery, stud shop, armour, vehicle shop icon
        if (aIconType == EMinimapIconType.ArmorShop
            || aIconType == EMinimapIconType.Mystery
            || aIconType == EMinimapIconType.StudShop
            || aIconType == EMinimapIconType.VehicleShop)
        {
            // ArmorShop, Mystery, StudShop and VehicleShop icons are returned early without being
            // repositioned or activated, so they stay hidden from OnMapSwitch.
            if ((int)OnboardingManager.Instance.CurrentOnboardingStep < SHOP_ICONS_MIN_ONBOARDING_STEP)
            {
                return;
            }
        }

        Vector2 iconPos = BelmeZa.MonoSingleton<WorldMapManager>.Instance.Get2DRelativePosBetweenBoundaries(aObj, aZone);

        int iconIndex = (int)aIconType;

        // Relative map coordinates become frame pixels: (0.5, 0.25) on a 1000 × 800 frame places
        // the icon at (500, 200).
        m_IconObj[iconIndex].anchoredPosition = new Vector2(iconPos.x * m_MapFrame.rect.width, iconPos.y * m_MapFrame.rect.height);

        bool iconIsVisible = true;
        // The player icon alone is hidden when its position falls outside a fixed pixel window on
        // the frame.
        if (aIconType == EMinimapIconType.Player)
        {
            //We adapt the boundaries of the player icon
            if (m_IconObj[iconIndex].anchoredPosition.x <= 100 || m_IconObj[iconIndex].anchoredPosition.y <= 20 || m_IconObj[iconIndex].anchoredPosition.x > 1700 || m_IconObj[iconIndex].anchoredPosition.y > 1200)
            {
                iconIsVisible = false;
            }
        }

        GameObject iconGameObject = m_IconObj[iconIndex].gameObject;

        if (aIntroIndex != -1)
        {
            //We activate the intro animations of the icons in the Aurumville and the knightonia maps
            TweenScale iconTweenScale = iconGameObject.GetComponent<TweenScale>();
            // The delays are staggered by intro index: index 1 waits 0.4 s and index 3 waits 1.2
            // s, so zone icons pop in one after another.
            iconTweenScale.delay = INTRO_DELAY * aIntroIndex;
            iconTweenScale.enabled = true;
        }

        iconGameObject.SetActive(iconIsVisible);
    }

    bool IsShopIcon(EMinimapIconType aIconType)
    {
        return aIconType != EMinimapIconType.Mystery &&
            aIconType != EMinimapIconType.Player &&
            aIconType != EMinimapIconType.WeeklyBoss;
    }

    protected void OnDestroy()
    {
        BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickClose);

        // Releases each zone's atlas reference when the popup is destroyed.
        for (int i = 0; i < m_ZoneAtlas.Count; i++)
        {
            ZoneAtlas zoneAtlas = m_ZoneAtlas[i];
            zoneAtlas.m_Atlas.Dispose();
        }

        base.OnDestroy();
    }

    public void OnClickClose()
    {
        // Closing is refused during the PopupShop step, because the player must tap Aurumville to
        // reach the shop products.
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupShop)
        {
            // Dans l'onboarding, il faut cliquer sur Aurumville pour avoir les produits, donc pas possible de quitter le menu
            PopupManagerGame.Instance.ShowForbiddenBackButton();
            return;
        }

        BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickClose);
        m_MapAnimator.SetTrigger("Out");

        if (OnClickCloseEvent != null)
        {
            OnClickCloseEvent();
        }
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    public void OnZoomIn(int aZoneIndex)
    {
        // The button's integer is cast straight to EZone, so it must match the enum value of the
        // zone.
        EZone zoneOfChoice = (EZone)aZoneIndex;

        m_LastZone = zoneOfChoice;

        bool zoneIsUnlocked = BelmeZa.MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(zoneOfChoice);

        // Check onboarding
        if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupShop)
        {
            // At this step only Aurumville proceeds: the arrow is hidden, fortrex and HUD are
            // re-enabled, the step completes, shops refresh and the zone is treated as unlocked.
            // Any other zone is ignored.
            if (zoneOfChoice == EZone.Aurumville)
            {
                OnboardingManager.Instance.HideTutorialArrow();

                // Enable fortrex
                BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
                BelmeZa.MonoSingleton<WorldMapManager>.Instance.WorldMapHud.SetButtonsInteractability(true);

                OnboardingManager.Instance.CompleteCurrentStep();

                BelmeZa.MonoSingleton<ShopManager>.Instance.RefreshAllShops();

                // Forcer l'unlock du level
                zoneIsUnlocked = true;
            }
            else
            {
                return;
            }
        }

        if (zoneIsUnlocked)
        {
            // Zooms only if an atlas entry exists for the zone; otherwise nothing loads and the
            // view stays unchanged.
            for (int i = 0; i < m_ZoneAtlas.Count; i++)
            {
                ZoneAtlas zoneAtlas = m_ZoneAtlas[i];
                if (m_ZoneAtlas[i].m_Zone == zoneOfChoice)
                {
                    m_IsZoomedIn = true;
                    StartCoroutine(LoadNewMapAtlas(zoneAtlas));
                    break;
                }
            }
        }
    }

    public void OnZoomOut()
    {
        // Resets to the world view and raises the blocker; OnMapSwitch then shows the world map
        // with only the player icon.
        m_LastZone = EZone.Count;

        m_IsZoomedIn = false;
        m_MapLoadingBlocker.SetActive(true);
        m_MapAnimator.SetTrigger("Switch");
    }

    public void OnOpenLegendClick()
    {
        // Stops a pending close started by OnCloseLegendClick, so reopening within half a second
        // is not undone. Stopping by name works because that coroutine was started by name.
        StopCoroutine("WaitAndCloseLegend");

        m_LegendAnimator.gameObject.SetActive(true);

        // A legend entry is shown only if a matching icon exists; the player entry depends on
        // whether the fortrex is active.
        for (int i = 0; i < m_LegendObj.Length; i++)
        {
            EMinimapIconType minimapIcon = (EMinimapIconType)i;

            //Show player icon only if it's visible on maps
            bool iconIsVisible = false;
            if (minimapIcon == EMinimapIconType.Player)
            {
                iconIsVisible = BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.gameObject.activeInHierarchy;
            }
            else
            {
                iconIsVisible = MapIconContains(minimapIcon);
            }

            m_LegendObj[i].SetActive(iconIsVisible);
        }

        m_LegendAnimator.SetBool("Out", false);
    }

    public void OnCloseLegendClick()
    {
        m_LegendAnimator.SetBool("Out", true);
        StartCoroutine("WaitAndCloseLegend");
    }

    IEnumerator LoadNewMapAtlas(ZoneAtlas aMapZoneAtlas)
    {
        // The blocker stays up through loading and the switch animation until OnMapSwitchDone
        // clears it.
        m_MapLoadingBlocker.SetActive(true);

        if (aMapZoneAtlas.m_Atlas != null && !aMapZoneAtlas.m_Atlas.IsLoaded)
        {
            yield return aMapZoneAtlas.m_Atlas.Load();
        }

        AtlasIgloo atlas = aMapZoneAtlas.m_Atlas.target as AtlasIgloo;
        aMapZoneAtlas.m_Atlas.Dispose();

        // The atlas entry is chosen by the resolution index that ResolutionManager reports as
        // best.
        AtlasData atlasData = atlas.GetEntry(ResolutionManager.BestResolutionIndex).target as AtlasData;

        if (atlasData.m_Texture != null && !atlasData.m_Texture.IsLoaded)
        {
            yield return atlasData.m_Texture.Load();
        }

        m_MapZoomImageContainer.texture = atlasData.m_Texture.target as Texture;
        atlasData.m_Texture.Dispose();

        //We need one frame to refresh the UI
        yield return 0;

        // Fired one frame after the texture is assigned, so the UI has refreshed before the switch
        // plays.
        m_MapAnimator.SetTrigger("Switch");
    }

    public void OnMapSwitch()
    {
        // Icons are hidden first and then re-placed for the new view. The index is incremented
        // before use, so the first zone icon gets a 0.4 s delay, not 0.
        int introIndex = 0;

        for (int i = 0; i < m_IconObj.Length; i++)
        {
            m_IconObj[i].gameObject.SetActive(false);
        }

        // Exactly one map image and one parent hierarchy are active, chosen by m_IsZoomedIn.
        m_MapImageContainer.gameObject.SetActive(!m_IsZoomedIn);
        m_MapZoomImageContainer.gameObject.SetActive(m_IsZoomedIn);
        m_WorldMapZoomOutParent.SetActive(!m_IsZoomedIn);
        m_WorldMapZoomInParent.SetActive(m_IsZoomedIn);

        PlaceIcon(EMinimapIconType.Player, m_LastZone, BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.gameObject);

        // In the world view (EZone.Count) this list is empty, so only the player icon is shown.
        List<MinimapIcon> iconList = GetZoneIcon(m_LastZone);

        for (int i = 0; i < iconList.Count; i++)
        {
            introIndex++;
            PlaceIcon(iconList[i].m_IconType, m_LastZone, iconList[i].gameObject, introIndex);
        }

        if (m_IsZoomedIn)
        {
            // The title key is "Generic/Zone/" plus the enum name, for example
            // "Generic/Zone/Aurumville"; Lavaland maps to "LavaLands" and InsideFortrex uses the
            // Knightonia title.
            string zoneKey = m_LastZone.ToString();

            if (m_LastZone == EZone.Lavaland)
            {
                zoneKey = "LavaLands";
            }
            else if (m_LastZone == EZone.InsideFortrex)
            {
                zoneKey = EZone.Knightonia.ToString();
            }

            m_ZoomedInZoneTitle.text = LocalizationManager.GetTermTranslation("Generic/Zone/" + zoneKey);
        }
    }

    public void OnMapSwitchDone()
    {
        m_MapLoadingBlocker.SetActive(false);
    }

    /// <summary>
    /// Returns true if an icon of this type exists in the current zone, in Knightonia, or in
    /// InsideFortrex once that zone is unlocked.
    /// </summary>
    bool MapIconContains(EMinimapIconType aIconType)
    { 
        for (int i = 0; i < m_MapIcons.Length; i++)
        {
            MinimapIcon minimapIcon = m_MapIcons[i];

            if ((minimapIcon.m_IconType == aIconType && minimapIcon.m_Zone == m_LastZone) ||
                 (minimapIcon.m_IconType == aIconType
                 && (minimapIcon.m_Zone == EZone.Knightonia || (minimapIcon.m_Zone == EZone.InsideFortrex && BelmeZa.MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.InsideFortrex)))))
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator WaitAndCloseLegend()
    {
        yield return new WaitForSeconds(0.5f);

        m_LegendAnimator.gameObject.SetActive(false);
    }

    List<MinimapIcon> GetZoneIcon(EZone aZone)
    {
        List<MinimapIcon> result = new List<MinimapIcon>();

        // The world view has no zone icons of its own, so this returns an empty list.
        if (aZone == EZone.Count)
        {
            return result;
        }

        foreach (MinimapIcon icon in m_MapIcons)
        {
            if (icon.m_Zone != aZone)
            {
                continue;
            }

            result.Add(icon);
        }

        return result;
    }
}
