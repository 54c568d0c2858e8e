/*
 * Every enabled blocker disables the Fortrex controls, and a shared static count re-enables them
 * only when the last blocker is disabled. Example: two enabled blockers give a count of 2;
 * disabling one leaves 1 and controls stay off.
 */
using UnityEngine;

using BelmeZa;

public class FortrexControlBlocker : MonoBehaviour
{
    private static int stackCount = 0;

    void OnDisable()
    {
        EnableFortrexControl();
    }

    void OnEnable()
    {
        DisableFortrexControl();
    }

    private static void EnableFortrexControl()
    {
        stackCount--;

        if (stackCount == 0 && MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        }
    }

    private static void DisableFortrexControl()
    {
        if (MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls(false);
        }

        stackCount++;
    }
}
