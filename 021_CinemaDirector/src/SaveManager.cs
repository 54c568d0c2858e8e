/*
 * Keeps the game's save in local storage and, when the player is logged in, in cloud storage, and
 * rebuilds the game managers from whatever save is loaded. LoadGameData reads the cloud copy in a
 * callback and picks or merges it with a local copy (user or guest). It upgrades older formats
 * through UpdateSaveDataFromOlderVersions and passes the result to LoadGameDataCompleted, which
 * resets and fills the managers and may start a follow-up save. SaveGameData serializes once and
 * writes locally, and to the cloud only after a cloud read has finished. The m_IsLoading and
 * m_IsSaving flags keep loads and saves from overlapping: SaveGameData and LoadGameData drop calls
 * made while either is set, but a login waits in a coroutine instead. Popups pause a load when the
 * cloud save comes from a newer app or no data can be read, and their button handlers finish the
 * load.
 */
using BelmeZa;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// All load and save state sits in this instance's fields, so the busy flags below coordinate every
/// caller that goes through the singleton.
/// </summary>
internal class SaveManager : MonoSingleton<SaveManager>
{
    /// <summary>
    /// Power enum values at or above this are raised by one in AdjustEPowerOffsetForNEX16, which
    /// runs only for saves older than SAVE_VERSION_2017.
    /// </summary>
    private const int EPOWER_OFFSET = 0x1d;

    /// <summary>
    /// Raised when a load that was started by a login finishes, whether it ran at once or waited in
    /// WaitForLoadCloudData.
    /// </summary>
    public event Action OnLegoIDLoggedInComplete;

    /// <summary>
    /// Set from outside this class: until it is true, OnLegoIDLoggedIn ignores logins and loads
    /// nothing.
    /// </summary>
    public bool m_SaveGameReadyToLoad;

    private LocalStorage m_LocalStorage;

    private CloudStorage m_CloudStorage;

    /// <summary>
    /// Completion handler held while the load-error popup is open; OnLoadSaveGamePopupClosed calls
    /// it once and then clears it.
    /// </summary>
    private Action m_LoadSaveGameHandler;

    /// <summary>
    /// Works with m_IsLoading as a mutual-exclusion pair: SaveGameData, SaveCloudDebugData and
    /// LoadGameData do nothing while either flag is set.
    /// </summary>
    private bool m_IsSaving;

    private bool m_IsLoading;

    /// <summary>
    /// Set when there was no save to load; LoadGameDataCompleted then writes a new save and clears
    /// the flag.
    /// </summary>
    private bool m_NeedInitSave;

    /// <summary>
    /// Asks LoadGameDataCompleted for one extra save after a load, so the loaded or merged data is
    /// written back; a pending new save takes precedence over it.
    /// </summary>
    private bool m_NeedSaveToRefreshCloudData;

    /// <summary>
    /// True once the cloud copy has been read or found absent; SaveGameData writes to the cloud
    /// only while it is set (or for a debug user), and DeactivateCloudSaveLoaded clears it.
    /// </summary>
    private bool m_IsCloudSaveLoaded;

    /// <summary>
    /// mOfflineCompleteHandler, mOfflineData and mOfflineUserName carry a paused load across the
    /// newer-version popup; OnContinueOffline consumes them.
    /// </summary>
    private Action mOfflineCompleteHandler;

    private byte[] mOfflineData;

    private string mOfflineUserName;

    /// <summary>
    /// Invoked at the end of each SaveGameData call that gets past the busy guard, after
    /// OnCloudSaveGame when a cloud write happened.
    /// </summary>
    public Action OnLocalSaveGame;

    public Action OnCloudSaveGame;

    /// <summary>
    /// Save format versions compared with m_SaveVersion in UpdateSaveDataFromOlderVersions; a cloud
    /// save above SAVE_VERSION_3_0 makes LoadGameData show the update popup.
    /// </summary>
    public const int SAVE_VERSION_2017 = 10;

    public const int SAVE_VERSION_2_2 = 11;

    public const int SAVE_VERSION_3_0 = 12;

    public const string SAVE_GAME_EXTENTION = ".bytes";

    /// <summary>
    /// Versions recorded as played; AddVersionPlayed keeps it free of duplicates and
    /// ApplySaveDataToManager rebuilds it on each load.
    /// </summary>
    public List<int> m_VersionPlayed = new List<int>();

    private SaveGameSerializer m_SaveGameSerializer = new SaveGameSerializer();

    /// <summary>
    /// World map positions that Update2016SaveData assigns, depending on how far a 2016 save had
    /// progressed.
    /// </summary>
    private Vector3 m_Fortrex_Mission_1_2_Pos = new Vector3(-63f, 4f, 14f);

    private Vector3 m_Fortrex_Mission_1_0_Pos = new Vector3(-60f, 4f, -6f);

    private Vector3 m_Fortrex_Mission_1_3_Pos = new Vector3(-61.2f, 4f, 38.6f);

    /// <summary>
    /// Set to true by the 2.2 and 3.0 upgrades after they clear the saved notification flow; this
    /// class only sets them.
    /// </summary>
    public bool m_NeedToInitializeEquipmentNotifs;

    public bool m_NeedToInitializeVehicleNotifs;

    /// <summary>
    /// A 2016 save that has this mission id completed, but not Axl unlocked, is placed after that
    /// mission in Update2016SaveData.
    /// </summary>
    private const int JESTRO_2016_MISSION_ID = 6;

    /// <summary>
    /// In the 2017 layout a knight tier spans 5 level notches and a mech tier 6; the LEVELS_INSIDE
    /// constants turn leftover notches into a refund ratio in
    /// GiveSpecificEquipmentLevelProgression.
    /// </summary>
    private const int NOTCHES_PER_KNIGHT_LEVEL_2017 = 5;

    private const int LEVELS_INSIDE_KNIGHT_TIER_2017 = 4;

    private const int NOTCHES_PER_MECH_LEVEL_2017 = 6;

    private const int LEVELS_INSIDE_MECH_TIER_2017 = 5;

    /// <summary>
    /// Upper limits on the tier used to look up blueprint costs when equipment progress is
    /// refunded.
    /// </summary>
    private const int MAX_KNIGHT_EQUIPMENT_TIER = 6;

    private const int MAX_MECH_EQUIPMENT_TIER = 3;

    /// <summary>
    /// UpdateShopDatasTo_2_2 rerolls shop item indexes at or above this value.
    /// </summary>
    private const int MAX_SHOP_INDEX = 12;

    /// <summary>
    /// Onboarding step thresholds read by Manage_3_0_Onboarding; its else-if chain only works if
    /// they rise in the order they are declared.
    /// </summary>
    private const int BEATEN_JESTRO_ONBOARDING = 38;

