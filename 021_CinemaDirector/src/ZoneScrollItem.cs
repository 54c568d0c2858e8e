/*
 * Virtual-scroll row for one zone, showing a localized numbered title, a banner and a fixed set of
 * mission rows. UnPool binds a Data object: it shows only as many mission rows as the zone has
 * missions and wires their compass callbacks. Pool undoes that. While bound, the row is subscribed
 * to ChallengeManager.m_OnScrollUpdated. Compass clicks store the chosen mission in
 * ChallengeManager.ScrollListMissionData, and the compass on the matching mission is made
 * non-interactable.
 */
using BelmeZa;
using I2.Loc;
using TMPro;
using UnityEngine;
using UL = UnityEngine.UI;

public class ZoneScrollItem : VirtualScrollItem
{
    /// <summary>
    /// Prefix of the localization term; the zone name is appended, giving keys like
    /// "Generic/Zone/Onboarding".
    /// </summary>
    private const string TITLE_LOC_ID = "Generic/Zone/";

    #region Public nested types

    /// <summary>
    /// Meta-data payload for one row: the zone, its index, its missions and a mask width.
    /// </summary>
    public class Data
    {
        public EZoneIndex m_ZoneIndex;
        public MissionData[] m_MissionDataArray;
        public EZone m_Zone;
        public float m_MaskWidth;

        public Data(EZoneIndex a_ZoneIndex, EZone a_Zone, MissionData[] a_MissionDataArray, float a_MaskWidth)
        {
            m_ZoneIndex = a_ZoneIndex;
            m_Zone = a_Zone;
            m_MissionDataArray = a_MissionDataArray;
            m_MaskWidth = a_MaskWidth;
        }
    }

    #endregion Public nested types

    #region Constants

    /// <summary>
    /// Amount subtracted from the row height for each mission row hidden because the zone has fewer
    /// missions.
    /// </summary>
    public const float RESIZE_DIMINUTION = 280f;

    public const int PANEL_MAX_COUNT = 15;

    #endregion Constants

    #region Public properties

    public RectTransform m_PanelRectTransform;

    public TextMeshProUGUI m_Title;

    public ImageIgloo m_TitleBanner;

    [ReadOnlyAttribute]
    public ZoneScrollItemMission[] m_MissionArray;

    #endregion Public properties

    #region Private properties

    /// <summary>
    /// Mission count of the bound zone. It can exceed m_MissionArray.Length, which is why the
    /// compass loops skip indices past the array.
    /// </summary>
    private int m_TrueLength;

    #endregion

    #region IVirtualScrollItem implementation

    public override void Pool()
    {
        // Unsubscribes the handlers UnPool added. Removing a delegate that was never added does
        // nothing, so all mission rows can be cleared, including hidden ones.
        MonoSingleton<ChallengeManager>.Instance.m_OnScrollUpdated -= UpdateCompassButtons;
        for (int i = 0; i < m_MissionArray.Length; ++i)
        {
            m_MissionArray[i].OnCompassClickedCallback -= OnCompassClicked;
            m_MissionArray[i].Pool();
        }

        base.Pool();
    }

