using BelmeZa;
using UnityEngine;

public class TeleportToZoneCheatsPanel : CheatSectionPanel
{
    /// <summary>
    /// Onboarding zone cheat: Unlocks only the necessary Characters/zones needed for the onboarding, as well as teleports
    /// fortrex and loads the worldmap.
    /// </summary>
    public void OnboardingZoneClick()
    {
        // Clears player progression.
        ProgressionManager.Instance.DebugNexClearProgressionForTeleport();

        // Mark the Onoboarding as complete, completes mission 0, and sets the Highest Completed mission as 0.
        OnboardingManager.Instance.CompleteOnboarding();
        // Mission 0 alone is completed, so the highest completed order is 0 to match.
        ProgressionManager.Instance.CompleteMission(0);
        ProgressionManager.Instance.HighestCompletedMissionOrder = 0;

        // Unlocks Clay
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Clay);

        // Teleport to Fortrex
        TeleportFortrex(new Vector3(-61.35f, 5, -7.25f));

        //Set Knight Levels.
        SetEquipmentLevel(EKnightType.Clay, 1);


        // Runs after unlocks, XP and equipment levels are written so the post-load setup sees the
        // finished progression state.
        ProgressionManager.Instance.SetupAfterLoadedSaveGame();

        // The zone is written to both the progression manager and, if present, the live world map
        // so the two agree before the scene reload.
        ProgressionManager.Instance.m_FortrexZone = EZone.Knightonia;

        if (WorldMapManager.IsInstantiated)
        {
            WorldMapManager.Instance.m_FortrexZone = EZone.Knightonia;
        }

