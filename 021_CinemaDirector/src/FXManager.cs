/*
 * Manages pooled visual effects. At startup it looks up seven named pool groups from PoolManager
 * and builds per-group pool options. It then offers add, load and remove calls for each group.
 * Groups load asynchronously through PoolGroup.Load, with callbacks that set per-group flags;
 * those flags block repeat loads until the matching Remove call clears them. Adding combat pools
 * restarts a coroutine that waits for the group to load and then attaches FXOptimizer to each
 * pooled instance once. Playing an effect maps an EFX key to RData, takes an instance from the
 * named group, makes sure PlayingFX and FXOptimizer are attached, and calls Play; AddToPool stops
 * the instance's coroutines and releases it back.
 */
using UnityEngine;
using System.Collections;
using System;
using BelmeZa;

[FrimaManager]
public class FXManager : MonoSingleton<FXManager>
{
	public const string GENERIC_POOL_GROUP_NAME = "Generic";
	public const string MAP_POOL_GROUP_NAME = "Map";
	public const string UI_SPECIFIC_POOL_GROUP_NAME = "UISpecific";
	public const string COMBAT_GENERIC_POOL_GROUP_NAME = "CombatGeneric";
	public const string COMBAT_SPECIFIC_POOL_GROUP_NAME = "CombatSpecific";
	public const string POWER_POOL_GROUP_NAME = "Power";
	public const string SQUIREROOM_POOL_GROUP_NAME = "SquireRoom";
	/// <summary>
	/// Static, so other code can read it without the instance. It holds -1 until Init runs, then
	/// the integer ID Unity assigns to the "_Dissolve" shader property name, which lets material
	/// calls skip looking the property up by its string.
	/// </summary>
	public static int m_HashedDissolveString = -1;

	/// <summary>
	/// Passed as the third BasicPoolOption argument for the combat generic, combat specific and
	/// power options; the map and squire room options use 30 and 20 instead.
	/// </summary>
	public const int MAX_PRELOAD_FX_PER_POOL_IOS = 10;

	/// <summary>
	/// Cached PoolManager singleton, set in Init; every method that touches a pool group depends on
	/// Init having run first.
	/// </summary>
	private PoolManager mPMInstance;

	private PoolGroup m_GenericPoolGroup;

	private PoolGroup mMapPoolGroup;
	private IPoolOption mMapPoolOption;
	/// <summary>
	/// Set only by OnMapFXLoaded and cleared by RemoveMapFXPools; PrePoolMapFX polls it each frame
	/// to know when the map group has finished loading.
	/// </summary>
	private bool m_OnMapPoolLoaded = false;
	
	/// <summary>
	/// Guards LoadUISPecificPools. It becomes true as soon as a load is requested, not when that
	/// load completes, and stays true until RemoveUISpecificPools clears it.
	/// </summary>
	private bool m_UiSpecificPoolAlreadyLoaded = false;
	private PoolGroup m_UISpecificPoolGroup;

	private PoolGroup mCombatGenericPoolGroup;
	private IPoolOption mCombatGenericPoolOption;
	/// <summary>
	/// Shared by LoadMinimalGenericCombatPool and LoadGenericCombatPool; set by OnGenericPoolLoaded
	/// and cleared by RemoveAllGenericCombatPools.
	/// </summary>
	private bool m_IsGenericPoolLoaded = false;

	private PoolGroup mCombatSpecificPoolGroup;
	private IPoolOption mCombatSpecificPoolOption;
	
	private PoolGroup mPowerPoolGroup;
	private IPoolOption mPowerPoolOption;
	/// <summary>
	/// Set by OnPowerPoolLoaded once the power group finishes loading; LoadPowerPool returns null
	/// while it is true.
	/// </summary>
	private bool m_IsPowerPoolLoaded = false;

	private PoolGroup m_SquireRoomPoolGroup;
	private IPoolOption m_SquireRoomPoolOption;

