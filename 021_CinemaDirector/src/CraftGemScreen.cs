/*
 * Runs a gem-crafting screen in which each colour tab holds a snapping scroll list of gems.
 * InitInfos reads a pre-combat flag, and outside pre-combat it loads UI effect pools. When those
 * pools finish loading, the screen activates and InitFromPreCombatSelector starts CheckPool, which
 * waits for the pools, sets up the tabs, selects tab 0 and may begin onboarding. A two-state
 * machine (Crafting, Celebration) ticks every frame, and CraftGem switches it to Celebration. The
 * celebration's enter and exit handlers swap the back-button handler, toggle the celebration view
 * and shift the scroll list. A requirement panel compares the selected gem's stud costs with
 * inventory; it hides while a list scrolls and refreshes when the list stops.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class CraftGemScreen : UIScreen {
	public GameObject m_QuitCelebrationButton;
	public GameObject m_CommonStudRequirementObj;
	public GameObject m_RareStudRequirementObj;
	public GameObject m_PlusSignRequirementObj;
	public GameObject m_ScanButtonObj;
	public RectTransform m_ScrollListParent;
	public Animator m_CraftingRequirementAnimator;

	public TextMeshProUGUI m_CostCommonStudText;
	public TextMeshProUGUI m_CostRareStudText;

	public TextMeshProUGUI m_InventoryCommonStudText;
	public TextMeshProUGUI m_InventoryRareStudText;
	public ImageIgloo m_InventoryIconCommonStud;
	public ImageIgloo m_InventoryIconRareStud;

	public GameObject m_InventoryRareStudParent;

	public GraphicRaycaster m_GraphicRaycaster;

	public ButtonIgloo m_CraftButton;
	public ButtonIgloo m_BackButton;
	public ButtonIgloo m_ScanButton;

	public ImageIgloo m_IconCommonStud;
	public ImageIgloo m_IconRareStud;

	public List<CraftingGemTab> m_Tabs;
	public CanvasGroup m_GemRequirementCanvas;

	public CraftingCelebration m_CraftingCelebration;
	/// <summary>
	/// Holds the running celebration wait, so that a new celebration stops the previous one before
	/// starting its own.
	/// </summary>
	private Coroutine CelebrationAnimation = null;

	/// <summary>
	/// Caches the first colour and rarity requirement last shown, so icon sprites are swapped only
	/// when the first entry changes.
	/// </summary>
	private EPowerColor m_LastRequirementColor = EPowerColor.NONE;
	private EChallengeRarity m_LastRequirementRarity = EChallengeRarity.COUNT;

	/// <summary>
	/// Set from celebration entry until the 4-second wait ends. While it is set, OK clicks are
	/// ignored and SetupAfterCelebrationState reports the back press as handled.
	/// </summary>
	bool m_BackButtonBlockedByCelebration = false;
	bool m_HasCrafted = false;

	private Gem m_SelectedGem = null;
	StateMachineGame m_StateMachine = new StateMachineGame();
	bool m_IsInPreCombat = true;

	/// <summary>
	/// A value of -1 means no tab is selected yet, and SetupTab then skips the notification updates
	/// for the previous tab.
	/// </summary>
	int m_CurrentTabIndex = -1;
	const float ANIM_CELEBRATION_WAITING_TIME = 4.0f;
	/// <summary>
	/// The {0} slot takes the rarity or colour string from ChallengeManager.
	/// </summary>
	const string STUDS_TEXTURE_LINKAGE = "UiIconChallenge{0}_Ui";
	public enum EMode {
		Crafting,
		Celebration,
	}

	/// <summary>
	/// Wraps a cost in a colour tag. For example, red with a count of 3 becomes
	/// &lt;color=#hex&gt;3&lt;/color&gt;.
	/// </summary>
	const string NOT_ENOUGH_RESSOURCES_FORMAT = "<color={0}>{1}</color>";
	const string CRAFTABLE_GEM_SOUND = "GemCrafting_SFX";
	const string SHOW_REQUIREMENT_TRIGGER = "Show";
	const string CRAFTGEM_IDLEOUT_ANIMATION = "CraftGem_Recipe_IdleOut";
	/// <summary>
	/// The horizontal shift applied to the current tab's scroll list while the celebration shows.
	/// It is added on entry and subtracted on exit.
	/// </summary>
	const float OFFSET_HACK_SHADER = 3000.0f;
	bool m_UIPoolGroupLoaded = false;
	bool m_IsInOnboarding = false;
	public event System.Action OnBackRequested;

	/// <summary>
	/// infos[0] is the pre-combat flag. Pools are registered in both modes, but only outside
	/// pre-combat does this screen start loading them. The scan button is likewise shown only
	/// outside pre-combat, and it stays disabled until the gem tutorial is finished.
	/// </summary>
	public override void InitInfos(object aInfos) {
		base.InitInfos(aInfos);
		object[] infos = aInfos as object[];
		m_IsInPreCombat = (bool)infos[0];
		AddAndLoadGemsToUIPool();
		if (!m_IsInPreCombat) {
			MonoSingleton<FXManager>.Instance.LoadUISPecificPools(OnUISpecificPoolLoaded);
			m_ScanButtonObj.SetActive(true);
			(m_ScanButton).interactable = MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish;
		}
	}

	private void Awake() {
		InitStateMachine();
	}

	private void AddAndLoadGemsToUIPool() {
		// Reserves 25 crafting-element effects and 5 effects for each of the five gem tiers.
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.CRAFTING_ELEMENT], 25);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.CRAFTING_GEMTIER1], 5);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.CRAFTING_GEMTIER2], 5);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.CRAFTING_GEMTIER3], 5);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.CRAFTING_GEMTIER4], 5);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.CRAFTING_GEMTIER5], 5);
	}

	/// <summary>
	/// Crafting has no actions, while Celebration gets enter and exit handlers. This runs in Awake
	/// so the machine is in Crafting before Update first ticks it.
	/// </summary>
	private void InitStateMachine() {
		m_StateMachine.AddState(EMode.Crafting);
		m_StateMachine.AddState(EMode.Celebration, StateMachineGame.TypeActionState.OnEnter, OnCelebrationEnter);
		m_StateMachine.AddState(EMode.Celebration, StateMachineGame.TypeActionState.OnExit, OnCelebrationExit);

		m_StateMachine.SetState(EMode.Crafting);
	}

	public void OnUISpecificPoolLoaded(PoolGroup aPoolGroup) {
		m_UIPoolGroupLoaded = true;
		if (!m_IsInPreCombat) {
			gameObject.SetActive(true);
			InitFromPreCombatSelector();
		}
	}

	private void OnDisable() {
		for (int i = 0; i < m_Tabs.Count; ++i) {
			m_Tabs[i].Clear();
		}
	}

	public void InitFromPreCombatSelector() {
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonPressed);
		StartCoroutine(CheckPool());
	}

	public void RemoveBackListner() {
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
	}

	/// <summary>
	/// Polls once per frame until OnUISpecificPoolLoaded sets the flag. The index is then reset to
	/// -1 so that SetupTab(0) does not update a stale tab's notifications.
	/// </summary>
	private IEnumerator CheckPool() {
		while (!m_UIPoolGroupLoaded) {
			yield return null;
		}

		// Init tab
		for (int i = 0; i < m_Tabs.Count; ++i) {
			m_Tabs[i].Init(i);
		}

		// Wait one frame for layout group to finish
		yield return new WaitForEndOfFrame();

		m_CurrentTabIndex = -1;
		SetupTab(0);

		UpdateRequirementInfo();

		// Safe to index here because SetupTab(0) has just set m_CurrentTabIndex.
		m_Tabs[m_CurrentTabIndex].UpdateRotationSelection();

		if (!MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish && MonoSingleton<OnboardingManager>.Instance.IsCraftingActive) {
			InitOnboarding();
		}

		if (!m_IsInPreCombat) {
			MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		}
	}

	/// <summary>
	/// These scroll-list subscriptions are removed again in OnDestroy.
	/// </summary>
	private void Start() {
		for (int i = 0; i < m_Tabs.Count; ++i) {
			m_Tabs[i].m_ScrollList.OnStartMove += OnStartMove;
			m_Tabs[i].m_ScrollList.OnDestinationReached += UpdateRequirementInfo;
		}
	}

	private void Update() {
		m_StateMachine.SMUpdate();
	}

	/// <summary>
	/// If every gem is already crafted, the onboarding step is completed and nothing else changes.
	/// Otherwise the tabs are searched in list order, and the cheapest non-crafted gem of the first
	/// colour that has any is chosen. That tab is then selected, its list is scrolled to the gem
	/// and locked there. If the gem is not craftable, its price is added to inventory. The back
	/// button is disabled until CraftGem runs.
	/// </summary>
	void InitOnboarding() {
		//Maybe the player is playing not for the first time.
		if (MonoSingleton<CraftingManager>.Instance.IsEveryGemCrafted()) {
			//Complete the first part of the Gem on-boarding
			MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
			(m_ScanButton).interactable = MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish;
			return;
		}
		Gem gemToStartOnboardingFrom = null;
		for (int i = 0; i < m_Tabs.Count; ++i) {
			List<Gem> l_greyGems = MonoSingleton<CraftingManager>.Instance.GetNonCraftedGemsByColor(m_Tabs[i].m_Color);
			if (l_greyGems.Count == 0) {
				continue;
			}
			gemToStartOnboardingFrom = MonoSingleton<CraftingManager>.Instance.GetCheapestGemFromList(l_greyGems);
			if (gemToStartOnboardingFrom != null) {
				break;
			}
		}

		for (int i = 0; i < m_Tabs.Count; ++i) {
			if (m_Tabs[i].m_Color == gemToStartOnboardingFrom.m_Color) {
				SetupTab(m_Tabs[i]);
				// The gem's tier, cast to int, is used as the scroll-list position.
				m_Tabs[i].m_ScrollList.GoTo((int)gemToStartOnboardingFrom.m_Tier, true, EScrollCause.Other);
				m_Tabs[i].m_ScrollList.m_ScrollRect.enabled = false;
				break;
			}
		}
		MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(m_CraftButton.gameObject.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down);

		if (!gemToStartOnboardingFrom.IsCraftable()) {
			gemToStartOnboardingFrom.AddGemPriceToInventory();
		}

		UpdateRequirementInfo();
		m_BackButton.interactable = false;
		m_IsInOnboarding = true;
	}

	/// <summary>
	/// The scan begins only if the camera-restriction check succeeds. The back handler is removed
	/// before that check runs.
	/// </summary>
	public void OnClickScanButton() {
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
		if (m_IsInOnboarding) {
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
		}

		MonoSingleton<ApplicationManager>.Instance.ValidateCameraRestriction(ValidateCameraRestrictionSuccess, this);
	}

	private void ValidateCameraRestrictionSuccess() {
		MonoSingleton<CombatTransitionManager>.Instance.BeginScan();
	}

	/// <summary>
	/// Routes the back button to the OK handler. It calls ResetCelebrationGameObject(false), which
	/// hides the requirements, disables back, shows the celebration and shifts the list by +3000.
	/// </summary>
	private void OnCelebrationEnter() {
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCelebrationButtonOKClick);

		m_CraftingCelebration.Init(m_SelectedGem);

		ResetCelebrationGameObject(false);

		m_BackButtonBlockedByCelebration = true;
		if (CelebrationAnimation != null) {
			StopCoroutine(CelebrationAnimation);
		}
		CelebrationAnimation = StartCoroutine(WaitingCelebrationEnd());

		MonoSingleton<GameAudioManager>.Instance.Play2DSound("GemForming_SFX", 1f, 0f);
	}

	/// <summary>
	/// After 4 seconds this shows the quit button and unblocks back. It then refreshes the selected
	/// gem panel's status and the scroll arrows.
	/// </summary>
	private IEnumerator WaitingCelebrationEnd() {
		yield return new WaitForSeconds(ANIM_CELEBRATION_WAITING_TIME);
		m_QuitCelebrationButton.SetActive(true);
		m_BackButtonBlockedByCelebration = false;

		SnapingScrollList curScrollList = m_Tabs[m_CurrentTabIndex].m_ScrollList;
		curScrollList.GetSelectedElement().GetComponent<GemInfoPanel>().CheckUpdateStatus();

		curScrollList.UpdateArrowState();
	}

	/// <summary>
	/// Ignored while the celebration wait is running. Otherwise it restores the normal back handler
	/// and leaves Celebration, which triggers OnCelebrationExit.
	/// </summary>
	public void OnCelebrationButtonOKClick() {
		if (m_BackButtonBlockedByCelebration) {
			return;
		}
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCelebrationButtonOKClick);
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonPressed);
		m_StateMachine.SetState(EMode.Crafting);
	}

	/// <summary>
	/// Reverses OnCelebrationEnter and refreshes the notification icons of every tab, since
	/// crafting changes what can be crafted. During onboarding, the arrow then points at the back
	/// button.
	/// </summary>
	private void OnCelebrationExit() {
		ResetCelebrationGameObject(true);

		m_Tabs[m_CurrentTabIndex].UpdateSelectedPanel();
		m_Tabs[m_CurrentTabIndex].UpdateRotationSelection();

		for (int i = 0; i < m_Tabs.Count; ++i) {
			m_Tabs[i].UpdateNotifIconStatus();
		}

		m_QuitCelebrationButton.SetActive(false);

		UpdateRequirementInfo();
		if (m_IsInOnboarding) {
			MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(m_BackButton.gameObject.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Up);
		}
	}

	/// <summary>
	/// OutState true restores the crafting view. For example, an x of 120 becomes 3120 on entry and
	/// returns to 120 on exit, so entry and exit calls must always pair up.
	/// </summary>
	private void ResetCelebrationGameObject(bool OutState) {
		m_CommonStudRequirementObj.transform.parent.gameObject.SetActive(OutState);
		m_BackButton.interactable = OutState;
		m_CraftingCelebration.gameObject.SetActive(!OutState);

		float offset = OutState ? -OFFSET_HACK_SHADER : OFFSET_HACK_SHADER;
		Vector3 pos = m_Tabs[m_CurrentTabIndex].m_ScrollListParent.anchoredPosition;
		pos.x += offset;
		m_Tabs[m_CurrentTabIndex].m_ScrollListParent.anchoredPosition = pos;
	}

	private void OnDestroy() {
		for (int i = 0; i < m_Tabs.Count; ++i) {
			m_Tabs[i].m_ScrollList.OnStartMove -= OnStartMove;
			m_Tabs[i].m_ScrollList.OnDestinationReached -= UpdateRequirementInfo;
		}
		if (!m_IsInPreCombat) {
			MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();
		}
	}

	/// <summary>
	/// Crafts the gem selected in the current tab, logs it, then enters Celebration. During
	/// onboarding it also re-enables back and completes the crafting step.
	/// </summary>
	public void CraftGem() {
		m_SelectedGem = m_Tabs[m_CurrentTabIndex].GetSelectedGem();
		m_SelectedGem.Craft();

		AnalyticsManager.EconomyAnalytics.LogCraftedGem(m_SelectedGem);

		m_StateMachine.SetState(EMode.Celebration);

		m_HasCrafted = true;
		if (m_IsInOnboarding) {
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
			m_BackButton.interactable = true;
			UpdateRequirementInfo();
			MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.DoneCraftingTutorial);
		}
	}

	/// <summary>
	/// Does nothing while back is disabled or while the gem stats or crafting popup screen is open.
	/// Otherwise an OnBackRequested subscriber takes over. Without a subscriber, the celebration
	/// check runs next, and only if that declines is the screen hidden.
	/// </summary>
	public void OnBackButtonPressed() {
		if (!m_BackButton.interactable) {
			return;
		}
		if (m_IsInOnboarding) {
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
			m_IsInOnboarding = false;
		}
		GemStatsPopup l_statsPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GemStatsPopup).m_Screen) as GemStatsPopup;
		CraftingPopup l_shopPopup = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.RobinNeedsGemsPopup).m_Screen) as CraftingPopup;
		if (l_statsPopup != null || l_shopPopup != null) {
			return;
		}

		if (OnBackRequested != null) {
			OnBackRequested();
			return;
		}

		if (SetupAfterCelebrationState()) {
			return;
		}

		Hide();
	}
	/// <summary>
	/// Returns true when the back press was consumed by the celebration: either it is still
	/// blocked, or the quit button is showing and the state returns to Crafting. It returns false
	/// when no celebration is involved.
	/// </summary>
	public bool SetupAfterCelebrationState() {
		bool l_set = true;
		if (m_BackButtonBlockedByCelebration) {
			return l_set;
		}
		if (m_QuitCelebrationButton.gameObject.activeInHierarchy) {
			m_StateMachine.SetState(EMode.Crafting);
			return l_set;
		}
		l_set = false;
		return l_set;
	}

	public void Hide() {
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
		MonoSingleton<UnityScreenManagerGame>.Instance.GoBack();
	}

	/// <summary>
	/// An owned gem hides the requirement panel but still has its texts filled. Each cost is the
	/// length of its requirement list, and the icon comes from the first entry only.
	/// </summary>
	public void RefreshRequirementInfo() {
		Gem l_selectedGem = m_Tabs[m_CurrentTabIndex].GetSelectedGem();
		if (l_selectedGem.m_Owned) {
			HideRequirement();
		}
		List<EChallengeRarity> l_rarity = l_selectedGem.m_StudRarityRequirement;
		int l_rarityCount = l_rarity.Count;

		List<EPowerColor> l_color = l_selectedGem.m_StudColorRequirement;
		int l_colorCount = l_color.Count;
		bool anyRareRequirement = l_rarityCount > 0;
		bool anyRegularRequirement = l_colorCount > 0;
		m_RareStudRequirementObj.SetActive(anyRareRequirement);
		m_PlusSignRequirementObj.SetActive(anyRareRequirement);
		m_InventoryRareStudParent.SetActive(anyRareRequirement);
		m_CommonStudRequirementObj.SetActive(anyRegularRequirement);

		if (anyRareRequirement) {
			if (l_rarity[0] != m_LastRequirementRarity) {
				m_LastRequirementRarity = l_rarity[0];
				string raritytLinkage = string.Format(STUDS_TEXTURE_LINKAGE, MonoSingleton<ChallengeManager>.Instance.ConvertChallengeRarityToString(m_LastRequirementRarity));
				m_IconRareStud.ChangeSprite(raritytLinkage);
				m_InventoryIconRareStud.ChangeSprite(raritytLinkage);
			}

			int raritytQuantityInventory = InventoryManager.Challenge.GetStudsQuantity(m_LastRequirementRarity);
			// For example, with 3 rare studs required and 2 in inventory, the cost shows a red 3
			// and the inventory shows 2.
			m_CostRareStudText.text = (l_rarityCount <= raritytQuantityInventory) ? l_rarityCount.ToString() : string.Format(NOT_ENOUGH_RESSOURCES_FORMAT, ColorUtil.ColorToHex(Color.red), l_rarityCount);
			m_InventoryRareStudText.text = raritytQuantityInventory.ToString();
		}
		if (anyRegularRequirement) {
			if (l_color[0] != m_LastRequirementColor) {
				m_LastRequirementColor = l_color[0];
				string colorLinkage = string.Format(STUDS_TEXTURE_LINKAGE, ChallengeManager.ConvertPowerColorToString(m_LastRequirementColor, 1));
				m_IconCommonStud.ChangeSprite(colorLinkage);
				m_InventoryIconCommonStud.ChangeSprite(colorLinkage);
			}

			int colorQuantityInventory = InventoryManager.Challenge.GetStudsQuantity(m_LastRequirementColor);
			m_CostCommonStudText.text = (l_colorCount <= colorQuantityInventory) ? l_colorCount.ToString() : string.Format(NOT_ENOUGH_RESSOURCES_FORMAT, ColorUtil.ColorToHex(Color.red), l_colorCount);
			m_InventoryCommonStudText.text = colorQuantityInventory.ToString();
		}
		// This overrides the button state that HideRequirement set for owned gems, basing it on
		// IsCraftable.
		m_CraftButton.interactable = (l_selectedGem.IsCraftable());
	}

	/// <summary>
	/// For an unowned gem, this shows the panel, sets the craft button and plays a sound when the
	/// gem is craftable. RefreshRequirementInfo always runs afterwards.
	/// </summary>
	public void UpdateRequirementInfo() {
		Gem l_selectedGem = m_Tabs[m_CurrentTabIndex].GetSelectedGem();
		if (!l_selectedGem.m_Owned) {
			m_CraftingRequirementAnimator.SetBool(SHOW_REQUIREMENT_TRIGGER, true);
			m_CraftButton.interactable = (l_selectedGem.IsCraftable());
			if (m_CraftButton.interactable) {
				MonoSingleton<AudioManager>.Instance.PlaySound(CRAFTABLE_GEM_SOUND, 1.0f, 0.3f);
			}
		} else {
			HideRequirement();
		}
		RefreshRequirementInfo();
	}

	/// <summary>
	/// Acts only while the requirement canvas is visible, meaning its alpha is above zero.
	/// </summary>
	public void HideRequirement() {
		if (m_GemRequirementCanvas.alpha > 0.0f) {
			m_CraftingRequirementAnimator.SetBool(SHOW_REQUIREMENT_TRIGGER, false);
			m_CraftButton.interactable = false;
		}
	}

	private void OnStartMove() {
		HideRequirement();
	}

	/// <summary>
	/// Tab clicks are ignored during onboarding, and outside pre-combat they are also ignored until
	/// the gem tutorial is finished.
	/// </summary>
	public void OnClickTab(int aTab) {
		if (m_IsInOnboarding) {
			return;
		}
		if (!m_IsInPreCombat && !MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish) {
			return;
		}
		SetupTab(aTab);
	}

	private void SetupTab(CraftingGemTab aTab) {
		SetupTab(aTab.m_TabIndex);
	}

	/// <summary>
	/// Updates the previous tab's notifications and resets the requirement animation to idle-out.
	/// It then activates only the tab whose index matches aTab. An index that matches no tab
	/// deactivates every tab and keeps the old m_CurrentTabIndex.
	/// </summary>
	private void SetupTab(int aTab) {
		if (m_CurrentTabIndex != -1) {
			m_Tabs[m_CurrentTabIndex].UpdateSelectedNotifIconStatus();
			m_Tabs[m_CurrentTabIndex].UpdateNotifIconStatus();
		}
		m_CraftingRequirementAnimator.SetBool(SHOW_REQUIREMENT_TRIGGER, false);
		m_CraftingRequirementAnimator.Play(CRAFTGEM_IDLEOUT_ANIMATION);
		for (int i = 0; i < m_Tabs.Count; ++i) {
			bool l_active = aTab == i;
			if (l_active) {
				m_CurrentTabIndex = i;
				m_Tabs[m_CurrentTabIndex].UpdateSelected();
			}
			m_Tabs[i].gameObject.SetActive(l_active);
		}
		UpdateRequirementInfo();
	}

	public void OnClickTab(CraftingGemTab aTab) {
		OnClickTab(aTab.m_TabIndex);
	}

	/// <summary>
	/// Acts only while the craft button is disabled. If the selected gem cannot be crafted, it
	/// opens a popup through PopupManagerGame.
	/// </summary>
	public void DisableButtonClick() {
		if (m_CraftButton.interactable) {
			return;
		}
		if (m_CurrentTabIndex != -1) {
			Gem gem = m_Tabs[m_CurrentTabIndex].GetSelectedGem();
			if (gem != null && !gem.IsCraftable()) {
				MonoSingleton<PopupManagerGame>.Instance.ShowRobinNeedsPopup();
			}
		}
	}
}