    private const int DONE_CRAFTING_ONBOARDING = 68;

    private const int ARROW_ON_2_2 = 40;

    private const int ARROW_ON_2_3 = 51;

    private const int ARROW_ON_2_4 = 53;

    private const int START_2_5 = 59;

    private const int START_2_6 = 67;

    private const int START_2_7 = 72;

    private const int START_2_9 = 73;

    private const int START_2_11 = 75;

    private const int START_3_1 = 77;

    /// <summary>
    /// Creates both storages and subscribes to the login event; OnDestroy removes that subscription
    /// so the login singleton no longer calls into a destroyed object.
    /// </summary>
    protected override void Init()
    {
        this.m_SaveGameReadyToLoad = false;
        this.m_LocalStorage = new LocalStorage();
        this.m_CloudStorage = new CloudStorage();
        LegoIdManager.Instance.OnLoggedIn += new LegoIdManager.OnLoggedInDelegate(this.OnLegoIDLoggedIn);
    }

    protected void OnDestroy()
    {
        // The event is only touched when the login singleton exists.
        if (LegoIdManager.IsInstantiated)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in Init.
            LegoIdManager.Instance.OnLoggedIn -= new LegoIdManager.OnLoggedInDelegate(this.OnLegoIDLoggedIn);
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Reloads the save when the player logs in, but only once loading is allowed. A busy manager
    /// hands the reload to WaitForLoadCloudData rather than calling LoadGameData, which would
    /// return silently and lose the login.
    /// </summary>
    public void OnLegoIDLoggedIn()
    {
        if (this.m_SaveGameReadyToLoad)
        {
            if (this.m_IsLoading || this.m_IsSaving)
            {
                base.StartCoroutine(WaitForLoadCloudData());
            }
            else
            {
                this.LoadGameData(() => LegoIDLoggedInComplete());
            }
        }
    }

    /// <summary>
    /// Checks the busy flags once per frame until the running load or save ends, then loads and
    /// raises the completion event.
    /// </summary>
    private IEnumerator WaitForLoadCloudData()
    {
        while (this.m_IsLoading || this.m_IsSaving)
            yield return null;

        this.LoadGameData(() =>
        {
            this.LegoIDLoggedInComplete();
        });
    }

    /// <summary>
    /// Adds a version only if it is absent, so the list acts as a set that keeps insertion order.
    /// </summary>
    public void AddVersionPlayed(int aVersion)
    {
        if (!this.m_VersionPlayed.Contains(aVersion))
        {
            this.m_VersionPlayed.Add(aVersion);
        }
    }

    private void LegoIDLoggedInComplete()
    {
        if (this.OnLegoIDLoggedInComplete != null)
        {
            this.OnLegoIDLoggedInComplete();
        }
    }

    /// <summary>
    /// Writes the current state to local storage every time and to the cloud when that is allowed.
    /// A call made while loading or saving is dropped entirely, and its aCompleteHandler is never
    /// called.
    /// </summary>
    public void SaveGameData(Action aCompleteHandler = null, bool aForceLocalSave = false)
    {
        if (!this.m_IsSaving && !this.m_IsLoading)
        {
            this.m_IsSaving = true;
            // Serialized once, so the local and cloud writes receive the same bytes.
            byte[] saveData = this.m_SaveGameSerializer.WriteJSONSaveToBinaryFormat(true, true, null);
            this.m_LocalStorage.Write(saveData, null);
            // A cloud write needs aForceLocalSave to be false and either a retrieved token with
            // the cloud copy already read, or a debug user. Example: logged in but the cloud read
            // failed, so m_IsCloudSaveLoaded is false and only the local write happens.
            if (!aForceLocalSave && ((LegoIdManager.Instance.IsTokenRetrieved && this.m_IsCloudSaveLoaded) || AppDebugIniUtility.Instance.HasLegoIdDebugUser))
            {
                this.m_CloudStorage.Write(saveData, null);
                if (this.OnCloudSaveGame != null)
                {
                    this.OnCloudSaveGame();
                }
            }
            if (this.OnLocalSaveGame != null)
            {
                this.OnLocalSaveGame();
            }
            // Both storage writes were given null callbacks, so the flag is cleared without
            // waiting for them to finish.
            this.m_IsSaving = false;
            if (aCompleteHandler != null)
            {
                aCompleteHandler();
            }
        }
    }

    /// <summary>
    /// Stops SaveGameData from writing to the cloud until a later load reads the cloud again.
    /// </summary>
    public void DeactivateCloudSaveLoaded()
    {
        this.m_IsCloudSaveLoaded = false;
    }

    /// <summary>
    /// Writes to the cloud whatever m_IsCloudSaveLoaded says, but still respects the busy flags and
    /// needs a retrieved token.
    /// </summary>
    public void SaveCloudDebugData()
    {
        if (!this.m_IsSaving && !this.m_IsLoading)
        {
            this.m_IsSaving = true;
            if (LegoIdManager.Instance.IsTokenRetrieved)
                this.m_CloudStorage.Write(this.m_SaveGameSerializer.WriteJSONSaveToBinaryFormat(true, true, null), null);
            this.m_IsSaving = false;
        }
    }

    /// <summary>
    /// Loads the save and applies it to the managers. When logged in, or for a debug user, the
    /// cloud copy is read through a callback and combined with a local copy; otherwise only the
    /// local copy is read. m_IsLoading stays set until LoadGameDataCompleted,
    /// HandleCloudSaveLoadingErrors or the offline error path clears it.
    /// </summary>
    public void LoadGameData(Action aCompleteHandler = null)
    {
        // Declared outside the callback so the catch block sees whatever had been assigned before
        // an exception.
        byte[] localData = null;
        SaveGameData loadedSaveGameData = new SaveGameData();
        if (!this.m_IsLoading && !this.m_IsSaving)
        {
            this.m_IsLoading = true;
            if (LegoIdManager.Instance.IsTokenRetrieved || AppDebugIniUtility.Instance.HasLegoIdDebugUser)
            {
                // The rest of the cloud path runs inside this read callback.
                this.m_CloudStorage.Read(delegate (EAsyncResult aCloudResult, byte[] aCloudData)
                {
                    // Fresh objects, so HandleCloudSaveLoadingErrors gets non-null arguments even
                    // when reading throws before they are replaced.
                    SaveGameData localSaveGameData = new SaveGameData();
                    SaveGameData cloudSaveGameData = new SaveGameData();
                    try
                    {
                        if (aCloudResult == EAsyncResult.SUCCESS && aCloudData != null && aCloudData.Length > 0)
                        {
                            cloudSaveGameData = this.ReadSaveData(aCloudData, LegoIdManager.Instance.UserName);
                            // Looks for the local save stored under the cloud save's user name and
                            // falls back to the guest save; localUserName records which of the two
                            // was found.
                            localData = this.m_LocalStorage.ReadSync(cloudSaveGameData.m_UserName);
                            string localUserName = cloudSaveGameData.m_UserName;
                            if (localData == null)
                            {
                                localData = this.m_LocalStorage.ReadSync(LocalStorage.GUEST_SAVE_ID);
                                localUserName = LocalStorage.GUEST_SAVE_ID;
                            }
                            // An uninitialized cloud save is set aside and the local save is used
                            // instead.
                            if (cloudSaveGameData.m_Initialized)
                            {
                                this.UpdateSaveDataFromOlderVersions(cloudSaveGameData);
                                if (localData != null)
                                {
                                    // The cloud save is newer than this app when its format is
                                    // above SAVE_VERSION_3_0 or it was last played on a higher
                                    // version. The load then pauses on a popup with the local data
                                    // stashed and returns with m_IsLoading still set; OnUpdateApp
                                    // or OnContinueOffline finishes it.
                                    if (cloudSaveGameData.m_SaveVersion > SAVE_VERSION_3_0 || cloudSaveGameData.m_LastPlayedVersion > ApplicationManager.VersionData.CompleteVersionDigit)
                                    {
                                        string titleText = LocalizationManager.GetTermTranslation("LogInPopup/Title", false, 0);
                                        string content = LocalizationManager.GetTermTranslation("LogInPopup/Desc", false, 0);
                                        string updateButtonText = LocalizationManager.GetTermTranslation("LogInPopup/Button01", false, 0);
                                        string offlineButtonText = LocalizationManager.GetTermTranslation("LogInPopup/Button02", false, 0);
                                        this.mOfflineData = localData;
                                        this.mOfflineUserName = localUserName;
                                        this.mOfflineCompleteHandler = aCompleteHandler;
                                        PopupManagerGame.Instance.ShowInfoPopup(titleText, content, new Action(this.OnUpdateApp), new Action(this.OnContinueOffline), updateButtonText, offlineButtonText);
                                        return;
                                    }
                                    // Both copies are upgraded before merging, so the per-manager
                                    // merges compare data in the same format.
                                    localSaveGameData = this.ReadSaveData(localData, localUserName);
                                    this.UpdateSaveDataFromOlderVersions(localSaveGameData);
                                    loadedSaveGameData = this.MergeSaveGameData(localSaveGameData, cloudSaveGameData);
                                    // Marked initialized here so LoadGameDataCompleted applies the
                                    // merged data.
                                    loadedSaveGameData.m_Initialized = true;
                                }
                                else
                                {
                                    loadedSaveGameData = cloudSaveGameData;
                                }
                            }
                            else
                            {
                                loadedSaveGameData = this.LoadLocalSaveGame(localData, localUserName);
                            }
                        }
                        else if (aCloudResult == EAsyncResult.FILE_NOT_FOUND)
                        {
                            localData = this.m_LocalStorage.ReadSync(LegoIdManager.Instance.UserName);
                            string localUserName = LegoIdManager.Instance.UserName;
                            if (localData == null)
                            {
                                localData = this.m_LocalStorage.ReadSync(LocalStorage.GUEST_SAVE_ID);
                                localUserName = LocalStorage.GUEST_SAVE_ID;
                            }
                            loadedSaveGameData = this.LoadLocalSaveGame(localData, localUserName);
                        }
                        else
                        {
                            // Any other cloud failure falls back to the local save under the
                            // stored local user name, then to the guest save.
                            string localUserName = this.m_LocalStorage.m_LegoIDUserName;
                            localData = this.m_LocalStorage.ReadSync(string.Empty);
                            if (localData == null)
                            {
                                localData = this.m_LocalStorage.ReadSync(LocalStorage.GUEST_SAVE_ID);
                                localUserName = LocalStorage.GUEST_SAVE_ID;
                            }
                            loadedSaveGameData = this.LoadLocalSaveGame(localData, localUserName);
                        }
                        // The guest save may already have been read above, so its data is still
                        // loaded even when it is deleted here.
                        if (!this.m_LocalStorage.LegoIDLocalSaveExist())
                        {
                            this.m_LocalStorage.DeleteGuestSaveGame();
                        }
                        // Marks the cloud as read, when the read succeeded or found no file, so
                        // later saves may write to it; SaveGameData refuses cloud writes until this
                        // is set, which keeps an unread cloud save from being overwritten.
                        this.m_IsCloudSaveLoaded = aCloudResult == EAsyncResult.SUCCESS || aCloudResult == EAsyncResult.FILE_NOT_FOUND;
                        // Requests a save at the end of the load, which writes the loaded or
                        // merged state back to local storage and, when cloud writes are allowed,
                        // to the cloud.
                        this.m_NeedSaveToRefreshCloudData = true;
                        this.LoadGameDataCompleted(loadedSaveGameData, aCompleteHandler);
                    }
                    catch (Exception)
                    {
                        // An exception from reading, upgrading, merging or applying lands here,
                        // together with whatever objects had been filled in by then.
                        this.HandleCloudSaveLoadingErrors(loadedSaveGameData, localSaveGameData, cloudSaveGameData, aCompleteHandler);
                    }
                });
            }
            else
            {
                // Offline path: reads synchronously from local storage and uses the stored user
                // name.
                try
                {
                    localData = this.m_LocalStorage.ReadSync(string.Empty);
                    loadedSaveGameData = this.LoadLocalSaveGame(localData, this.m_LocalStorage.m_LegoIDUserName);
                    this.LoadGameDataCompleted(loadedSaveGameData, aCompleteHandler);
                }
                catch (Exception)
                {
                    // The popup's close handler deletes the saves, starts a new one and then calls
                    // the stored handler. m_IsLoading is cleared at once, so other loads or saves
                    // can run while the popup is open.
                    this.m_LoadSaveGameHandler = aCompleteHandler;
                    string titleText = LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Title", false, 0);
                    string content = LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Desc", false, 0);
                    PopupManagerGame.Instance.ShowInfoPopup(titleText, content, new Action(this.OnLoadSaveGamePopupClosed));
                    this.m_IsLoading = false;
                }
            }
        }
    }

    /// <summary>
    /// Turns local bytes into upgraded save data. Null bytes give an uninitialized save and set
    /// m_NeedInitSave, so LoadGameDataCompleted writes a new save.
    /// </summary>
    private SaveGameData LoadLocalSaveGame(byte[] aLocalData, string aLocalUserName)
    {
        SaveGameData result;
        if (aLocalData != null)
        {
            result = this.ReadSaveData(aLocalData, aLocalUserName);
            this.UpdateSaveDataFromOlderVersions(result);
        }
        else
        {
            result = new SaveGameData();
            result.m_Initialized = false;
            this.m_NeedInitSave = true;
        }
        return result;
    }

    /// <summary>
    /// Chooses what to load after an exception on the cloud path, in this order: the final data if
    /// initialized, else the newer of two initialized copies by m_SaveTimeStamp, else whichever
    /// single copy is initialized, else an error popup. Ties go to the cloud copy because the
    /// comparison is strict. m_IsCloudSaveLoaded is set when cloud-derived data is used or nothing
    /// loads, and left unchanged when only local data is chosen.
    /// </summary>
    private void HandleCloudSaveLoadingErrors(SaveGameData aFinalSaveData, SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, Action aCompleteHandler)
    {
        if (aFinalSaveData.m_Initialized)
        {
            PopupManagerGame.Instance.ShowInfoPopup("Save Manager", "Problems loading cloud SaveGame but loadedSaveGameData looks ok, need to investigate");
            this.LoadGameDataCompleted(aFinalSaveData, aCompleteHandler);
            this.m_IsCloudSaveLoaded = true;
        }
        else if (aLocalSaveData.m_Initialized && aCloudSaveData.m_Initialized)
        {
            if (aLocalSaveData.m_SaveTimeStamp > aCloudSaveData.m_SaveTimeStamp)
            {
                PopupManagerGame.Instance.ShowInfoPopup("Save Manager", "Problems loading cloud SaveGame. loading localSaveGameData(newest), need to investigate");
                this.LoadGameDataCompleted(aLocalSaveData, aCompleteHandler);
            }
            else
            {
                PopupManagerGame.Instance.ShowInfoPopup("Save Manager", "Problems loading cloud SaveGame. loading cloudSaveGameData(newest), need to investigate");
                this.LoadGameDataCompleted(aCloudSaveData, aCompleteHandler);
                this.m_IsCloudSaveLoaded = true;
            }
        }
        else if (aLocalSaveData.m_Initialized)
        {
            PopupManagerGame.Instance.ShowInfoPopup("Save Manager", "Problems loading cloud SaveGame. loading localSaveGameData(cloud not initialized), need to investigate");
            this.LoadGameDataCompleted(aLocalSaveData, aCompleteHandler);
        }
        else if (aCloudSaveData.m_Initialized)
        {
            PopupManagerGame.Instance.ShowInfoPopup("Save Manager", "Problems loading cloud SaveGame. loading cloudSaveGameData(local not initialized), need to investigate");
            this.LoadGameDataCompleted(aCloudSaveData, aCompleteHandler);
            this.m_IsCloudSaveLoaded = true;
        }
        else
        {
            // Nothing usable was read: the popup's close handler deletes the saves and starts a
            // new one.
            this.m_IsCloudSaveLoaded = true;
            this.m_LoadSaveGameHandler = aCompleteHandler;
            string titleText = LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Title", false, 0);
            string content = LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Desc", false, 0);
            PopupManagerGame.Instance.ShowInfoPopup(titleText, content, new Action(this.OnLoadSaveGamePopupClosed));
        }
        // Clears the flag for the popup case; in the other cases LoadGameDataCompleted has already
        // cleared it.
        this.m_IsLoading = false;
    }

    /// <summary>
    /// Empties progression, inventory and challenge state so that applying a save does not add to
    /// what an earlier load left behind.
    /// </summary>
    private void ResetManagerBeforeLoad()
    {
        ProgressionManager.Instance.ClearCurrentProgression();
        InventoryManager.Instance.Clear();
        InventoryManager.Challenge.Reset();
    }

    /// <summary>
    /// Applies an initialized save to the managers, or marks that a new save is needed, then runs
    /// at most one follow-up save and calls the handler. Every load path that does not end on a
    /// popup finishes here.
    /// </summary>
    private void LoadGameDataCompleted(SaveGameData aSaveGameData, Action aCompleteHandler = null)
    {
        if (aSaveGameData.m_Initialized)
        {
            this.ResetManagerBeforeLoad();
            this.ApplySaveDataToManager(aSaveGameData);
            // Runs only after every manager has received its data.
            ProgressionManager.Instance.SetupAfterLoadedSaveGame();
            TimeManager.Instance.ResetCurrentGameSessionDuration();
            // A logged-in player whose save lacks AxlMech gets it unlocked; when the cloud copy
            // was read, a follow-up save is requested so the unlock is written back.
            if (LegoIdManager.Instance.IsTokenRetrieved && !ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.AxlMech))
            {
                ProgressionManager.Instance.UnlockCharacter(EKnightType.AxlMech);
                if (this.m_IsCloudSaveLoaded && !this.m_NeedSaveToRefreshCloudData)
                {
                    this.m_NeedSaveToRefreshCloudData = true;
                }
            }
        }
        else
        {
            this.m_NeedInitSave = true;
        }
        // Cleared before saving, because SaveGameData does nothing while m_IsLoading is set.
        this.m_IsLoading = false;
        // A pending new save takes precedence over a refresh save; both go through SaveGameData,
        // so only one save runs here.
        if (this.m_NeedInitSave)
        {
            this.InitNewSaveGame();
        }
        else if (this.m_NeedSaveToRefreshCloudData)
        {
            this.SaveGameData(null, false);
        }
        // Both flags are cleared so the next load starts with no pending saves.
        this.m_NeedInitSave = false;
        this.m_NeedSaveToRefreshCloudData = false;
        if (aCompleteHandler != null)
        {
            aCompleteHandler();
        }
    }