	/// <summary>
	/// Called through MonoSingleton. It resolves each named group once and creates the BasicPool
	/// options. The UI-specific and Generic groups get no option field of their own and are filled
	/// using the combat specific option.
	/// </summary>
	protected override void Init()
	{
		mPMInstance = MonoSingleton<PoolManager>.Instance;
		m_GenericPoolGroup = mPMInstance.GetPoolGroup(GENERIC_POOL_GROUP_NAME);		

		mMapPoolGroup = mPMInstance.GetPoolGroup(MAP_POOL_GROUP_NAME);
		mMapPoolOption = new BasicPoolOption(typeof(BasicPool), true, 30);

		m_UISpecificPoolGroup = mPMInstance.GetPoolGroup(UI_SPECIFIC_POOL_GROUP_NAME);

		mCombatGenericPoolGroup = mPMInstance.GetPoolGroup(COMBAT_GENERIC_POOL_GROUP_NAME);
		mCombatGenericPoolOption = new BasicPoolOption(typeof(BasicPool), true, MAX_PRELOAD_FX_PER_POOL_IOS);

		mCombatSpecificPoolGroup = mPMInstance.GetPoolGroup(COMBAT_SPECIFIC_POOL_GROUP_NAME);
		mCombatSpecificPoolOption = new BasicPoolOption(typeof(BasicPool), true, MAX_PRELOAD_FX_PER_POOL_IOS);

		mPowerPoolGroup = mPMInstance.GetPoolGroup(POWER_POOL_GROUP_NAME);
		mPowerPoolOption = new BasicPoolOption(typeof(BasicPool), true, MAX_PRELOAD_FX_PER_POOL_IOS);

		m_SquireRoomPoolGroup = mPMInstance.GetPoolGroup(SQUIREROOM_POOL_GROUP_NAME);
		m_SquireRoomPoolOption = new BasicPoolOption(typeof(BasicPool), true, 20);

		m_HashedDissolveString = Shader.PropertyToID("_Dissolve");
	}

	/// <summary>
	/// Reads the group's own IsLoaded on every call, so it works for any group name, unlike the
	/// cached flags, which exist only for the map, UI-specific, power and combat generic groups.
	/// </summary>
	public bool PoolIsLoaded(string aPoolGroupName)
	{
		return mPMInstance.GetPoolGroup(aPoolGroupName).IsLoaded;
	}

	// ---- Generic FX ------------------------------------------------------------------------
	public void PrePoolGenericFX()
	{
		// Adds three instances of the click effect and two of the forbidden-click effect; the
		// group loads with no callback, so nothing records when it finishes.
		m_GenericPoolGroup.AddPool(FXToRDataMapper.Value[EFX.UI_CLICK], 3, mCombatSpecificPoolOption);
		m_GenericPoolGroup.AddPool(FXToRDataMapper.Value[EFX.UI_FORBIDDEN_CLICK], 2, mCombatSpecificPoolOption);
		m_GenericPoolGroup.Load(null);
	}

