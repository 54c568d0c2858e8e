/*
 * Opens the coming-soon popup when an object on the FORTREX layer enters this trigger. It first
 * calls DisableControls(false) on the world map's Fortrex. It then passes the four inspector
 * fields to the screen as arguments in declaration order. A flag blocks repeat popups until a
 * FORTREX-layer object leaves the trigger.
 */
using UnityEngine;

public class ComingSoonGate : MonoBehaviour
{
    public bool m_ShowVideoButton;
    public string m_TitleLocID;
    public string m_BodyLocID;
    public string m_SpriteName;

    /// <summary>
    /// Cleared on entry and set again on exit, so a second FORTREX-layer entry without an exit in
    /// between shows nothing.
    /// </summary>
    private bool m_CanShowScreen = true;


    void OnTriggerEnter(Collider aOther)
    {
        if(aOther.gameObject.layer == LayerConstants.FORTREX && m_CanShowScreen)
        {
            m_CanShowScreen = false;
            ShowScreen();
        }
    }

    void OnTriggerExit(Collider aOther)
    {
        if(aOther.gameObject.layer == LayerConstants.FORTREX)
        {
            m_CanShowScreen = true;
        }
    }

    /// <summary>
    /// Displays the screen.
    /// </summary>
    void ShowScreen()
    {
        //Block movement fortrex
        WorldMapManager.Instance.m_Fortrex.DisableControls(false);

        //Show Screen Popup
        UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ComingSoon, new object[] {
                                                                     m_ShowVideoButton,
                                                                     m_TitleLocID,
                                                                     m_BodyLocID,
                                                                     m_SpriteName });
    }


}