    /// <summary>
    /// The upgrades run as a chain, each tested against the unchanged m_SaveVersion, so an older
    /// save passes through every later step. Example: a version 10 save skips the 2016 step and
    /// gets the 2.2 and 3.0 upgrades; a version 9 save gets all three, in that order. Uninitialized
    /// saves are not touched.
    /// </summary>
    private void UpdateSaveDataFromOlderVersions(SaveGameData aSaveGameData)
    {
        if (aSaveGameData.m_Initialized && aSaveGameData.m_SaveVersion < SAVE_VERSION_2017)
        {
            this.Update2016SaveData(aSaveGameData);
        }
        if (aSaveGameData.m_Initialized && aSaveGameData.m_SaveVersion < SAVE_VERSION_2_2)
        {
            this.Update_2_2_SaveData(aSaveGameData);
        }
        if (aSaveGameData.m_Initialized && aSaveGameData.m_SaveVersion < SAVE_VERSION_3_0)
        {
            this.Update_3_0_SaveData(aSaveGameData);
        }
    }

    /// <summary>
    /// Maps a 2016 save's progress onto the newer structure. An unlocked Axl is checked before the
    /// completed mission, and the result sets the onboarding step, the highest completed mission
    /// order and the map position before the mission and challenge lists are cleared.
    /// </summary>
    private void Update2016SaveData(SaveGameData aSaveGameData)
    {
        int highestCompletedMissionOrder = 0;
        if (aSaveGameData.m_ProgressionData.m_UnlockCharacter.Contains(EKnightType.Axl))
        {
            highestCompletedMissionOrder = 3;
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 34;
            aSaveGameData.m_WorldMapFortrexPosition = this.m_Fortrex_Mission_1_3_Pos;
            OnboardingManager.Instance.m_ShowPopupTransitionKnighton = true;
        }
        else if (aSaveGameData.m_ProgressionData.m_CompletedMissionIdList.Contains(JESTRO_2016_MISSION_ID))
        {
            highestCompletedMissionOrder = 1;
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 24;
            aSaveGameData.m_WorldMapFortrexPosition = this.m_Fortrex_Mission_1_2_Pos;
            OnboardingManager.Instance.m_ShowPopupTransitionAxl = true;
        }
        else
        {
            aSaveGameData.m_WorldMapFortrexPosition = this.m_Fortrex_Mission_1_0_Pos;
        }
        AnalyticsManager.OncePerSessionAnalytics.Log2016VersionPlayedTime();
        aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = highestCompletedMissionOrder;
        aSaveGameData.m_ProgressionData.m_ChallengeSaveList.Clear();
        aSaveGameData.m_ProgressionData.m_CompletedMissionIdList.Clear();
        aSaveGameData.m_ProgressionData.m_ChallengeRewardCompletionSaveList.Clear();
        aSaveGameData.m_ProgressionData.m_MonstroxMissionZapped = new List<int>();
        // Zone progression needs entries at indexes 2 to 6; each of those zones is locked again.
        aSaveGameData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[2].m_IsZoneUnlocked = false;
        aSaveGameData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[3].m_IsZoneUnlocked = false;
        aSaveGameData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[4].m_IsZoneUnlocked = false;
        aSaveGameData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[5].m_IsZoneUnlocked = false;
        aSaveGameData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression[6].m_IsZoneUnlocked = false;
        aSaveGameData.m_InventoryData.m_EarnedMemoryBits = 1000u;
        aSaveGameData.m_InventoryData.m_SpentMemoryBits = 0u;
        this.AdjustEPowerOffsetForNEX16(aSaveGameData);
        // Only runs when the list has an entry at the mech blueprint shop index. That entry is
        // replaced by a new one whose items get random indexes from the mech shop's item range and
        // are marked as not owned.
        if (aSaveGameData.m_ShopProgressionData != null && aSaveGameData.m_ShopProgressionData.Count > (int)EShopType.MechBlueprintShop)
        {
            ShopProgressionData shopProgressionData = new ShopProgressionData();
            shopProgressionData.m_HaveNewInventory = true;
            MechShopData mechShopData = (eShopDataMapper.GetValue(EShopType.MechBlueprintShop).target as MechShopData);
            int mechItemCount = mechShopData.m_MechShopItemData.Length;
            for (int j = 0; j < shopProgressionData.m_ItemsProgression.Count; j++)
            {
                shopProgressionData.m_ItemsProgression[j].m_ItemIndex = UnityEngine.Random.Range(0, mechItemCount - 1);
                shopProgressionData.m_ItemsProgression[j].m_Owned = false;
            }
            aSaveGameData.m_ShopProgressionData[(int)EShopType.MechBlueprintShop] = shopProgressionData;
        }
        this.ClearChangesInAnalytics(aSaveGameData);
        if (aSaveGameData.m_OwnedGemData != null)
        {
            int count = aSaveGameData.m_OwnedGemData.Count;
            for (int h = 0; h < count; h++)
            {
                aSaveGameData.m_OwnedGemData[h].m_SlotEquipped = -1;
            }
        }
    }

