/*
 * Forwards its two map-switch callbacks to the assigned WorldMinimapPopup.
 */
using UnityEngine;

public class WorldMinimapAnim : MonoBehaviour
{
    public WorldMinimapPopup m_Popup;

    public void OnMapSwitch()
    {
        m_Popup.OnMapSwitch();
    }

    public void OnMapSwitchDone()
    {
        m_Popup.OnMapSwitchDone();
    }
}
