/*
 * Builds a randomized combat mission on the world map and places it at a zone spawn point. The
 * zone is the one whose spawn point lies nearest the Fortrex, stepped back along a fixed chain
 * until an unlocked zone is found. The difficulty comes from a roll against the chances returned
 * by RandomMissionTimerManager. That difficulty picks the zone's RandomBattleData, which drives a
 * freshly created MissionData: a random scene, combat zones, enemy waves and an optional elite
 * mini-boss in the final wave. One ChallengeData made in Init is shared by every mission, and its
 * rarity is rewritten each time a difficulty is converted, so Init must run before any difficulty
 * is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;

public class RandomMissionManager : MonoSingleton<RandomMissionManager>
{
	[Serializable]
	public class DataByZone
	{
		public EZone zone;

		public RData easy;

		public RData regular;

		public RData hard;
	}

	[Serializable]
	public class CombatCubeByZone
	{
		public EZone zone;

		public Transform[] spawnpoint;
	}

	public DataByZone[] m_RandomCombats;

	public CombatCubeByZone[] m_RandomSpawns;

	/// <summary>
	/// The single combat cube that is reparented and refilled for each new mission, rather than one
	/// cube per mission.
	/// </summary>
	public CombatCube m_RandomMission;

	public MinimapIcon m_RandomMissionMapIcon;

	public RData m_RandomMissionEasyIcon;

	public RData m_RandomMissionMediumIcon;

	public RData m_RandomMissionHardIcon;

	public string m_RandomMissionDescription;

	public string m_RandomMissionIconTextureLinkage;

	/// <summary>
	/// Created once and reused by every mission, so a rarity set for one mission replaces the one
	/// set before it.
	/// </summary>
	private ChallengeData m_Challenge;

	/// <summary>
	/// Icon prefab instance attached to the combat cube; it is replaced each time a mission is
	/// spawned.
	/// </summary>
	private GameObject m_CurrentMissionVisual;

	protected override void Init()
	{
		// Must come before any call to ConvertBattleType, which writes into m_Challenge.
		CreateChallenge();
	}

	private void CreateChallenge()
	{
		if (m_Challenge == null)
		{
			m_Challenge = new ChallengeData(0);
			m_Challenge.m_ChallengeDescLocId = m_RandomMissionDescription;
			m_Challenge.m_Id = EChallenge.RANDOM_MISSION;
			m_Challenge.m_TextureLinkage = m_RandomMissionIconTextureLinkage;
			// The integer overload excludes its maximum, so the cast value is 1 to 5.
			m_Challenge.m_RewardColor = (EPowerColor)UnityEngine.Random.Range(1, 6);
		}
	}

	/// <summary>
	/// Finds the zone of the spawn point nearest the Fortrex across all zones, then falls back to
	/// an unlocked zone. With no spawn points at all, Knightonia goes straight to the unlock check.
	/// </summary>
	private EZone GetCurrentZone()
	{
		Vector3 fortrexPosition = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position;
		float nearestSqrDistance = float.PositiveInfinity;
		EZone result = EZone.Knightonia;
		for (int i = 0; i < m_RandomSpawns.Length; i++)
		{
			for (int j = 0; j < m_RandomSpawns[i].spawnpoint.Length; j++)
			{
				// Squared distances keep the same order as real distances, so the square root is
				// skipped.
				float sqrDistance = Vector3.SqrMagnitude(fortrexPosition - m_RandomSpawns[i].spawnpoint[j].position);
				if (sqrDistance < nearestSqrDistance)
				{
					nearestSqrDistance = sqrDistance;
					result = m_RandomSpawns[i].zone;
				}
			}
		}
		result = ValidateZoneUnlocked(result);
		return result;
	}

	/// <summary>
	/// Steps down the chain Lavaland, Rockland, Wasteland, Aurumville, Knightonia until a zone is
	/// unlocked. For example, locked Lavaland and Rockland with Wasteland unlocked returns
	/// Wasteland. Knightonia is returned without being checked, and any other locked zone jumps
	/// straight to it.
	/// </summary>
	private EZone ValidateZoneUnlocked(EZone aCurrentZone)
	{
		if (!MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(aCurrentZone))
		{
			switch (aCurrentZone)
			{
			case EZone.Lavaland:
				return ValidateZoneUnlocked(EZone.Rockland);
			case EZone.Rockland:
				return ValidateZoneUnlocked(EZone.Wasteland);
			case EZone.Wasteland:
				return ValidateZoneUnlocked(EZone.Aurumville);
			case EZone.Aurumville:
				return EZone.Knightonia;
			default:
				return EZone.Knightonia;
			}
		}
		return aCurrentZone;
	}

	/// <summary>
	/// Treats each entry's value as a cumulative threshold and returns the first entry whose value
	/// is above the roll. For thresholds 0.5, 0.8 and 1.0, a roll of 0.65 returns the second entry.
	/// If no entry matches, the result is Bronze.
	/// </summary>
	private ERandomMissionDifficulty GetRandomBattleType(EZone aZone)
	{
		RandomMissionTimerManager.ValueByDifficulty[] difficultyChanceByProgression = MonoSingleton<RandomMissionTimerManager>.Instance.GetDifficultyChanceByProgression();
		float value = UnityEngine.Random.value;
		for (int i = 0; i < difficultyChanceByProgression.Length; i++)
		{
			if (value < difficultyChanceByProgression[i].value)
			{
				return difficultyChanceByProgression[i].difficulty;
			}
		}
		return ERandomMissionDifficulty.Bronze;
	}

	/// <summary>
	/// The discarded ConvertBattleType call is kept for its side effect of setting the shared
	/// challenge rarity. The first entry for the zone is used. A difficulty other than Bronze,
	/// Silver or Gold, or a zone with no entry, gives null.
	/// </summary>
	private RandomBattleData GetRandomMissionData(EZone aZone, ERandomMissionDifficulty aType)
	{
		ConvertBattleType(aType);
		for (int i = 0; i < m_RandomCombats.Length; i++)
		{
			if (m_RandomCombats[i].zone == aZone)
			{
				return ((aType != ERandomMissionDifficulty.Bronze) ? ((aType == ERandomMissionDifficulty.Silver) ? m_RandomCombats[i].regular.target : ((aType == ERandomMissionDifficulty.Gold) ? m_RandomCombats[i].hard.target : null)) : m_RandomCombats[i].easy.target) as RandomBattleData;
			}
		}
		return null;
	}

	/// <summary>
	/// Maps the difficulty to a battle type and writes the matching rarity into m_Challenge. Any
	/// unlisted difficulty is treated as Bronze and EASY.
	/// </summary>
	private EBattleType ConvertBattleType(ERandomMissionDifficulty aType)
	{
		EBattleType battleType = EBattleType.EASY;
		switch (aType)
		{
		case ERandomMissionDifficulty.Bronze:
			battleType = EBattleType.EASY;
			m_Challenge.m_Rarity = EChallengeRarity.BRONZE;
			break;
		case ERandomMissionDifficulty.Silver:
			battleType = EBattleType.REGULAR;
			m_Challenge.m_Rarity = EChallengeRarity.SILVER;
			break;
		case ERandomMissionDifficulty.Gold:
			battleType = EBattleType.HARD;
			m_Challenge.m_Rarity = EChallengeRarity.GOLD;
			break;
		default:
			battleType = EBattleType.EASY;
			m_Challenge.m_Rarity = EChallengeRarity.BRONZE;
			break;
		}
		return battleType;
	}

	/// <summary>
	/// Uses the first matching zone entry and passes the chosen index back through aIndex, so the
	/// same point can be found again later with GetSpawnPoint. The zone must have at least one
	/// spawn point, because an empty array makes the range 0 and the indexing throws.
	/// </summary>
	private Transform GetRandomSpawnPoint(EZone aZone, ref int aIndex)
	{
		for (int i = 0; i < m_RandomSpawns.Length; i++)
		{
			if (m_RandomSpawns[i].zone == aZone)
			{
				int spawnPointIndex = UnityEngine.Random.Range(0, m_RandomSpawns[i].spawnpoint.Length);
				aIndex = spawnPointIndex;
				return m_RandomSpawns[i].spawnpoint[spawnPointIndex];
			}
		}
		return null;
	}

	/// <summary>
	/// Has no bounds check, so aIndex must be a valid index for that zone, such as one returned by
	/// GetRandomSpawnPoint.
	/// </summary>
	private Transform GetSpawnPoint(EZone aZone, int aIndex)
	{
		for (int i = 0; i < m_RandomSpawns.Length; i++)
		{
			if (m_RandomSpawns[i].zone == aZone)
			{
				return m_RandomSpawns[i].spawnpoint[aIndex];
			}
		}
		return null;
	}

	private void CreateRandomMission(RandomBattleData aRandomBattleData, Transform aSpawnPoint)
	{
		// The instance is created by type name; if that yields no MissionData, nothing is built or
		// spawned.
		MissionData missionData = ScriptableObject.CreateInstance("MissionData") as MissionData;
		if (missionData != null)
		{
			SceneLevelDesign randomScene = GetRandomScene(aRandomBattleData.m_Scenes);
			EScene scene = randomScene.scene;
			missionData.name = "RandomMission : " + scene;
			missionData.m_Scene = scene;
			missionData.m_SceneLevelDesign = randomScene.leveldesign;
			missionData.BattleType = aRandomBattleData.BattleType;
			missionData.BattleLevelRequirement = aRandomBattleData.RecommendedLevel;
			missionData.m_CombatZoneConfigList = GenerateCombatZoneConfig(aRandomBattleData);
			missionData.m_IntroSequence = aRandomBattleData.m_IntroSequence;
			missionData.m_FortrexIntroType = randomScene.m_FortrexIntroType;
			// Has to follow the assignment of m_CombatZoneConfigList, because it reads the final
			// zone from that list.
			missionData.MinibossEnemyType = GetMiniBossEnemy(missionData.m_CombatZoneConfigList);
			missionData.m_MissionZone = aRandomBattleData.m_MissionZone;
			missionData.m_AmbientSound = randomScene.ambientsound;
			missionData.m_MissionIntroMusic = aRandomBattleData.m_CommonRandomBattleData.m_MissionIntroMusic;
			// Refers to the shared m_Challenge, so this mission carries the rarity set when its
			// difficulty was converted.
			missionData.m_ChallengeDataList = new ChallengeData[1]
			{
				m_Challenge
			};
			missionData.m_IsRandomBattle = true;
			missionData.MissionDifficulty = aRandomBattleData.m_MissionDifficulty;
			SpawnRandomCombat(missionData, aSpawnPoint);
		}
	}

	/// <summary>
	/// Loads the mission into the reused cube and moves the cube to the spawn point. It then swaps
	/// the icon visual for one that matches the battle type.
	/// </summary>
	private void SpawnRandomCombat(MissionData aMissionData, Transform aSpawnPoint)
	{
		m_RandomMission.FightData = aMissionData;
		m_RandomMission.InitCombatCube();
		m_RandomMission.ResetMissionConfirmData();
		SpawnCombatCube(aSpawnPoint);
		// Removes the previous icon so the cube carries only the new one. Unity destroys the
		// object at the end of the frame.
		if (m_CurrentMissionVisual != null)
		{
			UnityEngine.Object.Destroy(m_CurrentMissionVisual);
			m_CurrentMissionVisual = null;
		}
		switch (aMissionData.BattleType)
		{
		case EBattleType.EASY:
			m_CurrentMissionVisual = (UnityEngine.Object.Instantiate(m_RandomMissionEasyIcon.target) as GameObject);
			break;
		case EBattleType.REGULAR:
			m_CurrentMissionVisual = (UnityEngine.Object.Instantiate(m_RandomMissionMediumIcon.target) as GameObject);
			break;
		case EBattleType.HARD:
			m_CurrentMissionVisual = (UnityEngine.Object.Instantiate(m_RandomMissionHardIcon.target) as GameObject);
			break;
		default:
			m_CurrentMissionVisual = (UnityEngine.Object.Instantiate(m_RandomMissionEasyIcon.target) as GameObject);
			break;
		}
		// Each icon prefab must carry a ListFxParticleSystem component, or this line throws.
		m_RandomMission.ListFxParticlesSystem = m_CurrentMissionVisual.GetComponent<ListFxParticleSystem>().ListFxParticlesSystem;
		// Parenting the icon at local zero keeps it centred on the cube wherever the cube moves.
		m_CurrentMissionVisual.transform.SetParent(m_RandomMission.gameObject.transform);
		m_CurrentMissionVisual.transform.localPosition = Vector3.zero;
	}

	private void SpawnCombatCube(Transform aSpawnPoint)
	{
		// Parenting to the spawn point makes the cube follow that transform from now on.
		m_RandomMission.transform.SetParent(aSpawnPoint);
		m_RandomMission.transform.localPosition = Vector3.zero;
	}

	private SceneLevelDesign GetRandomScene(SceneLevelDesign[] aScenes)
	{
		// Uniform pick; the scene array must not be empty.
		return aScenes[UnityEngine.Random.Range(0, aScenes.Length)];
	}

	private LocalizationID GetRandomLocID(List<LocalizationID> aLocIDList)
	{
		// An empty list gives null instead of an out-of-range index.
		if (aLocIDList.Count > 0)
		{
			return aLocIDList[UnityEngine.Random.Range(0, aLocIDList.Count)];
		}
		return null;
	}

	/// <summary>
	/// Builds the enemy pool once and shares it across all combat zones. Only the last zone is
	/// flagged as the end, so only it can receive the elite wave.
	/// </summary>
	private List<CombatZoneConfig> GenerateCombatZoneConfig(RandomBattleData aRandomBattle)
	{
		List<EnemySpawn> listOfAvailableEnemies = GetListOfAvailableEnemies(aRandomBattle);
		List<CombatZoneConfig> combatZoneConfigList = new List<CombatZoneConfig>();
		// The integer overload excludes Max, so with Min 2 and Max 4 there are 2 or 3 zones. Zero
		// zones leaves the list empty, and GetMiniBossEnemy then fails on it.
		int combatZoneCount = UnityEngine.Random.Range((int)aRandomBattle.CombatZonesCount.Min, (int)aRandomBattle.CombatZonesCount.Max);
		for (int i = 0; i < combatZoneCount; i++)
		{
			if (i == combatZoneCount - 1)
			{
				combatZoneConfigList.Add(GenerateCombatTileConfig(aRandomBattle, listOfAvailableEnemies, true));
			}
			else
			{
				combatZoneConfigList.Add(GenerateCombatTileConfig(aRandomBattle, listOfAvailableEnemies));
			}
			CombatZoneConfig combatZoneConfig = combatZoneConfigList[combatZoneConfigList.Count - 1];
			combatZoneConfig.m_MusicToPlay = aRandomBattle.m_CommonRandomBattleData.m_MusicToPlayDuringBattle;
			combatZoneConfig.m_MusicToPlayBetweenBattle = aRandomBattle.m_CommonRandomBattleData.m_MusicToPlayBetweenBattle;
		}
		return combatZoneConfigList;
	}

	/// <summary>
	/// Alternates weighted picks from the around-player list and the spawn-point list. A picked
	/// enemy is removed from both lists because one entry can be in both, so no enemy is chosen
	/// twice. The size check runs only before each round, and a round can add two enemies. The loop
	/// ends once both lists are empty.
	/// </summary>
	private List<EnemySpawn> GetListOfAvailableEnemies(RandomBattleData aRandomBattle)
	{
		List<EnemySpawn> availableEnemies = new List<EnemySpawn>(6);
		List<EnemySpawn> enemyAvailableSpawnAroundPlayer = GetEnemyAvailableSpawnAroundPlayer(aRandomBattle.m_CommonRandomBattleData.m_EnemyAvailableForFight);
		List<EnemySpawn> enemyAvailableSpawnInSpawnPoint = GetEnemyAvailableSpawnInSpawnPoint(aRandomBattle.m_CommonRandomBattleData.m_EnemyAvailableForFight);
		while (availableEnemies.Count < 6 && (enemyAvailableSpawnAroundPlayer.Count > 0 || enemyAvailableSpawnInSpawnPoint.Count > 0))
		{
			EnemySpawn randomEnemy = GetRandomEnemy(enemyAvailableSpawnAroundPlayer);
			if (randomEnemy != null)
			{
				enemyAvailableSpawnAroundPlayer.Remove(randomEnemy);
				enemyAvailableSpawnInSpawnPoint.Remove(randomEnemy);
				availableEnemies.Add(randomEnemy);
			}
			randomEnemy = GetRandomEnemy(enemyAvailableSpawnInSpawnPoint);
			if (randomEnemy != null)
			{
				enemyAvailableSpawnAroundPlayer.Remove(randomEnemy);
				enemyAvailableSpawnInSpawnPoint.Remove(randomEnemy);
				availableEnemies.Add(randomEnemy);
			}
		}
		return availableEnemies;
	}

	/// <summary>
	/// Keeps the input order, so later weighted picks walk the candidates in the same order as the
	/// source list.
	/// </summary>
	private List<EnemySpawn> GetEnemyAvailableSpawnAroundPlayer(List<EnemySpawn> aEnemyList)
	{
		List<EnemySpawn> enemiesAroundPlayer = new List<EnemySpawn>();
		for (int i = 0; i < aEnemyList.Count; i++)
		{
			if (aEnemyList[i].CanSpawnArroundPlayer)
			{
				enemiesAroundPlayer.Add(aEnemyList[i]);
			}
		}
		return enemiesAroundPlayer;
	}

	private List<EnemySpawn> GetEnemyAvailableSpawnInSpawnPoint(List<EnemySpawn> aEnemyList)
	{
		List<EnemySpawn> enemiesInSpawnPoint = new List<EnemySpawn>();
		for (int i = 0; i < aEnemyList.Count; i++)
		{
			if (aEnemyList[i].CanSpawnInSpawnPoint)
			{
				enemiesInSpawnPoint.Add(aEnemyList[i]);
			}
		}
		return enemiesInSpawnPoint;
	}

	/// <summary>
	/// Roulette-wheel pick weighted by Probability. With weights 1 and 3 the total is 4, and a roll
	/// of 2.5 passes the first entry (1) and stops at the second (4). An empty list makes the total
	/// and the roll 0, so no entry is checked and the result is null.
	/// </summary>
	private EnemySpawn GetRandomEnemy(List<EnemySpawn> aEnemyList)
	{
		float totalProbability = 0f;
		float cumulativeProbability = 0f;
		for (int i = 0; i < aEnemyList.Count; i++)
		{
			totalProbability += aEnemyList[i].Probability;
		}
		float roll = UnityEngine.Random.Range(0f, totalProbability);
		for (int i = 0; i < aEnemyList.Count; i++)
		{
			cumulativeProbability += aEnemyList[i].Probability;
			// Using >= means a roll of exactly 0 picks the first entry. Because the final sum
			// equals the total, a non-empty list always returns an entry.
			if (cumulativeProbability >= roll)
			{
				return aEnemyList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the enemy the last zone ends on. That is the first entry of its last wave when the
	/// wave uses spawn points, the first around-player enemy otherwise, or the first initial enemy
	/// when the zone has no waves. For the elite wave, this is the mini-boss chosen in GenerateEliteEnemyWave.
	/// </summary>
	private EEnemy GetMiniBossEnemy(List<CombatZoneConfig> aCombatZoneConfig)
	{
		// Relies on at least one zone, and on the chosen wave or list being non-empty; an empty
		// one throws here.
		CombatZoneConfig combatZoneConfig = aCombatZoneConfig[aCombatZoneConfig.Count - 1];
		if (combatZoneConfig.m_EnemyWaveList.Count > 0)
		{
			EnemyWave enemyWave = combatZoneConfig.m_EnemyWaveList[combatZoneConfig.m_EnemyWaveList.Count - 1];
			if (enemyWave.EnemyInfo.Count > 0)
			{
				return enemyWave.EnemyInfo[0].Enemy;
			}
			return enemyWave.EnemyToSpawnAroundPlayer[0];
		}
		return combatZoneConfig.m_InitialEnemyList[0];
	}

	/// <summary>
	/// Builds the initial enemies and then the waves for one combat zone. When aEnd is set, the
	/// last wave becomes the elite wave.
	/// </summary>
	private CombatZoneConfig GenerateCombatTileConfig(RandomBattleData aRandomBattle, List<EnemySpawn> aAvailableEnemyList, bool aEnd = false)
	{
		CombatZoneConfig combatZoneConfig = new CombatZoneConfig();
		GenerateInitialEnemySpawn(aRandomBattle, aAvailableEnemyList, combatZoneConfig);
		// Integer Range excludes Max, so a zone gets Min to Max-1 waves. The last-wave line below
		// needs at least one wave, or it indexes an empty list.
		int waveCount = UnityEngine.Random.Range((int)aRandomBattle.EnemyWaveSpawn.Min, (int)aRandomBattle.EnemyWaveSpawn.Max);
		for (int i = 0; i < waveCount; i++)
		{
			// The elite wave goes only to the final wave of the final zone, and only when
			// mini-bosses are configured, so GetRandomMinibossEnemy never sees an empty list.
			if (i == waveCount - 1 && aRandomBattle.MiniBossEnemy.Count > 0 && aEnd)
			{
				combatZoneConfig.m_EnemyWaveList.Add(GenerateEliteEnemyWave(aRandomBattle, aAvailableEnemyList, combatZoneConfig));
			}
			else
			{
				combatZoneConfig.m_EnemyWaveList.Add(GenerateEnemyWave(aRandomBattle, aAvailableEnemyList, combatZoneConfig));
			}
		}
		// The zone's last wave always finishes on killing every enemy.
		combatZoneConfig.m_EnemyWaveList[combatZoneConfig.m_EnemyWaveList.Count - 1].NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		return combatZoneConfig;
	}

	private void GenerateInitialEnemySpawn(RandomBattleData aRandomBattle, List<EnemySpawn> aEnemyAvailableForFight, CombatZoneConfig aCombatTile)
	{
		// Max is exclusive, as in the other integer ranges. Enemies are drawn with replacement
		// from the shared pool, so repeats are possible, and an empty pool adds EEnemy.NONE
		// entries.
		int initialEnemyCount = UnityEngine.Random.Range((int)aRandomBattle.InitialEnemySpawn.Min, (int)aRandomBattle.InitialEnemySpawn.Max);
		aCombatTile.m_InitialEnemyList = new List<EEnemy>(initialEnemyCount);
		for (int i = 0; i < initialEnemyCount; i++)
		{
			EEnemy randomEnemyToSpawn = GetRandomEnemyToSpawn(aEnemyAvailableForFight);
			aCombatTile.m_InitialEnemyList.Add(randomEnemyToSpawn);
		}
	}

	/// <summary>
	/// Builds an ordinary spawn-point wave and then turns its first entry into the mini-boss. The
	/// entry is marked elite and gets health, attack and size bonuses rolled from
	/// EnemyConfigManager. The rolled quantity must be at least 1, or reading the first entry
	/// throws.
	/// </summary>
	private EnemyWave GenerateEliteEnemyWave(RandomBattleData aRandomBattle, List<EnemySpawn> aEnemyAvailableForFight, CombatZoneConfig aCombatTile)
	{
		List<EnemySpawn> enemyAvailableSpawnInSpawnPoint = GetEnemyAvailableSpawnInSpawnPoint(aEnemyAvailableForFight);
		EnemyWave enemyWave = new EnemyWave();
		enemyWave.WaveType = EWaveType.USE_SPAWN_POINTS;
		// The float overload includes both ends, unlike the integer ranges used for counts.
		enemyWave.DelayBetweenSpawn = UnityEngine.Random.Range(aRandomBattle.EnemyDelayBetweenSpawn.Min, aRandomBattle.EnemyDelayBetweenSpawn.Max);
		enemyWave.NextWaveDelay = UnityEngine.Random.Range(aRandomBattle.EnemyNextWaveDelay.Min, aRandomBattle.EnemyNextWaveDelay.Max);
		enemyWave.NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		enemyWave.EnemyInfo = new List<EnemySpawnData>();
		GenerateSpawnInSpawnPointWave(aRandomBattle, enemyWave, aCombatTile, enemyAvailableSpawnInSpawnPoint);
		EnemySpawnData enemySpawnData = enemyWave.EnemyInfo[0];
		enemySpawnData.IsElite = true;
		enemySpawnData.Enemy = GetRandomMinibossEnemy(aRandomBattle.MiniBossEnemy);
		Range eliteBonusPercentRange = MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteHealthBonusPercent;
		enemySpawnData.EliteHealthBonusPercent = UnityEngine.Random.Range(eliteBonusPercentRange.Min, eliteBonusPercentRange.Max);
		eliteBonusPercentRange = MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteAttackBonusPercent;
		enemySpawnData.EliteAttackBonusPercent = UnityEngine.Random.Range(eliteBonusPercentRange.Min, eliteBonusPercentRange.Max);
		eliteBonusPercentRange = MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteSizeBonusPercent;
		enemySpawnData.EliteSizeBonusPercent = UnityEngine.Random.Range(eliteBonusPercentRange.Min, eliteBonusPercentRange.Max);
		return enemyWave;
	}

	/// <summary>
	/// Turns an empty or exhausted pick into EEnemy.NONE, so callers always get a value to store.
	/// </summary>
	private EEnemy GetRandomEnemyToSpawn(List<EnemySpawn> aEnemyList)
	{
		EnemySpawn randomEnemy = GetRandomEnemy(aEnemyList);
		if (randomEnemy != null)
		{
			return randomEnemy.Enemy;
		}
		return EEnemy.NONE;
	}

	/// <summary>
	/// Any wave type other than SPAWN_AROUND_PLAYER is filled as a spawn-point wave, using the
	/// matching filtered pool.
	/// </summary>
	private EnemyWave GenerateEnemyWave(RandomBattleData aRandomBattle, List<EnemySpawn> aEnemyAvailableForFight, CombatZoneConfig aCombatTile)
	{
		List<EnemySpawn> enemyAvailableSpawnAroundPlayer = GetEnemyAvailableSpawnAroundPlayer(aEnemyAvailableForFight);
		List<EnemySpawn> enemyAvailableSpawnInSpawnPoint = GetEnemyAvailableSpawnInSpawnPoint(aEnemyAvailableForFight);
		EnemyWave enemyWave = new EnemyWave();
		// Picks uniformly among all declared wave types.
		enemyWave.WaveType = GetRandomWaveType();
		enemyWave.DelayBetweenSpawn = UnityEngine.Random.Range(aRandomBattle.EnemyDelayBetweenSpawn.Min, aRandomBattle.EnemyDelayBetweenSpawn.Max);
		enemyWave.NextWaveDelay = UnityEngine.Random.Range(aRandomBattle.EnemyNextWaveDelay.Min, aRandomBattle.EnemyNextWaveDelay.Max);
		enemyWave.NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		enemyWave.EnemyInfo = new List<EnemySpawnData>();
		if (enemyWave.WaveType == EWaveType.SPAWN_AROUND_PLAYER)
		{
			GenerateSpawnAroundPlayerWave(aRandomBattle, enemyWave, enemyAvailableSpawnAroundPlayer);
		}
		else
		{
			GenerateSpawnInSpawnPointWave(aRandomBattle, enemyWave, aCombatTile, enemyAvailableSpawnInSpawnPoint);
		}
		return enemyWave;
	}

	private void GenerateSpawnInSpawnPointWave(RandomBattleData aRandomBattle, EnemyWave aWave, CombatZoneConfig aCombatTile, List<EnemySpawn> aEnemyAvailable)
	{
		// Picks do not remove from this copy, so the same enemy type can fill several slots in a
		// wave.
		List<EnemySpawn> enemyPool = new List<EnemySpawn>(aEnemyAvailable);
		// The quantity runs from Min to Max-1 and is also stored as the wave's spawn count.
		int quantityToSpawn = UnityEngine.Random.Range((int)aRandomBattle.EnemyQuantityToSpawn.Min, (int)aRandomBattle.EnemyQuantityToSpawn.Max);
		aWave.QuantityToSpawn = quantityToSpawn;
		// Spawn point indices come from 0..quantityToSpawn-1 with no repeats. Each one drawn is
		// removed, so every enemy in the wave gets a distinct index. With quantityToSpawn 3 the
		// indices are a shuffle of 0, 1 and 2.
		List<int> freeSpawnPointIndices = Enumerable.Range(0, quantityToSpawn).ToList();
		for (int i = 0; i < quantityToSpawn; i++)
		{
			EEnemy randomEnemyToSpawn = GetRandomEnemyToSpawn(enemyPool);
			EnemySpawnData enemySpawnData = new EnemySpawnData();
			enemySpawnData.Enemy = randomEnemyToSpawn;
			enemySpawnData.SpawnPointToUse = freeSpawnPointIndices[UnityEngine.Random.Range(0, freeSpawnPointIndices.Count)];
			aWave.EnemyInfo.Add(enemySpawnData);
			freeSpawnPointIndices.Remove(enemySpawnData.SpawnPointToUse);
		}
	}

	/// <summary>
	/// Uniform pick; the caller only reaches here when the list is non-empty.
	/// </summary>
	private EEnemy GetRandomMinibossEnemy(List<EEnemy> aMinibossList)
	{
		return aMinibossList[UnityEngine.Random.Range(0, aMinibossList.Count)];
	}

	private EWaveType GetRandomWaveType()
	{
		// Chooses an index uniformly over every value that Enum.GetValues returns for EWaveType.
		Array values = Enum.GetValues(typeof(EWaveType));
		return (EWaveType)values.GetValue(UnityEngine.Random.Range(0, values.Length));
	}

	/// <summary>
	/// Fills an around-player wave with a rolled count of enemies drawn with replacement from the
	/// pool.
	/// </summary>
	private void GenerateSpawnAroundPlayerWave(RandomBattleData aRandomBattle, EnemyWave aWave, List<EnemySpawn> aEnemyAvailable)
	{
		List<EnemySpawn> enemyPool = new List<EnemySpawn>(aEnemyAvailable);
		int quantityToSpawn = UnityEngine.Random.Range((int)aRandomBattle.EnemyQuantityToSpawn.Min, (int)aRandomBattle.EnemyQuantityToSpawn.Max);
		// The radius comes from the integer overload, so it is a whole number from Min up to
		// Max-1.
		aWave.SpawnRadius = UnityEngine.Random.Range((int)aRandomBattle.EnemySpawnRadius.Min, (int)aRandomBattle.EnemySpawnRadius.Max);
		aWave.EnemyToSpawnAroundPlayer = new List<EEnemy>();
		for (int i = 0; i < quantityToSpawn; i++)
		{
			EEnemy randomEnemyToSpawn = GetRandomEnemyToSpawn(enemyPool);
			aWave.EnemyToSpawnAroundPlayer.Add(randomEnemyToSpawn);
		}
	}
}
