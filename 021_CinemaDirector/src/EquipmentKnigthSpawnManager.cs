/*
 * Loads every unlocked knight (or every unlocked mech, when m_IsMechUpgrade is set) into a hidden
 * pool, one at a time, then shows one of them at the idle position for the upgrade screen. Init
 * starts the preload coroutine. For each knight it waits for the async instantiation callback to
 * set m_CurrentKnight, hides the knight and turns off its colliders, then loads its voice sound
 * bank and records that bank for UnloadSoundBanks. After the loop it picks the starting knight
 * from progression data, selects it and opens the matching upgrade screen. One index,
 * m_CurrentKnightIndex, addresses both the pool and the unlocked list. SelectNextKnight and
 * SelectPreviousKnight wrap that index and reselect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;

public class EquipmentKnigthSpawnManager : MonoSingleton<EquipmentKnigthSpawnManager>
{
    /// <summary>
    /// Raised once, after preloading and opening the screen, with the starting knight's type.
    /// </summary>
    public event Action<EKnightType> OnKnightPartyInitializationCompleted = null;

    /// <summary>
    /// Raised by every selection with the newly selected type.
    /// </summary>
    public event Action<EKnightType> OnKnightChanged = null;

    /// <summary>
    /// Raised when a selected knight's visual parts are ready and it has been placed at the idle
    /// position.
    /// </summary>
    public event Action OnKnightMovedToIdlePosition = null;

    public Transform m_SpawnPoint;
    public Transform m_IdlePosition;

    /// <summary>
    /// Indexed by the knight enum value; in mech mode the value is shifted down by 6 (see
    /// OnKnightInstantiated).
    /// </summary>
    public List<GameObject> m_KnightUpgradeFXs;

    public bool m_IsMechUpgrade = false;

    private GameObject m_CurrentKnight;
    /// <summary>
    /// Stays -1 until preloading picks the starting knight; it then indexes both m_KnightPool and
    /// the unlocked list.
    /// </summary>
    private int m_CurrentKnightIndex = -1;

    private List<GameObject> m_KnightPool;
    /// <summary>
    /// Every preloaded knight's VO bank is recorded here, even when loading was skipped, so
    /// UnloadSoundBanks sees one entry per knight.
    /// </summary>
    private List<RData> m_SoundBankListToUnLoad;

    /// <summary>
    /// The getter reads the unlocked list at the current index. The setter stores the
    /// character's position in the unlocked list as the index, so it matches the getter.
    /// </summary>
    public EKnightType CurrentKnightType
    {
        get
        {
            return this.GetcharacterList()[this.m_CurrentKnightIndex];
        }

        set
        {
            // The setter only moves the index and does not call SelectKnight, so the shown knight
            // is unchanged; a type that is not in the list gives -1.
            this.m_CurrentKnightIndex = this.GetcharacterList().IndexOf(value);
        }
    }

    public GameObject CurrentKnight
    {
        get
        {
            return this.m_CurrentKnight;
        }
    }

    protected void OnDestroy()
    {
        // The current knight is one of the pooled objects, so destroying the pool covers it and
        // the field only needs clearing.
        foreach (GameObject knight in this.m_KnightPool)
        {
            Destroy(knight);
        }
        this.m_CurrentKnight = null;

        base.OnDestroy();
    }

    protected override void Init()
    {
        this.m_KnightPool = new List<GameObject>();
        this.m_SoundBankListToUnLoad = new List<RData>();

        // Runs as a coroutine because knight instantiation completes asynchronously through a
        // callback.
        this.StartCoroutine(this.PreloadKnightInParty());
    }

    private IEnumerator PreloadKnightInParty()
    {
        // Preload every knight of the party
        ReadOnlyCollection<EKnightType> playerList = this.GetcharacterList();
        for (int index = 0; index < playerList.Count; index++)
        {
            EKnightType knight = playerList[index];
            if (knight != EKnightType.None)
            {
                // Cleared so that the wait loop below ends on this knight's callback and not on
                // the previous knight still held in the field.
                this.m_CurrentKnight = null;
                CombatKnightUtil.InstantiateKnightAsync(knight, this.m_SpawnPoint.position, this.OnKnightInstantiated);

                // Wait until knight is instantiated
                while (this.m_CurrentKnight == null)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Must run after the wait loop, since it works on the object that the callback
                // stored.
                this.FinalizeCurentKnightSetup();

                // Loads after finalization to prevent any other knights from playing VO in game.
                yield return this.StartCoroutine(this.LoadVOSoundBank(knight));
            }
        }

        // Select default knight
        EKnightType lastPlayedKnight = EKnightType.Clay;

        // Get LKPU based on current upgrade status
        if (this.m_IsMechUpgrade)
        {
            lastPlayedKnight = ProgressionManager.Instance.GetLastFirstUsedMech();
        }
        else
        {
            lastPlayedKnight = ProgressionManager.Instance.GetLastFirstUsedKnight();
        }

        // An explicit selection overrides the last used knight; if the result is not unlocked, the
        // code falls back to Clay or ClayMech and clears the selection.
        if (ProgressionManager.Instance.m_SelectedKnightType != EKnightType.None)
        {
            lastPlayedKnight = ProgressionManager.Instance.m_SelectedKnightType;
        }

        if (!playerList.Contains(lastPlayedKnight))
        {
            lastPlayedKnight = this.m_IsMechUpgrade ? EKnightType.ClayMech : EKnightType.Clay;
            ProgressionManager.Instance.m_SelectedKnightType = EKnightType.None;
        }

        this.m_CurrentKnightIndex = playerList.IndexOf(lastPlayedKnight);
        // m_CurrentKnight still holds the last preloaded knight, so SelectKnight stops that one
        // before showing the chosen one.
        this.SelectKnight();

        if (this.m_IsMechUpgrade)
        {
            UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.MechUpgradeScreen, null);
        }
        else
        {
            UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.KnightUpgradeScreen, null);
        }

        // Notify listeners
        if (this.OnKnightPartyInitializationCompleted != null)
        {
            this.OnKnightPartyInitializationCompleted(lastPlayedKnight);
        }
    }

    private IEnumerator LoadVOSoundBank(EKnightType aKnightType)
    {
        KnightData knightData = EKnightMap.GetKnightData(aKnightType);
        RData knightVOSoundBank = knightData.m_SoundBankVO.LocalizedSoundBank;

        // The bank is loaded only when the transition manager exists and the bank is not empty.
        if (CombatTransitionManager.IsInstantiated
            && !RData.IsNullOrEmpty(knightVOSoundBank))
        {
            yield return this.StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(knightVOSoundBank, SoundCategory.SFX.ToString()));
        }

        // Add for later unload
        this.m_SoundBankListToUnLoad.Add(knightVOSoundBank);
    }

    public void UnloadSoundBanks()
    {
        // Each recorded bank is unloaded, then the list is cleared so that a second call does
        // nothing.
        for (int i = 0; i < this.m_SoundBankListToUnLoad.Count; i++)
        {
            CombatTransitionManager.Instance.UnloadSoundBank(this.m_SoundBankListToUnLoad[i]);
        }
        this.m_SoundBankListToUnLoad.Clear();
    }

    private void OnKnightInstantiated(EKnightType aKnightType, GameObject aKnightGameObject)
    {
        // Get reference to current knight
        this.m_CurrentKnight = aKnightGameObject;
        // Disable any visual updates on the knight
        KnightVisualController visualController = this.m_CurrentKnight.GetComponent<KnightVisualController>();
        visualController.m_AutoUpdateKnight = EKnightType.None;
        visualController.InitVisualController(aKnightType);

        // Add it to the pool for later use
        this.m_KnightPool.Add(this.m_CurrentKnight);

        // Example: in mech mode an enum value of 8 uses FX slot 2; otherwise value 8 uses slot 8.
        // A null slot skips the FX setup.
        int fxIndex = (int)aKnightType;
        if (this.m_IsMechUpgrade)
        {
            fxIndex = ((int)aKnightType - 6);
        }

        // Init KnightUpgradeFX
        if (this.m_KnightUpgradeFXs[fxIndex] != null)
        {
            this.StartCoroutine(visualController.SetUpgradeFX(this.m_KnightUpgradeFXs[fxIndex].GetComponent<KnightUpgradeFXHandler>()));
        }
    }

    private void FinalizeCurentKnightSetup()
    {
        // Hide knight
        this.m_CurrentKnight.SetActive(false);
        // Hidden pool knights get no gravity and no colliders, so they have no physical effect
        // while parked.
        this.m_CurrentKnight.GetComponent<Rigidbody>().useGravity = false;
        this.m_CurrentKnight.GetComponent<KnightVisualController>().m_EnableAutoRefresh = true;

        // Disable the colliders in the KnightPool characters.
        Collider[] colliders = this.m_CurrentKnight.GetComponentsInChildren<Collider>(true);
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }
    }

    private void SelectKnight()
    {
        // De-Activate current knight
        if (this.m_CurrentKnight != null)
        {
            KnightVisualController visualController = this.m_CurrentKnight.GetComponent<KnightVisualController>();
            if (visualController)
            {
                // Stop knights physic
                visualController.SetKnightActive(false);
            }
        }

        // Pool order matches the unlocked-list order because preloading adds knights in list
        // order.
        this.m_CurrentKnight = this.m_KnightPool[this.m_CurrentKnightIndex];
        this.m_CurrentKnight.gameObject.SetActive(true);

        // Activate knight and wait till its ready to show him
        KnightVisualController ctrl = this.m_CurrentKnight.GetComponent<KnightVisualController>();
        if (ctrl)
        {
            // The knight stays invisible until OnAllPartsReady fires; OnKnightVisualReady then
            // shows it and moves it into place.
            ctrl.SetKnightVisualActive(false);

            // Update equipment from progression, because when we get here in first game, knight always will be empty
            ctrl.SetVisualFromProgression(false);

            ctrl.OnAllPartsReady += this.OnKnightVisualReady;
        }

        // Notify listeners
        if (this.OnKnightChanged != null)
        {
            this.OnKnightChanged(this.GetcharacterList()[this.m_CurrentKnightIndex]);
        }
    }

    public void OnKnightVisualReady(KnightVisualController aCaller)
    {
        // Unsubscribe from callback
        aCaller.OnAllPartsReady -= this.OnKnightVisualReady;


        // Show knight
        aCaller.SetKnightVisualActive(true);
        // The knight is placed at the idle spot and its rotation is reset, which discards any
        // rotation left from dragging.
        this.m_CurrentKnight.transform.position = this.m_IdlePosition.position;
        this.m_CurrentKnight.transform.rotation = new Quaternion();

        if (this.OnKnightMovedToIdlePosition != null)
        {
            this.OnKnightMovedToIdlePosition();
        }
    }

    public void SelectNextKnight()
    {
        // Ignored while no knight is held, for example before the first instantiation callback.
        if (this.m_CurrentKnight != null)
        {
            // Change curr index
            this.m_CurrentKnightIndex++;
            // Wraps forward: with 3 pooled knights, index 2 becomes 0.
            if (this.m_CurrentKnightIndex >= this.m_KnightPool.Count)
            {
                this.m_CurrentKnightIndex = 0;
            }
            this.SelectKnight();
        }
    }

    /// <summary>
    /// Matches by substring of the GameObject name and returns the first hit; when nothing matches
    /// it returns 0, the same as a match on the first entry.
    /// </summary>
    public int GetKnightObjectIndex(EKnightType aKnightType)
    {
        for (int index = 0; index < m_KnightPool.Count; index++)
        {
            if (this.m_KnightPool[index].name.Contains(aKnightType.ToString()))
            {
                return index;
            }
        }
        return 0;
    }

    public void SelectPreviousKnight()
    {
        if (this.m_CurrentKnight != null)
        {
            // Change curr index
            this.m_CurrentKnightIndex--;
            // Wraps backward: index 0 becomes Count - 1, for example 2 with 3 pooled knights.
            if (this.m_CurrentKnightIndex < 0)
            {
                this.m_CurrentKnightIndex = this.m_KnightPool.Count - 1;
            }
            this.SelectKnight();
        }
    }

    #region Helper
    private ReadOnlyCollection<EKnightType> GetcharacterList()
    {

        // The mode flag chooses the list; every lookup of the current type goes through this
        // method.
        return this.m_IsMechUpgrade ? ProgressionManager.Instance.GetUnlockedMechList() : ProgressionManager.Instance.GetUnlockedKnightList();
    }
    #endregion
}
