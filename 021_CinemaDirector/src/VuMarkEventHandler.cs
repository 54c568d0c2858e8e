/*
 * Holds the display pieces for one marker: a settable marker ID, a gizmo toggled through
 * ShowGizmo, and a tracker object that can be shown, hidden and recoloured through its renderers.
 * A missing gizmo or tracker is tolerated, and ShowGizmo then reads false.
 */
using UnityEngine;

/// <summary>
/// A tracked shield: its marker id, its gizmo and its coloured tracker frame.
/// </summary>
public class VuMarkEventHandler : MonoBehaviour
{
    public GameObject m_Gizmo;
    public GameObject m_Tracker;
    public Renderer[] m_TrackerRenderers = new Renderer[0];

    public uint MarkerID { get; set; }

    public bool ShowGizmo
    {
        // activeSelf reads only the gizmo's own flag, so it can be true while a parent is
        // inactive.
        get { return m_Gizmo != null && m_Gizmo.activeSelf; }
        set
        {
            if (m_Gizmo != null)
            {
                m_Gizmo.SetActive(value);
            }
        }
    }

    public void SetTrackerColor(Color aColor)
    {
        for (int i = 0; i < m_TrackerRenderers.Length; i++)
        {
            // Renderer.material gives each renderer its own material instance the first time it is
            // read, so recolouring does not change other objects sharing the asset. The array must
            // hold no null entries.
            m_TrackerRenderers[i].material.color = aColor;
        }
    }

    public void ShowTracker()
    {
        if (m_Tracker != null)
        {
            m_Tracker.SetActive(true);
        }
    }

    public void HideTracker()
    {
        if (m_Tracker != null)
        {
            m_Tracker.SetActive(false);
        }
    }
}
