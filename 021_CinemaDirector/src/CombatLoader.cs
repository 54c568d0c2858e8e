/*
 * Loads everything a combat scene needs, as a chain of coroutines that runs over several frames.
 * Load resets the combat managers, stores the mission data and starts SetupScene. SetupScene finds
 * and mirrors the level root, then StartLoading runs each loading step in a fixed order. The
 * knight, enemy and forbidden-power steps collect power IDs into a shared list, which
 * LoadSinglePowers then loads. Every step registers FX pools with FXManager, and LoadPools builds
 * them only after all of those registrations. CombatManager.LoadingCompleted is called once the
 * whole chain has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CombatLoader
{
	/// <summary>
	/// Mission being loaded, set by Load and read by every loading step.
	/// </summary>
	private MissionData mMissionData;
	/// <summary>
	/// Used for loading sound banks and for registering each RData that has to be unloaded after
	/// combat.
	/// </summary>
	private CombatTransitionManager m_CombatTransitionManager;
	/// <summary>
	/// Powers to load, without duplicates. LoadKnights, LoadEnemies and LoadForbiddenData fill it,
	/// and LoadSinglePowers reads it. Load replaces it with a new list, so powers from an earlier
	/// combat do not carry over.
	/// </summary>
	private List<EPower> mPowersToBeLoaded;

	public CombatLoader()
	{
	}

	/// <summary>
	/// Read-only view of the collected powers. It is only valid after Load has created the list;
	/// before that the field is null.
	/// </summary>
	public ReadOnlyCollection<EPower> PowerToBeLoaded
	{
		get { return mPowersToBeLoaded.AsReadOnly(); }
	}

	/// <summary>
	/// CombatLoader is a plain class, not a MonoBehaviour, so its coroutines run on the
	/// CoroutineManager singleton.
	/// </summary>
	private Coroutine StartCoroutine(IEnumerator aRoutine)
	{
		return CoroutineManager.Instance.StartCoroutine(aRoutine);
	}

	/// <summary>
	/// Returns as soon as the coroutine has started; the scene finishes loading over later frames.
	/// The managers are reset before the new mission data is stored, so nothing from the previous
	/// battle is left in them.
	/// </summary>
	public void Load(CombatTransitionManager aCombatTransitionManager, MissionData aBattleData)
	{
        //init manager for next battle
        EnemySpawnManager.Instance.PrepareForScene();
        CombatManager.Instance.PrepareForScene();
        LootManager.Instance.ResetBlueprints(aBattleData);

        DebugDisplayManager.Instance[EDebugDisplaySection.CombatInfo].AddLine("Current map: "+ aBattleData.m_Scene.ToString());

		m_CombatTransitionManager = aCombatTransitionManager;
		mMissionData = aBattleData;
		mPowersToBeLoaded = new List<EPower>();

		StartCoroutine(SetupScene());

	}

	private IEnumerator SetupScene()
	{
		if (mMissionData != null)
		{

			// With one root object, that root is taken as the level content. With several roots
			// (scenes opened additively), the first root whose name contains "LevelContent" is
			// used.
			var rootList = SceneManager.GetActiveScene().GetRootGameObjects();
			if (rootList.Length == 1)
			{
				CombatManager.Instance.m_LevelContent = rootList[0];

				Debug.Log("Inverse mission" + mMissionData.m_IsInverseScene);
				SetInversedScene(rootList[0], mMissionData.m_IsInverseScene);
			}
			else
			{
				bool contentFound = false;
				for (int i = 0; i < rootList.Length; i++)
				{
					if (rootList[i].gameObject.name.Contains("LevelContent"))
					{
						SetInversedScene(rootList[i], mMissionData.m_IsInverseScene);
						CombatManager.Instance.m_LevelContent = rootList[i];
						contentFound = true;
						break;
					}
				}

				if (!contentFound)
				{
					Debug.LogError("CANT FIND LEVELCONTENT, HAVE YOU OPENNED ALL SCENES ADDITIVELY?");
				}
			}

			// The level design prefab is loaded, instantiated and then disposed. The instantiated
			// copy stays in the scene.
			if (!RData.IsNullOrEmpty(mMissionData.m_SceneLevelDesign))
			{
				yield return mMissionData.m_SceneLevelDesign.Load();
				Object.Instantiate(mMissionData.m_SceneLevelDesign.target);
				mMissionData.m_SceneLevelDesign.Dispose();
			}

		}

		// The loading chain starts only after the scene root is set, because later steps such as
		// LoadLevel search that scene.
		yield return StartCoroutine(StartLoading());

	}

	/// <summary>
	/// Mirrors the level content on the X axis by setting its scale to (-1, 1, 1), or sets the
	/// scale back to (1, 1, 1) for a normal mission.
	/// </summary>
	private void SetInversedScene(GameObject aLevelContent, bool aIsInversed)
	{
		if (aIsInversed)
		{
			Vector3 inversedTransform = Vector3.one;
			inversedTransform.x = -1;

			if (aLevelContent.transform != null)
			{
				aLevelContent.transform.localScale = inversedTransform;
			}
			else
			{
				Debug.LogError("Missing transform for the " + aLevelContent + " gameObject");
			}
		}
		else
		{
			if (aLevelContent.transform != null)
			{
				aLevelContent.transform.localScale = Vector3.one;
			}
			else
			{
				Debug.LogError("Missing transform for the " + aLevelContent + " gameObject");
			}
		}
	}

	private IEnumerator StartLoading()
	{
		var MemoryProfiler = ApplicationManager.Instance.MemoryProfiler;
		// Frees assets left over from the previous scene before the combat data is loaded.
		yield return Resources.UnloadUnusedAssets();
		GameAudioManager.Instance.PlayMusic(mMissionData.m_MissionIntroMusic);
		GameAudioManager.Instance.Play2DAmbientSound(mMissionData.m_AmbientSound);

        if (mMissionData.BattleType == EBattleType.ARENA)
        {
            yield return StartCoroutine(LoadSpecificArenaData());
        }

		yield return StartCoroutine(LoadCombatSFX());
        // The mission data is handed to the combat and spawn managers before any knight or enemy
        // is loaded.
        LoadFightData();
		yield return StartCoroutine(LoadKnights());
		yield return StartCoroutine(LoadEnemies());
		// Forbidden data and the knight and enemy steps must run before LoadPowers, because they
		// add the power IDs that LoadPowers loads.
		yield return LoadForbiddenData();
		yield return StartCoroutine(LoadPowers());

		if (ForbiddenGPIManager.IsInstantiated)
		{
			yield return StartCoroutine(LoadForbiddenGPI());
		}

		yield return StartCoroutine(LoadChallenge());
		//Challenge should load before core because FXs of the Core are more important to display
		yield return StartCoroutine(LoadPools());
		// Pools are built before the level is linked up and before the UI is created.
		yield return StartCoroutine(LoadLevel());
		yield return StartCoroutine(LoadUI());
		yield return StartCoroutine(LoadIntroFortrex());

		CombatManager.Instance.LoadingCompleted();

		if (FrameRateProfiler.IsInstantiated)
		{
			FrameRateProfiler.Instance.SampledData.ResetSampledData();
		}
	}

	/// <summary>
	/// Each screen is shown once so that it gets created and loaded, then turned off, so it is
	/// ready but hidden when combat starts. The mech HUD is created for mech and arena-mech
	/// missions; the round result screen only for arena-mech missions.
	/// </summary>
	private IEnumerator LoadUI()
	{
		Coroutine<UIScreen> combatIntroLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.CombatIntro);

		yield return combatIntroLoad.coroutine;

		combatIntroLoad.Value.gameObject.SetActive(false);

		Coroutine<UIScreen> combatHudLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.CombatHUD);

		yield return combatHudLoad.coroutine;

		combatHudLoad.Value.gameObject.SetActive(false);

        if(MechUtil.IsMechMission(mMissionData) || MechUtil.IsArenaMechMission(mMissionData))
        {
            Coroutine<UIScreen> mechCombatHudLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.MechCombatHud);

            yield return mechCombatHudLoad.coroutine;

            mechCombatHudLoad.Value.gameObject.SetActive(false);
        }

        if (MechUtil.IsArenaMechMission(mMissionData))
        {
            Coroutine<UIScreen> arenaResult = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ArenaRoundResult);

            yield return arenaResult.coroutine;

            arenaResult.Value.gameObject.SetActive(false);
        }


        Coroutine<UIScreen> pauseMenuLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.PauseScreen);

		yield return pauseMenuLoad.coroutine;

		pauseMenuLoad.Value.gameObject.SetActive(false);

		if (OptionsManager.Instance.VirtualJoystickActivated())
		{
			Coroutine<UIScreen> virtualJoystickLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.VirtualJoystick);

			yield return virtualJoystickLoad.coroutine;

			virtualJoystickLoad.Value.gameObject.SetActive(false);
		}

		// The clickable panel is shown only if it is not already active, and it is left active.
		if (!UnityScreenManagerGame.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen))
		{
			yield return UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.GameplayClickablePanel);
		}


	}

	private IEnumerator LoadChallenge()
	{
		// The reminder is skipped when there is no challenge, for random-mission challenges and in
		// both try-power scenes.
		bool isTryPowerScene = mMissionData.m_Scene == EScene.TryPower || mMissionData.m_Scene == EScene.TryPowerMech;
		if (ChallengeManager.Instance.CurrentChallengeId != EChallenge.NONE && ChallengeManager.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION && !isTryPowerScene)
		{
			// When the reminder is hidden, OnHideChallengeReminderCallback starts the challenge
			// timer and the curse.
			ChallengeManager.Instance.ShowChallengeReminder(false, false, OnHideChallengeReminderCallback);

			//Challenge SoundBank
			yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(ChallengeManager.Instance.m_ChallengeSoundBank, SoundCategory.SFX.ToString()));
			
		}

		//Curse
		if (ChallengeManager.Instance.CurrentChallengeId == EChallenge.CURSE)
		{
			FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.CURSE_DAMAGE_KNIGHT), 1, true);
			FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.CURSE_DAMAGE_MECH), 1, true);
		}

		// Challenge bit pools are also added in the Lavaland zone when no challenge is active.
		if (ChallengeManager.Instance.CurrentChallengeId != EChallenge.NONE || mMissionData.m_MissionZone == EZone.Lavaland)
		{
			FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.CHALLENGE_BIT), 1, false);
			FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.CHALLENGE_BIT_BRONZE), 1, false);
			FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.CHALLENGE_BIT_SILVER), 1, false);
			FXManager.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.CHALLENGE_BIT_GOLD), 1, false);
		}
	}

	/// <summary>
	/// Picks the intro cutscene for the first knight in the party, preloads it and stores it on
	/// CombatManager. Arena missions clear the intro. When the party or the intro type is invalid,
	/// or no entry matches, the stored intro is left unchanged.
	/// </summary>
	private IEnumerator LoadIntroFortrex()
	{

        //no intro in arena
        if (CombatTransitionManager.Instance.CurrentMissionData.BattleType == EBattleType.ARENA)
        {
            CombatManager.Instance.m_FortrexIntro = ECutscene.None;
            yield break;
        }

        EKnightType knight = ProgressionManager.Instance.GetParty()[0];
		EFortrexIntroType fortrexIntroType = mMissionData.m_FortrexIntroType;

		if (IsFortrexIntroInvalid(knight, fortrexIntroType))
		{
			yield break;
		}

		CutsceneIntroData cutsceneIntroData = IntroMapper.GetValue(knight);

		if (mMissionData.m_FortrexIntroType == EFortrexIntroType.RandomBetweenFunnyAndFortrex)
		{
			// Example: with m_FunnyIntroChance of 0.3, a roll of 0.5 gives the normal Fortrex
			// intro and a roll of 0.2 gives the funny one.
			if (Random.Range(0f, 1f) > cutsceneIntroData.m_FunnyIntroChance)
			{
				fortrexIntroType = EFortrexIntroType.Fortrex;
			}
			else
			{
				fortrexIntroType = EFortrexIntroType.FunnyFortrex;
			}
		}

		// Only the first entry whose intro type matches is used.
		for (int i = 0; i < cutsceneIntroData.m_CutsceneIntroKeyValuePair.Length; i++)
		{
			if (cutsceneIntroData.m_CutsceneIntroKeyValuePair[i].m_FortrexIntroType == fortrexIntroType)
			{
				// A mech intro plays only the first time it is watched. After that no intro is
				// loaded and the method exits.
				if ((cutsceneIntroData.m_CutsceneIntroKeyValuePair[i].m_FortrexIntroType == EFortrexIntroType.MechIntro &&
						!ProgressionManager.Instance.IsFirstTimeWatching(cutsceneIntroData.m_CutsceneIntroKeyValuePair[i].m_IntroCutscene)) ||
						mMissionData.BattleType == EBattleType.ARENA)
				{
                    //cutscene for knight only
					yield break;
				}

				ECutscene introCutsceneToLoad = cutsceneIntroData.m_CutsceneIntroKeyValuePair[i].m_IntroCutscene;
				yield return StartCoroutine(CutsceneManager.Instance.PreloadCutsceneCoroutine(introCutsceneToLoad));
				CombatManager.Instance.m_FortrexIntro = introCutsceneToLoad;
				yield break;
			}
		}
	}

    /// <summary>
    /// Arena missions load the squire bot, arena and challenge sound banks, in that order, and add
    /// one pooled instance of each preload FX.
    /// </summary>
    private IEnumerator LoadSpecificArenaData()
    {
        //load sfx
        yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(ProgressionManager.Instance.m_SquireBotSoundBank, SoundCategory.SFX.ToString()));
        yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(ProgressionManager.Instance.m_ArenaSoundbank, SoundCategory.SFX.ToString()));
        yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(ChallengeManager.Instance.m_ChallengeSoundBank, SoundCategory.SFX.ToString()));

        //preload fxs
        RData[] dataToPreload = ProgressionManager.Instance.m_ArenaDataFXToPreload;
        for (int i = 0; i < dataToPreload.Length; i++)
        {
            FXManager.Instance.AddPowerPool(dataToPreload[i], 1);
        }
    }

	private bool IsFortrexIntroInvalid(EKnightType knight, EFortrexIntroType fortrexIntroType)
	{
		// None and Count are not real knights, so either one means there is no intro.
		return knight == EKnightType.None || knight == EKnightType.Count || fortrexIntroType == EFortrexIntroType.NoIntro;
	}

	/// <summary>
	/// The GPI data and its sound banks must be loaded before InitForbiddenGPI runs.
	/// </summary>
	private IEnumerator LoadForbiddenGPI()
	{
		yield return StartCoroutine(ForbiddenGPIManager.Instance.LoadForbiddenData());
		yield return StartCoroutine(ForbiddenGPIManager.Instance.LoadGPIsSoundBanks());
		ForbiddenGPIManager.Instance.InitForbiddenGPI();
	}

	/// <summary>
	/// Runs when the challenge reminder is hidden. It checks the same challenge-ID rules as
	/// LoadChallenge, so the timer and curse start only for a real challenge.
	/// </summary>
	private void OnHideChallengeReminderCallback()
	{
		if (ChallengeManager.Instance.CurrentChallengeId != EChallenge.NONE && ChallengeManager.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION)
		{
			ChallengeManager.Instance.StartChallengeTimer();
			ChallengeManager.Instance.StartChallengeCurse();
		}
	}

	private IEnumerator LoadForbiddenData()
	{
		// Only MECH_FORBIDDEN missions load a forbidden power. Its data and its shield texture are
		// each registered for unloading before they are loaded.
		if (mMissionData.BattleType == EBattleType.MECH_FORBIDDEN)
		{
			RData forbiddenPowerRData = EForbiddenPowerMap.GetValue(mMissionData.m_ForbiddenPower);
			m_CombatTransitionManager.AddRDataToUnload(forbiddenPowerRData);

			yield return forbiddenPowerRData.Load();
			GenericPowerData forbiddenPower = forbiddenPowerRData.target as GenericPowerData;

			yield return StartCoroutine(forbiddenPower.LoadSpecificPowerData());

			m_CombatTransitionManager.AddRDataToUnload(forbiddenPower.PowerShieldTexture);
			yield return forbiddenPower.PowerShieldTexture.Load();

			// Adding the ID here makes LoadSinglePowers load the power's pools and sound banks
			// together with the other powers.
			mPowersToBeLoaded.Add(forbiddenPower.PowerID);
		}
	}

	private IEnumerator LoadCombatSFX()
	{
        // The battle type is read from the transition manager's current mission, not from
        // mMissionData.
        if (m_CombatTransitionManager.CurrentMissionData.BattleType == EBattleType.ARENA)
        {
            yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(
                        m_CombatTransitionManager.ArenaCombatSFXSoundbank,
                        SoundCategory.SFX.ToString()));
        }
        else
        {
            yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(
                        m_CombatTransitionManager.CombatSFXSoundBank,
                        SoundCategory.SFX.ToString()));
        }
	}

	private void LoadFightData()
	{
		CombatManager.Instance.SetMissionData(mMissionData);
		EnemySpawnManager.Instance.SetMissionData(mMissionData);
	}

	/// <summary>
	/// Sets up pools and sound banks for each party member, skipping empty slots. The party is
	/// copied into a new list so the progression data itself is not changed.
	/// </summary>
	private IEnumerator LoadKnights()
	{
		Dictionary<RData, int> quantityByPool = new Dictionary<RData, int>();
		List<EKnightType> selectedKnight = new List<EKnightType>(ProgressionManager.Instance.GetParty());
		for (int i = 0; i < selectedKnight.Count; i++)
		{
			if (selectedKnight[i] == EKnightType.None)
			{
				continue;
			}

			KnightData knightData = EKnightMap.GetKnightData(selectedKnight[i]);
			FXManager.Instance.AddCombatSpecificPool(knightData.m_VisualReference, 1, true);

			yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(knightData.SoundBankToLoad, SoundCategory.SFX.ToString()));

			RData knightVOSoundBank = knightData.m_SoundBankVO.LocalizedSoundBank;
			yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(
					knightVOSoundBank, 
					SoundCategory.SFX.ToString()));

			List<PreloadingData> toPreload = knightData.ToPreload;
			for (int j = 0; j < toPreload.Count; j++)
			{
				// When several knights preload the same RData, the quantity from the first knight
				// is kept, and the pool is registered only once.
				if (!quantityByPool.ContainsKey(toPreload[j].Object))
				{
					quantityByPool.Add(toPreload[j].Object, toPreload[j].Quantity);
					FXManager.Instance.AddCombatSpecificPool(toPreload[j].Object, toPreload[j].Quantity, true);
				}

			}
		}

        // Gem objects are skipped only in the knight TryPower scene. TryPowerMech still loads
        // them.
        if (mMissionData.m_Scene != EScene.TryPower)
        {
            yield return StartCoroutine(CraftingManager.Instance.LoadGemObj());
        }

        bool isMechMission = MechUtil.IsMechMission(mMissionData);
		// Equipped powers are added only for non-mech missions, and IndexOf keeps the list free of
		// duplicates.
		if (!isMechMission)
		{
			ReadOnlyCollection<EPower> equippedPowers = InventoryManager.Instance.GetEquippedPowers();
			for (int i = 0; i < equippedPowers.Count; i++)
			{
				if (mPowersToBeLoaded.IndexOf(equippedPowers[i]) < 0)
				{
					mPowersToBeLoaded.Add(equippedPowers[i]);
				}
			}
		}
	}

	/// <summary>
	/// Works out how many of each enemy to preload, then loads each enemy's data, progression
	/// table, cutscenes and sound banks. All FX quantities are collected per RData and registered
	/// with FXManager at the end.
	/// </summary>
	private IEnumerator LoadEnemies()
	{
		Dictionary<EEnemy, int> toPreloadByEnemy = new Dictionary<EEnemy, int>();

		if (mMissionData.BattleType == EBattleType.ARENA)
        {
            toPreloadByEnemy = PreloadSpecificEnemiesForArena();
        }
        else
        {
            toPreloadByEnemy = PreloadEnemiesWithMissionData();
        }

		Dictionary<RData, int> quantityByPool = new Dictionary<RData, int>();

		foreach (KeyValuePair<EEnemy, int> pair in toPreloadByEnemy)
		{
			if (pair.Key == EEnemy.NONE || pair.Key == EEnemy.NEX17_ROCK_ENEMY)
			{
				continue; // It's impossible to preload them, their path is hardcoded. 
				// They should already be preloaded because they're use in a PreloadFX of a mainEnemy
			}

			// The enemy RData is loaded before it is cast, and registered for unloading only after
			// the cast has succeeded.
			yield return EEnemyMap.GetValue(pair.Key).Load();

			var enemyData = EEnemyMap.GetValue(pair.Key).target as EnemyData;
			if (enemyData == null)
			{
				Debug.LogError("Enemy " + pair.Key + " is not an enemy data");
				continue;
			}
			
			m_CombatTransitionManager.AddRDataToUnload(enemyData.m_ProgressionTableData);
			yield return enemyData.m_ProgressionTableData.Load();
			enemyData.ProgressionTable = enemyData.m_ProgressionTableData.target as EnemyProgressionTable;

			m_CombatTransitionManager.AddRDataToUnload(EEnemyMap.GetValue(pair.Key));

			List<PreloadingData> toPreload = new List<PreloadingData>();
			// The enemy's own visual comes first and uses the preload count worked out for that
			// enemy.
			toPreload.Add(new PreloadingData(enemyData.VisualReference, pair.Value));
			toPreload.AddRange(enemyData.ToPreload);
			List<EnemyPreloadingData> enemiesToPreload = enemyData.EnemiesToPreload;
			List<EPower> powerToPreload = enemyData.PowerToPreload;

			yield return CutsceneManager.Instance.PreloadCutsceneCoroutine(enemyData.m_IntroCutscene);
			yield return CutsceneManager.Instance.PreloadCutsceneCoroutine(enemyData.m_OutroCutscene);

			// Enemies this enemy brings along are loaded the same way. Each adds its visual with a
			// quantity of 1.
			for (int i = 0; i < enemiesToPreload.Count; i++)
			{
				yield return EEnemyMap.GetValue(enemiesToPreload[i].Enemy).Load();

				EnemyData enemyToPreloadData = EEnemyMap.GetValue(enemiesToPreload[i].Enemy).target as EnemyData;
				if (enemyToPreloadData == null)
				{
					Debug.LogError("Enemy " + pair.Key + " has an enemy " + enemiesToPreload[i].Enemy + " within it's enemy data that is not an enemy");
					continue;
				}

				m_CombatTransitionManager.AddRDataToUnload(enemyToPreloadData.m_ProgressionTableData);
				yield return enemyToPreloadData.m_ProgressionTableData.Load();
				enemyToPreloadData.ProgressionTable = enemyToPreloadData.m_ProgressionTableData.target as EnemyProgressionTable;

				m_CombatTransitionManager.AddRDataToUnload(EEnemyMap.GetValue(enemiesToPreload[i].Enemy));

				yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(enemyToPreloadData.SoundBankToLoad, SoundCategory.SFX.ToString()));

				toPreload.Add(new PreloadingData(enemyToPreloadData.VisualReference, 1));
				for (int j = 0; j < enemiesToPreload[i].Quantity; j++)
				{
					toPreload.AddRange(enemyToPreloadData.ToPreload);
				}

			}

			// The list is read from the end, so for an RData listed more than once, the last entry
			// in this enemy's list wins. An RData already recorded by an earlier enemy keeps its
			// first quantity. Example: visual listed with 3 at the start and 5 later gives 5.
			for (int i = toPreload.Count - 1; i >= 0; --i)
			{
				if (!quantityByPool.ContainsKey(toPreload[i].Object))
				{
					quantityByPool[toPreload[i].Object] = toPreload[i].Quantity;
				}
			}

			for (int i = 0; i < powerToPreload.Count; i++)
			{
				if (mPowersToBeLoaded.IndexOf(powerToPreload[i]) < 0)
				{
					mPowersToBeLoaded.Add(powerToPreload[i]);
				}
			}

			yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(enemyData.SoundBankToLoad, SoundCategory.SFX.ToString()));

			// The VO bank is loaded only when the enemy has one, and is filed under the VO
			// category.
			RData enemySoundBankVO = enemyData.m_SoundBankVO.LocalizedSoundBank;
			if (!RData.IsNullOrEmpty(enemySoundBankVO))
			{
				yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(
						enemySoundBankVO,
						SoundCategory.VO.ToString()));
			}
		}

		foreach (KeyValuePair<RData, int> pair in quantityByPool)
		{
			if (!RData.IsNullOrEmpty(pair.Key))
			{
				FXManager.Instance.AddCombatSpecificPool(pair.Key, pair.Value);
			}
		}
	}

	/// <summary>
	/// Each enemy gets the largest count it needs in any single combat zone; counts are not added
	/// up across zones.
	/// </summary>
	private Dictionary<EEnemy, int> PreloadEnemiesWithMissionData()
	{
		Dictionary<EEnemy, int> toPreloadByEnemy = new Dictionary<EEnemy, int>();
        for (int i = 0; i < mMissionData.m_CombatZoneConfigList.Count; i++)
        {
            for (int j = 0; j < mMissionData.m_CombatZoneConfigList[i].m_EnemyWaveList.Count; j++)
            {
                if (mMissionData.m_CombatZoneConfigList[i].m_EnemyWaveList[j].NextWaveCondition == ENextWaveCondition.RELENTLESS_CROWD)
                {
                    // In each zone only the first RELENTLESS_CROWD wave is taken, because of the
                    // break. Its enemy type is given a count of 11 unless it is already recorded.
                    EEnemy enemyType = (EEnemy)mMissionData.m_CombatZoneConfigList[i].m_EnemyWaveList[j].RelentlessCrowdEnemyType;
                    if (!toPreloadByEnemy.ContainsKey(enemyType))
                    {
                        toPreloadByEnemy[enemyType] = 11;
                    }
                    break;
                }
            }
        }

		for (int i = mMissionData.m_CombatZoneConfigList.Count - 1; i >= 0; --i)
		{
			CombatZoneConfig combatZone = mMissionData.m_CombatZoneConfigList[i];
			Dictionary<EEnemy, int> toAddByEnemy = new Dictionary<EEnemy, int>();

			List<EEnemy> initialEnemyList = combatZone.m_InitialEnemyList;
			for (int j = 0; j < combatZone.m_InitialEnemyList.Count; j++)
			{
				if (initialEnemyList[j] == EEnemy.NONE)
				{
					continue;
				}

				if (!toAddByEnemy.ContainsKey(initialEnemyList[j]))
				{
					toAddByEnemy[initialEnemyList[j]] = 1;
				}
				else
				{
					// Counts the initial enemies and every wave's spawns within this zone.
					// Example: 2 of an enemy at the start plus 3 in waves gives 5.
					toAddByEnemy[initialEnemyList[j]] += 1;
				}
			}

			for (int j = 0; j < combatZone.m_EnemyWaveList.Count; j++)
			{
				EnemyWave enemyWave = combatZone.m_EnemyWaveList[j];
				if (enemyWave.WaveType == EWaveType.USE_SPAWN_POINTS)
				{
					for (int k = enemyWave.EnemyInfo.Count - 1; k >= 0; --k)
					{
						if (!toAddByEnemy.ContainsKey(enemyWave.EnemyInfo[k].Enemy))
						{
							toAddByEnemy[enemyWave.EnemyInfo[k].Enemy] = 1;
						}
						else
						{
							toAddByEnemy[enemyWave.EnemyInfo[k].Enemy] += 1;
						}
					}
				}
				else // EWaveType.SPAWN_AROUND_PLAYER
				{
					for (int k = enemyWave.EnemyToSpawnAroundPlayer.Count - 1; k >= 0; --k)
					{
						if (!toAddByEnemy.ContainsKey(enemyWave.EnemyToSpawnAroundPlayer[k]))
						{
							toAddByEnemy[enemyWave.EnemyToSpawnAroundPlayer[k]] = 1;
						}
						else
						{
							toAddByEnemy[enemyWave.EnemyToSpawnAroundPlayer[k]] += 1;
						}
					}
				}
			}

			// Merges by maximum. Example: zone A needs 5 and zone B needs 4, so 5 are preloaded. A
			// relentless count of 11 stays unless a zone needs more.
			foreach (KeyValuePair<EEnemy, int> pair in toAddByEnemy)
			{
				if (!toPreloadByEnemy.ContainsKey(pair.Key))
				{
					toPreloadByEnemy[pair.Key] = pair.Value;
				}
				else if (toPreloadByEnemy[pair.Key] < pair.Value)
				{
					toPreloadByEnemy[pair.Key] = pair.Value;
				}
			}

		}

		return toPreloadByEnemy;
	}

    /// <summary>
    /// Arena missions preload 3 of each of two fixed enemies and of the four enemies chosen for
    /// this round. Dictionary.Add throws when a key is added twice, so the chosen enemies must all
    /// differ from each other and from the fixed ones.
    /// </summary>
    private Dictionary<EEnemy, int> PreloadSpecificEnemiesForArena()
    {
        ProgressionManager.Instance.ArenaProgression.ChooseEnemiesToPreload();
        Dictionary<EEnemy, int> toPreloadByEnemy = new Dictionary<EEnemy, int>();

        toPreloadByEnemy.Add(EEnemy.ARENA_SQUIREBOT, 3);
        toPreloadByEnemy.Add(EEnemy.ARENA_TECH_CRITTER, 3);

        toPreloadByEnemy.Add(ProgressionManager.Instance.ArenaProgression.m_ArenaPreloadingData.m_CurrentWeakEnemy, 3);
        toPreloadByEnemy.Add(ProgressionManager.Instance.ArenaProgression.m_ArenaPreloadingData.m_CurrentRegularEnemy, 3);
        toPreloadByEnemy.Add(ProgressionManager.Instance.ArenaProgression.m_ArenaPreloadingData.m_CurrentStrongEnemy, 3);
        toPreloadByEnemy.Add(ProgressionManager.Instance.ArenaProgression.m_ArenaPreloadingData.m_CurrentFeaturedEnemy, 3);

        return toPreloadByEnemy;
    }

	private IEnumerator LoadLevel()
	{
		List<GameObject> combatZoneList = new List<GameObject>();
		List<CombatZoneConfig> combatZoneConfigs = mMissionData.m_CombatZoneConfigList;

		// The intro sequence prefab is instantiated and passed to CombatManager. The data it wants
		// preloaded is registered for unloading.
		if (mMissionData.m_IntroSequence.target != null)
		{
			RData introSequenceData = mMissionData.m_IntroSequence;
			m_CombatTransitionManager.AddRDataToUnload(introSequenceData);
			yield return introSequenceData.Load();
			AbstractIntroSequence introSequence = (Object.Instantiate(introSequenceData.target) as GameObject).GetComponent<AbstractIntroSequence>();

			introSequenceData.Dispose();
			CombatManager.Instance.SetIntroSequence(introSequence);

			if (introSequence.HasDataToPreload())
			{
				introSequence.PreloadData();
				m_CombatTransitionManager.AddRDataToUnload(introSequence.DataToPreload);
			}
		}

		GameObject generatedLevel = new GameObject("GeneratedLevel");
		GameObject combatZones = new GameObject("CombatZones");
		combatZones.transform.parent = generatedLevel.transform;

		CombatZone[] availableCombatZones = Object.FindObjectsOfType<CombatZone>();
		// Zones are sorted by X from largest to smallest, so config 0 goes to the zone furthest
		// right. Example: zones at x 0, 50 and 100 are matched in the order 100, 50, 0.
		availableCombatZones = availableCombatZones.OrderBy(e => -e.gameObject.transform.position.x).ToArray();

		for (int i = 0; i < combatZoneConfigs.Count; i++)
		{
			// Configs with no matching zone only log an error. Scene zones beyond the number of
			// configs are left where they are.
			if (i < availableCombatZones.Length)
			{
				GameObject combatzone = availableCombatZones[i].gameObject;
				combatzone.transform.parent = combatZones.transform;
				combatZoneList.Add(combatzone);
			}
			else
			{
				Debug.LogError("More waves has been configured than the amount of available combat zones !");
			}

		}
		float timeElapsed = 0;
		CombatManager.Instance.Entrance = Object.FindObjectOfType<CombatZoneEntrance>();
		// The entrance is searched for once per frame until it is found or about 10 seconds of
		// frame time have passed.
		while (CombatManager.Instance.Entrance == null && timeElapsed < 10f)
		{
			CombatManager.Instance.Entrance = Object.FindObjectOfType<CombatZoneEntrance>();
			timeElapsed += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		if(!CombatManager.Instance.Entrance)
		{
			Debug.LogError("[CINEMATIC][UI ANIMATION] Editor loading a combat without any CombatZoneEntrance, this will cause issues.");
		}

		CombatManager.Instance.SetCombatZoneList(combatZoneList);
	}

	private IEnumerator LoadPowers()
	{
        // Combo powers for mech missions are set up and pooled before the single powers.
        if(MechUtil.IsMechMission(mMissionData) || MechUtil.IsArenaMechMission(mMissionData))
        {
            yield return ComboPowerManager.Instance.InitComboPower();
            yield return ComboPowerManager.Instance.LoadComboPowersSoundBanks();
            ComboPowerManager.Instance.AddComboPowerDataToPool();
        }

        yield return StartCoroutine(LoadSinglePowers());
    }

    private IEnumerator LoadSinglePowers()
    { 

		// The list is read from the end. The fourth power added for the Magician's Hat goes above
		// the current index, so this loop never visits it again.
		for (int i = mPowersToBeLoaded.Count - 1; i >= 0; --i)
		{
			EPower currentPower = mPowersToBeLoaded[i];
			if (currentPower == EPower.NONE)
			{
				Debug.LogError("can't load NONE power");
				continue;
			}

			GenericPowerData powerData = PowerUtil.GetPowerData(currentPower);
			yield return StartCoroutine(powerData.LoadSpecificPowerData());

			if (powerData.PowerID == EPower.MAGICIANS_HAT) //If we're loading the Magician's Hat data, we want to add a 4rd random power.
			{
				List<GenericPowerData> powers = PowerUtil.GetAllUnlockedReleasedPower();
				// If fewer than 4 released powers are unlocked, or exactly 4 including Greatest
				// Hits, the draw uses every power instead.
				if ((powers.Count == 4 && powers.Contains(PowerUtil.GetPowerData(EPower.GREATEST_HITS))) || powers.Count < 4)
				{
					powers = PowerUtil.GetAllPower();
				}

				GenericPowerData data;
				bool skippedPowers;
				// Draws at random until the result is not NONE, Greatest Hits, the Magician's Hat
				// or an already equipped power. Each try waits one frame, and the loop ends only
				// once an allowed power is drawn.
				do
				{
					int index = Random.Range(0, powers.Count);
					data = powers[index];
					EPower id = data.PowerID;
					skippedPowers = id == EPower.NONE ||
							id == EPower.GREATEST_HITS ||
							id == EPower.MAGICIANS_HAT ||
							(id != EPower.MAGICIANS_HAT && id != EPower.GREATEST_HITS && InventoryManager.Instance.GetEquippedPowers().Contains(data.PowerID));
					yield return null;
				} while (skippedPowers);

				yield return StartCoroutine(data.LoadSpecificPowerData());

				if (AssetBundleManager.Instance.AssetBundleActive)
				{
					yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle(PowerUtil.GetPowerBundleVOKey(data)));
				}

				List<PreloadingData> toPreloadNew = data.SpecificData.ToPreload;
				for (int j = toPreloadNew.Count - 1; j >= 0; --j)
				{
					FXManager.Instance.AddPowerPool(toPreloadNew[j].Object, toPreloadNew[j].Quantity);
				}

				List<OptionalPowerPreloadingData> optionalToPreload = data.SpecificData.OptionalFXToPreload;
				for (int j = optionalToPreload.Count - 1; j >= 0; --j)
				{
					// Optional FX are pooled only when the power they depend on is unlocked.
					if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(optionalToPreload[j].Power))
					{
						FXManager.Instance.AddPowerPool(optionalToPreload[j].Object, optionalToPreload[j].Quantity);
					}
				}

				yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(data.SpecificData.SoundBankToLoad,
						SoundCategory.POWER_SFX.ToString()));

				RData soundBankRDataNew = PowerUtil.GetPowerVOSoundBank(data);
				if (!RData.IsNullOrEmpty(soundBankRDataNew))
				{
					yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(soundBankRDataNew, SoundCategory.VO.ToString()));
				}

				// The drawn power is stored on the hat's data and added to the shared list, so it
				// appears in PowerToBeLoaded.
				MagiciansHatData specificData = powerData.SpecificData as MagiciansHatData;
				specificData.m_FourthPower = data;
				mPowersToBeLoaded.Add(data.PowerID);
			}

			if (AssetBundleManager.Instance.AssetBundleActive)
			{
				yield return StartCoroutine(AssetBundleManager.Instance.OpenBundle(
						PowerUtil.GetPowerBundleVOKey(powerData)));
			}

			List<PreloadingData> toPreload = powerData.SpecificData.ToPreload;
			for (int j = toPreload.Count - 1; j >= 0; --j)
			{
				FXManager.Instance.AddPowerPool(toPreload[j].Object, toPreload[j].Quantity);
			}

			yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(powerData.SpecificData.SoundBankToLoad,
					SoundCategory.POWER_SFX.ToString()));

			RData soundBankRData = PowerUtil.GetPowerVOSoundBank(powerData);
			if (!RData.IsNullOrEmpty(soundBankRData))
			{
				yield return StartCoroutine(m_CombatTransitionManager.LoadSoundBank(soundBankRData, SoundCategory.VO.ToString()));
			}

			List<EnemyPreloadingData> enemiesToPreload = powerData.SpecificData.EnemiesToPreload;
			for (int j = enemiesToPreload.Count - 1; j >= 0; --j)
			{
				EEnemy enemy = enemiesToPreload[j].Enemy;
				RData rData = EEnemyMap.GetValue(enemy);
                // An enemy already loaded by LoadEnemies is not loaded again, but its progression
                // table is still reloaded and it is pooled with the power's quantity.
                if (!rData.IsLoaded)
                {
                    yield return rData.Load();
                }

				EnemyData enemyData = rData.target as EnemyData;

				m_CombatTransitionManager.AddRDataToUnload(enemyData.m_ProgressionTableData);
				yield return enemyData.m_ProgressionTableData.Load();
				enemyData.ProgressionTable = enemyData.m_ProgressionTableData.target as EnemyProgressionTable;

				FXManager.Instance.AddCombatSpecificPool(enemyData.VisualReference, enemiesToPreload[j].Quantity);

				m_CombatTransitionManager.AddRDataToUnload(rData);
			}
		}
	}

	/// <summary>
	/// Runs after every AddCombatSpecificPool and AddPowerPool call made by the earlier steps. The
	/// generic, combat-specific and power pools are built in that order.
	/// </summary>
	private IEnumerator LoadPools()
	{
		yield return FXManager.Instance.LoadGenericCombatPool();
		yield return FXManager.Instance.LoadCombatSpecificPool();
		yield return FXManager.Instance.LoadPowerPool();
	}
}