        LoadWorldMap();
    }

    /// <summary>
    /// Knightonia zone cheat: Unlocks all the necessary Characters, zones needed to access Knightonia zone, as well as Changes levels of characters to level 5, grants player experience and teleport fortrex to worldmap.
    /// </summary>
    public void KnightoniaZoneClick()
    {
        ProgressionManager.Instance.DebugNexClearProgressionForTeleport();
        OnboardingManager.Instance.CompleteOnboarding();

        // Missions with order 0 to 3 are completed, so the highest completed order becomes 3; the
        // loop and this count must change together.
        int missionComplete = 4;
        //Complete missions
        for (int a = 0; a < missionComplete; a++)
        {
            ProgressionManager.Instance.CompleteMission(a);
        }
        // Always one less than the count because mission orders start at 0, e.g. 4 missions give
        // 3.
        ProgressionManager.Instance.HighestCompletedMissionOrder = missionComplete - 1;

        // //Unlocks characters 
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Clay);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Lance);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Macy);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Aaron);
        ProgressionManager.Instance.AddEarnedXp(3000, true);

        //Unlocks zones
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Knightonia, false);

        // Teleport to Fortrex
        TeleportFortrex(new Vector3(-65.02f, 5.7f, 32.62f));

        //Set Knight Levels.
        SetEquipmentLevel(EKnightType.Clay, 5);
        SetEquipmentLevel(EKnightType.Macy, 5);
        SetEquipmentLevel(EKnightType.Aaron, 5);
        SetEquipmentLevel(EKnightType.Lance, 5);;

        ProgressionManager.Instance.SetupAfterLoadedSaveGame();

        ProgressionManager.Instance.m_FortrexZone = EZone.Knightonia;

        if (WorldMapManager.IsInstantiated)
        {
            WorldMapManager.Instance.m_FortrexZone = EZone.Knightonia;
        }

        // Load Worldmap
        LoadWorldMap();
    }

    /// <summary>
    /// Aurumville zone cheat: Unlocks all the necessary Characters, zones needed to access Aurumville zone, as well as Changes levels of characters to level 10, grants player experience and teleport fortrex to worldmap.
    /// </summary>
    public void AurumvilleZoneClick()
    {
        ProgressionManager.Instance.DebugNexClearProgressionForTeleport();
        OnboardingManager.Instance.CompleteOnboarding();
        // Completes missions 0 to 14, giving a highest completed order of 14.
        int missionComplete = 15;

        //Complete missions
        for (int a = 0; a < missionComplete; a++)
        {
            ProgressionManager.Instance.CompleteMission(a);
        }
        ProgressionManager.Instance.HighestCompletedMissionOrder = missionComplete - 1;
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Clay);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Lance);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Macy);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Aaron);
        ProgressionManager.Instance.AddEarnedXp(6500, true);

        //Unlocks zones
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Knightonia, false);

        // Teleport to Fortrex
        TeleportFortrex(new Vector3(-85.73f, 5f, -46.32f));

        //Set Knight Levels.
        SetEquipmentLevel(EKnightType.Clay, 10);
        SetEquipmentLevel(EKnightType.Macy, 10);
        SetEquipmentLevel(EKnightType.Aaron, 10);
        SetEquipmentLevel(EKnightType.Lance, 10); ;

        ProgressionManager.Instance.SetupAfterLoadedSaveGame();

        ProgressionManager.Instance.m_FortrexZone = EZone.Knightonia;

        if (WorldMapManager.IsInstantiated)
        {
            WorldMapManager.Instance.m_FortrexZone = EZone.Knightonia;
        }

        // Load Worldmap
        LoadWorldMap();
    }

    /// <summary>
    /// Wasteland zone cheat: Unlocks all the necessary Characters, zones needed to access Wasteland zone, as well as Changes levels of characters to level 15, grants player experience and teleport fortrex to worldmap.
    /// </summary>
    public void WastelandZoneClick()
    {
        ProgressionManager.Instance.DebugNexClearProgressionForTeleport();

        OnboardingManager.Instance.CompleteOnboarding();
        // Completes missions 0 to 28, giving a highest completed order of 28.
        int missionComplete = 29;

        //Complete missions
        for (int a = 0; a < missionComplete; a++)
        {
            ProgressionManager.Instance.CompleteMission(a);
        }
        ProgressionManager.Instance.HighestCompletedMissionOrder = missionComplete - 1;

        ProgressionManager.Instance.UnlockCharacter(EKnightType.Clay);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Lance);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Macy);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Aaron);
        ProgressionManager.Instance.AddEarnedXp(22500, true);


        //Unlocks zones
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Knightonia, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Aurumville, false);

        // Teleport to Fortrex
        TeleportFortrex(new Vector3(-5.42f, 5, -131.48f));

        //Set Knight Levels.
        SetEquipmentLevel(EKnightType.Clay, 15);
        SetEquipmentLevel(EKnightType.Macy, 15);
        SetEquipmentLevel(EKnightType.Aaron, 15);
        SetEquipmentLevel(EKnightType.Lance, 15); ;

        ProgressionManager.Instance.SetupAfterLoadedSaveGame();

        // Here the recorded zone is Aurumville, one zone behind the target, matching the last zone
        // unlocked above.
        ProgressionManager.Instance.m_FortrexZone = EZone.Aurumville;

        if (WorldMapManager.IsInstantiated)
        {
            WorldMapManager.Instance.m_FortrexZone = EZone.Aurumville;
        }
        LoadWorldMap();
    }

    /// <summary>
    /// Rockland zone cheat: Unlocks all the necessary Characters, zones needed to access Rockland zone, as well as Changes levels of characters to level 20, grants player experience and teleport fortrex to worldmap.
    /// </summary>
    public void RocklandZoneClick()
    {
        ProgressionManager.Instance.DebugNexClearProgressionForTeleport();

        OnboardingManager.Instance.CompleteOnboarding();
        // Completes missions 0 to 45, giving a highest completed order of 45.
        int missionComplete = 46;

        //Complete missions
        for (int a = 0; a < missionComplete; a++)
        {
            ProgressionManager.Instance.CompleteMission(a);
        }
        ProgressionManager.Instance.HighestCompletedMissionOrder = missionComplete - 1;

        ProgressionManager.Instance.UnlockCharacter(EKnightType.Clay);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Lance);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Macy);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Aaron);
        ProgressionManager.Instance.AddEarnedXp(49375, true);

        //Unlocks zones
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Knightonia, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Aurumville, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Wasteland, false);

        // Teleport to Fortrex
        TeleportFortrex(new Vector3(89.56f, 8, -18.27f));

        //Set Knight Levels.
        SetEquipmentLevel(EKnightType.Clay, 20);
        SetEquipmentLevel(EKnightType.Macy, 20);
        SetEquipmentLevel(EKnightType.Aaron, 20);
        SetEquipmentLevel(EKnightType.Lance, 20); ;

        ProgressionManager.Instance.SetupAfterLoadedSaveGame();

        ProgressionManager.Instance.m_FortrexZone = EZone.Wasteland;

        if (WorldMapManager.IsInstantiated)
        {
            WorldMapManager.Instance.m_FortrexZone = EZone.Wasteland;
        }

        // Load Worldmap
        LoadWorldMap();
    }

    /// <summary>
    /// Laval zone cheat: Unlocks all the necessary Characters, zones needed to access Laval zone, as well as Changes levels of characters to level 20, grants player experience and teleport fortrex to worldmap.
    /// </summary>
    public void LavalandZoneClick()
    {
        ProgressionManager.Instance.DebugNexClearProgressionForTeleport();

        OnboardingManager.Instance.CompleteOnboarding();
        // Completes missions 0 to 65, giving a highest completed order of 65.
        int missionComplete = 66;

        //Complete missions
        for (int a = 0; a < missionComplete; a++)
        {
            ProgressionManager.Instance.CompleteMission(a);
        }
        ProgressionManager.Instance.HighestCompletedMissionOrder = missionComplete - 1;

        ProgressionManager.Instance.UnlockCharacter(EKnightType.Clay);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Lance);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Macy);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Aaron);
        ProgressionManager.Instance.UnlockCharacter(EKnightType.Axl);
        ProgressionManager.Instance.AddEarnedXp(70000, true);

        //Unlocks zones
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Knightonia, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Aurumville, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Wasteland, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.Rockland, false);
        ProgressionManager.Instance.ZoneProgression.UnlockZone(EZone.InsideFortrex, false);

        // Teleport to Fortrex
        TeleportFortrex(new Vector3(-65.55f, 5, 33.79f));
        // This call runs right after TeleportFortrex disabled controls, and only when the world
        // map manager and the fortrex exist.
        if (WorldMapManager.IsInstantiated && WorldMapManager.Instance.m_Fortrex != null)
        {
            WorldMapManager.Instance.m_Fortrex.EnableControls();
        }

        //Set Knight Levels.
        SetEquipmentLevel(EKnightType.Clay, 20);
        // Axl is unlocked above but gets no equipment level here, so it keeps whatever the reset
        // left.
        SetEquipmentLevel(EKnightType.Macy, 20);
        SetEquipmentLevel(EKnightType.Aaron, 20);
        SetEquipmentLevel(EKnightType.Lance, 20); ;

        ProgressionManager.Instance.SetupAfterLoadedSaveGame();

        ProgressionManager.Instance.m_FortrexZone = EZone.Knightonia;

        if (WorldMapManager.IsInstantiated)
        {
            WorldMapManager.Instance.m_FortrexZone = EZone.Knightonia;
        }

        // Load Worldmap
        LoadWorldMap();
    }

    /// <summary>
    /// Sets the first four equipment slots of one knight to the same level; a knight whose
    /// progression is missing or not yet initialized is skipped silently.
    /// </summary>
    private void SetEquipmentLevel(EKnightType aKnightType, int aLevel)
    {
        var knightProgressionManager = ProgressionManager.Instance.EquipmentProgression;
        var progression = knightProgressionManager.GetKnightProgression(aKnightType);

        if (progression != null && progression.IsInitialized)
        {
            // Assumes ProgressionManager exposes at least four slots per knight.
            for (int i = 0; i < 4; i++)
            {
                progression.ProgressionByEquipmentSlot[i].Level = aLevel;
            }
        }
    }

    private void LoadWorldMap()
    {
        CheatManagerNex.Instance.HideCheats();
        // Hides the cheat UI before switching scenes so the panel does not stay over the reloaded
        // world map.
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.WorldMap, true, null, false, false, true);
    }

    /// <summary>
    /// The position is always stored in progression so it survives the scene reload; the live
    /// fortrex is moved only when the world map is already loaded.
    /// </summary>
    private void TeleportFortrex(Vector3 aPos)
    {
        // set new pos
        ProgressionManager.Instance.m_FortrexPos = aPos;

        if (WorldMapManager.IsInstantiated && WorldMapManager.Instance.m_Fortrex != null)
        {
            WorldMapManager.Instance.m_Fortrex.transform.position = ProgressionManager.Instance.m_FortrexPos;

            // Nodes cache distances to the fortrex, so they are recomputed after the jump rather
            // than left measuring from the old spot.
            for (int i = 0; i < WorldMapManager.Instance.m_NodeTimeToUpdate.Count; ++i)
            {
                WorldMapManager.Instance.m_NodeTimeToUpdate[i].UpdateDistanceVariables();
            }

            WorldMapManager.Instance.m_Fortrex.DisableControls(false);
        }
    }
}