    public override void UnPool(IVirtualScrollItemMetaData aMetaData)
    {
        MonoSingleton<ChallengeManager>.Instance.m_OnScrollUpdated += UpdateCompassButtons;

        // The 'as' cast yields null for any other payload type, and the next lines would then
        // throw.
        Data panelData = aMetaData.Data as Data;
        float l_Height = aMetaData.Size.y;
        bool l_IsActive = false;

        string l_ZoneName = panelData.m_Zone.ToString();
        // Lavaland and VehicleAaron share the "LavaLands" term; Onboarding uses a fixed name
        // rather than relying on ToString.
        if(panelData.m_Zone == EZone.Lavaland || panelData.m_Zone == EZone.VehicleAaron)
        {
            l_ZoneName = "LavaLands";
        }
        if(panelData.m_Zone == EZone.Onboarding)
        {
            l_ZoneName = "Onboarding";
        }

        // Zones other than LAVALAND are shown one-based, so zone index 2 reads "3 - ...". LAVALAND
        // shows its raw enum value.
        if( panelData.m_ZoneIndex != EZoneIndex.LAVALAND)
        {
            m_Title.text = ((int)panelData.m_ZoneIndex+1)+" - " + LocalizationManager.GetTermTranslation(ZoneScrollItem.TITLE_LOC_ID + l_ZoneName);
        }
        else
        {
            m_Title.text = (int)panelData.m_ZoneIndex + " - " + LocalizationManager.GetTermTranslation(ZoneScrollItem.TITLE_LOC_ID + l_ZoneName);
        }

        m_TitleBanner.ChangeSprite(ChallengeManager.GetChallengeBannerId(panelData.m_ZoneIndex));
        
        m_TitleBanner.Refresh();

        m_TrueLength = panelData.m_MissionDataArray.Length;
        ZoneScrollItemMission l_Mission = null;
        for (int i = 0; i < m_MissionArray.Length; ++i)
        {
            // With 3 missions and 5 rows, rows 0 to 2 are shown and initialised, and rows 3 and 4
            // are hidden, each taking 280 off the height.
            l_IsActive = i < m_TrueLength;

            l_Mission = m_MissionArray[i];
            if (l_Mission.gameObject.activeInHierarchy != l_IsActive)
            {
                l_Mission.gameObject.SetActive(l_IsActive);
            }

            if (!l_IsActive)
            {
                l_Height -= ZoneScrollItem.RESIZE_DIMINUTION;
            }
            else
            {
                l_Mission.Init(panelData.m_MissionDataArray[i]);
                // Added only for shown rows; Pool removes it from every row, so each bind adds one
                // subscription per shown row and each pool clears it.
                l_Mission.OnCompassClickedCallback += OnCompassClicked;
            }
        }

        // -1 stands for "no compass target" when ScrollListMissionData is null.
        int l_ScrollListMissionDataChallengeId = MonoSingleton<ChallengeManager>.Instance.ScrollListMissionData != null ? MonoSingleton<ChallengeManager>.Instance.ScrollListMissionData.MissionChallengeId : -1;
        for (int i = 0; i < m_TrueLength; ++i)
        {
            if (i >= m_MissionArray.Length)
                continue;

            l_Mission = m_MissionArray[i];

            bool l_Interactable = true;
            // The mission that is already the compass target gets a non-interactable compass,
            // which also shows its remove button.
            if ( m_MissionArray[i].MissionData.MissionChallengeId == l_ScrollListMissionDataChallengeId)
            {
                l_Interactable = false;
            }

            m_MissionArray[i].UpdateCompass(l_Interactable);
        }

        

        // The base class is unpooled only after the row content has been bound.
        base.UnPool(aMetaData);
    }

    #endregion IVirtualScrollItem implementation

    /// <summary>
    /// Handler for m_OnScrollUpdated; it reapplies the compass rule from UnPool to every shown
    /// mission row.
    /// </summary>
    public void UpdateCompassButtons()
    {
        // Skips rows that are not active in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        int l_ScrollListMissionDataChallengeId = MonoSingleton<ChallengeManager>.Instance.ScrollListMissionData != null ? MonoSingleton<ChallengeManager>.Instance.ScrollListMissionData.MissionChallengeId : -1;

        for (int i = 0; i < m_TrueLength; ++i)
        {
            if (i >= m_MissionArray.Length)
                continue;

            bool l_Interactable = !(m_MissionArray[i].MissionData.MissionChallengeId == l_ScrollListMissionDataChallengeId);

            m_MissionArray[i].UpdateCompass(l_Interactable);
        }
    }

    /// <summary>
    /// Receives the clicked mission, or null when a compass is removed. It stores that value as the
    /// target, then asks ChallengeManager to add the compass and update the scroll list.
    /// </summary>
    private void OnCompassClicked(MissionData a_MissionData)
    {
        MonoSingleton<ChallengeManager>.Instance.ScrollListMissionData = a_MissionData;
       
        MonoSingleton<ChallengeManager>.Instance.AddCompass();

        MonoSingleton<ChallengeManager>.Instance.UpdateScrollList();
    }
}
