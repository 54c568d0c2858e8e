/*
 * Switches between two objects that are never shown together: either the icon object or the
 * right-side object is active, and the other is hidden.
 */
using UnityEngine;

public class RescanStarEffect : MonoBehaviour
{
    public GameObject m_OnIconObj;
    public GameObject m_RightSideObj;

    public void Activate_OnIcon()
    {
        m_OnIconObj.SetActive(true);
        m_RightSideObj.SetActive(false);
    }

    public void Activate_OnFamilyIcon()
    {
        m_OnIconObj.SetActive(false);
        m_RightSideObj.SetActive(true);
    }
}
