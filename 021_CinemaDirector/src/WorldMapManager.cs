using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

/// <summary>
/// The world map: the Fortrex and its zone, the map points near it (their distances are refreshed
/// as they ask) and the one confirm prompt shown at a time for the point it reaches.
/// </summary>
public class WorldMapManager : MonoSingleton<WorldMapManager>
{
    /// <summary>
    /// A zone's extent on the ground (world X and Z).
    /// </summary>
    [System.Serializable]
    public class ZoneBoundary
    {
        public EZone m_Zone;
        public Vector2 m_Min;
        public Vector2 m_Max;
    }

    public FortrexController m_Fortrex;
    public EZone m_FortrexZone = EZone.Knightonia;
    /// <summary>
    /// Squared distance (XZ plane) under which a map point opens its prompt.
    /// </summary>
    public float m_CombatCubeDetectionDistance = 100f;
    public SonarManager m_SonarManager;
    public MonstroxWorldmap m_Monstrox;
    public GameObject[] m_Fogs = new GameObject[0];
    public ZoneBoundary[] m_ZoneBoundaries = new ZoneBoundary[0];

    [HideInInspector] public bool m_ShowingConfirm;
    [HideInInspector] public bool m_IsLoadingZone;
    [HideInInspector] public ShopUIScreen m_ShopScreen;
    [HideInInspector] public List<ConfirmCube> m_NodeTimeToUpdate = new List<ConfirmCube>();

    private readonly List<KeyValuePair<Transform, bool>> m_Nodes = new List<KeyValuePair<Transform, bool>>();
    private ShowConfirmData m_ConfirmData;
    private EScreen m_ConfirmScreen;

    public bool IsFastTravelling { get; set; }

    public SonarManager SonarManager
    {
        get { return m_SonarManager; }
    }

    public WorldCam WorldCam
    {
        get { return Camera.main.GetComponent<WorldCam>(); }
    }

    public WorldMapHUD WorldMapHud
    {
        get { return ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD; }
    }

    public bool ShowingMissionConfirm
    {
        get { return m_ShowingConfirm && m_ConfirmData is MissionConfirmData; }
    }

    /// <summary>
    /// True once the world map's screens are loaded, so zone scenes may stream in.
    /// </summary>
    public bool IsUiLoadingCompleted
    {
        get { return WorldMapHud != null; }
    }

    public bool IsMonstroxBusy
    {
        get { return m_Monstrox != null && !m_Monstrox.IsReady(); }
    }

    public void AddNode(ConfirmCube aNode)
    {
        m_NodeTimeToUpdate.Add(aNode);
    }

    public void RemoveNode(ConfirmCube aNode)
    {
        m_NodeTimeToUpdate.Remove(aNode);
    }

    /// <summary>
    /// A place the Fortrex may be put back on; aIsPreferred marks the waypoints.
    /// </summary>
    public void RegisterNode(Transform aNode, bool aIsPreferred)
    {
        m_Nodes.Add(new KeyValuePair<Transform, bool>(aNode, aIsPreferred));
    }

    /// <summary>
    /// The aCount nodes nearest the Fortrex, among the waypoints only with aPreferredOnly.
    /// </summary>
    public List<Transform> GetClosestNodesFromFortrex(int aCount, bool aPreferredOnly)
    {
        Vector3 vPosition = m_Fortrex.transform.position;
        return m_Nodes.Where(n => n.Key != null && (n.Value || !aPreferredOnly)).Select(n => n.Key)
            .OrderBy(t => (t.position - vPosition).sqrMagnitude).Take(aCount).ToList();
    }

    /// <summary>
    /// A point enters or leaves its pending state; nothing here depends on how many are pending.
    /// </summary>
    public void AddConfirm()
    {
    }

    public void RemoveConfirm()
    {
    }

    /// <summary>
    /// Shows the prompt of a map point (a mission, a touch point, a shop, the end game video or a
    /// waypoint), or hides the one shown (aData null hides any). A mission above the team's level
    /// shows its requirement instead.
    /// </summary>
    public void ShowConfirm(bool aShow, ShowConfirmData aData)
    {
        if (aShow)
        {
            m_ShowingConfirm = true;
            m_ConfirmData = aData;
            m_ConfirmScreen = GetConfirmScreen(aData);
            ShowConfirmStack vStack = new ShowConfirmStack { m_Show = true, m_Data = aData };
            StartCoroutine(ShowConfirmScreen(vStack));
        }
        else if (m_ShowingConfirm && (aData == null || aData == m_ConfirmData))
        {
            if (m_ConfirmScreen == EScreen.MissionConfirm && WorldMapHud != null && WorldMapHud.MissionConfirm != null)
            {
                WorldMapHud.MissionConfirm.HideMissionConfirm();
            }
            else
            {
                RemoveConfirmFromAnim();
            }
        }
    }

    private EScreen GetConfirmScreen(ShowConfirmData aData)
    {
        MissionConfirmData vMission = aData as MissionConfirmData;
        if (vMission != null)
        {
            return vMission.m_FightData.BattleLevelRequirement > MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel ? EScreen.MissionRequirement : EScreen.MissionConfirm;
        }
        if (aData is TouchPointConfirmData)
        {
            return EScreen.TouchpointConfirm;
        }
        if (aData is ShopConfirmData)
        {
            return EScreen.ShopConfirm;
        }
        return aData is EndGameVideoConfirmData ? EScreen.EndGameVideoConfirm : EScreen.SpawnConfirm;
    }

