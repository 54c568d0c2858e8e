/*
 * Test starter that boots the managers, loads data, and then starts a combat on a chosen mission
 * with every registered power unlocked. Start runs OnManagersLaunched at once if the launcher is
 * already initialised; otherwise it waits for the launcher's event. InitializeGame runs its
 * loading steps in a fixed order and waits for each coroutine before the next. Its last steps
 * register for app configuration and initialize the id and loot managers. The configuration
 * callback loads the save, and the save callback calls LaunchGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[FrimaManager]
public class TestPowerStarter: MonoBehaviour
{
    /// <summary>
    /// Resource reference whose target is cast to MissionData in LaunchGame.
    /// </summary>
    public RData m_MissionData;

    /// <summary>
    /// Static, so only the first Awake across instances creates the logger and initialises the CSV
    /// proxy.
    /// </summary>
    private static LogWrapper mLog = null;
    
    /// <summary>
    /// Count given to UnlockPower for each power in LaunchGame.
    /// </summary>
    [Range(0, 5)]
    public int m_StartCountByPower;
    
    void Awake()
    {
        if (mLog == null)
        {
            mLog = Debug.GetLogger(typeof(Starter));
            CSVLoggerProxy.Init(mLog);
        }
    }

    private void Start()
    {
        if (MonoSingleton<ManagerLauncher>.Instance.IsInit)
        {
            this.OnManagersLaunched();
        }
        else
        {
            // Removed again in OnManagersLaunched and in OnDestroy, so a starter destroyed before
            // launch leaves no handler behind.
            ManagerLauncher.OnManagersLaunched += OnManagersLaunched;
        }

        CSVLoggerProxy.Info("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
        CSVLoggerProxy.Info("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
        CSVLoggerProxy.Info("Lego Nex App Started at " + UnbiasedTime.Instance.UtcNow().ToString());
        CSVLoggerProxy.Info("<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<");
    }

    private void OnManagersLaunched()
    {
        // Unsubscribing first keeps a later launch event from starting initialisation again.
        ManagerLauncher.OnManagersLaunched -= this.OnManagersLaunched;
        this.StartCoroutine(this.InitializeGame());
    }

    IEnumerator InitializeGame()
    {
        Input.multiTouchEnabled = false;
        
        DebugNex.Log("Starter :: PrePoolGenericFX Start " + DateTime.UtcNow);
        MonoSingleton<FXManager>.Instance.PrePoolGenericFX();
        DebugNex.Log("Starter :: LoadDialogScreen Start " + DateTime.UtcNow);
        MonoSingleton<DialogManager>.Instance.LoadDialogPopup();
        DebugNex.Log("Starter :: LoadTutorialScreen Start " + DateTime.UtcNow);
        MonoSingleton<TutorialManager>.Instance.LoadTutorialScreen();
        DebugNex.Log("Starter :: LoadDesignData Start " + DateTime.UtcNow);
        // Progression is initialised only after every design bundle has been opened.
        yield return (this.StartCoroutine(this.LoadDesignData()));
        MonoSingleton<ProgressionManager>.Instance.InitProgression();
        DebugNex.Log("Starter :: LoadSoundBanks Start " + DateTime.UtcNow);
        yield return (this.StartCoroutine(this.LoadSoundBanks()));
        
        DebugNex.Log("Starter :: LoadPowerData Start " + DateTime.UtcNow);
        yield return (this.StartCoroutine(this.LoadPowerData()));
        DebugNex.Log("Starter :: PreLoadKnightData Start " + DateTime.UtcNow);
        yield return (this.StartCoroutine(this.PreLoadKnightData()));

        // The id manager is set up only after the end of the frame.
        yield return new WaitForEndOfFrame();
        // Subscribed before Initialize, so the ready event is caught even if Initialize raises it.
        MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationReady += this.HandleAppConfigurationReady;

        MonoSingleton<LegoIdManager>.Instance.Initialize();

        MonoSingleton<LootManager>.Instance.Initialize();
    }

    private void HandleAppConfigurationReady()
    {
        // One-shot handler: it detaches before loading the save.
        MonoSingleton<LegoIdManager>.Instance.OnAppConfigurationReady -= this.HandleAppConfigurationReady;
        MonoSingleton<SaveManager>.Instance.LoadGameData(HandleSavegameLoaded);
    }

    private void HandleSavegameLoaded()
    {
        this.LaunchGame();
    }

    IEnumerator LoadDesignData()
    {
        // The bundles open one at a time, each waiting for the previous one to finish.
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/DailyBonus")));
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Item")));
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Loot")));
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Mission")));
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Progression")));
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/RandomBattle")));
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("DesignBalancing/Zone")));
    }

    IEnumerator LoadSoundBanks()
    {
        List<RData> soundBankToLoad = new List<RData>()
        {
            ERDataUtil.ToRData(SoundPrefab.SFX_UI),
        };
        // The enumerator from LoadSoundBanks is yielded directly, so the music starts only after
        // the bank has loaded.
        yield return (MonoSingleton<AudioManager>.Instance.LoadSoundBanks(soundBankToLoad, null));

        MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InFortexMusic, 1f);
    }

    IEnumerator LoadPowerData()
    {
        yield return (this.StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("Power/Design/Data")));

        List<RData> powerDataList = EPowerMap.GetPowerRDataList();

        // Entries that are null or empty, or whose target is not PowerData, are skipped.
        for (var i = powerDataList.Count - 1; i >= 0; --i)
        {
            if (RData.IsNullOrEmpty(powerDataList[i]))
            {
                continue;
            }
            
            PowerData powerData = powerDataList[i].target as PowerData;

            if (powerData != null)
            {
                // m_ReleaseDate is read as a Windows file time, counted in 100-nanosecond ticks
                // since 1601 UTC.
                powerData.Init(DateTime.FromFileTimeUtc(powerData.m_ReleaseDate));
                PowerUtil.AddPower(powerData.PowerID, powerData);
            }
        }
        
        // Power progression is initialised only after all powers are registered with PowerUtil.
        ProgressionManager.PowerProgressionManager.Init();
    }
    
    IEnumerator PreLoadKnightData()
    {
        List<RData> knightDataList = EKnightMap.GetKnightRDataList();

        for (var i = 0; i < knightDataList.Count; ++i)
        {
            // Knight data loads one entry at a time, each waited on in list order.
            yield return (knightDataList[i].Load());
        }
    }

    void LaunchGame()
    {
        // The party is reset so it holds only the last used knight.
        EKnightType lastUsedKnight = MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight();
        MonoSingleton<ProgressionManager>.Instance.ClearParty();
        MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(lastUsedKnight);

        foreach (var power in PowerUtil.GetAllPower())
        {
            // Every registered power gets m_StartCountByPower and has its date lock overridden.
            ProgressionManager.PowerProgressionManager.UnlockPower(power.PowerID, m_StartCountByPower);
            ProgressionManager.PowerProgressionManager.ForceDateTimeUnlock(power.PowerID);
        }

        ProgressionManager.PowerProgressionManager.m_DebugNexPowerButtonActivate = true;

        MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
        // 2147483647 is int.MaxValue, the largest charge an int can carry.
        MonoSingleton<PowerActivationManager>.Instance.ChargePower(2147483647);
        
        // The as cast yields null if the referenced asset is not a MissionData.
        MissionData mis = m_MissionData.target as MissionData;
        
        MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(mis);
    }

    void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so this is harmless after
        // OnManagersLaunched has already run.
        ManagerLauncher.OnManagersLaunched -= OnManagersLaunched;
    
        CSVLoggerProxy.Info(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
        CSVLoggerProxy.Info("Lego Nex App Ended at " + UnbiasedTime.Instance.UtcNow().ToString());
        CSVLoggerProxy.Info(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
        CSVLoggerProxy.Info(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
    }
}