	// ---- Map FX ----------------------------------------------------------------------------
	public IEnumerator PrePoolMapFX()
	{
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.FORTREX_DUST], 2, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.WORLD_MAP_FLOOR_MARKER], 1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_ENERGYWAVE], 3, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.TELEPORTATION_UP], 1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.TELEPORTATION_DOWN], 1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.TELEPORTATION_ACTIVE], 1, mMapPoolOption);

		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.SHEEP_EXPLOSION], 3, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.GOLDEN_SHEEP_EXPLOSION], 1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.GOLDEN_SHEEP_SPARKLE], 1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.MEMORY_BIT], 10, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.LOOT_COLLECT], 5, mMapPoolOption);

		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.CHALLENGE_COMPLETION], 1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.TOAST], 2, mMapPoolOption);

		// The quest menu's four cards come from the UI specific group while the map is shown.
		AddUISpecificPool(FXToRDataMapper.Value[EFX.QUEST], 4);
		// LoadUISPecificPools throws UnauthorizedAccessException if the UI-specific group was
		// already loaded, so RemoveMapFXPools (which calls RemoveUISpecificPools) must run before
		// this coroutine runs again.
		LoadUISPecificPools();

		// The callback sets m_OnMapPoolLoaded, and the loop yields one frame at a time until then,
		// so a caller that yields this coroutine resumes only after the map group reports loaded.
		// If the callback never fires, the coroutine never ends.
		mMapPoolGroup.Load(new Action<PoolGroup>(OnMapFXLoaded));
		while (!m_OnMapPoolLoaded)
			yield return null;
	}

	/// <summary>
	/// Load completion callback; the PoolGroup argument is ignored and only the flag is set.
	/// </summary>
	void OnMapFXLoaded(PoolGroup aPoolGroup)
	{
		m_OnMapPoolLoaded = true;
	}

	/// <summary>
	/// Clears the flag first so a later PrePoolMapFX waits for a fresh load. It then empties the
	/// map group and the UI-specific group, which also allows LoadUISPecificPools to run again.
	/// </summary>
	public void RemoveMapFXPools()
	{
		m_OnMapPoolLoaded = false;
		mMapPoolGroup.RemoveAllPools();
		RemoveUISpecificPools();
	}


	// ---- UI FX --------------------------------------------------------------------------
	public void AddUISpecificPool(RData aRData, int aQuantity)
	{
		m_UISpecificPoolGroup.AddPool(aRData, aQuantity, mCombatSpecificPoolOption);
	}

	/// <summary>
	/// Throws on a second call until RemoveUISpecificPools runs. aLoadedCallback is handed straight
	/// to PoolGroup.Load and may be null.
	/// </summary>
	public void LoadUISPecificPools(Action<PoolGroup> aLoadedCallback = null)
	{
		if (!m_UiSpecificPoolAlreadyLoaded)
		{
			m_UISpecificPoolGroup.Load(aLoadedCallback);
			m_UiSpecificPoolAlreadyLoaded = true;
		}
		else
		{
			throw new UnauthorizedAccessException("Cant load UiSpecific if the pool is already loaded");
		}
	}

	/// <summary>
	/// Resets the guard before removing, so LoadUISPecificPools can be called again for a new set
	/// of pools.
	/// </summary>
	public void RemoveUISpecificPools()
	{
		m_UiSpecificPoolAlreadyLoaded = false;
		m_UISpecificPoolGroup.RemoveAllPools();
	}


	// ---- Combat Specific Pool FX -------------------------------------------------------
	/// <summary>
	/// Adds a power to the Combat's Specific Pool Group. Should never be used, exept in the menu.
	/// </summary>
	/// <param name="aRData">A RData.</param>
	/// <param name="aQuantity">A quantity.</param>
	public void AddCombatSpecificPool(RData aRData, int aQuantity, bool aForceQuantity = false)
	{
		// A null or empty RData is skipped silently: no pool is added and no optimizer coroutine
		// is restarted.
		if (!RData.IsNullOrEmpty(aRData))
		{
			if (!aForceQuantity)
			{
				// GetQuantityToPreload returns its argument unchanged, so a request of 4 adds 4
				// whether or not aForceQuantity is set.
				aQuantity = GetQuantityToPreload(aQuantity);
			}
			// Add the pool group if not added
			mCombatSpecificPoolGroup.AddPool(aRData, aQuantity, mCombatSpecificPoolOption);

			// Stopping by name and then starting again leaves at most one waiting optimizer
			// coroutine, even when many pools are added in a row. Unity can stop a coroutine by
			// name only if it was started by name, so both calls use the string form.
			StopCoroutine("OptimizeCombatSpecificPoolGroup");
			StartCoroutine("OptimizeCombatSpecificPoolGroup");
		}
	}

	int GetQuantityToPreload(int aQuantity)
	{
		return aQuantity;
	}

	/// <summary>
	/// Optimize the pool instances once the pool group is loaded
	/// </summary>
	IEnumerator OptimizeCombatSpecificPoolGroup()
	{
		// Waits one frame at a time until the group reports IsLoaded. If the field is null the
		// loop exits at once and OptimizePool returns early; if the group never loads, the
		// coroutine keeps waiting until it is stopped.
		while (mCombatSpecificPoolGroup != null && !mCombatSpecificPoolGroup.IsLoaded)
		{
			yield return null;
		}

		OptimizePool(mCombatSpecificPoolGroup);
	}

	/// <summary>
	/// Same wait-then-optimize sequence for the combat generic group, restarted by
	/// AddGenericCombatPool.
	/// </summary>
	IEnumerator OptimizeCombatGenericPoolGroup()
	{
		while (mCombatGenericPoolGroup != null && !mCombatGenericPoolGroup.IsLoaded)
		{
			yield return null;
		}

		OptimizePool(mCombatGenericPoolGroup);
	}

	/// <summary>
	/// Treats every BasicPool under the group as a pool and each direct child of its GameObject as
	/// one pooled instance; grandchildren are not visited. FXOptimizer also serves as a marker, so
	/// an instance already optimized here or by PlayFXByRData is skipped and Optimize runs once per
	/// instance across these two paths.
	/// </summary>
	void OptimizePool(PoolGroup aPoolGroup)
	{
		if (aPoolGroup == null) return;
		// Get all poolGroup
		BasicPool[] basicPools = aPoolGroup.GetComponentsInChildren<BasicPool>();
		
		for (int i = 0; i < basicPools.Length; i++)
		{

			// get all instances
			GameObject go = basicPools[i].gameObject;

			for (int j = 0; j < go.transform.childCount; j++)
			{
				GameObject bpItem = go.transform.GetChild(j).gameObject;

				if (bpItem.GetComponent<FXOptimizer>() == null)
				{
					bpItem.AddComponent<FXOptimizer>().Optimize();
				}
			}
		}
	}

	// ---- Squire Room Pool FX --------------------------------------------------------
    public void AddSquireRoomPool(RData aRData, int aQuantity)
    {
        // Squire room pools use their own option and are loaded by LoadSquireRoomPool; no
        // optimizer pass is started for them.
        m_SquireRoomPoolGroup.AddPool(aRData, aQuantity, m_SquireRoomPoolOption);
    }


	/// <summary>
	/// Removes a specific power from the SpecificPoolGroup. Should never be used, unless in the menu.
	/// </summary>
	/// <param name="aPool">A RData.</param>
	public void RemoveCombatSpecificPool(RData aPool)
	{
		// Calls RetreiveAllInstances before RemovePool, so it acts on the pool while that pool is
		// still registered in the group.
		mCombatSpecificPoolGroup.RetreiveAllInstances(aPool);
		mCombatSpecificPoolGroup.RemovePool(aPool);
	}

	/// <summary>
	/// Removes all powers from the SpecificPoolGroup. Should never be used, unless in the menu.
	/// </summary>
	public void RemoveAllCombatSpecificPools()
	{
		// No loaded flag is reset here; LoadCombatSpecificPool has no guard to re-enable.
		mCombatSpecificPoolGroup.RemoveAllPools();
	}

	/// <summary>
	/// Returns the Coroutine from PoolGroup.Load so that callers can yield on it.
	/// </summary>
	public Coroutine LoadCombatSpecificPool()
	{
		return mCombatSpecificPoolGroup.Load(null);
	}

    public Coroutine LoadSquireRoomPool()
    {
        return m_SquireRoomPoolGroup.Load(null);
    }

	// ---- Power pool FX ---------------------------------------------------------------------
	public void AddPowerPool(RData aRData, int aQuantity)
	{
		// No quantity adjustment and no optimizer pass, unlike the combat add methods.
		mPowerPoolGroup.AddPool(aRData, aQuantity, mPowerPoolOption);
	}

	/// <summary>
	/// Removes all powers from the PowerPoolGroup. Should never be used, unless in the menu or after each mission.
	/// </summary>
	public void RemoveAllPowerPools()
	{
		// Clearing the flag first lets the next LoadPowerPool call load the group again.
		m_IsPowerPoolLoaded = false;
		mPowerPoolGroup.RemoveAllPools();
	}

	public Coroutine LoadPowerPool()
	{
		// While the group is loaded this returns null instead of a Coroutine; a caller that does
		// yield return on the result then waits a single frame.
		if(m_IsPowerPoolLoaded) {
			return null;
		}
		return mPowerPoolGroup.Load(new Action<PoolGroup>(OnPowerPoolLoaded));
	}

	void OnPowerPoolLoaded(PoolGroup aResult)
	{
		m_IsPowerPoolLoaded = true;
	}

	/// <summary>
	/// Load only FX that are necessary at intro time
	/// </summary>
	public Coroutine LoadMinimalGenericCombatPool()
	{
		// Shares m_IsGenericPoolLoaded with LoadGenericCombatPool. Once this minimal set has
		// loaded, LoadGenericCombatPool returns null without adding its larger list, until
		// RemoveAllGenericCombatPools resets the flag.
		if(m_IsGenericPoolLoaded) {
			return null;
		}
		// Each call maps the key through FXToRDataMapper; keys that map to null or empty RData add
		// nothing.
		AddGenericCombatPool(EFX.POULET, 1);
		AddGenericCombatPool(EFX.LOOT_COLLECT, 1);

		AddGenericCombatPool(EFX.ENEMY_NEX17_DEATH, 6);

		AddGenericCombatPool(EFX.STUNNED_FX, 1);
		AddGenericCombatPool(EFX.KNIGHT_HEAL, 1);
		AddGenericCombatPool(EFX.DAMAGE_TEXT, 10);

		AddGenericCombatPool(EFX.SHIELD_RAISED_IDLE, 1);
		AddGenericCombatPool(EFX.FLOATING_HEALTH_TEXT, 1);
		AddGenericCombatPool(EFX.FLOATING_TEXT_DAMAGE_TAKEN, 1);
		AddGenericCombatPool(EFX.POISON_STATE, 1);

		AddGenericCombatPool(EFX.DANGER_ZONE, 1);
		AddGenericCombatPool(EFX.SHOOTING_ZONE, 1);
		AddGenericCombatPool(EFX.FLOOR_MARKER, 1);

		AddGenericCombatPool(EFX.GENERIC_BURN, 1);
		AddGenericCombatPool(EFX.COMBO_ACTIVATE_BEAM, 1);

		AddGenericCombatPool(EFX.ENEMY_SPAWN_LIGHTNING, 3);

		AddGenericCombatPool(EFX.COMBO_ACTIVATE_STEAM, 1);

		AddGenericCombatPool(EFX.BLIND_ICON, 1);
		AddGenericCombatPool(EFX.IMMUNE_ICON, 1);
		AddGenericCombatPool(EFX.CONFUSED_ICON, 1);

		// Uses the same OnGenericPoolLoaded callback as the full load, so either load marks the
		// group loaded.
		return mCombatGenericPoolGroup.Load(new Action<PoolGroup>(OnGenericPoolLoaded));
	}

	/// <summary>
	/// Load basic Generic FX pool only.
	/// Must be called only ONCE (if not already loaded)
	/// </summary>
	public Coroutine LoadGenericCombatPool()
	{
		if(m_IsGenericPoolLoaded) {
			return null;
		}

		// Arena battles skip this block, so no MEMORY_BIT, DAMAGE_TEXT, blueprint token, POULET,
		// LOOT_COLLECT or chest pools are added for them. CurrentMissionData must be non-null at
		// this point.
		if (MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData.BattleType != EBattleType.ARENA)
		{
			AddGenericCombatPool(EFX.MEMORY_BIT, 15);
			AddGenericCombatPool(EFX.DAMAGE_TEXT, 10);

			AddGenericCombatPool( EFX.BLUEPRINT_TOKEN_BRONZE, 1);
			AddGenericCombatPool( EFX.BLUEPRINT_TOKEN_SILVER, 1);
			AddGenericCombatPool( EFX.BLUEPRINT_TOKEN_GOLD, 1);

			AddGenericCombatPool(EFX.POULET, 1);
			AddGenericCombatPool(EFX.LOOT_COLLECT, 3);

			// Chest pools come from LootManager's own method, still inside the non-arena branch.
			MonoSingleton<LootManager>.Instance.AddChestsToCombatPool();

		}


		AddGenericCombatPool(EFX.ENEMY_NEX17_DEATH, 4);
		AddGenericCombatPool(EFX.ENEMY_NEX18_DEATH, 2);
		AddGenericCombatPool(EFX.ENEMY_NEX17_BIG_DEATH, 1);
		AddGenericCombatPool(EFX.ENEMY_NEX18_BIGDEATH, 1);

		AddGenericCombatPool(EFX.STUNNED_FX, 1);
		AddGenericCombatPool(EFX.ELITE_FX, 1);
		AddGenericCombatPool(EFX.KNIGHT_HEAL, 1);

		AddGenericCombatPool(EFX.SHIELD_RAISED_IDLE, 1);
		AddGenericCombatPool(EFX.FLOATING_HEALTH_TEXT, 1);
		AddGenericCombatPool(EFX.FLOATING_TEXT_DAMAGE_TAKEN, 3);
		AddGenericCombatPool(EFX.POISON_STATE, 1);

		AddGenericCombatPool(EFX.DANGER_ZONE, 1);
		AddGenericCombatPool(EFX.SHOOTING_ZONE, 1);

		AddGenericCombatPool(EFX.KNIGHT_SWITCH_OUT, 1);
		AddGenericCombatPool(EFX.FLOOR_MARKER, 1);

		AddGenericCombatPool(EFX.GENERIC_BURN, 1);
		
		AddGenericCombatPool(EFX.BLIND_ICON, 1);
		AddGenericCombatPool(EFX.IMMUNE_ICON, 1);
		AddGenericCombatPool(EFX.CONFUSED_ICON, 1);


		// Read once and reused for both the input beam choice and the branch below.
		bool isMechMission = MonoSingleton<CombatManager>.Instance.IsCurrentMissionMech();
		// Outside mech missions this requests EFX.NONE. AddGenericCombatPool adds nothing when
		// the mapped RData is null or empty.
		AddGenericCombatPool((isMechMission) ? EFX.CUBE_CRAWLER_INPUT_BEAM : EFX.NONE, 1);

		AddGenericCombatPool(EFX.ENEMY_SPAWN_LIGHTNING, 3);
		
		// Mech missions get the combo, stone armor and pillar effects and SPAWN_TELEGRAPH with
		// quantity 0. Other missions get UI_POWER_READY and six SPAWN_TELEGRAPH instead.
		if(isMechMission)
		{
			AddGenericCombatPool(EFX.COMBO_ACTIVATE_BEAM, 1);
			AddGenericCombatPool(EFX.COMBO_ACTIVATE_STEAM, 1);
			AddGenericCombatPool(EFX.FX_STONE_ARMOR, 1);
			AddGenericCombatPool(EFX.FX_STONE_ARMOR_ELECTRIC_ARC, 1);
			AddGenericCombatPool(EFX.FX_STONE_ARMOR_LIGHTNING, 1);
			AddGenericCombatPool(EFX.FX_STONE_ARMOR_EXPLODE, 1);
			AddGenericCombatPool(EFX.SPAWN_TELEGRAPH, 0);
			AddGenericCombatPool(EFX.GPI_PILLAR_BREAK, 1);
		}
		else
		{
			AddGenericCombatPool(EFX.UI_POWER_READY, 1);
			AddGenericCombatPool(EFX.SPAWN_TELEGRAPH, 6);
		}

		//FX that play when all parts of an Enemy are destroyed
		AddGenericCombatPool(EFX.ENEMY_DEATH, 5);

		//FX the enemies play by name from this pool
		AddGenericCombatPool(EFX.GOBLIN_DUST, 3);
		AddGenericCombatPool(EFX.SMOKE_POOF, 3);
		AddGenericCombatPool(EFX.BLOBLIN_MELEE_ATTACK, 3);
		AddGenericCombatPool(EFX.ACID_SHOOT, 3);
		AddGenericCombatPool(EFX.ACID_BALL, 3);
		AddGenericCombatPool(EFX.ACID_PUDDLE, 3);
		AddGenericCombatPool(EFX.ACID_SPIDER_SPLASH, 3);
		AddGenericCombatPool(EFX.FIRE_SPIT, 3);
		AddGenericCombatPool(EFX.GENERIC_GLOBLIN_FIRE, 3);
		AddGenericCombatPool(EFX.GENERIC_BLOBLIN_FIRE_LARGE, 3);
		AddGenericCombatPool(EFX.LAVA_SOLDIER_NORMAL_IMPACT, 3);
		AddGenericCombatPool(EFX.LAVA_SOLDIER_CHARGE_IMPACT, 3);
		AddGenericCombatPool(EFX.FIREBALL_IMPACT, 3);
		AddGenericCombatPool(EFX.DARK_PROJECTILE_IMPACT, 3);
		AddGenericCombatPool(EFX.JESTRO_SLOW_ZONE, 1);
		AddGenericCombatPool(EFX.JESTRO_CLONE_FX, 1);
		AddGenericCombatPool(EFX.PILLAR_OF_FLAME, 3);
		AddGenericCombatPool(EFX.SPIDER_FIRESHIFTER_FIREBALL, 3);
		AddGenericCombatPool(EFX.SPIDER_WEB_BALL, 1);
		AddGenericCombatPool(EFX.SPIDER_WEB_SHOOT, 1);
		AddGenericCombatPool(EFX.SPIDER_WEB_IMPACT, 1);
		AddGenericCombatPool(EFX.FIRE_SCORPION_TAIL_BOMB, 2);
		AddGenericCombatPool(EFX.GENERIC_IMPACT, 3);
		AddGenericCombatPool(EFX.MAGMA_CLAPPER_BALL, 3);
		AddGenericCombatPool(EFX.MAGMA_CLAPPER_BALL_FLOOR, 3);
		AddGenericCombatPool(EFX.STOMPER_MAGE_BOLT, 3);
		AddGenericCombatPool(EFX.MAGMA_CLAPPER_ERUPT_BALL, 3);
		AddGenericCombatPool(EFX.SPARKK_SEA_DRAGON_TRAIL, 1);
		AddGenericCombatPool(EFX.SPARKK_SEA_DRAGON_TRAIL_COLLIDER, 10);
		AddGenericCombatPool(EFX.SPARKK_SEA_DRAGON_WAVE, 1);

		//FX the Thundershock status plays on the knight's weapon from this pool
		AddGenericCombatPool(EFX.THUNDERSHOCK_WEAPON_TRAIL, 1);
		AddGenericCombatPool(EFX.THUNDERSHOCK_WEAPON_HIT, 3);

		// Loading starts only after every AddPool call above. Each AddGenericCombatPool call
		// restarted the optimizer coroutine, which now waits for this load to finish.
		return mCombatGenericPoolGroup.Load(new Action<PoolGroup>(OnGenericPoolLoaded));
	}

	void OnGenericPoolLoaded(PoolGroup aResult)
	{
		m_IsGenericPoolLoaded = true;
	}

	/// <summary>
	/// GetComponentsInChildren&lt;Transform&gt; includes the parent itself, so the parent and its
	/// active descendants get a_Layer; inactive descendants are not returned and keep their layer.
	/// </summary>
	public void ChangeLayers(Transform a_ParentTransform,int a_Layer)
	{
		Transform[] childrens = a_ParentTransform.GetComponentsInChildren<Transform>();

		foreach( Transform child in childrens)
		{
			child.gameObject.layer = a_Layer;
		}
	}

	/// <summary>
	/// Adds a power to the generic pool group
	/// </summary>
	/// <param name="aEFX">A FX key.</param>
	/// <param name="aQuantity">A quantity.</param>
	public void AddGenericCombatPool(EFX aEFX, int aQuantity, bool aForceQuantity = false)
	{
		RData fxRData = FXToRDataMapper.Value[aEFX];

		// Filtering here lets callers pass any key, including ones with no mapped effect, without
		// adding an empty pool.
		if (!RData.IsNullOrEmpty(fxRData))
		{
			if (!aForceQuantity)
			{
				aQuantity = GetQuantityToPreload(aQuantity);
			}
			// Add the pool group if not added
			mCombatGenericPoolGroup.AddPool(fxRData, aQuantity, mCombatGenericPoolOption);

			// Same restart-by-name pattern as AddCombatSpecificPool: only the latest
			// OptimizeCombatGenericPoolGroup keeps waiting.
			StopCoroutine("OptimizeCombatGenericPoolGroup");
			StartCoroutine("OptimizeCombatGenericPoolGroup");
		}
	}
	
	/// <summary>
	/// Removes all powers from the generic pool group
	/// </summary>
	public void RemoveAllGenericCombatPools()
	{
		// Resetting the shared flag re-enables both LoadMinimalGenericCombatPool and
		// LoadGenericCombatPool.
		m_IsGenericPoolLoaded = false;
		mCombatGenericPoolGroup.RemoveAllPools();
	}

	/// <summary>
	/// The group name defaults to CombatGeneric; the instance is released to whichever group is
	/// named. Objects without PlayingFX skip the callback but are still released.
	/// </summary>
	public void AddToPool(GameObject aGO, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, Action<PlayingFX> aOnAddedToPool = null)
	{
		if(aGO != null) {
			PlayingFX lPlayingFX = aGO.GetComponent<PlayingFX>();
			if(lPlayingFX != null) {
				// Halts every coroutine running on the PlayingFX component before the callback and
				// the release, so none of them keeps running on the recycled object.
				lPlayingFX.StopAllCoroutines();
				if(aOnAddedToPool != null) {
					aOnAddedToPool(lPlayingFX);
				}
			}

			PoolGroup lPG = mPMInstance.GetPoolGroup(aPoolGroupName);
			// If no group is returned for the name, nothing is released.
			if(lPG != null) {
				lPG.ReleaseInstance(aGO);
			}
		}
	}


	/// <summary>
	/// Disabling emission stops new particles but lets live ones finish; pass
	/// aStopAllParticulesAlive to Clear them at once. The true argument includes inactive children,
	/// so their emission is switched off as well.
	/// </summary>
	public void StopParticleEmitters(GameObject aFX, bool aStopAllParticulesAlive = false)
	{
		if(aFX != null) {
			ParticleSystem[] lPS = aFX.GetComponentsInChildren<ParticleSystem>(true);
			for(int i = 0; i < lPS.Length; i++)
			{
                ParticleSystem.EmissionModule lEE = lPS[i].emission;
				lEE.enabled = false;
				if(aStopAllParticulesAlive) {
					lPS[i].Clear();
				}
			}
		}
	}

	/// <summary>
	/// Counterpart of StopParticleEmitters: re-enables emission on every system, inactive children
	/// included.
	/// </summary>
	public void PlayParticleEmitters(GameObject aFX)
	{
		if(aFX != null) {
			ParticleSystem[] lPS = aFX.GetComponentsInChildren<ParticleSystem>(true);
			for(int i = 0; i < lPS.Length; i++)
			{
				ParticleSystem.EmissionModule lEE = lPS[i].emission;
				lEE.enabled = true;
			}
		}
	}

	/// <summary>
	/// Simulate advances each system to aTime seconds and Play continues from that point. The root
	/// is handled first; the child lookup that follows also returns the root's own ParticleSystem
	/// and skips inactive children.
	/// </summary>
	public void SetTimeParticleEmitters(GameObject aFX, float aTime)
	{
		if(aFX != null) 
		{
			ParticleSystem pparticle = aFX.GetComponent<ParticleSystem>();
			if(pparticle != null)
			{
				pparticle.Simulate(aTime);
				pparticle.Play();
			}

			ParticleSystem[] lPS = aFX.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < lPS.Length; i++)
			{
				lPS[i].Simulate(aTime);
				lPS[i].Play();
			}
		}

	}

	/// <summary>
	/// Multiplies each active system's constant start size, so scaling is cumulative: calling with
	/// 2 twice on a start size of 0.5 gives 1, then 2. Unlike the other particle helpers, aFX must
	/// be non-null here.
	/// </summary>
	public void ScaleParticlesFX(GameObject aFX, float aSize)
	{
		ParticleSystem[] lPS = aFX.GetComponentsInChildren<ParticleSystem>();

		for(int i = 0; i < lPS.Length; i++)
		{
			ParticleSystem.MainModule lMAIN = lPS[i].main;
			lMAIN.startSize = lMAIN.startSize.constant * aSize;
		}
    }

	/// <summary>
	/// Gets the from pool.
	/// </summary>
	/// <returns>The from pool.</returns>
	/// <param name="aRData">A RData.</param>
	/// <param name="aPoolGroupName">Pool group name.</param>
	/// <param name="aIsOptional">If property is set to true function wont generate console.error if fx is missing</param>
	public GameObject GetFromPool(RData aRData, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, bool aIsOptional = false)
	{
		PoolGroup pg = mPMInstance.GetPoolGroup(aPoolGroupName);

		// The optional path checks the pool before taking an instance and returns null if it is
		// missing or empty. For example, a pool of 3 with all 3 handed out has AvailableCount 0
		// and yields null.
		if(aIsOptional){
			IPool l_Pool;
			pg.GetPool(aRData, out l_Pool);
			BasicPool l_BasicPool = l_Pool as BasicPool;
			// A pool that exists but is not a BasicPool also counts as full, because the as-cast
			// yields null.
			bool is_pool_full = l_BasicPool == null || l_BasicPool.AvailableCount < 1;

			// Pool doesnt exist or has no available instance
			if(is_pool_full){
				return null;
			}
		}

		// The non-optional path does no availability check; what a missing or exhausted pool
		// returns is up to PoolGroup.GetInstance.
		GameObject go = pg.GetInstance(aRData);

		return go;
	}

	/// <summary>
	/// Gets the FX ordered within a poolgroup
	/// </summary>
	/// <param name="aFX">FX Enumerator.</param>
	/// <param name="aPoolGroupName">Pool group name.</param>
	/// <param name="aIsOptional">If property is set to true function wont generate console.error if fx is missing</param>
	public PlayingFX PlayFX(EFX aFX, float aDuration = 0f, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aInitRenderers = false, bool aIsOptional = false)
	{
		// Resolves the key to RData; the overloads without a position pass Vector3.zero for both
		// position and orientation.
		RData fxRData = FXToRDataMapper.Value[aFX];

		return PlayFXByRData(fxRData, Vector3.zero, Vector3.zero, aDuration, aPoolGroupName, aFadeEffectStartTime, aInitRenderers, aIsOptional);
	}

	public PlayingFX PlayFX(EFX aFX, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0f, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aInitRenderers = false, bool aIsOptional = false)
	{
		RData fxRData = FXToRDataMapper.Value[aFX];

		return PlayFXByRData(fxRData, aPos, aOrientation, aDuration, aPoolGroupName, aFadeEffectStartTime, aInitRenderers, aIsOptional);
	}

	/// <summary>
	/// Play specific FX (useful for Specific Pool) - Already optimized not to generate console error if FX is missing
	/// </summary>
	/// <param name="aRData">FX RData.</param>
	/// <param name="aPoolGroupName">Pool group name.</param>
	/// <param name="aIsOptional">If property is set to true function wont generate console.error if fx is missing</param>
	public PlayingFX PlayFX(RData aRData, float aDuration = 0f, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aInitRenderers = false, bool aIsOptional = false)
	{
		return PlayFXByRData(aRData, Vector3.zero, Vector3.zero, aDuration, aPoolGroupName, aFadeEffectStartTime, aInitRenderers, aIsOptional);
	}

	public PlayingFX PlayFX(RData aRData, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0f, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aInitRenderers = false, bool aIsOptional = false)
	{
		return PlayFXByRData(aRData, aPos, aOrientation, aDuration, aPoolGroupName, aFadeEffectStartTime, aInitRenderers, aIsOptional);
	}

	/// <summary>
	/// Every PlayFX overload funnels here. It attaches PlayingFX and FXOptimizer on first use of an
	/// instance, so instances created after OptimizePool ran are still optimized once. aDuration,
	/// aFadeEffectStartTime and aInitRenderers go to PlayingFX.Play unchanged; null is returned
	/// when no instance is obtained.
	/// </summary>
	PlayingFX PlayFXByRData(RData aRData, Vector3 aPos, Vector3 aOrientation, float aDuration, string aPoolGroupName, float aFadeEffectStartTime = -1, bool aInitRenderers = false, bool aIsOptional = false)
	{
		GameObject go = GetFromPool(aRData, aPoolGroupName, aIsOptional);
		
		if (go != null)
		{
			PlayingFX pfx = go.GetComponent<PlayingFX>();

			if (pfx == null)
			{
				pfx = go.AddComponent<PlayingFX>();
			}

			FXOptimizer fxOptimizer = go.GetComponent<FXOptimizer>();

			if (fxOptimizer == null)
			{
				fxOptimizer = go.AddComponent<FXOptimizer>();
				fxOptimizer.Optimize();
			}

			pfx.Play(aPos, aOrientation, aDuration, aPoolGroupName, aFadeEffectStartTime, aInitRenderers);

			return pfx;
		}
		return null;
	}

	/// <summary>
	/// Reflects completed loads only; it stays false while a load is in progress.
	/// </summary>
	public bool IsGenericPoolLoaded
	{
		get { return m_IsGenericPoolLoaded; }
	}

	public bool IsPowerPoolLoaded
	{
		get { return m_IsPowerPoolLoaded; }
	}
}