    /// <summary>
    /// Upgrades saves older than SAVE_VERSION_2_2: places the map marker in Knightonia, requests
    /// the what's new popup, then converts equipment, powers, shops and notifications.
    /// </summary>
    private void Update_2_2_SaveData(SaveGameData aSaveGameData)
    {
        aSaveGameData.m_WorldMapFortrexZone = EZone.Knightonia;
        aSaveGameData.m_NeedsToSeeWhatsNewPopup = true;
        this.UpdateInventoryTo_2_2_Data(aSaveGameData.m_InventoryData);
        this.UpdateEquipmentTo_2_2_Data(aSaveGameData);
        this.UpdatePowerDatasTo_2_2(aSaveGameData);
        this.UpdateShopDatasTo_2_2(aSaveGameData);
        this.UpdateNotificationsTo2_2_Data(aSaveGameData);
    }

    private void UpdateInventoryTo_2_2_Data(InventoryData aInventorySaveData)
    {
    }

    /// <summary>
    /// Empties the saved notification flow and sets both public notification flags.
    /// </summary>
    private void UpdateNotificationsTo2_2_Data(SaveGameData aSaveData)
    {
        aSaveData.m_NotifIcon.m_Flow.Clear();
        this.m_NeedToInitializeEquipmentNotifs = true;
        this.m_NeedToInitializeVehicleNotifs = true;
    }

