/*
 * Switches a world-map mission marker between its inactive, active and completed visuals. While
 * the marker is active or completed, it lets the ConfirmCube base open the mission confirm screen.
 * InitCombatCube fills FightData from m_MissionData unless it was already set. ShowScreen builds
 * the confirm data from FightData once and reuses it until ResetMissionConfirmData is called.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// A mission on the world map. Its state shows one visual: inactive (a later mission; Lavaland
/// ones use their own inactive look), active (the mission to play) or completed (a mission to
/// replay, with its challenges); active and completed ones open the mission confirm when the
/// fortrex comes close.
/// </summary>
public class CombatCube : ConfirmCube
{
    public RData m_MissionData;
    public GameObject m_Node;
    public GameObject m_InactiveVisual;
    public GameObject m_LavalandInactiveVisual;
    public GameObject m_ActiveVisual;
    public GameObject m_CompletedVisual;
    public RData m_BossFX;

    private MissionData m_FightData;
    private MissionConfirmData m_MissionConfirmData;
    /// <summary>
    /// True for both active and completed cubes; only then may the base run its confirm logic.
    /// </summary>
    private bool m_IsActive;

    public MissionData FightData
    {
        get { return m_FightData; }
        set { m_FightData = value; }
    }

    public void InitCombatCube()
    {
        // A FightData assigned earlier is kept; the asset is only the fallback.
        if (m_FightData == null && !RData.IsNullOrEmpty(m_MissionData))
        {
            m_FightData = m_MissionData.target as MissionData;
        }
    }

    public void ResetMissionConfirmData()
    {
        m_MissionConfirmData = null;
    }

    public void SetActiveCombatCube()
    {
        ShowVisual(m_ActiveVisual);
        m_IsActive = true;
    }

    public void SetActiveCombatCubeFromInactive()
    {
        SetActiveCombatCube();
        // Particles play only on this path from inactive, not on a plain SetActiveCombatCube call.
        PlayParticles();
    }

    public void SetInactiveCombatCube(bool aIsLavaland = false)
    {
        // Falls back to the normal inactive visual when the Lavaland one is missing.
        ShowVisual(aIsLavaland && m_LavalandInactiveVisual != null ? m_LavalandInactiveVisual : m_InactiveVisual);
        m_IsActive = false;
    }

    public void SetCompletedCombatCube()
    {
        ShowVisual(m_CompletedVisual);
        m_IsActive = true;
    }

    public void SpawnBossFX()
    {
        if (!RData.IsNullOrEmpty(m_BossFX))
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_BossFX, transform.position, Vector3.zero, 0f, FXManager.MAP_POOL_GROUP_NAME);
        }
    }

    private void ShowVisual(GameObject aVisual)
    {
        // At most one listed visual stays on; passing null or an unassigned visual hides all of
        // them.
        foreach (GameObject lVisual in new[] { m_InactiveVisual, m_LavalandInactiveVisual, m_ActiveVisual, m_CompletedVisual })
        {
            if (lVisual != null)
            {
                lVisual.SetActive(lVisual == aVisual);
            }
        }
    }

    private void PlayParticles()
    {
        for (int i = 0; i < ListFxParticlesSystem.Count; i++)
        {
            ListFxParticlesSystem[i].Play();
        }
    }

    protected override bool CanUpdateConfirmCube()
    {
        return m_IsActive && gameObject.activeInHierarchy && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        if (m_MissionConfirmData == null)
        {
            // Built once and then reused, so later FightData changes only show after
            // ResetMissionConfirmData; m_Node is the anchor when it is set.
            m_MissionConfirmData = new MissionConfirmData(m_Node != null ? m_Node : gameObject, m_FightData);
        }
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(true, m_MissionConfirmData);
    }

    protected override void HideScreen()
    {
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, m_MissionConfirmData);
    }
}
