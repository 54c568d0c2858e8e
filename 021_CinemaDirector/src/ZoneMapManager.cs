/*
 * Streams zone scenes additively around the Fortrex. LoadZone records a zone as loading and queues
 * it for one coroutine, which loads scenes one at a time after the world map UI is ready. A loaded
 * scene's StreamingZone registers itself, which ends that zone's loading state. Each frame, Update
 * forces the zone under the Fortrex and any teleport target to stay, and, when a frustum is set,
 * loads or destroys configured zones by visibility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine.SceneManagement;

public class ZoneMapManager : MonoSingleton<ZoneMapManager>
{
    public GameObject m_Fortrex;
    public List<StreamingZoneConfig> m_Config = new List<StreamingZoneConfig>();

    /// <summary>
    /// Zones whose load was requested but whose StreamingZone has not registered yet; this list is
    /// also the duplicate guard in LoadZone.
    /// </summary>
    private List<EZone> m_LoadingZones = new List<EZone> ();
    private List<StreamingZone> m_Zones = new List<StreamingZone>();

    private EZone m_FortrexZone;
    private List<StreamingZoneConfig> m_PendingLoadingZones = new List<StreamingZoneConfig>();
    private bool m_IsTeleporting = false;
    private bool m_IsProcessingLoadingPendingZones = false;
    private EZone m_TeleportZone;
    private List<EZone> m_ForceToLoad = new List<EZone>();

    private CameraFrustrum2D m_Frustrum2D;

    public bool HasZoneLoading()
    {
        return m_LoadingZones.Count > 0;
    }

    public void RegisterZone(StreamingZone aZone)
    {
        // A repeat registration is ignored; the first one ends the zone's loading state.
        if (!m_Zones.Contains(aZone))
        {
            m_LoadingZones.Remove(aZone.m_Zone);
            m_Zones.Add(aZone);
        }
    }

    public void UnregisterZone(StreamingZone aZone)
    {
        m_Zones.Remove(aZone);
    }

    public void DestroyZone(StreamingZone aZone)
    {
        // The object is destroyed at the end of the frame, but it leaves m_Zones at once.
        if (aZone != null && aZone.gameObject != null)
        {
            Destroy(aZone.gameObject);
        }

        UnregisterZone(aZone);
    }

    protected override void Init()
    {
        int lCount = m_Config.Count;
        for (int lIndex = 0; lIndex < lCount; lIndex++)
        {
            LoadZone(m_Config[lIndex]);
        }
    }

    public void Update()
    {
        m_ForceToLoad.Clear();
        // On the frame the Fortrex is first picked up, only the reference is cached; zone checks
        // start on the next frame.
        if (m_Fortrex == null && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            m_Fortrex = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.gameObject;
        }
        else
        {
            if (m_Fortrex != null)
            {
                m_FortrexZone = GetZone(m_Fortrex.transform.position);
                m_ForceToLoad.Add(m_FortrexZone);
            }
            if (m_IsTeleporting)
            {
                m_ForceToLoad.Add(m_TeleportZone);
                // Teleporting ends once the Fortrex's own zone matches the target zone.
                if (m_TeleportZone == m_FortrexZone)
                {
                    m_IsTeleporting = false;
                }
            }

            if(m_Frustrum2D != null)
            {
                int lCount = m_Config.Count;
                for (int lIndex = 0; lIndex < lCount; lIndex++)
                {
                    bool lInViewport = IsInViewport(m_Config[lIndex].m_ZoneCollider);
                    StreamingZone lLoadedZone = m_Zones.Find(x => x.m_Zone == m_Config[lIndex].m_Zone);
                    bool lIsLoading = m_LoadingZones.Contains(m_Config[lIndex].m_Zone);

                    // A zone is destroyed only when it is out of view and not forced; otherwise it
                    // is loaded if it is neither present nor already loading.
                    if (!lInViewport && !m_ForceToLoad.Contains(m_Config[lIndex].m_Zone))
                    {
                        if (lLoadedZone != null)
                        {
                            Destroy(lLoadedZone.gameObject);
                        }
                    }
                    else if (lLoadedZone == null && !lIsLoading)
                    {
                        LoadZone(m_Config[lIndex]);
                    }
                }
            }
        }
    }

    private void LoadZone(StreamingZoneConfig aConfig)
    {
        if (!m_LoadingZones.Contains(aConfig.m_Zone))
        {
            m_LoadingZones.Add(aConfig.m_Zone);
            m_PendingLoadingZones.Add(aConfig);
            if (!m_IsProcessingLoadingPendingZones)
            {
                // StartCoroutine runs the coroutine up to its first yield at once, so the
                // processing flag is set before this returns and later calls only enqueue.
                StartCoroutine(ProcessPendingLoadingZone());
            }
        }
    }

    IEnumerator LoadScene(StreamingZoneConfig aConfig)
    {
        string lSceneName = aConfig.m_Scene.name;
        AsyncOperation lAsync = SceneManager.LoadSceneAsync(lSceneName, LoadSceneMode.Additive);
        yield return lAsync;
    }

    private IEnumerator ProcessPendingLoadingZone()
    {
        m_IsProcessingLoadingPendingZones = true;
        while (m_PendingLoadingZones.Count > 0)
        {
            StreamingZoneConfig lZoneToLoad = m_PendingLoadingZones[0];
            m_PendingLoadingZones.RemoveAt(0);

            // Each load waits until the world map UI reports loading complete, so scenes load one
            // at a time in request order.
            while ( !MonoSingleton<WorldMapManager>.Instance.IsUiLoadingCompleted )
            {
                yield return null;
            }

            yield return StartCoroutine(LoadScene(lZoneToLoad));
        }
        m_IsProcessingLoadingPendingZones = false;
    }

    private EZone GetZone(Vector3 aPosition)
    {
        // Casts straight down from the position. Configs are checked in list order and the first
        // collider hit wins, not the nearest; with no hit the result is Knightonia.
        Ray lRay = new Ray(aPosition, Vector3.down);
        RaycastHit hit;

        bool lBreak = false;
        EZone lClosestCollider = EZone.Knightonia;

        foreach (StreamingZoneConfig lConfig in m_Config)
        {
            foreach (Collider lCollider in lConfig.m_ZoneCollider)
            {
                if (lCollider.Raycast(lRay, out hit, Mathf.Infinity))
                {
                    lClosestCollider = lConfig.m_Zone;
                    lBreak = true;
                    break;
                }
            }

            if (lBreak)
            {
                break;
            }
        }

        return lClosestCollider;
    }

    public IEnumerator LoadFortrexZone()
    {
        while (m_Fortrex == null)
        {
            yield return null;
        }
        // One extra frame lets Update compute m_FortrexZone from the newly found Fortrex before
        // the wait on its zone begins.
        yield return null;
        while (m_Zones.Find(x => x.m_Zone == m_FortrexZone) == null)
        {
            yield return null;
        }
        while (m_LoadingZones.Count > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The Knightonia fallback from GetZone applies when the destination is above no zone collider.
    /// </summary>
    public void FortrexTeleport(Vector3 aDestination)
    {
        // The teleport zone is forced to load until the Fortrex is found standing in it.
        m_TeleportZone = GetZone(aDestination);
        m_IsTeleporting = true;
    }

    public bool IsInViewport(Collider aCollider)
    {
        return aCollider.bounds.Intersects(m_Frustrum2D.GetFrustrum2D());
    }

    public bool IsInViewport(List<Collider> aCollider)
    {
        // Reports every collider list as in view, whatever it holds.
        return true;
    }
}