    private IEnumerator ShowConfirmScreen(ShowConfirmStack aStack)
    {
        Coroutine<UIScreen> vLoader = UnityScreenManagerGame.Instance.ShowWidgetScreen(m_ConfirmScreen, aStack);
        yield return vLoader.coroutine;
        MissionConfirm vMissionConfirm = vLoader.Value as MissionConfirm;
        if (vMissionConfirm != null)
        {
            vMissionConfirm.RefreshMissionConfirm(aStack.FightData, aStack.Parent);
        }
    }

    /// <summary>
    /// The shown prompt has gone (its out animation is over): other points may show theirs.
    /// </summary>
    public void RemoveConfirmFromAnim()
    {
        if (m_ShowingConfirm)
        {
            UnityScreenManagerGame.Instance.HideWidgetScreen(m_ConfirmScreen);
        }
        m_ShowingConfirm = false;
        m_ConfirmData = null;
    }

    public void HideMissionConfirm()
    {
        if (ShowingMissionConfirm)
        {
            ShowConfirm(false, m_ConfirmData);
        }
    }

    public void SetFortrexAndVisualInteractability(bool aInteractable)
    {
        if (aInteractable)
        {
            m_Fortrex.EnableControls();
        }
        else
        {
            m_Fortrex.DisableControls(false);
        }
        if (WorldMapHud != null)
        {
            WorldMapHud.SetButtonsInteractability(aInteractable);
        }
    }

    public void ForceStopFortrex()
    {
        m_Fortrex.ForceStop();
    }

    public bool IsFortrexEnabled()
    {
        return m_Fortrex.IsControlEnabled();
    }

    /// <summary>
    /// The Fortrex enters aZone; m_IsLoadingZone stays set until the zone's scene is there.
    /// </summary>
    public void LoadZone(EZone aZone, Transform aTrigger = null)
    {
        m_FortrexZone = aZone;
        m_IsLoadingZone = true;
        StartCoroutine(LoadZoneCoroutine());
    }

    private IEnumerator LoadZoneCoroutine()
    {
        yield return StartCoroutine(MonoSingleton<ZoneMapManager>.Instance.LoadFortrexZone());
        m_IsLoadingZone = false;
    }

    /// <summary>
    /// Refreshes every map point after zones were unlocked.
    /// </summary>
    public void UpdateWorldZones()
    {
        foreach (ConfirmCube vNode in m_NodeTimeToUpdate.ToArray())
        {
            vNode.UpdateDistanceVariables();
        }
    }

    public void SetFogActive(bool aActive)
    {
        for (int i = 0; i < m_Fogs.Length; i++)
        {
            m_Fogs[i].SetActive(aActive);
        }
    }

    /// <summary>
    /// Shows the map at aTarget, then comes back to the Fortrex.
    /// </summary>
    public void InitMoveWorldMap(Transform aTarget)
    {
        WorldCam.ShowMapLocation(aTarget);
    }

    /// <summary>
    /// Where aObject stands within aZone's extent (the whole world's for EZone.Count), as fractions
    /// from 0 to 1 along X and Z.
    /// </summary>
    public Vector2 Get2DRelativePosBetweenBoundaries(GameObject aObject, EZone aZone)
    {
        ZoneBoundary[] vBoundaries = aZone == EZone.Count ? m_ZoneBoundaries : m_ZoneBoundaries.Where(b => b.m_Zone == aZone).ToArray();
        Vector2 vMin = new Vector2(vBoundaries.Min(b => b.m_Min.x), vBoundaries.Min(b => b.m_Min.y));
        Vector2 vMax = new Vector2(vBoundaries.Max(b => b.m_Max.x), vBoundaries.Max(b => b.m_Max.y));
        Vector3 vPosition = aObject.transform.position;
        return new Vector2((vPosition.x - vMin.x) / (vMax.x - vMin.x), (vPosition.z - vMin.y) / (vMax.y - vMin.y));
    }

    public CombatCube GetCombatCubeByIndex(EZone aZone, int aIndex)
    {
        return FindObjectsOfType<CombatCube>().FirstOrDefault(c => c.FightData != null && c.FightData.m_MissionZone == aZone && c.FightData.m_IndexInZone == aIndex);
    }

    /// <summary>
    /// The map puts the Fortrex back where and in the zone it was saved, lays out the zone's missions and shops,
    /// starts the Fortrex and its sonar with the camera following it and opens its HUD once the level is there.
    /// </summary>
    private void Start()
    {
        m_Fortrex.transform.position = MonoSingleton<ProgressionManager>.Instance.m_FortrexPos;
        m_FortrexZone = MonoSingleton<ProgressionManager>.Instance.m_FortrexZone;
        MonoSingleton<MissionManager>.Instance.InitMissionManager();
        MonoSingleton<MissionManager>.Instance.InitZoneElements(m_FortrexZone);
        m_Fortrex.InitFortrex();
        m_SonarManager.InitSonarManager();
        WorldCam.InitWorldCam(m_Fortrex.transform);
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.WorldMapHUD);
    }

    private void Update()
    {
        float vDeltaTime = Time.deltaTime;
        foreach (ConfirmCube vNode in m_NodeTimeToUpdate.ToArray())
        {
            vNode.TimeToUpdate -= vDeltaTime;
            if (vNode.TimeToUpdate <= 0f)
            {
                vNode.UpdateDistanceVariables();
            }
        }
    }
}