    /// <summary>
    /// Converts 2017 equipment levels to tiers and refunds partly filled tiers as blueprints. A
    /// knight at level 7 becomes tier ceil(7 / 5) = 2 with leftover (7 - 1) % 5 = 1, which is
    /// refunded through GiveSpecificEquipmentLevelProgression. A mech at level 13 becomes tier
    /// ceil(13 / 6) = 3 with leftover 12 % 6 = 0, so nothing is refunded.
    /// </summary>
    private void UpdateEquipmentTo_2_2_Data(SaveGameData aSaveData)
    {
        EquipmentProgressionSaveData equipmentProgression = aSaveData.m_ProgressionData.m_EquipmentProgression;
        List<EquipmentProgressionKnightData> equipmentKnightData = equipmentProgression.m_EquipmentKnightData;
        for (int i = 0; i < equipmentKnightData.Count; i++)
        {
            List<EquipmentData> equipmentData = equipmentKnightData[i].m_EquipmentData;
            for (int j = 0; j < equipmentData.Count; j++)
            {
                // Knight types at or after AxlMech in the enum count as mechs, so this depends on
                // the enum's order.
                bool isMech = equipmentKnightData[i].m_KnightType >= (int)EKnightType.AxlMech;
                int level = equipmentData[j].m_Level;
                int tier = (!isMech) ? Mathf.CeilToInt(level / (float)NOTCHES_PER_KNIGHT_LEVEL_2017) : Mathf.CeilToInt(level / (float)NOTCHES_PER_MECH_LEVEL_2017);
                equipmentData[j].m_Level = tier;
                // At level 0 the leftover is -1 in C#, which fails the test below, so nothing is
                // refunded.
                int leftover = (!isMech) ? ((level - 1) % NOTCHES_PER_KNIGHT_LEVEL_2017) : ((level - 1) % NOTCHES_PER_MECH_LEVEL_2017);
                if (leftover > 0)
                {
                    // The slot index j is cast directly to the slot enum, so the list order must
                    // match EBlueprintEquipmentSlotType.
                    this.GiveSpecificEquipmentLevelProgression(leftover, level, (EKnightType)equipmentKnightData[i].m_KnightType, (EBlueprintEquipmentSlotType)j, aSaveData);
                }
            }
        }
    }

