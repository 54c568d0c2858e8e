using System.Collections.Generic;
using UnityEngine;
using Vuforia;

/// <summary>
/// Turns the contour tracker's markers into shield objects (one per marker id, made from the
/// shield prefab) and hands them to the scanner as they are found and lost.
/// </summary>
public class ShieldScanner : MonoBehaviour
{
    public Scanner m_Scanner;
    public GameObject m_ShieldPrefab;

    private readonly Dictionary<uint, GameObject> m_Shields = new Dictionary<uint, GameObject>();

    /// <summary>
    /// False when the scanner does not take the shield yet; the tracker then tries again.
    /// </summary>
    public bool OnShieldFound(ContourMarkerResult aResult)
    {
        if (m_Scanner == null)
        {
            return false;
        }
        uint vMarkerID = aResult.ContourMarker.MarkerID;
        GameObject vShield;
        if (!m_Shields.TryGetValue(vMarkerID, out vShield))
        {
            vShield = Instantiate(m_ShieldPrefab, transform);
            vShield.GetComponent<VuMarkEventHandler>().MarkerID = vMarkerID;
            m_Shields[vMarkerID] = vShield;
        }
        vShield.SetActive(true);
        return m_Scanner.OnShieldFound(vShield);
    }

    public void OnShieldLost(uint aMarkerID)
    {
        GameObject vShield;
        if (m_Shields.TryGetValue(aMarkerID, out vShield))
        {
            vShield.SetActive(false);
            if (m_Scanner != null)
            {
                m_Scanner.OnShieldLost(vShield);
            }
        }
    }
}
