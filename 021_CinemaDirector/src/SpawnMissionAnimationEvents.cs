/*
 * Reveals the mission cubes of a CombatSpawnManager that is found by GameObject name.
 * InitializeSpawnMissions stores that name and rewinds a cursor. Each SpawnMission call looks the
 * manager up, shows the next non-null cube and advances the cursor. SpawnMissionFX places an
 * effect at the cube under the cursor. A manager named as the onboarding one gets special handling
 * of its first two entries.
 */
using UnityEngine;
using BelmeZa;

#region public class SpawnMissionAnimationEvents : MonoBehaviour
public class SpawnMissionAnimationEvents : MonoBehaviour
{
    #region Variables
    private const int m_SecondMission = 1;
    private const string m_OnboardingSpawnManagerName = "OnboardingSpawnManager";
    /// <summary>
    /// Cursor into MissionSpawnList. InitializeSpawnMissions resets it and SpawnMission advances
    /// it.
    /// </summary>
    int m_MissionIndex              = 0;
    private string m_CombatSpawnManagerName;
    [SerializeField]
    public GameObject m_FX = null;
    private GameObject m_lastFX;
    #endregion Variables

    #region Private
    #region Accessors
    #region Setters
    #endregion Setters
    /// <summary>
    /// True only for index 0 on the onboarding manager. If entry 0 is null, the first real mission
    /// sits at a later index and this returns false.
    /// </summary>
    private bool IsOnboardingFirstMission(string aCombatSpawnManagerName, int aMissionIndex)
    {
        return (aMissionIndex == 0) && (aCombatSpawnManagerName == m_OnboardingSpawnManagerName);
    }
    #region Getters
    #endregion Getters
    #endregion Accessors
    #endregion Private
    #region Public
    #region Accessors
    #region Setters
    /// <summary>
    /// Must run before the other public methods, which find the manager by this stored name.
    /// </summary>
    public void InitializeSpawnMissions(string combatSpawnManagerName)
    {
        m_CombatSpawnManagerName    = combatSpawnManagerName;
        m_MissionIndex              = 0;
    }
    #endregion Setters
    #region Getters
    #endregion Getters
    #endregion Accessors
    public void SpawnMission()
    {
        GameObject lCombatSpawnManagerGO = GameObject.Find(m_CombatSpawnManagerName);
        if (lCombatSpawnManagerGO != null)
        {
            CombatSpawnManager lCombatSpawnManager = lCombatSpawnManagerGO.GetComponent<CombatSpawnManager>();
            if (lCombatSpawnManager != null)
            {
                // Skips null entries. When none remain, the method returns before the final
                // increment, so the cursor stops at Count.
                while (m_MissionIndex < lCombatSpawnManager.MissionSpawnList.Count
                    && lCombatSpawnManager.MissionSpawnList[m_MissionIndex] == null)
                {
                    ++m_MissionIndex;
                }
                if (m_MissionIndex >= lCombatSpawnManager.MissionSpawnList.Count)
                {
                    return;
                }
                CombatCube lCombatCube      = lCombatSpawnManager.MissionSpawnList[m_MissionIndex];
                lCombatSpawnManager.SpawnCombatCube(lCombatCube);
                // Every cube except onboarding's first is shown as inactive, with the boss effect.
                if (!IsOnboardingFirstMission(m_CombatSpawnManagerName, m_MissionIndex))
                {
                    lCombatSpawnManager.MissionSpawnList[m_MissionIndex].SetInactiveCombatCube();
                    lCombatSpawnManager.MissionSpawnList[m_MissionIndex].SpawnBossFX();
                }

                // On the onboarding manager every call reactivates entry 1, so that entry must
                // exist and be non-null. When entry 1 is itself spawned above, its inactive state
                // is replaced at once.
                if (m_CombatSpawnManagerName == m_OnboardingSpawnManagerName)
                {
                    lCombatSpawnManager.MissionSpawnList[m_SecondMission].SetActiveCombatCubeFromInactive();
                }
            }
        }
        // Also reached when the manager or its component is not found, so the cursor advances
        // anyway.
        ++m_MissionIndex;
    }
    public void SpawnMissionFX()
    {
        GameObject lCombatSpawnManagerGO = GameObject.Find(m_CombatSpawnManagerName);
        if (lCombatSpawnManagerGO != null)
        {
            CombatSpawnManager lCombatSpawnManager = lCombatSpawnManagerGO.GetComponent<CombatSpawnManager>();
            if (lCombatSpawnManager != null)
            {
                if (m_FX == null)
                {
                    return;
                }
                if (m_lastFX)
                {
                    Destroy(m_lastFX);
                }
                // Uses the cursor as it is, without skipping nulls or checking bounds. Called
                // before SpawnMission it targets the cube about to be spawned; called after, it
                // targets the next one. The earlier instance is destroyed first, so this component
                // leaves at most one effect.
                m_lastFX = Instantiate(m_FX, lCombatSpawnManager.MissionSpawnList[m_MissionIndex].transform.position, Quaternion.identity) as GameObject;
                GameAudioManager.Instance.Play3DSound("MarkerFlash_SFX", lCombatSpawnManager.MissionSpawnList[m_MissionIndex].transform.position, 0f, 500f);
            }
        }
    }

    /// <summary>
    /// Works on the first non-null entry and leaves the cursor unchanged. On onboarding it marks
    /// that mission completed; otherwise it moves it from inactive to active.
    /// </summary>
    public void ActivateFirstMission()
    {
        GameObject lCombatSpawnManagerGO = GameObject.Find(m_CombatSpawnManagerName);
        if (lCombatSpawnManagerGO == null)
        {
            return;
        }
        CombatSpawnManager lCombatSpawnManager = lCombatSpawnManagerGO.GetComponent<CombatSpawnManager>();
        if (lCombatSpawnManager != null)
        {
            int lIndex = 0;
            while (lIndex < lCombatSpawnManager.MissionSpawnList.Count && lCombatSpawnManager.MissionSpawnList[lIndex] == null)
            {
                ++lIndex;
            }
            if (lIndex >= lCombatSpawnManager.MissionSpawnList.Count)
            {
                return;
            }

            if (IsOnboardingFirstMission(m_CombatSpawnManagerName, lIndex))
            {
                lCombatSpawnManager.MissionSpawnList[lIndex].SetCompletedCombatCube();
            }
            else
            {
                lCombatSpawnManager.MissionSpawnList[lIndex].SetActiveCombatCubeFromInactive();
            }
        }
    }
    #endregion Public
}
#endregion class
