/*
 * Confirm node for a touch point in a zone: it updates only while active with a Fortrex present,
 * and builds one confirm data object on first show, reused to open and close the prompt through
 * WorldMapManager.
 */
using UnityEngine;

using BelmeZa;

public class TouchPointCube : ConfirmCube
{
    public EZone m_Zone;

    private TouchPointConfirmData m_TouchPointConfirmData;

    protected override bool CanUpdateConfirmCube()
    {
        return gameObject.activeSelf && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        if (m_TouchPointConfirmData == null)
        {
            m_TouchPointConfirmData = new TouchPointConfirmData(gameObject, this, ECombatCubeState.STATE_ACTIVE);
        }

        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(true, m_TouchPointConfirmData);
    }

    protected override void HideScreen()
    {
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, m_TouchPointConfirmData);
    }
}
