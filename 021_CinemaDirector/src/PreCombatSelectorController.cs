/*
 * Runs the pre-combat menu flow for the current mission. It picks which screens apply from
 * progression and mission data, loads them through UnityScreenManagerGame, then moves the player
 * through knight, power, weakness evaluation and gem equip screens until
 * CombatTransitionManager.OnCombatReady is called. A stack of visited screens drives the back
 * button: each Show method subscribes to its screen's events and each Hide method unsubscribes.
 * Entering and leaving the crafting screen goes through a small state machine that animates a
 * dissolve shader and swaps the craft scene at the midpoint. While the weakness screen is open,
 * the chosen knight and the mission miniboss are spawned from combat pools and walked onto
 * podiums.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class PreCombatSelectorController : MonoBehaviour
{
	/// <summary>
	/// The two GO_TO values are transient states: their OnEnter handlers record the destination in
	/// m_TransitionState and switch straight to IN_TRANSITION_UP. The destination then stays
	/// readable during the up and down phases.
	/// </summary>
	private enum ETransitionState
	{
		GO_TO_CRAFT_SCREEN,
		GO_TO_OTHER_SCREEN,
		IN_TRANSITION_UP = 3,
		IN_TRANSITION_DOWN,
		WAITING_TRANSITION_ORDER
	}

	private const float START_DISSOLVE_VALUE = 1f;

	private const float END_DISSOLVE_VALUE = 0f;

	private const float TRANSITION_SPEED = 1f;

	private const string DISSOLVE_ID = "_Dissolve";

	private const string TRANSITION_SOUND = "GemScreenTransition_SFX";

	public Renderer m_MerlocRenderer;

	public Renderer m_MerlocStaffRenderer;

	public GameObject m_CraftMenuScene;

	public Renderer m_TransitionScreenRenderer;

	public GameObject m_KnightPodium;

	public GameObject m_EnemyPodium;

	/// <summary>
	/// Screens that apply to this mission, in flow order: knight, power, weakness, then equip and
	/// craft. It is filled once in LoadSelectorScreen and read to set Next buttons and to decide on
	/// pool loading.
	/// </summary>
	private List<EScreen> m_ScreenOrder = new List<EScreen>();

	/// <summary>
	/// Screens already passed, most recent on top. Pushed when a selection completes and popped by
	/// BackToPreviousScreen to reopen that screen; when it is empty, back leaves the whole
	/// selector.
	/// </summary>
	private Stack<EScreen> m_ScreenStack = new Stack<EScreen>();

	/// <summary>
	/// Signed per-frame change applied to the dissolve value: negative during the up phase,
	/// positive during the down phase.
	/// </summary>
	private float m_TransitionShaderAdditif;

	private StateMachineGame m_TransitionStateMachine;

	/// <summary>
	/// Destination of the running transition (craft or other), or WAITING_TRANSITION_ORDER when
	/// idle. HideCraftingScreen reads it to refuse starting a second transition.
	/// </summary>
	private ETransitionState m_TransitionState;

	private MissionData mCombatData;

	private PowerSelectorCollection mPowerSelector;

	private KnightSelectorScreen mKnightSelector;

	private EquipGemScreen m_EquipGemScreen;

	private CraftGemScreen m_CraftingScreen;

	private WeaknessEvaluationScreen m_WeaknessEvaluationScreen;

	private GameObject m_KnightGO;

	private KnightController m_Knight;

	/// <summary>
	/// The enemy walks from the Out position to the In position on the right side. The knight
	/// mirrors this on the left (x -7 to -2.65).
	/// </summary>
	private Vector3 m_EnemyInPos = new Vector3(2.65f, -1f, 6f);

	private Vector3 m_EnemyOutPos = new Vector3(7f, -1f, 6f);

	private EnemyController m_EnemyMiniBoss;

	private Vector3 m_KnightInPos = new Vector3(-2.65f, -1f, 6f);

	private Vector3 m_KnightOutPos = new Vector3(-7f, -1f, 6f);

	/// <summary>
	/// Set to null by the completion callback, so it is non-null only while the sound is still
	/// playing.
	/// </summary>
	private AudioObject m_TransitionSound;

	/// <summary>
	/// Held so that a new fade can stop the previous one before the two fight over the alpha.
	/// </summary>
	private Coroutine m_MerlokCoroutine;

	private void Start()
	{
		// Builds the transition state machine before the first Update, which ticks it every frame.
		InitTransitionContent();
		GameAudioManager.Instance.PlayPreCombatSelectorMusic(CombatTransitionManager.Instance.CurrentMissionData.m_PreCombatMusic);
		mCombatData = CombatTransitionManager.Instance.CurrentMissionData;
		// The mission data is handed over before the screens load, because the power selector is
		// initialised with mCombatData.
		CombatManager.Instance.SetMissionData(mCombatData);
		StartCoroutine(LoadSelectorScreen());
	}

	/// <summary>
	/// Dissolve starts at 1; each transition drives it to 0 and back to 1. OnExitInTransitionDown
	/// and OnDestroy restore it to 1.
	/// </summary>
	private void InitTransitionContent()
	{
		m_TransitionState = ETransitionState.WAITING_TRANSITION_ORDER;
		m_TransitionScreenRenderer.material.SetFloat("_Dissolve", 1f);
		m_TransitionStateMachine = new StateMachineGame();
		m_TransitionStateMachine.AddState(ETransitionState.WAITING_TRANSITION_ORDER);
		m_TransitionStateMachine.AddState(ETransitionState.IN_TRANSITION_UP, StateMachineGame.TypeActionState.OnEnter, OnEnterInTransitionUp);
		m_TransitionStateMachine.AddState(ETransitionState.IN_TRANSITION_UP, StateMachineGame.TypeActionState.Update, OnUpdateInTransitionUp);
		m_TransitionStateMachine.AddState(ETransitionState.IN_TRANSITION_UP, StateMachineGame.TypeActionState.OnExit, OnExitInTransitionUp);
		m_TransitionStateMachine.AddState(ETransitionState.IN_TRANSITION_DOWN, StateMachineGame.TypeActionState.Update, OnUpdateInTransitionDown);
		m_TransitionStateMachine.AddState(ETransitionState.IN_TRANSITION_DOWN, StateMachineGame.TypeActionState.OnExit, OnExitInTransitionDown);
		m_TransitionStateMachine.AddState(ETransitionState.GO_TO_CRAFT_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGoToCraftScreen);
		m_TransitionStateMachine.AddState(ETransitionState.GO_TO_OTHER_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGoToOtherScreen);
		m_TransitionStateMachine.SetState(ETransitionState.WAITING_TRANSITION_ORDER);
	}

	private void OnEnterGoToCraftScreen()
	{
		m_TransitionState = ETransitionState.GO_TO_CRAFT_SCREEN;
		m_TransitionStateMachine.SetState(ETransitionState.IN_TRANSITION_UP);
	}

	private void OnEnterGoToOtherScreen()
	{
		m_TransitionState = ETransitionState.GO_TO_OTHER_SCREEN;
		m_TransitionStateMachine.SetState(ETransitionState.IN_TRANSITION_UP);
	}

	/// <summary>
	/// At the start of a return from crafting, the crafting screen is unhooked and hidden at once,
	/// before the dissolve begins.
	/// </summary>
	private void OnEnterInTransitionUp()
	{
		m_TransitionScreenRenderer.gameObject.SetActive(true);
		m_TransitionShaderAdditif = 0f;
		PlayTransitionSound();
		if (m_TransitionState == ETransitionState.GO_TO_OTHER_SCREEN)
		{
			m_CraftingScreen.RemoveBackListner();
			m_CraftingScreen.OnBackRequested -= OnBackClicked;
			m_CraftingScreen.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Adds the current delta and clamps to 0..1. The clamp returns exactly 0 or 1 at the ends,
	/// which lets the callers use exact equality. Example: value 0.02 with delta -0.033 becomes
	/// -0.013, clamps to 0, and ends the up phase.
	/// </summary>
	private float UpdateTransitionShader()
	{
		float @float = m_TransitionScreenRenderer.material.GetFloat("_Dissolve");
		@float += m_TransitionShaderAdditif;
		@float = Mathf.Clamp(@float, 0f, 1f);
		m_TransitionScreenRenderer.material.SetFloat("_Dissolve", @float);
		return @float;
	}

	private void OnUpdateInTransitionUp()
	{
		// Decreases by deltaTime per frame, so a full 1-to-0 sweep takes about one second.
		m_TransitionShaderAdditif = Time.deltaTime * 1f * -1f;
		if (UpdateTransitionShader() == 0f)
		{
			m_TransitionStateMachine.SetState(ETransitionState.IN_TRANSITION_DOWN);
		}
	}

	private void PlayTransitionSound()
	{
		m_TransitionSound = GameAudioManager.Instance.Play2DSound("GemScreenTransition_SFX");
		if (m_TransitionSound != null)
		{
			m_TransitionSound.SetPlayingCompleteCallback(delegate
			{
				m_TransitionSound = null;
			});
		}
	}

	/// <summary>
	/// Runs between the two halves, when the dissolve has reached 0. The craft menu scene is
	/// switched on or off at that point.
	/// </summary>
	private void OnExitInTransitionUp()
	{
		if (m_TransitionState == ETransitionState.GO_TO_CRAFT_SCREEN)
		{
			m_CraftMenuScene.SetActive(true);
		}
		else if (m_TransitionState == ETransitionState.GO_TO_OTHER_SCREEN)
		{
			m_CraftMenuScene.SetActive(false);
		}
	}

	private void OnUpdateInTransitionDown()
	{
		// Mirrors the up phase: it rises by deltaTime until the clamp stops it at exactly 1.
		m_TransitionShaderAdditif = Time.deltaTime * 1f * 1f;
		if (UpdateTransitionShader() == 1f)
		{
			if (m_TransitionState == ETransitionState.GO_TO_OTHER_SCREEN)
			{
				// Runs before the switch to WAITING, so m_TransitionState still reads
				// GO_TO_OTHER_SCREEN while the previous screen (normally equip, pushed by
				// ShowCraftingScreen) is reopened.
				BackToPreviousScreen();
			}
			m_TransitionStateMachine.SetState(ETransitionState.WAITING_TRANSITION_ORDER);
		}
	}

	private void OnExitInTransitionDown()
	{
		// The crafting screen is shown only after the dissolve is back at 1. Its back event is
		// routed to OnBackClicked, which starts the return transition.
		if (m_TransitionState == ETransitionState.GO_TO_CRAFT_SCREEN)
		{
			m_CraftingScreen.OnBackRequested += OnBackClicked;
			m_CraftingScreen.gameObject.SetActive(true);
			m_CraftingScreen.InitFromPreCombatSelector();
		}
		m_TransitionState = ETransitionState.WAITING_TRANSITION_ORDER;
		m_TransitionScreenRenderer.material.SetFloat("_Dissolve", 1f);
		m_TransitionScreenRenderer.gameObject.SetActive(false);
	}

	private void Update()
	{
		m_TransitionStateMachine.SMUpdate();
	}

	private void OnDestroy()
	{
		// The renderer reference may already be destroyed during teardown, so it is null-checked
		// before the material is reset.
		if (m_TransitionScreenRenderer != null)
		{
			m_TransitionScreenRenderer.material.SetFloat("_Dissolve", 1f);
		}
		DisabledAllScreen();
		// Widget screens are hidden only if the screen manager singleton still exists.
		if (MonoSingleton<UnityScreenManagerGame>.IsInstantiated)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.WeaknessEvaluation);
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.PowerSelectorCollection);
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.KnightSelectorScreen);
		}
		MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();
	}

	/// <summary>
	/// Only mech combats skip knight, power and weakness. Weakness is otherwise always added, which
	/// DisplayWeaknessScreen relies on. The knight selector needs at least 5 unlocked knights and a
	/// mission without a fixed knight. The power selector needs at least 4 unlocked powers, 2 of
	/// them not Merlok ones. Example: a mech combat with crafting inactive leaves the list empty,
	/// and ShowFirstScreen calls OnCombatReady at once.
	/// </summary>
	private IEnumerator LoadSelectorScreen()
	{
		if (!CombatTransitionManager.Instance.IsNextCombatMech)
		{
			if (ProgressionManager.Instance.GetUnlockedKnightList().Count >= 5 && CombatTransitionManager.Instance.CurrentMissionData.m_KnightSpecificBattle == EKnightType.None)
			{
				m_ScreenOrder.Add(EScreen.KnightSelectorScreen);
			}
			if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount >= 4 && ProgressionManager.PowerProgressionManager.UnlockedNonMerlokPowerCount >= 2)
			{
				m_ScreenOrder.Add(EScreen.PowerSelectorCollection);
			}
			m_ScreenOrder.Add(EScreen.WeaknessEvaluation);
		}
		if (OnboardingManager.Instance.IsCraftingActive)
		{
			m_ScreenOrder.Add(EScreen.EquipGemScreen);
			m_ScreenOrder.Add(EScreen.CraftGemScreen);
		}
		// Screens load one at a time in reverse list order, each waiting for its loader coroutine.
		// Power, knight and weakness also wait frame by frame until they report IsInitialized
		// before their raycaster is enabled.
		for (int count = m_ScreenOrder.Count - 1; count >= 0; count--)
		{
			EScreen screenType = m_ScreenOrder[count];
			Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(screenType);
			yield return screenLoader.coroutine;
			UIScreen screen = screenLoader.Value;
			switch (screenType)
			{
			case EScreen.PowerSelectorCollection:
				mPowerSelector = (PowerSelectorCollection)screen;
				mPowerSelector.InitInfos(new object[] { mCombatData });
				while (!mPowerSelector.IsInitialized)
				{
					yield return null;
				}
				mPowerSelector.m_GraphicRaycasterScreen.enabled = true;
				break;
			case EScreen.KnightSelectorScreen:
				mKnightSelector = (KnightSelectorScreen)screen;
				while (mKnightSelector == null || (mKnightSelector != null && !mKnightSelector.IsInitialized))
				{
					yield return null;
				}
				mKnightSelector.m_GraphicRaycaster.enabled = true;
				break;
			case EScreen.EquipGemScreen:
				m_EquipGemScreen = (EquipGemScreen)screen;
				m_EquipGemScreen.InitInfos(null);
				m_EquipGemScreen.m_GraphicRayCaster.enabled = true;
				break;
			case EScreen.CraftGemScreen:
				m_CraftingScreen = (CraftGemScreen)screen;
				m_CraftingScreen.InitInfos(new object[] { true });
				m_CraftingScreen.m_GraphicRaycaster.enabled = true;
				break;
			case EScreen.WeaknessEvaluation:
				m_WeaknessEvaluationScreen = (WeaknessEvaluationScreen)screen;
				m_WeaknessEvaluationScreen.Init(null);
				while (!m_WeaknessEvaluationScreen.IsInitialized)
				{
					yield return null;
				}
				m_WeaknessEvaluationScreen.m_Raycaster.enabled = true;
				break;
			}
		}
		// UI-specific FX pools are loaded only when a screen that uses them is present. In that
		// case the first screen is shown from the pool callback instead of here.
		if (m_ScreenOrder.Contains(EScreen.PowerSelectorCollection) || m_ScreenOrder.Contains(EScreen.CraftGemScreen) || m_ScreenOrder.Contains(EScreen.WeaknessEvaluation))
		{
			MonoSingleton<FXManager>.Instance.LoadUISPecificPools(OnUISpecificPoolLoaded);
		}
		else
		{
			DisabledAllScreen();
			ShowFirstScreen();
		}
	}

	/// <summary>
	/// Each asset handle is loaded, its target is taken, and the handle is disposed. The visual and
	/// preload entries are then only queued as combat pools; LoadKnightAndEnemy builds them
	/// afterwards.
	/// </summary>
	private IEnumerator LoadEnemy()
	{
		EEnemy minibossType = CombatTransitionManager.Instance.CurrentMissionData.MinibossEnemyType;
		yield return EEnemyMap.GetValue(minibossType).Load();
		EnemyData data = EEnemyMap.GetValue(minibossType).target as EnemyData;
		EEnemyMap.GetValue(minibossType).Dispose();
		yield return data.m_ProgressionTableData.Load();
		data.ProgressionTable = data.m_ProgressionTableData.target as EnemyProgressionTable;
		data.m_ProgressionTableData.Dispose();
		MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(data.VisualReference, 1);
		Dictionary<RData, int> quantityByObject = new Dictionary<RData, int>();
		List<PreloadingData> toPreload = data.ToPreload;
		// The dictionary only serves to skip repeated objects, so the first entry for an object
		// wins. Quantities below 1 are raised to 1. Example: (A,0), (B,3), (A,5) queues A with 1
		// and B with 3.
		for (int i = 0; i < toPreload.Count; i++)
		{
			int quantity = Mathf.Max(toPreload[i].Quantity, 1);
			if (!quantityByObject.ContainsKey(toPreload[i].Object))
			{
				quantityByObject.Add(toPreload[i].Object, quantity);
				MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(toPreload[i].Object, quantity);
			}
		}
	}

	/// <summary>
	/// Same duplicate skipping as LoadEnemy, but each quantity is passed unchanged, without a
	/// minimum of 1.
	/// </summary>
	private void AddKnightFXToPool()
	{
		KnightData knightData = EKnightMap.GetKnightData(ProgressionManager.Instance.GetLastFirstUsedKnight());
		MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(knightData.m_VisualReference, 1);
		Dictionary<RData, int> quantityByObject = new Dictionary<RData, int>();
		List<PreloadingData> toPreload = knightData.ToPreload;
		for (int i = 0; i < toPreload.Count; i++)
		{
			if (!quantityByObject.ContainsKey(toPreload[i].Object))
			{
				quantityByObject.Add(toPreload[i].Object, toPreload[i].Quantity);
				MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(toPreload[i].Object, toPreload[i].Quantity);
			}
		}
	}

	/// <summary>
	/// Requires the combat-specific pool to be loaded already (see LoadKnightAndEnemy). The knight
	/// starts hidden at the Out position, scaled to 0.8, facing -z. A controller of the knight's
	/// script class is added so it can walk to the In position.
	/// </summary>
	private void SpawnKnight()
	{
		m_KnightGO = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(ProgressionManager.Instance.GetLastFirstUsedKnight()).m_VisualReference, "CombatSpecific");
		m_KnightGO.SetActive(false);
		m_KnightGO.transform.position = m_KnightOutPos;
		m_KnightGO.transform.localScale = Vector3.one * 0.8f;
		m_KnightGO.transform.LookAt(m_KnightGO.transform.position + Vector3.back, Vector3.up);
		m_Knight = m_KnightGO.AddComponent(EKnightMap.GetKnightData(ProgressionManager.Instance.GetLastFirstUsedKnight()).CharacterScriptClass) as KnightController;
		KnightVisualReference visualReference = m_KnightGO.GetComponent<KnightVisualReference>();
		m_KnightGO.GetComponent<KnightVisualController>().InitVisualController(ProgressionManager.Instance.GetLastFirstUsedKnight());
		// The weapon trail is switched off for every knight except Aaron.
		if (ProgressionManager.Instance.GetLastFirstUsedKnight() != EKnightType.Aaron)
		{
			visualReference.m_WeaponTrail.SetActive(false);
		}
		UnityEngine.Object.Destroy(m_KnightGO.GetComponentInChildren<BlobShadowTracking>(true).gameObject);
		m_KnightGO.SetActive(true);
		m_Knight.MoveDestination = m_KnightInPos;
		m_Knight.OnDestinationReached += KnightDestReached;
	}

	/// <summary>
	/// Unsubscribes first so the handler runs once. It then snaps to the exact In position, turns
	/// the visual diagonally toward back and right, and reveals the podium.
	/// </summary>
	private void KnightDestReached()
	{
		m_Knight.OnDestinationReached -= KnightDestReached;
		m_Knight.transform.position = m_KnightInPos;
		m_Knight.VisualTransform.LookAt(m_Knight.transform.position + Vector3.back + Vector3.right);
		m_KnightPodium.SetActive(true);
	}

	/// <summary>
	/// Must run after SpawnKnight, because the enemy is created with m_Knight.transform. Its target
	/// is then cleared.
	/// </summary>
	private void SpawnMinibossEnemy()
	{
		EEnemy minibossEnemyType = CombatTransitionManager.Instance.CurrentMissionData.MinibossEnemyType;
		m_EnemyMiniBoss = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(minibossEnemyType, m_EnemyOutPos, m_Knight.transform, EPowerColor.NONE, aIsReadyToFight: false);
		m_EnemyMiniBoss.IsElite = false;
		m_EnemyMiniBoss.RemoveRedCircle();
		if (m_EnemyMiniBoss.IsRockTexture)
		{
			m_EnemyMiniBoss.SetDissolveValue(m_EnemyMiniBoss.MinDissolve);
		}
		MonoSingleton<CombatManager>.Instance.UnregisterGlobalEnemy(m_EnemyMiniBoss);
		MonoSingleton<CombatManager>.Instance.UnregisterEnemy(m_EnemyMiniBoss);
		m_EnemyMiniBoss.PlayIntroSound();
		m_EnemyMiniBoss.SetTarget(null);
		m_EnemyMiniBoss.transform.localScale = Vector3.one * 0.8f;
		Vector3 localPosition = m_EnemyInPos;
		m_EnemyMiniBoss.transform.forward = Vector3.left;
		m_EnemyMiniBoss.MoveDestination = localPosition;
		m_EnemyMiniBoss.OnDestinationReached += OnEnemyEntered;
	}

	/// <summary>
	/// Like KnightDestReached, but it also pauses the enemy. The weakness screen buttons appear
	/// only once the enemy has arrived.
	/// </summary>
	private void OnEnemyEntered()
	{
		m_EnemyMiniBoss.OnDestinationReached -= OnEnemyEntered;
		m_EnemyMiniBoss.transform.position = m_EnemyInPos;
		m_EnemyMiniBoss.SetPaused(true);
		m_WeaknessEvaluationScreen.ShowButtons();
		m_EnemyMiniBoss.VisualTransform.LookAt(m_EnemyMiniBoss.transform.position + Vector3.back + Vector3.left);
		m_EnemyPodium.SetActive(true);
	}

	private void DisabledAllScreen()
	{
		if (mPowerSelector != null)
		{
			mPowerSelector.gameObject.SetActive(false);
		}
		if (mKnightSelector != null)
		{
			mKnightSelector.gameObject.SetActive(false);
		}
		if (m_EquipGemScreen != null)
		{
			m_EquipGemScreen.gameObject.SetActive(false);
		}
		if (m_CraftingScreen != null)
		{
			m_CraftingScreen.gameObject.SetActive(false);
		}
		if (m_WeaknessEvaluationScreen != null)
		{
			m_WeaknessEvaluationScreen.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The craft menu scene is switched off here and stays off until a transition toward crafting
	/// turns it on.
	/// </summary>
	private void OnUISpecificPoolLoaded(PoolGroup aPoolGroup)
	{
		if (mPowerSelector != null)
		{
			mPowerSelector.OnUISpecificPoolLoaded();
		}
		if (m_CraftingScreen != null)
		{
			m_CraftingScreen.OnUISpecificPoolLoaded(aPoolGroup);
			m_CraftMenuScene.SetActive(false);
		}
		DisabledAllScreen();
		ShowFirstScreen();
	}

	/// <summary>
	/// Non-mech combats always begin at knight selection, which auto-selects when no knight screen
	/// was loaded. Mech combats go to equip if it was loaded, otherwise straight to combat.
	/// </summary>
	private void ShowFirstScreen()
	{
		SetNextButtonStates();
		MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		if (!CombatTransitionManager.Instance.IsNextCombatMech)
		{
			StartKnightSelection();
		}
		else if (m_EquipGemScreen != null)
		{
			ShowEquipGem();
		}
		else
		{
			CombatTransitionManager.Instance.OnCombatReady();
		}
	}

	private void SetNextButtonStates()
	{
		if (mKnightSelector != null)
		{
			PreCombatScreen knightScreen = mKnightSelector.GetComponent<PreCombatScreen>();
			// Knight, power and weakness show Next when another screen follows them in
			// m_ScreenOrder. Equip checks against 5, so it never shows Next, because craft is
			// reached through its own button, not through Next.
			knightScreen.SetNextButton(m_ScreenOrder.Count > 1);
		}
		if (mPowerSelector != null)
		{
			PreCombatScreen powerScreen = mPowerSelector.GetComponent<PreCombatScreen>();
			// Example: with order [Knight, Power, Weakness], power sits at index 1 and 3 > 2 shows
			// Next. Weakness sits at index 2 and 3 > 3 hides it.
			powerScreen.SetNextButton(m_ScreenOrder.Count > m_ScreenOrder.IndexOf(EScreen.PowerSelectorCollection) + 1);
		}
		if (m_WeaknessEvaluationScreen != null)
		{
			PreCombatScreen weaknessScreen = m_WeaknessEvaluationScreen.GetComponent<PreCombatScreen>();
			weaknessScreen.SetNextButton(m_ScreenOrder.Count > m_ScreenOrder.IndexOf(EScreen.WeaknessEvaluation) + 1);
		}
		if (m_EquipGemScreen != null)
		{
			PreCombatScreen equipGemScreen = m_EquipGemScreen.GetComponent<PreCombatScreen>();
			equipGemScreen.SetNextButton(m_ScreenOrder.Count > 5);
		}
	}

	private void StartKnightSelection()
	{
		if (mKnightSelector != null)
		{
			ShowKnightSelector();
		}
		else
		{
			// The knight is chosen automatically and the flow continues as if the player had
			// picked one. Nothing is pushed, because no knight screen exists to return to.
			CombatManager.Instance.AutoSelectKnight(mCombatData);
			OnKnightSelected();
		}
	}

	private void ShowKnightSelector()
	{
		SetMerlokVisible(true);
		mKnightSelector.OnSelectionFinished += OnKnightSelected;
		mKnightSelector.OnBackRequested += OnBackClicked;
		mKnightSelector.gameObject.SetActive(true);
		mKnightSelector.InitKnightSelector(false);
	}

	private void OnKnightSelected()
	{
		if (mKnightSelector != null)
		{
			m_ScreenStack.Push(EScreen.KnightSelectorScreen);
		}
		HideKnightSelector();
		StartPowerSelection();
	}

	/// <summary>
	/// The isActiveAndEnabled check makes this a no-op for a screen that is already hidden. That
	/// lets OnBackClicked call every Hide method without double-unsubscribing.
	/// </summary>
	private void HideKnightSelector()
	{
		if (!(mKnightSelector == null) && mKnightSelector.isActiveAndEnabled)
		{
			mKnightSelector.OnSelectionFinished -= OnKnightSelected;
			mKnightSelector.OnBackRequested -= OnBackClicked;
			mKnightSelector.gameObject.SetActive(false);
		}
	}

	private void StartPowerSelection()
	{
		if (mPowerSelector != null)
		{
			ShowPowerSelector();
		}
		else
		{
			CombatManager.Instance.AutoSelectPower();
			OnPowerSelected();
		}
	}

	private void ShowPowerSelector()
	{
		SetMerlokVisible(true);
		mPowerSelector.OnBackRequested += OnBackClicked;
		mPowerSelector.OnSelectionFinished += OnPowerSelected;
		mPowerSelector.gameObject.SetActive(true);
		mPowerSelector.InitFromPreCombatSelector();
	}

	private void OnPowerSelected()
	{
		HidePower();
		if (mPowerSelector != null)
		{
			m_ScreenStack.Push(EScreen.PowerSelectorCollection);
		}
		ShowWeaknessScreen();
	}

	private void ShowWeaknessScreen()
	{
		StartCoroutine(LoadKnightAndEnemy());
	}

	/// <summary>
	/// Order matters: enemy and knight pools are queued first, then built by
	/// LoadCombatSpecificPool, then the knight sound bank is loaded. Only after that does
	/// DisplayWeaknessScreen spawn from the pools.
	/// </summary>
	private IEnumerator LoadKnightAndEnemy()
	{
		yield return LoadEnemy();
		AddKnightFXToPool();
		yield return MonoSingleton<FXManager>.Instance.LoadCombatSpecificPool();
		KnightData data = EKnightMap.GetKnightData(ProgressionManager.Instance.GetLastFirstUsedKnight());
		yield return StartCoroutine(CombatTransitionManager.Instance.LoadSoundBank(data.SoundBankToLoad, SoundCategory.SFX.ToString()));
		DisplayWeaknessScreen();
	}

	private void HidePower()
	{
		if (!(mPowerSelector == null) && mPowerSelector.isActiveAndEnabled)
		{
			mPowerSelector.RemoveBackListner();
			mPowerSelector.OnBackRequested -= OnBackClicked;
			mPowerSelector.OnSelectionFinished -= OnPowerSelected;
			mPowerSelector.gameObject.SetActive(false);
		}
	}

	private void DisplayWeaknessScreen()
	{
		SetMerlokVisible(false);
		m_WeaknessEvaluationScreen.OnBackRequested += OnBackClicked;
		m_WeaknessEvaluationScreen.OnFightRequested += OnCraftGemRequested;
		m_WeaknessEvaluationScreen.gameObject.SetActive(true);
		m_WeaknessEvaluationScreen.ShowScreen();
		SpawnKnight();
		SpawnMinibossEnemy();
	}

	private void OnCraftGemRequested()
	{
		HideWeaknessEvaluation();
		if (m_WeaknessEvaluationScreen != null)
		{
			m_ScreenStack.Push(EScreen.WeaknessEvaluation);
		}
		if (m_EquipGemScreen == null)
		{
			CombatTransitionManager.Instance.OnCombatReady();
		}
		else
		{
			ShowEquipGem();
		}
	}

	/// <summary>
	/// Returns the spawned knight and enemy to the pool and drops all combat-specific pools. Going
	/// back to this screen later reloads and respawns them through ShowWeaknessScreen.
	/// </summary>
	private void HideWeaknessEvaluation()
	{
		if (!(m_WeaknessEvaluationScreen == null) && m_WeaknessEvaluationScreen.isActiveAndEnabled)
		{
			m_WeaknessEvaluationScreen.OnBackRequested -= OnBackClicked;
			m_WeaknessEvaluationScreen.OnFightRequested -= OnCraftGemRequested;
			m_WeaknessEvaluationScreen.HideScreen();
			m_WeaknessEvaluationScreen.gameObject.SetActive(false);
			MonoSingleton<FXManager>.Instance.AddToPool(m_Knight.gameObject, "CombatSpecific");
			MonoSingleton<FXManager>.Instance.AddToPool(m_EnemyMiniBoss.gameObject, "CombatSpecific");
			MonoSingleton<FXManager>.Instance.RemoveAllCombatSpecificPools();
			m_KnightPodium.SetActive(false);
			m_EnemyPodium.SetActive(false);
			m_EnemyMiniBoss = null;
			m_Knight = null;
		}
	}

	private void ShowEquipGem()
	{
		SetMerlokVisible(false);
		m_EquipGemScreen.AddBackListner();
		m_EquipGemScreen.OnSelectionFinished += OnGemSelected;
		m_EquipGemScreen.OnBackRequested += OnBackClicked;
		m_EquipGemScreen.OnCraftingRequested += ShowCraftingScreen;
		m_EquipGemScreen.gameObject.SetActive(true);
		m_EquipGemScreen.InitFromPreCombatSelector(null);
	}

	private void OnGemSelected()
	{
		HideEquipGem();
		MonoSingleton<CraftingManager>.Instance.UseAllEquippedGems();
		CombatTransitionManager.Instance.OnCombatReady();
	}

	/// <summary>
	/// Returns true when there is no equip screen or it was hidden. Returns false while the back
	/// button is not interactable, while a GemStatsPopup is open, or when CloseCurScrollList
	/// reports true. In those false cases the screen stays up.
	/// </summary>
	private bool HideEquipGem()
	{
		if (m_EquipGemScreen == null)
		{
			return true;
		}
		if (!m_EquipGemScreen.m_BackButton.interactable)
		{
			return false;
		}
		GemStatsPopup gemStatsPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GemStatsPopup).m_Screen) as GemStatsPopup;
		if (gemStatsPopup != null)
		{
			return false;
		}
		if (m_EquipGemScreen.CloseCurScrollList())
		{
			return false;
		}
		m_EquipGemScreen.RemoveBackListner();
		m_EquipGemScreen.OnBackRequested -= OnBackClicked;
		m_EquipGemScreen.OnSelectionFinished -= OnGemSelected;
		m_EquipGemScreen.OnCraftingRequested -= ShowCraftingScreen;
		m_EquipGemScreen.gameObject.SetActive(false);
		return true;
	}

	/// <summary>
	/// Equip is pushed so that the end of the return transition reopens it.
	/// </summary>
	private void ShowCraftingScreen()
	{
		SetMerlokVisible(false);
		m_ScreenStack.Push(EScreen.EquipGemScreen);
		HideEquipGem();
		m_TransitionStateMachine.SetState(ETransitionState.GO_TO_CRAFT_SCREEN);
	}

	/// <summary>
	/// Returns true only when the crafting screen is absent or inactive; every other path returns
	/// false. When no guard blocks it, the return transition is started, and BackToPreviousScreen
	/// then runs from OnUpdateInTransitionDown instead of from OnBackClicked.
	/// </summary>
	private bool HideCraftingScreen()
	{
		if (m_CraftingScreen == null || !m_CraftingScreen.isActiveAndEnabled)
		{
			return true;
		}
		if (!m_CraftingScreen.m_BackButton.interactable)
		{
			return false;
		}
		GemStatsPopup gemStatsPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GemStatsPopup).m_Screen) as GemStatsPopup;
		if (gemStatsPopup != null)
		{
			return false;
		}
		if (m_CraftingScreen.SetupAfterCelebrationState())
		{
			return false;
		}
		if (m_TransitionState != ETransitionState.WAITING_TRANSITION_ORDER)
		{
			return false;
		}
		m_TransitionStateMachine.SetState(ETransitionState.GO_TO_OTHER_SCREEN);
		return false;
	}

	private void SetMerlokVisible(bool aValue)
	{
		if (m_MerlokCoroutine != null)
		{
			StopCoroutine(m_MerlokCoroutine);
			m_MerlokCoroutine = null;
		}
		m_MerlokCoroutine = StartCoroutine(SetMerlokVisibleCoroutine(aValue));
	}

	/// <summary>
	/// Moves alpha by deltaTime per frame toward 0 or 1 and clamps it, so the loop ends on the
	/// exact target (about one second for a full fade). Only the body renderer's alpha is read; the
	/// staff is written the same value.
	/// </summary>
	private IEnumerator SetMerlokVisibleCoroutine(bool aIsVisible)
	{
		float wantedAlpha = ((!aIsVisible) ? 0f : 1f);
		float currentMerlokAlpha = m_MerlocRenderer.material.GetFloat("_Alpha");
		while (currentMerlokAlpha != wantedAlpha)
		{
			currentMerlokAlpha += ((!aIsVisible) ? (-1f) : 1f) * Time.deltaTime;
			if (aIsVisible && currentMerlokAlpha > 1f)
			{
				currentMerlokAlpha = 1f;
			}
			else if (!aIsVisible && currentMerlokAlpha < 0f)
			{
				currentMerlokAlpha = 0f;
			}
			m_MerlocRenderer.material.SetFloat("_Alpha", currentMerlokAlpha);
			m_MerlocStaffRenderer.material.SetFloat("_Alpha", currentMerlokAlpha);
			yield return null;
		}
	}

	/// <summary>
	/// An empty stack means the first screen is showing, so back leaves the selector. Otherwise
	/// every screen's Hide method runs; the active one closes and inactive ones are skipped. The
	/// previous screen reopens only if both gem checks allow it. Example: on weakness with stack
	/// [Knight, Power], Power is popped and reopened.
	/// </summary>
	private void OnBackClicked()
	{
		if (m_ScreenStack.Count == 0)
		{
			BackToPreviousScreen();
			return;
		}
		HideKnightSelector();
		// Back is ignored while the power selector's back button is not interactable.
		if (mPowerSelector != null && !mPowerSelector.BackButton.IsInteractable())
		{
			return;
		}
		HidePower();
		HideWeaknessEvaluation();
		if (HideEquipGem() && HideCraftingScreen())
		{
			BackToPreviousScreen();
		}
	}

	/// <summary>
	/// Popping an entry reopens that screen, which pushes itself again when its selection
	/// completes. With nothing left to pop, the screen manager goes back out of the selector.
	/// </summary>
	private void BackToPreviousScreen()
	{
		if (m_ScreenStack.Count == 0)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.GoBack();
			return;
		}
		switch (m_ScreenStack.Pop())
		{
		case EScreen.EquipGemScreen:
			ShowEquipGem();
			break;
		case EScreen.KnightSelectorScreen:
			ShowKnightSelector();
			break;
		case EScreen.PowerSelectorCollection:
			ShowPowerSelector();
			break;
		case EScreen.WeaknessEvaluation:
			ShowWeaknessScreen();
			break;
		}
	}
}
