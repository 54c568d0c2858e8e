/*
 * Lets an animation event mark the linked boss gauntlet popup as closable.
 */
using UnityEngine;

public class BossGauntletAnimHandler : MonoBehaviour
{
    public BossGauntletPopup m_Popup;

    public void OnSetClosableAnimEvent()
    {
        m_Popup.m_CanBeClosed = true;
    }
}