    /// <summary>
    /// Upgrades saves older than SAVE_VERSION_3_0: sets the arena mission index to 1, makes sure
    /// the four listed knights are unlocked with equipment and vehicle entries, then remaps
    /// onboarding and notifications.
    /// </summary>
    private void Update_3_0_SaveData(SaveGameData aSaveGameData)
    {
        aSaveGameData.m_CurrentArenaMissionIndex = 1;
        this.Unlock_3_0_Character(aSaveGameData, EKnightType.Macy);
        this.Unlock_3_0_Character(aSaveGameData, EKnightType.Aaron);
        this.Unlock_3_0_Character(aSaveGameData, EKnightType.Lance);
        this.Unlock_3_0_Character(aSaveGameData, EKnightType.Axl);
        this.Manage_3_0_Onboarding(aSaveGameData);
        this.Manage_3_0_Notifs(aSaveGameData);
    }

    private void Manage_3_0_Notifs(SaveGameData aSaveData)
    {
        aSaveData.m_NotifIcon.m_Flow.Clear();
        this.m_NeedToInitializeEquipmentNotifs = true;
        this.m_NeedToInitializeVehicleNotifs = true;
    }

    /// <summary>
    /// The first two checks add single completed steps based on the original step. The chain below
    /// then lowers the step and sets the mission order for the band the step falls in. Example:
    /// step 45 is at least 40 but below ARROW_ON_2_3 (51), so it becomes 36 with mission order 4.
    /// Steps below 38 reset progress to zero, and steps of START_3_1 (77) or more are left as they
    /// are.
    /// </summary>
    private void Manage_3_0_Onboarding(SaveGameData aSaveGameData)
    {
        if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep >= BEATEN_JESTRO_ONBOARDING)
        {
            aSaveGameData.m_NeedsToSeeWhatsNewPopup = true;
            aSaveGameData.m_TutorialData.m_CompletedSingleOnboardingStep.Add(ESingleOnboardingStep.ArenaUnlockedWhatsNewSeen);
        }
        if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep >= DONE_CRAFTING_ONBOARDING)
        {
            aSaveGameData.m_TutorialData.m_CompletedSingleOnboardingStep.Add(ESingleOnboardingStep.AcquiredFirstGem);
            aSaveGameData.m_TutorialData.m_CompletedSingleOnboardingStep.Add(ESingleOnboardingStep.DoneCraftingTutorial);
            aSaveGameData.m_TutorialData.m_CompletedSingleOnboardingStep.Add(ESingleOnboardingStep.DoneEquipGemTutorial);
        }
        if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < BEATEN_JESTRO_ONBOARDING)
        {
            aSaveGameData.m_ProgressionData.m_CompletedMissionIdList.Clear();
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 0;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 0;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < ARROW_ON_2_2)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 34;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 3;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < ARROW_ON_2_3)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 36;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 4;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < ARROW_ON_2_4)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 47;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 5;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < START_2_5)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 49;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 6;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < START_2_6)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 55;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 7;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < START_2_7)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 57;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 8;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < START_2_9)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 60;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 10;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < START_2_11)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 61;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 12;
        }
        else if (aSaveGameData.m_TutorialData.m_CurrentOnboardingStep < START_3_1)
        {
            aSaveGameData.m_TutorialData.m_CurrentOnboardingStep = 63;
            aSaveGameData.m_ProgressionData.m_HighestCompletedMissionOrder = 13;
        }
    }

    /// <summary>
    /// Adds the knight to the unlocked list only if it is missing, and only then adds equipment and
    /// vehicle entries for it where those are absent. A save that already unlocks the knight is
    /// left unchanged.
    /// </summary>
    private void Unlock_3_0_Character(SaveGameData aSaveGameData, EKnightType aKnightType)
    {
        if (aSaveGameData.m_ProgressionData.m_UnlockCharacter.FindIndex((EKnightType knight) => knight == aKnightType) == -1)
        {
            aSaveGameData.m_ProgressionData.m_UnlockCharacter.Add(aKnightType);
            if (aSaveGameData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData.FindIndex((EquipmentProgressionKnightData knightEquipementData) => knightEquipementData.m_KnightType == (int)aKnightType) == -1)
            {
                EquipmentProgressionKnightData newEquipmentKnightData = new EquipmentProgressionKnightData
                {
                    m_KnightType = (int)aKnightType
                };
                aSaveGameData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData.Add(newEquipmentKnightData);
            }
            if (aSaveGameData.m_ProgressionData.m_GarageProgression.m_VehicleProgression.FindIndex((VehicleProgressionSaveData vehiculeData) => vehiculeData.m_Knight == aKnightType) == -1)
            {
                VehicleProgressionSaveData newVehicleProgression = new VehicleProgressionSaveData
                {
                    m_Knight = aKnightType
                };
                aSaveGameData.m_ProgressionData.m_GarageProgression.m_VehicleProgression.Add(newVehicleProgression);
            }
        }
    }

    /// <summary>
    /// Refunds part of a tier's blueprint cost. The ratio is leftover notches divided by levels
    /// inside a tier, and the tier is recomputed from the saved level and capped for the table
    /// lookup only. Example: a knight with leftover 1 at level 7 gets ratio 1 / 4 = 0.25 and tier
    /// 2; with a blueprint cost of 10 that gives ceil(2.5) = 3 blueprints, and never more than the
    /// cost.
    /// </summary>
    private void GiveSpecificEquipmentLevelProgression(int aLeftover, int aSavedLevel, EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType, SaveGameData aSaveData)
    {
        bool isMech = (int)aKnightType >= (int)EKnightType.AxlMech;
        float refundRatio = aLeftover / ((!isMech) ? (float)LEVELS_INSIDE_KNIGHT_TIER_2017 : (float)LEVELS_INSIDE_MECH_TIER_2017);
        int tier = Mathf.CeilToInt(aSavedLevel / ((!isMech) ? (float)NOTCHES_PER_KNIGHT_LEVEL_2017 : (float)NOTCHES_PER_MECH_LEVEL_2017));
        tier = ((!isMech) ? Math.Min(MAX_KNIGHT_EQUIPMENT_TIER, tier) : Math.Min(MAX_MECH_EQUIPMENT_TIER, tier));
        EquipmentProgressionTable progressionTableBySlotType = ProgressionManager.EquipmentProgressionManager.GetProgressionTableBySlotType(aSlotType, aKnightType);
        ItemProgressionEntry itemProgressionEntry = progressionTableBySlotType[tier];
        int blueprintCost = itemProgressionEntry.BlueprintCost;
        int blueprintCount = Mathf.CeilToInt(refundRatio * blueprintCost);
        blueprintCount = Math.Min(blueprintCount, blueprintCost);
        string blueprintId = this.FindBlueprintIDToGive(aKnightType, aSlotType);
        List<BlueprintData> earnedBlueprintList = aSaveData.m_InventoryData.m_EarnedBlueprintList;
        bool isBlueprintFound = false;
        // Adds to an existing stack with the same blueprint id, otherwise appends a new stack.
        for (int i = 0; i < earnedBlueprintList.Count; i++)
        {
            if (earnedBlueprintList[i].m_BlueprintId == blueprintId)
            {
                aSaveData.m_InventoryData.m_EarnedBlueprintList[i].m_StackCount += (uint)blueprintCount;
                isBlueprintFound = true;
                break;
            }
        }
        if (!isBlueprintFound)
        {
            BlueprintData blueprintData = new BlueprintData();
            blueprintData.m_BlueprintId = blueprintId;
            blueprintData.m_StackCount = (uint)blueprintCount;
            aSaveData.m_InventoryData.m_EarnedBlueprintList.Add(blueprintData);
        }
    }

    /// <summary>
    /// Marks every power as seen except the one stored in m_PowerUnlockedToDisplay, whose seen flag
    /// is left as it was.
    /// </summary>
    private void UpdatePowerDatasTo_2_2(SaveGameData aSaveData)
    {
        List<PowerProgressionData> powerProgressionList = aSaveData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList;
        for (int i = 0; i < powerProgressionList.Count; i++)
        {
            if (powerProgressionList[i].m_Power != aSaveData.m_ProgressionData.m_PowerProgression.m_PowerUnlockedToDisplay)
            {
                powerProgressionList[i].m_HasBeenSeen = true;
            }
        }
    }

    /// <summary>
    /// Rerolls any shop item index at or above MAX_SHOP_INDEX with Random.Range(0, 11) and marks
    /// the item as not owned; other items are untouched. m_ShopProgressionData must not be null
    /// here.
    /// </summary>
    private void UpdateShopDatasTo_2_2(SaveGameData aSaveData)
    {
        for (int i = 0; i < aSaveData.m_ShopProgressionData.Count; i++)
        {
            for (int j = 0; j < aSaveData.m_ShopProgressionData[i].m_ItemsProgression.Count; j++)
            {
                if (aSaveData.m_ShopProgressionData[i].m_ItemsProgression[j].m_ItemIndex >= MAX_SHOP_INDEX)
                {
                    aSaveData.m_ShopProgressionData[i].m_ItemsProgression[j].m_ItemIndex = UnityEngine.Random.Range(0, 11);
                    aSaveData.m_ShopProgressionData[i].m_ItemsProgression[j].m_Owned = false;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the blueprint GUID for a knight and slot in the loot manager's tables. The mech
    /// table is searched after the knight table, so a match there wins; when neither table matches,
    /// string.Empty is returned.
    /// </summary>
    private string FindBlueprintIDToGive(EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType)
    {
        string result = string.Empty;
        BlueprintReward[] knightBlueprintRewardTable = MonoSingleton<LootManager>.Instance.m_KnightBlueprintRewardTable;
        BlueprintReward[] mechBlueprintRewardTable = MonoSingleton<LootManager>.Instance.m_MechBlueprintRewardTable;
        for (int i = 0; i < knightBlueprintRewardTable.Length; i++)
        {
            if (knightBlueprintRewardTable[i].m_KnightType == aKnightType && knightBlueprintRewardTable[i].m_SlotType == aSlotType)
            {
                result = knightBlueprintRewardTable[i].m_BlueprintRData.GUID;
                break;
            }
        }
        for (int j = 0; j < mechBlueprintRewardTable.Length; j++)
        {
            if (mechBlueprintRewardTable[j].m_KnightType == aKnightType && mechBlueprintRewardTable[j].m_SlotType == aSlotType)
            {
                result = mechBlueprintRewardTable[j].m_BlueprintRData.GUID;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Replaces the bought-studs counters with a new array of eight zeros.
    /// </summary>
    private void ClearChangesInAnalytics(SaveGameData aSaveGameData)
    {
        aSaveGameData.m_StudsBoughtByType = new int[8];
    }

    /// <summary>
    /// Walks the power progression list and raises each stored power value at or above
    /// EPOWER_OFFSET by one; lower values are left unchanged.
    /// </summary>
    private void AdjustEPowerOffsetForNEX16(SaveGameData aSaveGameData)
    {
        List<PowerProgressionData> powerProgressionList = aSaveGameData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList;
        for (int i = 0; i < powerProgressionList.Count; i++)
        {
            PowerProgressionData powerProgressionData = aSaveGameData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[i];
            if ((int)powerProgressionData.m_Power >= EPOWER_OFFSET)
            {
                powerProgressionData.m_Power = ((EPower)((int)powerProgressionData.m_Power + 1));
            }
        }
    }

    /// <summary>
    /// Builds a new save by letting each listed manager merge its own part of both copies into it,
    /// then combines the top-level flags. The what's new popup is kept only if both copies want it,
    /// a cutscene or teaser counts as viewed if either copy viewed it, and the played versions
    /// become a union with local versions first. Example: local [10, 11] and cloud [11, 12] give
    /// [10, 11, 12].
    /// </summary>
    public SaveGameData MergeSaveGameData(SaveGameData aLocalData, SaveGameData aCloudData)
    {
        SaveGameData saveGameData = new SaveGameData();
        ProgressionManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        InventoryManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        AnalyticsManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        CheatManagerNex.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        LegoIdManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        NotifIconManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        OnboardingManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        CraftingManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        QuestManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        ShopManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        RandomMissionTimerManager.Instance.MergeSaveGameData(aLocalData, aCloudData, saveGameData);
        saveGameData.m_NeedsToSeeWhatsNewPopup = (aLocalData.m_NeedsToSeeWhatsNewPopup && aCloudData.m_NeedsToSeeWhatsNewPopup);
        saveGameData.m_IsChapter5EndCutsceneViewed = (aLocalData.m_IsChapter5EndCutsceneViewed || aCloudData.m_IsChapter5EndCutsceneViewed);
        saveGameData.m_IsNex17TeaserViewed = (aLocalData.m_IsNex17TeaserViewed || aCloudData.m_IsNex17TeaserViewed);
        for (int i = 0; i < aLocalData.m_VersionPlayed.Count; i++)
        {
            saveGameData.m_VersionPlayed.Add(aLocalData.m_VersionPlayed[i]);
        }
        for (int j = 0; j < aCloudData.m_VersionPlayed.Count; j++)
        {
            if (!saveGameData.m_VersionPlayed.Contains(aCloudData.m_VersionPlayed[j]))
            {
                saveGameData.m_VersionPlayed.Add(aCloudData.m_VersionPlayed[j]);
            }
        }
        return saveGameData;
    }

    /// <summary>
    /// Uses the same serializer call and options as SaveGameData, but passes in the given save
    /// object.
    /// </summary>
    public byte[] GetSaveGameDataAsByteForWriting(SaveGameData aSaveGameData)
    {
        return this.m_SaveGameSerializer.WriteJSONSaveToBinaryFormat(true, true, aSaveGameData);
    }

    /// <summary>
    /// Hands the save to each manager in a fixed order, then rebuilds m_VersionPlayed without
    /// duplicates and adds the running app's version.
    /// </summary>
    private void ApplySaveDataToManager(SaveGameData aData)
    {
        ProgressionManager.Instance.ApplyFromSaveGameData(aData);
        CraftingManager.Instance.ApplyFromSaveGameData(aData);
        InventoryManager.Instance.ApplyFromSaveGameData(aData);
        AnalyticsManager.Instance.ApplyFromSaveGameData(aData);
        CheatManagerNex.Instance.ApplyFromSaveGameData(aData);
        LegoIdManager.Instance.ApplyFromSaveGameData(aData);
        NotifIconManager.Instance.ApplyFromSaveGameData(aData);
        QuestManager.Instance.ApplyFromSaveGameData(aData);
        ShopManager.Instance.ApplyFromSaveGameData(aData);
        GoldenSheepManager.Instance.ApplyFromSaveGameData(aData);
        OnboardingManager.Instance.ApplyFromSaveGameData(aData);
        RandomMissionTimerManager.Instance.ApplyFromSaveGameData(aData);
        this.m_VersionPlayed = new List<int>();
        for (int i = 0; i < aData.m_VersionPlayed.Count; i++)
        {
            this.AddVersionPlayed(aData.m_VersionPlayed[i]);
        }
        // Added even when the save already lists this version, because AddVersionPlayed skips
        // duplicates.
        this.AddVersionPlayed(ApplicationManager.VersionData.CompleteVersionDigit);
    }

    /// <summary>
    /// Close handler of the load-error popup: deletes the stored saves, writes a new one, then runs
    /// the waiting completion handler once and drops it.
    /// </summary>
    private void OnLoadSaveGamePopupClosed()
    {
        this.DeleteSaveGame();
        this.InitNewSaveGame();
        if (this.m_LoadSaveGameHandler != null)
        {
            this.m_LoadSaveGameHandler();
            this.m_LoadSaveGameHandler = null;
        }
    }

    /// <summary>
    /// Opens the store page, then continues offline so the paused load still finishes.
    /// </summary>
    private void OnUpdateApp()
    {
        Application.OpenURL("market://details?id=YOUR_APP_ID");
        this.OnContinueOffline();
    }

    /// <summary>
    /// Finishes a load paused by the newer-version popup. It logs out first, then upgrades and
    /// applies the stashed local data, or starts a new save when none was stashed.
    /// LoadGameDataCompleted clears m_IsLoading, which stayed set while the popup was open.
    /// </summary>
    private void OnContinueOffline()
    {
        LegoIdManager.Instance.LogOut();
        SaveGameData saveGameData;
        if (this.mOfflineData != null)
        {
            saveGameData = this.ReadSaveData(this.mOfflineData, this.mOfflineUserName);
            this.UpdateSaveDataFromOlderVersions(saveGameData);
        }
        else
        {
            saveGameData = new SaveGameData();
            saveGameData.m_Initialized = false;
            this.m_NeedInitSave = true;
        }
        // When local storage reports no user save, a newly serialized save is written before the
        // stashed data is applied.
        if (!this.m_LocalStorage.LegoIDLocalSaveExist())
        {
            byte[] saveData = this.m_SaveGameSerializer.WriteJSONSaveToBinaryFormat(true, true, null);
            this.m_LocalStorage.Write(saveData, null);
        }
        this.LoadGameDataCompleted(saveGameData, this.mOfflineCompleteHandler);
    }

    /// <summary>
    /// Local storage is cleared every time; the cloud copy only when logged in or for a debug user.
    /// </summary>
    public void DeleteSaveGame()
    {
        this.m_LocalStorage.Clear(null);
        if (LegoIdManager.Instance.IsTokenRetrieved || AppDebugIniUtility.Instance.HasLegoIdDebugUser)
        {
            this.m_CloudStorage.Clear(null);
        }
    }

    /// <summary>
    /// Resets the power release-date bypass, then saves; callers must have cleared m_IsLoading
    /// first, or the save is dropped.
    /// </summary>
    private void InitNewSaveGame()
    {
        PowerUtil.ByPassReleaseDate = false;
        this.SaveGameData(null, false);
    }

    /// <summary>
    /// Wraps the bytes in a reader for the serializer; an exception it throws reaches the caller,
    /// and the cloud and offline load paths call it inside try blocks.
    /// </summary>
    public SaveGameData ReadSaveData(byte[] aSaveData, string aUserName)
    {
        MemoryStream input = new MemoryStream(aSaveData);
        BinaryReader reader = new BinaryReader(input);
        return this.m_SaveGameSerializer.ReadSaveData(reader, aUserName);
    }

    /// <summary>
    /// Returns the live user name when a token has been retrieved, otherwise the name that local
    /// storage remembers.
    /// </summary>
    public string LegoIDUserName
    {
        get
        {
            return (!LegoIdManager.Instance.IsTokenRetrieved) ? this.m_LocalStorage.m_LegoIDUserName : LegoIdManager.Instance.UserName;
        }
    }

    public bool IsLoading
    {
        get
        {
            return this.m_IsLoading;
        }
    }

    public bool IsSaving
    {
        get
        {
            return this.m_IsSaving;
        }
    }
}
