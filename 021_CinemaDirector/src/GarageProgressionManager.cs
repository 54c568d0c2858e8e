/*
 * Keeps per-knight vehicle part progression in memory and moves it to and from saved game data.
 * Lookups by knight type are linear scans of m_VehicleProgressionByKnight, and a missed lookup
 * creates and stores a default entry, so reading progression for a knight can grow the list.
 * Loading clears the list and rebuilds it through that same lookup. Saving appends one record per
 * entry. Merging builds a third record set from a local and a cloud one, keeping the higher part
 * level at each part index. A separate method raises notification flows for parts whose blueprints
 * are fully collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelmeZa;


/// <summary>
/// GarageProgression class
/// </summary>
[Serializable]
public class GarageProgressionManager : ISavedGameDataApplicator {

    /// <summary>
    /// One entry per knight is expected; every lookup here returns the first entry whose
    /// m_KnightType matches, so a later duplicate is never reached.
    /// </summary>
    public List<VehiculeProgression> m_VehicleProgressionByKnight;

    /// <summary>
    /// Number of parts a newly created entry is filled up to; loading saved data can replace these
    /// parts or append more beyond this count.
    /// </summary>
    private const int PART_COUNT = 3;
    
    /// <summary>
    /// Init the vehicule progression for the chosen knight
    /// </summary>
    public VehiculeProgression InitVehiculeProgression(EKnightType aKnightType)
    {
        // Returns the existing entry if this knight already has one, so calling this twice for a
        // knight never adds a second entry.
        for (int index = 0; index < m_VehicleProgressionByKnight.Count; index++)
        {
            if (m_VehicleProgressionByKnight[index].m_KnightType == aKnightType)
            {
                return m_VehicleProgressionByKnight[index];
            }
        }

        VehiculeProgression vehicleProgress = new VehiculeProgression();
        for (int count = 0; count < PART_COUNT; count++)
        {
            // The count check only tops the list up to PART_COUNT; when m_Parts starts empty the
            // loop adds exactly three default parts.
            if (vehicleProgress.m_Parts.Count < PART_COUNT)
            {
                vehicleProgress.m_Parts.Add(new VehiculePartProgression());
            }
        }

        vehicleProgress.m_KnightType = aKnightType;
        // The new entry is stored before it is returned, so later lookups for this knight find it
        // instead of creating another.
        m_VehicleProgressionByKnight.Add(vehicleProgress);
        
        return vehicleProgress;
    }

    /// <summary>
    /// Get the Vehicle Progression of the knight
    /// </summary>
    /// <param name="aKnightType">Knight type to get</param>
    public VehiculeProgression GetVehiculeProgressionByKnight(EKnightType aKnightType)
    {
        for (int index = 0; index < m_VehicleProgressionByKnight.Count; index++)
        {
            if (m_VehicleProgressionByKnight[index].m_KnightType == aKnightType)
            {
                return m_VehicleProgressionByKnight[index];
            }
        }

        // No match falls through to InitVehiculeProgression, which repeats the scan and then
        // creates and stores a default entry, so this method never returns null but can add to the
        // list.
        return InitVehiculeProgression(aKnightType);
    }

    /// <summary>
    /// Clear the current progression
    /// </summary>
    public void ClearCurrentProgression()
    {
        // Afterwards any lookup for a knight recreates a default three-part entry.
        m_VehicleProgressionByKnight.Clear();
    }

    /// <summary>
    /// Get if the vehicle part is builded for the knight
    /// </summary>
    public bool IsVehiclePartBuildedForKnight(EBlueprintVehiclePartType aPartType, EKnightType aKnightType)
    {
        // This lookup creates a default entry when the knight has none, so the answer then comes
        // from freshly created default parts.
        VehiculeProgression vehiculeProgress = GetVehiculeProgressionByKnight(aKnightType);
        return vehiculeProgress.IsVehiclePartBuilt(aPartType);
    }


    #region ISavedGameDataApplicator
    /// <summary>
    /// Apply saved game data to current Garage Progression.
    /// </summary>
    /// <remarks>
    /// Will override current Garage Progression data with saved game data.
    /// </remarks>
    /// <param name="aSaveData">Saved game data to apply to Garage Progression.</param>
    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        // Clearing first means every entry is rebuilt from the save; knights absent from the save
        // have no entry until the next lookup creates a default one.
        m_VehicleProgressionByKnight.Clear();

        GarageProgressionSaveData garageSaveData = aSaveData.m_ProgressionData.m_GarageProgression;
        List<VehicleProgressionSaveData> loadedVehicleProgressionList = garageSaveData.m_VehicleProgression;
        
        int vehicleProgressionCount = loadedVehicleProgressionList.Count;
        for (int vehicleProgressionIndex = 0; vehicleProgressionIndex < vehicleProgressionCount; ++vehicleProgressionIndex)
        {
            VehicleProgressionSaveData loadedVehicleProgression = loadedVehicleProgressionList[vehicleProgressionIndex];
            // Creates a default three-part entry for the knight, or returns the one already built
            // if the save lists the same knight twice; in that case the later record's parts
            // overwrite the earlier ones by index.
            VehiculeProgression vehicleProgression = GetVehiculeProgressionByKnight(loadedVehicleProgression.m_Knight);
            
            int vehiclePartProgressionCount = loadedVehicleProgression.m_VehiclePartProgression.Length;
            for (int vehiclePartProgressionIndex = 0; vehiclePartProgressionIndex < vehiclePartProgressionCount; ++vehiclePartProgressionIndex)
            {
                VehiculePartProgression vehiclePartProgression = new VehiculePartProgression();
                VehiclePartProgressionSaveData loadedVehiclePartProgression = loadedVehicleProgression.m_VehiclePartProgression[vehiclePartProgressionIndex];
                vehiclePartProgression.CurrentLevel = loadedVehiclePartProgression.m_Level;
                vehiclePartProgression.IsBuilded = loadedVehiclePartProgression.m_IsBuilded;
                vehiclePartProgression.IsPlacedOnVehicule = loadedVehiclePartProgression.m_IsPlacedOnVehicle;
                vehiclePartProgression.UpgradeTimer = loadedVehiclePartProgression.m_UpgradeTimer;
                
                // Saved parts replace default parts by index and extra ones are appended; a saved
                // array of two parts replaces indexes 0 and 1 and leaves default part 2, while
                // four saved parts replace 0 to 2 and append a fourth.
                if(vehiclePartProgressionIndex < vehicleProgression.m_Parts.Count)
                {
                    vehicleProgression.m_Parts[vehiclePartProgressionIndex] = vehiclePartProgression;
                }
                else
                {
                    vehicleProgression.m_Parts.Add(vehiclePartProgression);
                }
            }
        }
    }

    /// <summary>
    /// Clears the SaveManager flag before the loop. Then, for every unlocked knight, adds one
    /// notification flow per vehicle part whose owned blueprint count has reached the required
    /// count.
    /// </summary>
    public void InitializeNotificationsAfterSaveMerge()
    {
        SaveManager.Instance.m_NeedToInitializeVehicleNotifs = false;

        var unlockedKnights = ProgressionManager.Instance.GetUnlockedKnightList();
        foreach (EKnightType knightType in unlockedKnights)
        {
            VehiculeData knightVehiculeData = VehiculeManager.Instance.GetVehiculeDataByKnightType(knightType);
            foreach (VehiculePart part in knightVehiculeData.m_VehiculePart)
            {
                VehicleBlueprint vehicleBlueprintPart = part.BlueprintRef.target as VehicleBlueprint;
                // Equality counts as ready: with 5 owned and 5 required the flow is added, with 4
                // owned it is not.
                if (part.BlueprintCountOwned >= part.BlueprintCountRequired)
                {
                    // The flow depends on both part type and knight, and the top, middle and down
                    // mapping differs by knight: VehiclePart1 gives a top flow for Aaron and Axl,
                    // a middle flow for Clay and Lance and a down flow for Macy.
                    switch (vehicleBlueprintPart.m_VehiclePartType)
                    {
                        case EBlueprintVehiclePartType.VehiclePart1:
                            // Knight types not listed in these inner switches add no flow.
                            switch (vehicleBlueprintPart.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronCarTopPart); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlCarTopPart); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayCarMiddlePart); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyCarDownPart); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceCarMiddlePart); break;
                            }
                            break;
                        case EBlueprintVehiclePartType.VehiclePart2:
                            switch (vehicleBlueprintPart.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronCarMiddlePart); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlCarMiddlePart); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayCarDownPart); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyCarMiddlePart); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceCarTopPart); break;
                            }
                            break;
                        case EBlueprintVehiclePartType.VehiclePart3:
                            switch (vehicleBlueprintPart.m_Knight)
                            {
                                case EKnightType.Aaron: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AaronCarDownPart); break;
                                case EKnightType.Axl: NotifIconManager.Instance.AddFlow(ENotifIconFlow.AxlCarDownPart); break;
                                case EKnightType.Clay: NotifIconManager.Instance.AddFlow(ENotifIconFlow.ClayCarTopPart); break;
                                case EKnightType.Macy: NotifIconManager.Instance.AddFlow(ENotifIconFlow.MacyCarTopPart); break;
                                case EKnightType.Lance: NotifIconManager.Instance.AddFlow(ENotifIconFlow.LanceCarDownPart); break;
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Apply current Garage Progression data to saved game data.
    /// </summary>
    /// <param name="aSaveData">Saved game data in which Garage Progression data will be written.</param>
    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        // Appends one record per in-memory entry to the save's garage list, in list order; that
        // list is not cleared here, so records already in it stay in front.
        int vehicleProgressionCount = m_VehicleProgressionByKnight.Count;
        for (int vehicleProgressionIndex = 0; vehicleProgressionIndex < vehicleProgressionCount; ++vehicleProgressionIndex)
        {
            VehiculeProgression vehicleProgression = m_VehicleProgressionByKnight[vehicleProgressionIndex];
            VehicleProgressionSaveData vehicleProgressionSave = new VehicleProgressionSaveData(vehicleProgression);
            GarageProgressionSaveData garageProgressionSave = aSaveData.m_ProgressionData.m_GarageProgression;
            garageProgressionSave.m_VehicleProgression.Add(vehicleProgressionSave);
        }
    }
    
    /// <summary>
    /// Merge local save data with cloud save data to the supplied merged save data instance.
    /// </summary>
    /// <param name="aLocalSaveData">Local saved game data.</param>
    /// <param name="aCloudSaveData">Cloud saved game data.</param>
    /// <param name="aMergedSaveData">Merge result.</param>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        // The result is built only in aMergedSaveData; MergeKnightVehicleProgression writes into
        // the records held by the merged list, not into the local or cloud lists.
        List<VehicleProgressionSaveData> localVehicleProgressionList = aLocalSaveData.m_ProgressionData.m_GarageProgression.m_VehicleProgression;
        List<VehicleProgressionSaveData> cloudVehicleProgressionList = aCloudSaveData.m_ProgressionData.m_GarageProgression.m_VehicleProgression;
        List<VehicleProgressionSaveData> mergedVehicleProgressionList = aMergedSaveData.m_ProgressionData.m_GarageProgression.m_VehicleProgression;
        int localVehicleProgressionCount = localVehicleProgressionList.Count;
        int cloudVehicleProgressionCount = cloudVehicleProgressionList.Count;
        
        // Initialize merged data.
        mergedVehicleProgressionList.Clear();
        // Local records seed the merged list, each wrapped in a new VehicleProgressionSaveData, so
        // local order comes first.
        for (int vehicleProgressionIndex = 0; vehicleProgressionIndex < localVehicleProgressionCount; ++vehicleProgressionIndex)
        {
            mergedVehicleProgressionList.Add(new VehicleProgressionSaveData(localVehicleProgressionList[vehicleProgressionIndex]));
        }

        // Merge per vehicle.
        for (int vehicleProgressionIndex = 0; vehicleProgressionIndex < cloudVehicleProgressionCount; ++vehicleProgressionIndex)
        {
            VehicleProgressionSaveData cloudVehicleProgression = cloudVehicleProgressionList[vehicleProgressionIndex];
            VehicleProgressionSaveData localVehicleProgression;
            // The search runs over the merged list, so a knight that appears twice in the cloud
            // list is appended once and then merged into that appended record.
            if (TryFindKnightVehicleProgression(cloudVehicleProgression.m_Knight, mergedVehicleProgressionList, out localVehicleProgression))
            {
                // Perform merge.
                MergeKnightVehicleProgression(cloudVehicleProgression, localVehicleProgression);
            }
            else
            {
                // Append to merged data.
                mergedVehicleProgressionList.Add(new VehicleProgressionSaveData(cloudVehicleProgression));
            }
        }
    }

    /// <summary>
    /// Linear scan returning the first record for the knight; with no match the out value is null
    /// and the result is false.
    /// </summary>
    private bool TryFindKnightVehicleProgression(EKnightType aKnightType, List<VehicleProgressionSaveData> aVehicleProgressionList, out VehicleProgressionSaveData aProgressionFound)
    {
        bool progressionFound = false;
        int count = aVehicleProgressionList.Count;
        aProgressionFound = null;
        
        for (int index = 0; index < count; ++index)
        {
            VehicleProgressionSaveData currentProgression = aVehicleProgressionList[index];
            if (aKnightType == currentProgression.m_Knight)
            {
                aProgressionFound = currentProgression;
                progressionFound = true;
                break;
            }
        }
        
        return progressionFound;
    }

    /// <summary>
    /// Walks the source's part array and compares each part with the target part at the same index,
    /// so the target array must be at least as long as the source array.
    /// </summary>
    private void MergeKnightVehicleProgression(VehicleProgressionSaveData aMergeFrom, VehicleProgressionSaveData aMergeTo)
    {
        int vehiclePartCount = aMergeFrom.m_VehiclePartProgression.Length;
        for (int vehiclePartIndex = 0; vehiclePartIndex < vehiclePartCount; ++vehiclePartIndex)
        {
            VehiclePartProgressionSaveData progressionToApply = aMergeFrom.m_VehiclePartProgression[vehiclePartIndex];
            VehiclePartProgressionSaveData progressionModified = aMergeTo.m_VehiclePartProgression[vehiclePartIndex];
            
            // Apply largest progression.
            if(progressionToApply.m_Level > progressionModified.m_Level)
            {
                progressionModified.CloneFrom(progressionToApply);
            }
            else if(progressionToApply.m_Level == progressionModified.m_Level)
            {
                progressionModified.ApplyBestData(progressionToApply);
            }
        }
    }
    #endregion
}
