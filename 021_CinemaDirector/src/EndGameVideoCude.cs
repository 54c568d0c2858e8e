/*
 * Confirm node that opens an end-game video prompt: it updates only while active with a Fortrex
 * present, and builds its confirm data once, reusing that instance to open and close the prompt
 * through WorldMapManager.
 */
using UnityEngine;

using BelmeZa;

public class EndGameVideoCude : ConfirmCube
{
    private EndGameVideoConfirmData m_EndGameVideoConfirmData;

    protected override bool CanUpdateConfirmCube()
    {
        return gameObject.activeSelf && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        if (m_EndGameVideoConfirmData == null)
        {
            m_EndGameVideoConfirmData = new EndGameVideoConfirmData(gameObject, this, ECombatCubeState.STATE_ACTIVE);
        }

        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(true, m_EndGameVideoConfirmData);
    }

    protected override void HideScreen()
    {
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, m_EndGameVideoConfirmData);
    }
}
