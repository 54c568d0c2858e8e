/*
 * Decides and spawns combat and map rewards: memory-bit pickups, blueprint tokens, challenge bits
 * and studs. It also tracks which chest rarity comes next. Loot data assets are resolved from
 * their RData references in Initialize, and ResetBlueprints must then be called for each mission
 * so blueprint drops can read the mission's battle type. A chest reward flows from
 * SpawnBattleZoneChestRewards into two paths: memory-bit spawning, which splits an amount across
 * bit denominations and releases them one per frame from a coroutine, and blueprint selection,
 * which picks a loot table by mission kind and rarity, filters it against the player's progression
 * and rolls a weighted entry. Shared per-combat state includes the vehicle-blueprint flag, the
 * spawned and won blueprint lists and the rarity cycle index, and a delayed vacuum pass widens the
 * pickup distance of nearby lootable objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelmeZa;

/// <summary>
/// Exists once through MonoSingleton; several methods reach their own data through
/// LootManager.Instance, which reads this same instance's fields.
/// </summary>
public class LootManager : MonoSingleton<LootManager>
{
    /// <summary>
    /// References to data assets; only each one's target is used, cast to the expected type in
    /// Initialize or, for the five knight-specific tables, on demand in SetBlueprintLootTable. A
    /// cast to the wrong type leaves the matching field null.
    /// </summary>
    public RData m_LootTableStudRData;
    public RData m_MemoryBitLootRData;
    public RData m_BluePrintLootDataRData;
    public RData m_BronzeBlueprintLootKnightMissionsRData;
    public RData m_SilverBlueprintLootKnightMissionsRData;
    public RData m_GoldBlueprintLootKnightMissionsRData;
    public RData m_BronzeBlueprintLootMechMissionsRData;
    public RData m_SilverBlueprintLootMechMissionsRData;
    public RData m_GoldBlueprintLootMechMissionsRData;
    public RData m_BlueprintCarrierLootTableRData;
    public RData m_IcePatchLootRData;
    public RData m_ChestRarityDropTableRData;
    public RData m_ClaySpecificLootTableRData;
    public RData m_MacySpecificLootTableRData;
    public RData m_AaronSpecificLootTableRData;
    public RData m_LanceSpecificLootTableRData;
    public RData m_AxlSpecificLootTableRData;

    /// <summary>
    /// Probability from 0 to 1 that a bronze chest adds one extra bronze blueprint; it is compared
    /// with a uniform roll, so 0.25 procs on about a quarter of bronze chests.
    /// </summary>
    [Range(0.0f,1.0f)]
    public float m_BronzeBlueprintBonusChance;

    //REWARD TABLES//
    public BlueprintReward[] m_KnightBlueprintRewardTable;

    public BlueprintReward[] m_MechBlueprintRewardTable;

    //DELAYS//
    public float m_DelayFightWon = 5f;          // The delay after won, before to make movement
    /// <summary>
    /// Vacuum enforces this: a larger value is overwritten with m_DelayFightWon minus one second,
    /// so 6 against 5 becomes 4, and the change stays in the field for later runs.
    /// </summary>
    public float m_DelayAspiration = 4f;        // The delay before to make the aspiration after won. It need to be lower than m_DelayFightWon

    //RANGES//
    public float m_AspirationRange = 30f;

    // Maximum number of memory bits spawned at once while on the world map
    public int m_WorldMapMemoryBitLimit = 14;

    //DATAS//
    private LootTableStud m_LootTableStud;
    private MemoryBitLootData m_MemoryBitLootData;
    private BlueprintLootData m_BlueprintLootData;
    /// <summary>
    /// Rarity-specific blueprint tables chosen by SetBlueprintLootTable: EASY, REGULAR, HARD, BOSS,
    /// DAILY and BOSS_GAUNTLET battles use the KnightMissions set, and every other battle type uses
    /// the MechMissions set.
    /// </summary>
    private LootTable m_BronzeBlueprintLootTableKnightMissions;
    private LootTable m_SilverBlueprintLootTableKnightMissions;
    private LootTable m_GoldBlueprintLootTableKnightMissions;
    private LootTable m_BronzeBlueprintLootTableMechMissions;
    private LootTable m_SilverBlueprintLootTableMechMissions;
    private LootTable m_GoldBlueprintLootTableMechMissions;
    private LootTable m_BlueprintCarrierLootTable;
    /// <summary>
    /// Initialize leaves these null; each one is filled from its RData when SetBlueprintLootTable
    /// meets a mission whose knight-specific battle names that knight.
    /// </summary>
    private LootTable m_ClaySpecificLootTable;
    private LootTable m_MacySpecificLootTable;
    private LootTable m_AaronSpecificLootTable;
    private LootTable m_LanceSpecificLootTable;
    private LootTable m_AxlSpecificLootTable;
    private IcePatchLootData m_IcePatchLootData;
    /// <summary>
    /// Supplies the rarity cycle that m_CurrentChestRarityIndex walks, and the per-rarity blueprint
    /// counts that GetChestReward returns for a chest.
    /// </summary>
    private ChestRarityDropTable m_ChestRarityDropTable;

    // Actual chest to use (choosen from ChestRarityDropTable)
    private BlueprintChestReward m_BlueprintChestReward;

    //LOOT TABLE//
    private LootTable m_LootTable;

    //LOOT CACHES//
    private List<Blueprint> m_WonBlueprints;
    /// <summary>
    /// Every blueprint given a token by SpawnBlueprint during the current mission; it is cleared
    /// together with the won list in ResetBlueprints.
    /// </summary>
    private List<Blueprint> m_SpawnedBlueprints;

    //COMBAT DATA//
    private MissionData m_MissionData;

    private float m_XPGainedModifier = 1.0f;
    /// <summary>
    /// Multiplier on memory bits in SpawnMemoryBit and SpawnMegaMemoryBit; the product is truncated
    /// to int, so small amounts can round down to zero.
    /// </summary>
    private float m_MemoryBitGainedModifier = 1.0f;

    //LIMIT BLUEPRINT DROPS TO 1 OF EACH COMBAT//
    private bool m_DroppedVehicleBlueprint;

    /// <summary>
    /// Position in m_ChestRarityDropTable.m_rarityCycle. It is public and hidden from the
    /// inspector, so it can be written from outside, and every reader indexes the cycle with it
    /// directly, so a written value must stay below the cycle's length.
    /// </summary>
    [HideInInspector] public int m_CurrentChestRarityIndex = 0;

    /// <summary>
    /// Handle to the pending Vacuum run, kept so the next VacuumLootableObject call can stop it
    /// before starting another.
    /// </summary>
    private Coroutine m_AspirationCoroutine;
    /// <summary>
    /// Seconds subtracted from m_DelayFightWon when m_DelayAspiration has to be pulled below it.
    /// </summary>
    private const float SECURITY_TIME_ASPIRATION_CHECK = 1.0f;

    /// <summary>
    /// The singleton hook does no setup; data resolution lives in Initialize.
    /// </summary>
    protected override void Init()
    {

    }

    /// <summary>
    /// Resolves the shared data assets and creates the blueprint lists. It must run before
    /// ResetBlueprints, which clears these lists, and before any spawn or table method, because
    /// they use the resolved data without null checks.
    /// </summary>
    public void Initialize()
    {
        m_MemoryBitLootData = m_MemoryBitLootRData.target as MemoryBitLootData;
        m_BlueprintLootData = m_BluePrintLootDataRData.target as BlueprintLootData;
        m_LootTableStud = m_LootTableStudRData.target as LootTableStud;
        m_BronzeBlueprintLootTableKnightMissions = m_BronzeBlueprintLootKnightMissionsRData.target as LootTable;
        m_SilverBlueprintLootTableKnightMissions = m_SilverBlueprintLootKnightMissionsRData.target as LootTable;
        m_GoldBlueprintLootTableKnightMissions = m_GoldBlueprintLootKnightMissionsRData.target as LootTable;
        m_BronzeBlueprintLootTableMechMissions = m_BronzeBlueprintLootMechMissionsRData.target as LootTable;
        m_SilverBlueprintLootTableMechMissions = m_SilverBlueprintLootMechMissionsRData.target as LootTable;
        m_GoldBlueprintLootTableMechMissions = m_GoldBlueprintLootMechMissionsRData.target as LootTable;
        m_BlueprintCarrierLootTable = m_BlueprintCarrierLootTableRData.target as LootTable;
        m_IcePatchLootData = m_IcePatchLootRData.target as IcePatchLootData;
        m_ChestRarityDropTable = m_ChestRarityDropTableRData.target as ChestRarityDropTable;

        m_WonBlueprints = new List<Blueprint>();
        m_SpawnedBlueprints = new List<Blueprint>();
    }

    #region Spawn Chickens

    /// <summary>
    /// Spawns CountOfChickenDropByCombat pickups from the EFX.POULET effect, each initialized with
    /// an equal share of PercentRegainByChicken; for example 30 over 3 drops gives 10 each. A share
    /// of zero or less skips spawning entirely.
    /// </summary>
    void SpawnChicken(Vector3 aPosition)
    {
        float addedLife = EnemySpawnManager.Instance.PercentRegainByChicken / EnemySpawnManager.Instance.CountOfChickenDropByCombat;
        
        if(addedLife <= 0)
            return;

        for (int i = 0; i < EnemySpawnManager.Instance.CountOfChickenDropByCombat; i++)
        {
            GameObject chiken =
                FXManager.Instance.PlayFX(EFX.POULET, transform.position, Vector3.forward, 0f, FXManager.COMBAT_GENERIC_POOL_GROUP_NAME)
                                  .gameObject;

            chiken.GetComponent<Poulet>().Init(addedLife, FXManager.COMBAT_GENERIC_POOL_GROUP_NAME, aPosition, true);
        }
    }

    #endregion

    #region Memory Bit Loot

    /// <summary>
    /// Converts a memory-bit amount into counts per denomination and hands them to
    /// MemoryBitDelayedSpawn. In TryPower and TryPowerMech scenes nothing spawns unless
    /// aSpawnInTryPowerScene is set. On that early return, and when the scaled amount is zero,
    /// aOnMemoryBitSpawnDone is never called.
    /// </summary>
    public void SpawnMemoryBit(int aAmount, Vector3 aPos, Action aOnMemoryBitSpawnDone, bool aExplode = false, bool aSpawnInTryPowerScene = false, bool aIsOptimized = false, string aPoolGroup = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME)
    {
        if (UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPower ||
            UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPowerMech)
        {
            if (!aSpawnInTryPowerScene)
            {
                return;
            }
        }

        int memorybitsNumberLeftToSpawn = aAmount;

        // Doubling for gauntlet double reward comes before the modifier: 7 doubled to 14 with
        // modifier 1.5 gives 21, while 3 with modifier 0.3 truncates to 0 and the method returns.
        if (CombatManager.Instance.GauntletDoubleReward)
        {
            memorybitsNumberLeftToSpawn *= 2;
        }

        memorybitsNumberLeftToSpawn = (int)(memorybitsNumberLeftToSpawn * MemoryBitGainedModifier);

        if (memorybitsNumberLeftToSpawn == 0)
        {
            return;
        }

        MemoryBitData[] l_MemoryBitData = LootManager.Instance.m_MemoryBitLootData.m_Memorybits;
        int[] l_AmountByColor = new int[l_MemoryBitData.Length];

        // Array.Sort reorders the data asset's own m_Memorybits array in place using the reversed
        // CompareTo. Every later reader sees that order, including SpawnMegaMemoryBit's use of
        // element 0.
        Array.Sort(l_MemoryBitData, (MemoryBitData i1, MemoryBitData i2) => i2.CompareTo(i1));

        // Each denomination takes as many whole bits as fit in what is left. Without aIsOptimized,
        // that count is scaled down by m_PercentageOfDrop so later denominations take more of the
        // rest. With values 10, 5 and 1 in that order and aIsOptimized set, 27 gives counts 2, 1
        // and 2. Any part the last denomination leaves over is not spawned.
        for ( int i = 0; i < l_MemoryBitData.Length; ++i )
        {
            l_AmountByColor[i] = memorybitsNumberLeftToSpawn / l_MemoryBitData[i].m_Value;
            if(!aIsOptimized)
            {
                l_AmountByColor[i] = ( int )( l_AmountByColor[i] * l_MemoryBitData[i].m_PercentageOfDrop );
            }
            memorybitsNumberLeftToSpawn -= l_AmountByColor[i] * l_MemoryBitData[i].m_Value;
        }

        // The counts array is parallel to the sorted data array, and the coroutine walks both by
        // the same index.
        StartCoroutine(MemoryBitDelayedSpawn(l_AmountByColor, l_MemoryBitData, aPos, aOnMemoryBitSpawnDone, aExplode, aPoolGroup));
    }

    /// <summary>
    /// Spawns a single bit from aMemoryBitData, with its scale set to aMemoryBitScale and a random
    /// colour. Blink time, explosion force, lifetime, loot distance and lootable delay are copied
    /// from the first entry of m_Memorybits. Its m_Value is doubled for gauntlet double reward,
    /// scaled by MemoryBitGainedModifier, and the bit is then spawned as a one-element batch.
    /// </summary>
    public void SpawnMegaMemoryBit(Vector3 aPos, float aMemoryBitScale, MemoryBitData aMemoryBitData, Action aOnMemoryBitSpawnDone = null, bool aExplode = false, bool aSpawnInTryPowerScene = false, bool aIsOptimized = false, string aPoolGroup = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME)
    {
        if (UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPower ||
            UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPowerMech)
        {
            if (!aSpawnInTryPowerScene)
            {
                return;
            }
        }

        // Random.Range with int bounds excludes the maximum, so indexes 0 to 5 reach all six
        // colours.
        Color[] colorArray = { Color.blue, Color.cyan, Color.red, Color.green, Color.grey, Color.magenta };
        MemoryBitData megaMemoryBitData = aMemoryBitData;
        megaMemoryBitData.m_Scale = aMemoryBitScale;
        megaMemoryBitData.m_Color = colorArray[UnityEngine.Random.Range(0, 6)];
        megaMemoryBitData.m_BlinkTime = LootManager.Instance.m_MemoryBitLootData.m_Memorybits[0].m_BlinkTime;
        megaMemoryBitData.m_ExplosionForce = LootManager.Instance.m_MemoryBitLootData.m_Memorybits[0].m_ExplosionForce;
        megaMemoryBitData.m_LifeTime = LootManager.Instance.m_MemoryBitLootData.m_Memorybits[0].m_LifeTime;
        megaMemoryBitData.m_LootDistance = LootManager.Instance.m_MemoryBitLootData.m_Memorybits[0].m_LootDistance;
        megaMemoryBitData.m_TimeBeforeLootable = LootManager.Instance.m_MemoryBitLootData.m_Memorybits[0].m_TimeBeforeLootable;

        if (CombatManager.Instance.GauntletDoubleReward)
        {
            megaMemoryBitData.m_Value *= 2;
        }

        megaMemoryBitData.m_Value = (int)(megaMemoryBitData.m_Value * MemoryBitGainedModifier);
        MemoryBitData[] infinittBitData = { megaMemoryBitData };
        int[] amountByColor = { 1 };
        StartCoroutine(MemoryBitDelayedSpawn(amountByColor, infinittBitData, aPos, aOnMemoryBitSpawnDone, aExplode, aPoolGroup));
    }

    /// <summary>
    /// Spawns bits one per frame, waiting for end of frame before each one, starting at the last
    /// denomination index and working down to 0. On the world map a running count stops both loops
    /// once it passes m_WorldMapMemoryBitLimit; elsewhere every requested bit spawns. The
    /// completion callback runs after the loops end, including after an early stop, but not if the
    /// coroutine is stopped first.
    /// </summary>
    public IEnumerator MemoryBitDelayedSpawn(int[] aAmountByColor, MemoryBitData[] aMemoryBitData, Vector3 aPosition, Action aOnMemoryBitSpawnDone, bool aExplode, string aPoolGroup = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME)
    {
        int worldMapMemoryBitSpawnLimiter = 0;

        for (int j = aAmountByColor.Length - 1; j > -1; --j)
        {
            for (int i = 0; i < aAmountByColor[j]; ++i)
            {
                yield return new WaitForEndOfFrame();

                PlayingFX newLoot = FXManager.Instance.PlayFX(EFX.MEMORY_BIT, 0.0f, aPoolGroup);

                newLoot.GetComponent<MemoryBit>().Init(aMemoryBitData[j], aPosition, aExplode);

                if (WorldMapManager.IsInstantiated)
                {
                    ++worldMapMemoryBitSpawnLimiter;
                    if (worldMapMemoryBitSpawnLimiter > m_WorldMapMemoryBitLimit)
                    {
                        break;
                    }
                }
            }

            // The inner break only leaves the current denomination; this check ends the outer loop
            // as well.
            if (WorldMapManager.IsInstantiated && worldMapMemoryBitSpawnLimiter > m_WorldMapMemoryBitLimit)
            {
                break;
            }
        }

        if (aOnMemoryBitSpawnDone != null)
            aOnMemoryBitSpawnDone();
    }

    /// <summary>
    /// A boss takes precedence over an elite. Other enemies roll Random.value against m_DropChance
    /// and, on a hit, draw an amount from m_MinDrop to m_MaxDrop inclusive, since the integer Range
    /// excludes its upper bound and the +1 restores it. Drops pass aIsOptimized, so the
    /// drop-percentage reduction is skipped; they also spawn with no callback and no explosion.
    /// </summary>
    public void SpawnEnemyDropedMemoryBits(LootStats aEnemyLootStats, bool aIsElite, bool aIsBoss, Vector3 aPos, bool aSpawnInTryIt)
    {
        int memoryBitsValue = 0;

        if (aIsBoss)
        {
            memoryBitsValue = m_MemoryBitLootData.GetBossMemoryCount();
        }
        else if (aIsElite)
        {
            memoryBitsValue = m_MemoryBitLootData.GetEliteMemoryCount();
        }
        else
        {
            float chanceToSpawn = UnityEngine.Random.value; //0.0f, 1.0f
            // With m_DropChance 0.2, rolls below 0.2 drop, so about one ordinary enemy in five
            // drops bits.
            if (chanceToSpawn < aEnemyLootStats.m_DropChance)
            {
                memoryBitsValue = UnityEngine.Random.Range(aEnemyLootStats.m_MinDrop, aEnemyLootStats.m_MaxDrop + 1);
            }
        }

        if (memoryBitsValue > 0)
        {
            SpawnMemoryBit(memoryBitsValue, aPos, null, false, aSpawnInTryIt, true);
        }
    }

    #endregion

    #region Add Memory Bits To Wallet / In Combat
    /// <summary>
    /// Credits the wallet directly without spawning anything and returns the same amount to the
    /// caller.
    /// </summary>
    public int AddMemoryBitsToWallet(int aMemoryBits, EEconomyEventLocation aLocation)
    {
        InventoryManager.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, aMemoryBits, aLocation);
        return aMemoryBits;
    }

    /// <summary>
    /// Counts collected bits toward the combat total and the HUD counter. Only the TryPower scene
    /// is excluded; TryPowerMech still counts.
    /// </summary>
    public void AddEarnedMemoryBits(int aValue)
    {
        //Avoid double counting in TryPower, Memorybit number is already clamped in TryPowerManager
        if (UnityScreenManagerGame.Instance.CurrentLevel == EScene.TryPower)
        {
            return;//scene TryPower, nothing to do here
        }

        CombatManager.Instance.AddEarnedMemoryBits(aValue);

        // If the screen lookup yields nothing of type CombatHUD, only the CombatManager total is
        // updated.
        CombatHUD lCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD;

        if (lCombatHUD != null)
        {
            lCombatHUD.CurrencyCounter.AddLoot(aValue);
        }

    }
    #endregion;

    #region Spawn Ice

    public bool SpawnIcePatch(Vector3 aPosition, bool aCanSpawnIce)
    {
        return false;
    }

    public IcePatch SpawnIcePatch(Vector3 aPosition, bool a_IsCorrectY, bool a_IsInCombat)
    {
        return null;
    }
    #endregion

    #region Spawn Golden Sheep Memory Bits

    /// <summary>
    /// Draws the golden-sheep amount from the data and caps it at aMemoryBitCap, so 40 with a cap
    /// of 25 spawns 25. The bits explode outward, use the map pool group, and never spawn in
    /// TryPower scenes because aSpawnInTryPowerScene is passed as false.
    /// </summary>
    public void SpawnGoldenSheepRewards(int aMemoryBitCap, Vector3 aPos, Action aOnMemoryBitSpawnDone = null)
    {
        int lMemoryBit = m_MemoryBitLootData.GetGoldenSheepMemoryCount();
        lMemoryBit = Math.Min(lMemoryBit, aMemoryBitCap);

        //Spawn Memory Bits
        LootManager.Instance.SpawnMemoryBit(lMemoryBit, aPos, aOnMemoryBitSpawnDone, true, false, false, FXManager.MAP_POOL_GROUP_NAME);
    }

    #endregion

    #region Spawn Chest Memory Bits

    /// <summary>
    /// Spawns a chest's contents. While fights remain, it adds health pickups unless the
    /// no-health-item challenge is active, then continues with the rest. Once all fights are done,
    /// it clears the one-vehicle-per-combat flag; at onboarding step WinMission_2_2 it gives two
    /// fixed silver blueprints and returns before any challenge bit, stud, memory bit or normal
    /// blueprint. Otherwise it adds a challenge bit for a completed challenge, Lavaland studs,
    /// chest memory bits and blueprints according to the chest reward's counts.
    /// </summary>
    public void SpawnBattleZoneChestRewards(Vector3 aPos, bool aCanSpawnIce, Action aOnMemoryBitSpawnDone, ERarity aRarity)
    {
        if (EnemySpawnManager.Instance.AreAllFightDone() == false)
        {
            if(ChallengeManager.Instance.CurrentChallengeId != EChallenge.NO_HEALTH_ITEM)
            {
                SpawnChicken(aPos);
            }
        }
        else
        {
            m_DroppedVehicleBlueprint = false;
            if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_2)
            {
                GiveSpecificBlueprintsForOnboarding(aPos);
                return;
            }
        }

        // For a completed challenge, its rarity is set on ChallengeManager before
        // SpawnChallengeBit reads that rarity back to choose the effect.
        if (ChallengeManager.Instance.CurrentChallengeId != EChallenge.NONE)
        {
            if (ChallengeManager.Instance.IsChallengeDoneInCurrentMission())
            {
                ChallengeManager.Instance.SetCurrentChallengeRarety();
                SpawnChallengeBit(ChallengeManager.Instance.m_ChallengeBitData, aPos, true);
            }
        }

        MissionData l_CurrentMissionData = CombatManager.Instance.MissionData;

        //Spawn Studs if necessary
        if (l_CurrentMissionData.m_MissionZone == EZone.Lavaland
            && l_CurrentMissionData.m_LavalandStudReward != EChallengeRarity.COMMON
            && l_CurrentMissionData.m_LavalandStudReward != EChallengeRarity.COUNT)
        {
            // Reuses the challenge-bit spawn for Lavaland stud rewards other than COMMON or COUNT.
            // The rarity is set first so SpawnChallengeBit picks the matching effect, and one stud
            // of that rarity is then added to the challenge inventory.
            ChallengeManager.Instance.SetCurrentChallengeRarety(l_CurrentMissionData.m_LavalandStudReward);
            SpawnChallengeBit(ChallengeManager.Instance.m_ChallengeBitData, aPos, true);

            //The challenge manager realize the addition of the stud in this canal
            InventoryManager.Challenge.AddStudsWithQuantity(l_CurrentMissionData.m_LavalandStudReward, 1, false);
        }

        

        //Spawn Memory Bits
        int l_MemoryBit = m_MemoryBitLootData.GetCombatChestMemoryCount();
        SpawnMemoryBit(l_MemoryBit, aPos, aOnMemoryBitSpawnDone, SpawnIcePatch(aPos, aCanSpawnIce));

        //Spawn Blueprints
        #region Blueprints

        m_BlueprintChestReward = m_ChestRarityDropTable.GetChestReward(aRarity);

        //There is a chance to get one bonus bronze blueprint in a bronze chest, this chance takes into account global events. Nothing is sure.
        if (aRarity == ERarity.BRONZE)
        {
            // Bronze chests only: a roll at or below m_BronzeBlueprintBonusChance adds one to the
            // bronze count before the counts are read below.
            float l_Value = UnityEngine.Random.Range(0f, 1f);
            //if l_Value less than m_BronzeBlueprintBonusChance proc a new bronze blueprint
            if (l_Value <= m_BronzeBlueprintBonusChance)
            {
                m_BlueprintChestReward.BronzeBlueprintsReward++;
            }
        }
        
        // Bronze spawns one blueprint per counted reward, while silver and gold spawn at most one
        // each, whatever positive count the reward holds. Each call can still spawn nothing if no
        // table entry passes the filters.
        if ( m_BlueprintChestReward.BronzeBlueprintsReward > 0 )
        {
            for ( int i = 0; i < m_BlueprintChestReward.BronzeBlueprintsReward; ++i )
            {
                ChooseAndSpawnBlueprint(aPos, false, EKnightType.None, ERarity.BRONZE);
            }
        }

        if (m_BlueprintChestReward.SilverBlueprintsReward > 0)
        {
            ChooseAndSpawnBlueprint(aPos, false, EKnightType.None, ERarity.SILVER);
        }

        if (m_BlueprintChestReward.GoldBlueprintsReward > 0)
        {
            ChooseAndSpawnBlueprint(aPos, false, EKnightType.None, ERarity.GOLD);
        }

        #endregion
    }

    /// <summary>
    /// Boss gauntlets ignore aRarity. The platinum effect is chosen while boss progression still
    /// holds a chest reward for this mission's index and the gauntlet is unfinished; otherwise the
    /// gold effect is used. Other missions map rarity to a chest effect, and any unlisted rarity
    /// falls back to bronze.
    /// </summary>
    public EFX GetChestFX(MissionData aMissionData, ERarity aRarity)
    {
        if (aMissionData.BattleType == EBattleType.BOSS_GAUNTLET)
        {
            BossProgressionManager lBossProgression = ProgressionManager.Instance.BossProgressionManager;

            var lIsTherePotentialGoldenChest = lBossProgression.HasChestReward(aMissionData.m_IndexInZone);
            var lPlatinumChestFX = EFX.CHEST_MECH_SHOWDOWN_DREAMCOAT_PLATINUM_CHEST;
            var lGoldChestFX = EFX.CHEST_MECH_SHOWDOWN_DREAMCOAT_GOLD_CHEST;

            return lIsTherePotentialGoldenChest && !lBossProgression.IsGauntletFinished() ? lPlatinumChestFX : lGoldChestFX ;
        }


        switch (aRarity)
        {
            case ERarity.BRONZE:
                return EFX.BRONZE_CHEST;
            case ERarity.SILVER:
                return EFX.SILVER_CHEST;
            case ERarity.GOLD:
                return EFX.GOLD_CHEST;
            default:
                return EFX.BRONZE_CHEST;
        }
    }

    #endregion

    #region Touchpoint Memory Bits
    /// <summary>
    /// Draws an amount from the touchpoint Min to Max inclusive, credits the wallet and saves at
    /// once, so the reward is written to the save data immediately.
    /// </summary>
    public int TouchpointVideoMemoryBits()
    {
        int memoryValue = UnityEngine.Random.Range(m_MemoryBitLootData.m_TouchpointDropRate.Min, m_MemoryBitLootData.m_TouchpointDropRate.Max + 1);
        //Save for sure
        AddMemoryBitsToWallet(memoryValue, EEconomyEventLocation.TouchPointVideo);
        SaveManager.Instance.SaveGameData();
        return memoryValue;
    }
    #endregion

    #region Chest functions//
    /// <summary>
    /// This will get the rarity at the current index
    /// </summary>
    public ERarity GetCurrentChestRarity()
    {
        //get current
        ERarity lRarity = m_ChestRarityDropTable.m_rarityCycle[m_CurrentChestRarityIndex];

        return lRarity;
    }

    /// <summary>
    /// Reads any cycle position without changing the stored index; aIndex must be within
    /// m_rarityCycle.
    /// </summary>
    public ERarity GetChestRarityAtSpecificIndex(int aIndex)
    {
        //get current
        ERarity lRarity = m_ChestRarityDropTable.m_rarityCycle[aIndex];
        return lRarity;
    }

    /// <summary>
    /// Returns the rarity at the stored index, then advances it with wraparound; with a four-entry
    /// cycle at index 3, it returns entry 3 and resets the index to 0.
    /// </summary>
    public ERarity GetNextChestRarityAndIncreaseIndex()
    {
        //get current
        ERarity lRarity = m_ChestRarityDropTable.m_rarityCycle[m_CurrentChestRarityIndex];
        
        //Increment for next time
        m_CurrentChestRarityIndex += 1;
        if (m_CurrentChestRarityIndex >= m_ChestRarityDropTable.m_rarityCycle.Length)
        {
            //going to re-loop so zero it out
            m_CurrentChestRarityIndex = 0;

        }
        return lRarity;  // Return the current rarity alreadny get prep for the next trip.
     }

    public int CurrentChestRarityIndex { get { return m_CurrentChestRarityIndex; } }

    #endregion

    #region Add To Combat Pool

    /// <summary>
    /// Runs PoolChestIfNecessary once per rarity, so the chest effects an upcoming chest may need
    /// are already in the combat pool.
    /// </summary>
    public void AddChestsToCombatPool()
    {
        // Relies on the chest rarities BRONZE to GOLD being consecutive.
        for (ERarity lTypeInTable = ERarity.BRONZE; lTypeInTable <= ERarity.GOLD; ++lTypeInTable)
        {
            PoolChestIfNecessary(lTypeInTable);
        }
    }

    /// <summary>
    /// A rarity is pooled when it appears at the current cycle position or either of the next two,
    /// wrapping around; with a five-entry cycle at index 4, positions 4, 0 and 1 are checked. Gold
    /// is also pooled for MECH_FORBIDDEN and BOSS_GAUNTLET battles, whatever the cycle says. One
    /// instance is added per qualifying rarity, and none when GetChestFX yields EFX.NONE.
    /// </summary>
    private void PoolChestIfNecessary(ERarity aRarity)
    {
        MissionData lMissionData = CombatManager.Instance.MissionData;

        int lNextIndex = (CurrentChestRarityIndex + 1) % m_ChestRarityDropTable.m_rarityCycle.Length;
        int lSecNextIndex = (CurrentChestRarityIndex + 2) % m_ChestRarityDropTable.m_rarityCycle.Length;
        bool lIsPossibleRarity =  m_ChestRarityDropTable.m_rarityCycle[CurrentChestRarityIndex] == aRarity 
            || m_ChestRarityDropTable.m_rarityCycle[lNextIndex] == aRarity
            || m_ChestRarityDropTable.m_rarityCycle[lSecNextIndex] == aRarity;


        EFX lChestFX = LootManager.Instance.GetChestFX(lMissionData, aRarity);
        bool lIsGoldVariantDreamcoat = aRarity == ERarity.GOLD &&
                                       (lMissionData.BattleType == EBattleType.MECH_FORBIDDEN || lMissionData.BattleType == EBattleType.BOSS_GAUNTLET);

        if(lChestFX != EFX.NONE && (lIsPossibleRarity || lIsGoldVariantDreamcoat))
        {
            FXManager.Instance.AddGenericCombatPool(lChestFX, 1);
        }
    }

    #endregion


    #region Spawn Blueprint Loot

    /// <summary>
    /// Builds a list of eligible entries from aLootTable and picks one by weight. An entry is kept
    /// only when its data is present, its knight is unlocked, its rarity equals aRarity and its
    /// stack is not full; before onboarding reaches UpgradeLvl01, it must also belong to Clay. With
    /// isFromCarrier set, only entries for aKnight count. A null table or an empty eligible list
    /// returns null.
    /// </summary>
    public Blueprint GetBlueprintReward(LootTable aLootTable, EBattleType aBattleType, bool aAddBlueprintToInventory = true, bool isFromCarrier = false, EKnightType aKnight = EKnightType.None, ERarity aRarity = ERarity.NONE)
    {
        if (aLootTable == null)
        {
            return null;
        }

        List<LootTableEntry> l_Loots = new List<LootTableEntry>();
        int l_TotalDropRate = 0;

        //Create Temp LootTable
        for (int i = 0; i < aLootTable.Table.Length; i++)
        {          
            // Check if the Data is correct
            if (RData.IsNullOrEmpty(aLootTable.Table[i].m_LootInfoData) )
            {
                continue;
            }
                      
            // Check if the Knight is unlocked
            Blueprint blueprint = aLootTable.Table[i].m_LootInfoData.target as Blueprint;
            if (!ProgressionManager.Instance.IsKnightTypeUnlocked(blueprint.m_Knight))
            {
                continue;
            }
            
            // Check if we're past knight selection, and equip quest. To block all other knight drops from spoiling the equip onboarding loops.
            if (blueprint.m_Knight != EKnightType.Clay && OnboardingManager.Instance.CurrentOnboardingStep < EOnboardingStep.UpgradeLvl01)
            {
                continue;
            }
            
            //Check if the blueprint has the requested rarity
            if (blueprint.m_Rarity != aRarity)
            {
                continue;
            }

            // Equipment must also be below max level and not yet built for that knight and slot.
            if (blueprint.m_BlueprintType == EBlueprintType.Equipment)
            {
                //Check if the blueprint is valid
                if (!InventoryManager.Instance.IsBlueprintStackFull(blueprint)
                    && IsValidEquipmentRewardBlueprint(blueprint))
                {
                    EBlueprintEquipmentSlotType slotType = (blueprint as EquipmentBlueprint).m_SlotType;

                    if (!ProgressionManager.Instance.IsEquipmentBuilt(blueprint.m_Knight, slotType))
                    {
                        //If the Boss drops a Reward blueprint for HIS OWN KNIGHT
                        if (isFromCarrier)
                        {
                            if (blueprint.m_Knight == aKnight)
                            {
                                //Valid for BOSS FIGHT                           
                                l_TotalDropRate += aLootTable.Table[i].m_DropChance;
                                l_Loots.Add(aLootTable.Table[i]);
                            }
                        }
                        else
                        {
                            //Valid for all other Fights
                            l_TotalDropRate += aLootTable.Table[i].m_DropChance;
                            l_Loots.Add(aLootTable.Table[i]);
                        }
                    }
                }
            }

            // Vehicles need a part not yet built for the knight and no vehicle dropped yet this
            // combat. A blueprint whose type is neither equipment nor vehicle is never added.
            if (blueprint.m_BlueprintType == EBlueprintType.Vehicle)
            {
                //Check if the blueprint is valid
                if (!InventoryManager.Instance.IsBlueprintStackFull(blueprint) && IsValidVehicleRewardBlueprint(blueprint) && !m_DroppedVehicleBlueprint)
                {
                    //If the Boss drops a Reward blueprint for HIS OWN KNIGHT
                    if (isFromCarrier)
                    {
                        if (blueprint.m_Knight == aKnight)
                        {
                            //Valid for BOSS FIGHT                           
                            l_TotalDropRate += aLootTable.Table[i].m_DropChance;
                            l_Loots.Add(aLootTable.Table[i]);
                        }
                    }
                    else
                    {
                        //Valid for all other Fights
                        l_TotalDropRate += aLootTable.Table[i].m_DropChance;
                        l_Loots.Add(aLootTable.Table[i]);
                    }
                }
            }
        }

        if (l_Loots.Count == 0)
        {
            return null;
        }

        // The integer roll covers 0 to the total inclusive and picks the first entry whose running
        // sum reaches it. With chances 10 and 30, rolls 0 to 10 (11 values) take the first entry
        // and 11 to 40 (30 values) take the second.
        int l_LuckyShot = UnityEngine.Random.Range(0, l_TotalDropRate + 1);
        int l_Threshold = 0;

        #region Determine the loot

        Blueprint l_Blueprint = null;

        for (int i = 0; i < l_Loots.Count; i++)
        {
            l_Threshold += l_Loots[i].m_DropChance;

            if (l_LuckyShot <= l_Threshold)
            {
                l_Blueprint = l_Loots[i].m_LootInfoData.target as Blueprint;
                // Both calls in this class pass false, so the chosen blueprint is only returned
                // and not credited here.
                if (aAddBlueprintToInventory)
                {
                    AddBlueprintToInventory(l_Blueprint);
                }
                return l_Blueprint;
            }
        }

        // Finally let's grab a random bowie to pop
        l_Blueprint = l_Loots[UnityEngine.Random.Range(0, l_Loots.Count)].m_LootInfoData.target as Blueprint;
        if (aAddBlueprintToInventory)
        {
            AddBlueprintToInventory(l_Blueprint);
        }
        return l_Blueprint;

        #endregion
    }

    /// <summary>
    /// Onboarding reward: two silver tokens for the first entry of the silver mech-mission table,
    /// spawned without adding them to the inventory.
    /// </summary>
    private void GiveSpecificBlueprintsForOnboarding(Vector3 aPosition)
    {
        Blueprint l_Blueprint = m_SilverBlueprintLootTableMechMissions[0].m_LootInfoData.target as Blueprint;
        for (int i = 0; i < 2; i++)
            SpawnBlueprint(aPosition, l_Blueprint, false, ERarity.SILVER);
    }

    /// <summary>
    /// Credits aNumber copies of that same first silver mech-mission entry straight to the
    /// inventory, tagged as a tutorial step, without spawning tokens; a count of zero or less adds
    /// nothing.
    /// </summary>
    public void GiveMissingBlueprintsForOnboarding(int aNumber)
    {
        Blueprint l_Blueprint = m_SilverBlueprintLootTableMechMissions[0].m_LootInfoData.target as Blueprint;
        for (int i = 0; i < aNumber; i++)
            AddBlueprintToInventory(l_Blueprint, EEconomyEventLocation.TutorialStep);
    }

    /// <summary>
    /// ARENA is not a knight mission type, so the mech-mission table for the rarity is chosen
    /// unless the current mission is knight-specific. The result is returned without being added to
    /// the inventory, and m_LootTable is overwritten.
    /// </summary>
    public Blueprint GetRandomBlueprintArena(ERarity aRarity)
    {
        m_LootTable = SetBlueprintLootTable(false, EBattleType.ARENA, aRarity);

        //Get a bowie from a battle at random
        return GetBlueprintReward(m_LootTable, EBattleType.ARENA, false, false, EKnightType.None, aRarity);
    }

    /// <summary>
    /// Drops a rare blueprint based on active loot tables. Only one blueprint spawns at a time.
    /// </summary>
    public void ChooseAndSpawnBlueprint(Vector3 aPosition, bool isFromCarrier = false, EKnightType aKnight = EKnightType.None, ERarity aRarity = ERarity.NONE)
    {
        // Needs m_MissionData set by ResetBlueprints, since its battle type is read without a null
        // check. It picks a table, rolls a blueprint without crediting it and, if one is found,
        // spawns its token.
        Blueprint l_Blueprint;

        m_LootTable = SetBlueprintLootTable(isFromCarrier, m_MissionData.BattleType, aRarity);

        //Spawn a bowie from a battle at random
        l_Blueprint = GetBlueprintReward(m_LootTable, m_MissionData.BattleType, false, isFromCarrier, aKnight, aRarity);

        if (l_Blueprint == null)
        {
            return;
        }
        //Block vehicle drops to only 1 per combat.
        if (l_Blueprint.m_BlueprintType == EBlueprintType.Vehicle)
        {
            // With this flag set, GetBlueprintReward skips every vehicle entry until
            // SpawnBattleZoneChestRewards clears it once all fights are done.
            m_DroppedVehicleBlueprint = true;
        }

        SpawnBlueprint(aPosition, l_Blueprint, isFromCarrier, aRarity);
    }

    /// <summary>
    /// Chooses the token effect by rarity, using bronze for any other value, initializes the token
    /// with the position, blueprint and rarity, and records the blueprint as spawned.
    /// </summary>
    public void SpawnBlueprint(Vector3 aPosition, Blueprint aBlueprint, bool isFromCarrier = false, ERarity aRarity = ERarity.NONE)
    {
        PlayingFX Token;
        switch (aRarity) {
            case ERarity.BRONZE:
                Token = FXManager.Instance.PlayFX(EFX.BLUEPRINT_TOKEN_BRONZE, 0.0f, FXManager.COMBAT_GENERIC_POOL_GROUP_NAME);
                break;
            case ERarity.SILVER:
                Token = FXManager.Instance.PlayFX(EFX.BLUEPRINT_TOKEN_SILVER, 0.0f, FXManager.COMBAT_GENERIC_POOL_GROUP_NAME);
                break;
            case ERarity.GOLD:
                Token = FXManager.Instance.PlayFX(EFX.BLUEPRINT_TOKEN_GOLD, 0.0f, FXManager.COMBAT_GENERIC_POOL_GROUP_NAME);
                break;
           default:
                Token = FXManager.Instance.PlayFX(EFX.BLUEPRINT_TOKEN_BRONZE, 0.0f, FXManager.COMBAT_GENERIC_POOL_GROUP_NAME);
                break;
        }

        Token.GetComponentInChildren<BlueprintToken>().Init(aPosition, aBlueprint, aRarity);
        m_SpawnedBlueprints.Add(aBlueprint);
    }

    /// <summary>
    /// Keeps the won list ordered by rarity, highest enum value first, by re-sorting after every
    /// add; List.Sort is not stable, so equal rarities may change order.
    /// </summary>
    public void AddEarnedBlueprintToList(Blueprint aBlueprint)
    {
        m_WonBlueprints.Add(aBlueprint);
        m_WonBlueprints.Sort((Blueprint p1, Blueprint p2) => p2.m_Rarity.CompareTo(p1.m_Rarity));
    }

    /// <summary>
    /// Starts a mission: stores its data for blueprint table choice and empties both blueprint
    /// lists. The vehicle-drop flag is left as it is.
    /// </summary>
    public void ResetBlueprints(MissionData aMissionData)
    {
        m_MissionData = aMissionData;
        m_SpawnedBlueprints.Clear();
        m_WonBlueprints.Clear();
    }

    /// <summary>
    /// Knight-specific missions take precedence. When m_KnightSpecificBattle is below
    /// EKnightType.None, that knight's table is resolved from its RData and returned whatever the
    /// rarity; any other value below None gets the bronze knight-mission table. Otherwise, knight
    /// mission types get the knight-mission table for aRarity and all other types the mech-mission
    /// one. Rarities other than BRONZE, SILVER or GOLD yield null, which GetBlueprintReward turns
    /// into no blueprint.
    /// </summary>
    private LootTable SetBlueprintLootTable(bool aIsFromCarrier, EBattleType aBattleType, ERarity aRarity)
    {
        LootTable l_LootTable;
        LootTable l_SpecificKnightMissionLootTable;

        //if kniht specific battle
        //there are bowies for those missions.  We know there is no mech battles with this as it is not an option
        if (m_MissionData != null && m_MissionData.m_KnightSpecificBattle < EKnightType.None)
        {
            switch (m_MissionData.m_KnightSpecificBattle)
            {
                case EKnightType.Clay:
                    m_ClaySpecificLootTable = m_ClaySpecificLootTableRData.target as LootTable;
                    l_SpecificKnightMissionLootTable = m_ClaySpecificLootTable;
                    break;
                case EKnightType.Macy:
                    m_MacySpecificLootTable = m_MacySpecificLootTableRData.target as LootTable;
                    l_SpecificKnightMissionLootTable = m_MacySpecificLootTable;
                    break;
                case EKnightType.Aaron:
                    m_AaronSpecificLootTable = m_AaronSpecificLootTableRData.target as LootTable;
                    l_SpecificKnightMissionLootTable = m_AaronSpecificLootTable;
                    break;
                case EKnightType.Lance:
                    m_LanceSpecificLootTable = m_LanceSpecificLootTableRData.target as LootTable;
                    l_SpecificKnightMissionLootTable = m_LanceSpecificLootTable;
                    break;
                case EKnightType.Axl:
                    m_AxlSpecificLootTable = m_AxlSpecificLootTableRData.target as LootTable;
                    l_SpecificKnightMissionLootTable = m_AxlSpecificLootTable;
                    break;
                default:
                    l_SpecificKnightMissionLootTable = m_BronzeBlueprintLootTableKnightMissions;
                    break;
            }
            return l_SpecificKnightMissionLootTable;
        }
        
        bool lIsKnightMission = aBattleType == EBattleType.EASY || aBattleType == EBattleType.REGULAR || aBattleType == EBattleType.HARD || aBattleType == EBattleType.BOSS
            || aBattleType == EBattleType.DAILY || aBattleType == EBattleType.BOSS_GAUNTLET;
        

        l_LootTable = null;

        switch (aRarity) {
            case ERarity.BRONZE:
                if (lIsKnightMission)
                {
                    l_LootTable = m_BronzeBlueprintLootTableKnightMissions;
                }
                else
                {
                    l_LootTable = m_BronzeBlueprintLootTableMechMissions;
                }
                break;
            case ERarity.SILVER:
                if (lIsKnightMission)
                {
                    l_LootTable = m_SilverBlueprintLootTableKnightMissions;                    
                }
                else
                {
                    l_LootTable = m_SilverBlueprintLootTableMechMissions;                    
                }
                break;
            case ERarity.GOLD:
                if (lIsKnightMission)
                {
                    l_LootTable = m_GoldBlueprintLootTableKnightMissions;                    
                }
                else
                {
                    l_LootTable = m_GoldBlueprintLootTableMechMissions;                    
                }
                break;
            default:
                break;
        }
        return l_LootTable;
    }

    /// <summary>
    /// True only for an EquipmentBlueprint whose knight's slot is not at max level; any other
    /// blueprint type returns false.
    /// </summary>
    public bool IsValidEquipmentRewardBlueprint(Blueprint aBlueprint)
    {
        bool lIsValidEquipmentRewardBlueprint = false;

        KnightEquipmentProgressionManager lEquipmentProgression = ProgressionManager.Instance.EquipmentProgression;
        EKnightType l_KnightType = aBlueprint.m_Knight;

        //if the page blueprint is a part of the knights equipment progression
        if (aBlueprint is EquipmentBlueprint)
        {
            lIsValidEquipmentRewardBlueprint = !lEquipmentProgression.IsEquipmentAtMaxLevel(l_KnightType, (aBlueprint as EquipmentBlueprint).m_SlotType);
        }

        return lIsValidEquipmentRewardBlueprint;
    }

    /// <summary>
    /// True only for a VehicleBlueprint whose part is not yet built for its knight; any other type
    /// returns false.
    /// </summary>
    public bool IsValidVehicleRewardBlueprint(Blueprint aBlueprint)
    {
        bool lIsValidVehicleRewardBlueprint = false;
        GarageProgressionManager lVehicleProgression = ProgressionManager.Instance.GarageProgression;
        EKnightType l_KnightType = aBlueprint.m_Knight;

        //if the page blueprint is a part of the knights garage progression
        if (aBlueprint is VehicleBlueprint)
        {
            //Is that vehicle part not built yet for the knight
            lIsValidVehicleRewardBlueprint = !lVehicleProgression.IsVehiclePartBuildedForKnight((aBlueprint as VehicleBlueprint).m_VehiclePartType, l_KnightType);
        }

        return lIsValidVehicleRewardBlueprint;
    }

    /// <summary>
    /// The default location tags the credit as end-of-battle loot; the onboarding path passes
    /// TutorialStep instead.
    /// </summary>
    public void AddBlueprintToInventory(Blueprint aBlueprint, EEconomyEventLocation aEconomyEventLocation = EEconomyEventLocation.EndBattleMissionLootTable)
    {
        InventoryManager.Instance.AddBlueprintToInventory(aBlueprint, aEconomyEventLocation);
    }

    public ChestRarityDropTable ChestRarityDropTable { get { return m_ChestRarityDropTable; } }

    #endregion

    #region Spawn Challenge Bit Loot
    /// <summary>
    /// Drops a rare challenge level bit based on the active gauntlet challenge and its rarity.
    /// </summary>
    public void SpawnChallengeBit(ChallengeBitData aChallengeBitData, Vector3 aPos, bool aExplode = false)
    {
        //get the rarity from the task
        EChallengeRarity lRarity = ChallengeManager.Instance.GetCurrentChallengeRarity();

        // Only GOLD, SILVER, BRONZE and COMMON map to an effect; any other rarity leaves EFX.NONE
        // and nothing spawns. The rarity is read from ChallengeManager, so callers set it there
        // first.
        EFX lEFX = EFX.NONE;
        //get the corresponding FX
        switch (lRarity)
        {
            case EChallengeRarity.GOLD:
                lEFX = EFX.CHALLENGE_BIT_GOLD;
                break;
            case EChallengeRarity.SILVER:
                lEFX = EFX.CHALLENGE_BIT_SILVER;
                break;
            case EChallengeRarity.BRONZE:
                lEFX = EFX.CHALLENGE_BIT_BRONZE;
                break;
            case EChallengeRarity.COMMON:
                lEFX = EFX.CHALLENGE_BIT;
                break;
        }

        if (lEFX == EFX.NONE)
            return;

        //get the FX for the challenge bit using the rarity
        PlayingFX lChallengeBit = FXManager.Instance.PlayFX(lEFX, 0.0f, FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME);

        //Spawn challenge bit at the position the enemies died
        lChallengeBit.GetComponent<ChallengeBit>().Init(aChallengeBitData, aPos, aExplode);
    }
    #endregion

    /// <summary>
    /// Picks one stud entry, by float weight, from the list whose rarity equals aRarity. The roll
    /// lies between 0 and the total, and the first entry whose running sum reaches it wins; with
    /// rates 1 and 3, the first wins for rolls up to 1, about a quarter of the time. A total of
    /// zero or less falls back to a uniform pick. An empty list, or a weighted loop that finds
    /// nothing, returns null.
    /// </summary>
    public LootTableStudEntry GetLootStud(ERarity aRarity)
    {
        //create list to store Loot table
        LootTableStudList l_TempLootTable;

        l_TempLootTable = m_LootTableStud.m_AllLootTables.Find(x => x.m_LootTableRarity == aRarity);

        // If we have loot then continue with the selection process
        if (l_TempLootTable.m_PossibleLoot.Count > 0)
        {
            // Getting the sum of all of our drop rates
            float lTotalDropRate = l_TempLootTable.m_PossibleLoot.Sum(x => x.m_DropRate);
            // If the total drop rate is greater than 0 then perform the drop rate selection
            if (lTotalDropRate > 0)
            {

                // cycle through and see if our drop rate hits
                float lCurrentDropRate = 0;
                float lRandomDrop = UnityEngine.Random.Range(0.0f, lTotalDropRate);

                // Performing selection by drop rate
                foreach (var pickup in l_TempLootTable.m_PossibleLoot)
                {
                    // We continue to cycle through the entires until we are less then the random drop
                    lCurrentDropRate += pickup.m_DropRate;

                    if (lRandomDrop <= lCurrentDropRate)
                    {
                        return pickup;
                    }
                }
            }
            else
            {
                // Since we have no valid loot we are going to go with a random loot drop from the list
                int l_LootIndex = UnityEngine.Random.Range(0, l_TempLootTable.m_PossibleLoot.Count);
                return l_TempLootTable.m_PossibleLoot[l_LootIndex];
            }
        }
        return null;
    }

    #region Memory bit aspiration

    /// <summary>
    /// Any pending run is stopped first, so repeated calls leave only one aspiration, timed from
    /// the latest call.
    /// </summary>
    public void VacuumLootableObject()
    {
        if (m_AspirationCoroutine != null)
        {
            StopCoroutine(m_AspirationCoroutine);
            m_AspirationCoroutine = null;
        }

        m_AspirationCoroutine = StartCoroutine(Vacuum());
    }

    /// <summary>
    /// Waits m_DelayAspiration seconds, then finds colliders on layer 19 within m_AspirationRange
    /// of the controlled knight. Each one's loot distance is set to that range before
    /// SetDistanceToLoot is called. Every collider found must carry a LootableObject. If no knight
    /// is controlled when the wait ends, nothing happens.
    /// </summary>
    private IEnumerator Vacuum()
    {
        if (m_DelayAspiration > m_DelayFightWon)
        {
            m_DelayAspiration = m_DelayFightWon - SECURITY_TIME_ASPIRATION_CHECK;
        }

        yield return new WaitForSeconds(m_DelayAspiration);

        KnightController lControlledKnight = CombatManager.Instance.GetControlledKnight();

        if (lControlledKnight == null)
        {
            yield break;
        }

        // 1 << 19 is a layer mask that selects layer 19 only.
        Collider[] lColliders = Physics.OverlapSphere(lControlledKnight.transform.position, m_AspirationRange, 1 << 19);

        for (int i = 0; i < lColliders.Length; ++i)
        {
            LootableObject lCollectible = lColliders[i].GetComponent<LootableObject>();
            lCollectible.m_LootDistance = m_AspirationRange;
            lCollectible.SetDistanceToLoot();
        }
    }
    #endregion

    #region Getter/Setter
    public MemoryBitLootData MemoryBitLootData { get { return m_MemoryBitLootData; } }
    public BlueprintLootData BlueprintLootData { get { return m_BlueprintLootData; } }
    public LootTable BronzeBlueprintLootTableKnightMissions { get { return m_BronzeBlueprintLootTableKnightMissions; } }
    public LootTable SilverBlueprintLootTableKnightMissions { get { return m_SilverBlueprintLootTableKnightMissions; } }
    public LootTable GoldBlueprintLootTableKnightMissions { get { return m_GoldBlueprintLootTableKnightMissions; } }
    public LootTable BronzeBlueprintLootTableMechMissions { get { return m_BronzeBlueprintLootTableMechMissions; } }
    public LootTable SilverBlueprintLootTableMechMissions { get { return m_SilverBlueprintLootTableMechMissions; } }
    public LootTable GoldBlueprintLootTableMechMissions { get { return m_GoldBlueprintLootTableMechMissions; } }
    public IcePatchLootData IcePatchLootData { get { return m_IcePatchLootData; } }
    /// <summary>
    /// A read-only view over the live list, so later adds and clears show through it.
    /// </summary>
    public ReadOnlyCollection<Blueprint> WonBlueprints { get { return m_WonBlueprints.AsReadOnly(); } }

    public float XPGainedModifier
    {
        get { return this.m_XPGainedModifier; }
        set { this.m_XPGainedModifier = value; }
    }

    /// <summary>
    /// Scales both memory-bit spawn paths; a change affects only spawns requested afterwards, since
    /// counts are fixed before the coroutine starts.
    /// </summary>
    public float MemoryBitGainedModifier
    {
        get { return this.m_MemoryBitGainedModifier; }
        set { this.m_MemoryBitGainedModifier = value; }
    }

    #endregion
}
