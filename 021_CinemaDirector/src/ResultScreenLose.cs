/*
 * Runs the defeat result screen. On start it clears the fight flag, hides the transition, plays
 * the defeat sound and hides the object tagged MERLOCTAG. It then shows the current level with the
 * experience bar at its present fill, waits two seconds, animates the mission's end-battle XP into
 * the bar and applies it. InitInfos stores the mission data, picks a random tip, can switch on the
 * knight upgrade notification and chooses which upgrade button is visible. Each navigation
 * callback stores a target scene in m_TargetScene and saves; the save callback hands that scene to
 * ResultScreenManager and hides the screen, while restart saves and then prepares the same mission
 * again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using TMPro;

/// <summary>
/// Manager of the lose screen.
/// </summary>
public class ResultScreenLose : UIScreen
{
	#region SERIALIZABLE_FIELDS
	/// <summary>
	/// Pool of tips that InitInfos picks from at random, so the list needs at least one entry or
	/// the indexing there throws.
	/// </summary>
	public List<LocalizationID> m_DefeatTipsLocID = new List<LocalizationID>();
	#endregion

	#region PUBLIC_FIELDS
	public NexProgressBar m_ExperienceBar;
	public Animator m_ExperienceResultScreenAnimator;
	public TextMeshProUGUI m_LevelNumberLabel;
	public TextMeshProUGUI m_TipText;
	public GameObject m_KnightUpgradeNotification;
    public ButtonIgloo m_MapButton;
    public ButtonIgloo m_MechUpgradeButton;
    public ButtonIgloo m_KnightUpgradeButton;
    #endregion

    #region PRIVATE_FIELDS
    /// <summary>
    /// Set only by InitInfos and read by AddExperience and by the restart path after its save.
    /// </summary>
    private MissionData mMissionData;
	/// <summary>
	/// Written by a button callback just before it starts a save and read back in
	/// OnSaveGameCompletedForContinue, so it must be set before the save begins.
	/// </summary>
	private EScene m_TargetScene;
	/// <summary>
	/// Computed once in AddExperience, then both drawn into the bar and granted to progression.
	/// </summary>
	private int m_ExperienceToAdd;
	/// <summary>
	/// The merloc tag.
	/// </summary>
	private const string MERLOCTAG = "Merloc";
	/// <summary>
	/// The animation out.
	/// </summary>
	private const string ANIMOUT = "Out";
	/// <summary>
	/// The animation level up.
	/// </summary>
	private const string ANIMLEVELUP = "OnLevelUp";
	/// <summary>
	/// The level up SFX.
	/// </summary>
	private const string LEVEL_SFX = "ResultScreen_LevelUp_SFX";
	/// <summary>
	/// The boop SFX.
	/// </summary>
	private const string BOOP_SFX = "ResultScreen_Boop_SFX";
	#endregion

	#region UNITY_FUNCTIONS

	/// <summary>
	/// Start this instance
	/// </summary>
	private void Start()
	{
        MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing = false;
		MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Defeat", 1f);
		SetupMerloc();
		m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
		// The bar starts at the fill for the current XP with nothing added (argument 0) and no
		// animation, so the later animated fill begins from the real progress.
		StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(0), EProgressAnim.NoAnim));
		// Runs alongside the rest of Start; the XP is only applied after the two-second wait in
		// ExperienScreenFlow.
		StartCoroutine(ExperienScreenFlow());

        // During any of these five onboarding steps the map button and both upgrade buttons are
        // made non-interactable.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ClickPower
         || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.MissionEventJestroIntro
         || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnChest
         || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokMission1Wave2
         || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_1_1) {
            m_MapButton.interactable = false;
            m_MechUpgradeButton.interactable = false;
            m_KnightUpgradeButton.interactable = false;
        }
    }

	/// <summary>
	/// Registered as the back-button handler in InitInfos; it only shows the forbidden-back popup,
	/// so this handler never leaves the screen.
	/// </summary>
	public void OnBackClicked() {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

    /// <summary>
    /// Inits the infos.
    /// </summary>
    /// <param name="a_Infos">A infos.</param>
    public override void InitInfos(object a_Infos)
    {
        // a_Infos must be an object array whose first entry is the MissionData; a non-array throws
        // on the cast, and a first entry of another type leaves mMissionData null.
        object[] infos = (object[])a_Infos;
        mMissionData = infos[0] as MissionData;

        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackClicked);

        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
        // can come out; three tips give 0, 1 or 2.
        m_TipText.text = m_DefeatTipsLocID[Random.Range(0, m_DefeatTipsLocID.Count)].Text;

        // Check if at least an equipment can be upgraded
        bool canShowNotification = false;
        // Every slot type except Count is tried for each unlocked knight other than None; the
        // first slot that has progression data and can be upgraded switches the notification on
        // and ends both loops.
        var equipSlotTypes = (EBlueprintEquipmentSlotType[])System.Enum.GetValues(typeof(EBlueprintEquipmentSlotType));
        KnightEquipmentProgressionManager manager = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression;
        IList<EKnightType> knightList = MonoSingleton<ProgressionManager>.Instance.GetUnlockedKnightList();
        foreach (EKnightType kt in knightList) {
            if (kt == EKnightType.None) {
                continue;
            }

            if (canShowNotification) {
                continue;
            }

            foreach (EBlueprintEquipmentSlotType type in equipSlotTypes) {
                if (type == EBlueprintEquipmentSlotType.Count) {
                    continue;
                }

                KnightEquipmentProgressionData data = manager.GetEquipmentSlotProgressionForKnight(type, kt);
                if (data != null && manager.CanUpdateEquipment(type, kt)) {
                    canShowNotification = true;
                    break;
                }
            }

            if (canShowNotification) {
                m_KnightUpgradeNotification.SetActive(true);
                break;
            }
        }

        // The mech button needs a mech mission plus both onboarding flags, while the knight button
        // needs a non-mech mission and the knight unlock, so at most one of the two is shown.
        bool isVisible = MechUtil.IsMechMission(mMissionData) && MonoSingleton<OnboardingManager>.Instance.IsMechUpgradeActive && MonoSingleton<OnboardingManager>.Instance.IsKnightUpgradeUnlocked;
        m_MechUpgradeButton.gameObject.SetActive(isVisible);

        isVisible = !MechUtil.IsMechMission(mMissionData) && MonoSingleton<OnboardingManager>.Instance.IsKnightUpgradeUnlocked;
        m_KnightUpgradeButton.gameObject.SetActive(isVisible);
    }
    #endregion

    #region PRIVATE_FUNCTIONS
    /// <summary>
    /// Setups the merloc.
    /// </summary>
    /// <returns>The merloc.</returns>
    private void SetupMerloc()
	{
		// FindWithTag returns only an active object, or null when none carries the tag, so a
		// missing or already hidden object is left alone.
		GameObject merlocObj = GameObject.FindWithTag(MERLOCTAG);
		if (merlocObj != null) {
			merlocObj.SetActive(false);
		}
	}

	/// <summary>
	/// Flow of the experience screen
	/// </summary>
	/// <returns>The screen flow</returns>
	private IEnumerator ExperienScreenFlow()
	{
		// The fixed two-second pause comes before the bar animation; AddExperience reads
		// mMissionData, so InitInfos must have run by the end of this wait.
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(AddExperience());
	}
	#endregion

    #region CALLBACKS
    /// <summary>
    /// Called when [on world map button click].
    /// </summary>
    /// <returns>The on world map button click.</returns>
    public void OnOnWorldMapButtonClick() {

        // The scene is stored before saving because the save callback reads it; the Out trigger
        // fires at once, without waiting for the save to finish.
        m_TargetScene = EScene.WorldMap;
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForContinue, false);
        m_ExperienceResultScreenAnimator.SetTrigger(ANIMOUT);
    }

    /// <summary>
    /// Called when upgrade mech button is clicked.
    /// </summary>
    public void OnMechUpgradeButtonClick()
    {
        // Same save-then-continue path as the map button, with the mech upgrade room as the
        // target.
        m_TargetScene = EScene.MechUpgradeRoom;
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForContinue, false);
    }

    /// <summary>
    /// Called when upgrade knight button is clicked.
    /// </summary>
    public void OnKnightUpgradeButtonClick()
    {
        m_TargetScene = EScene.KnightUpgradeRoom;
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForContinue, false);
        m_ExperienceResultScreenAnimator.SetTrigger(ANIMOUT);
    }

    /// <summary>
    /// Called when [save game completed for continue].
    /// </summary>
    public void OnSaveGameCompletedForContinue()
    {
        // Ends the combat toward the stored scene through ResultScreenManager, then hides this
        // widget.
        MonoSingleton<ResultScreenManager>.Instance.OnResultScreenLoseDone(m_TargetScene);
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

	/// <summary>
	/// Method called when player clicks on the restart button.
	/// you must fill the method with the action you want to do
	/// </summary>
	public void OnRestartClick()
	{
		// Restart also saves first; the combat is only rebuilt in the save callback.
		MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForRestart, false);
	}

	/// <summary>
	/// Called when [save game completed for restart].
	/// </summary>
	private void OnSaveGameCompletedForRestart()
	{
		// The current combat is ended without a transition before the same mission is prepared
		// again; the last challenge is then reset and this screen hidden.
		MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
		MonoSingleton<CombatTransitionManager>.Instance.PrepareCombat(mMissionData, true);
        MonoSingleton<ChallengeManager>.Instance.ResetLastChallenge();
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    protected void OnDestroy()
    {
        // Pairs with the RegisterBackButton call in InitInfos so the handler does not outlive the
        // screen.
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackClicked);
        base.OnDestroy();
    }
    #endregion

    #region COROUTINES
    /// <summary>
    /// Adds the experience.
    /// </summary>
    /// <returns>The experience.</returns>
    private IEnumerator AddExperience()
	{
		// The XP amount is derived from the mission's difficulty and order.
		m_ExperienceToAdd = MonoSingleton<CharacterLevelManager>.Instance.GetEndBattleXP(mMissionData.MissionDifficulty, mMissionData.MissionOrder, false);

		// First animates the bar to the fill it would have with the new XP added, before that XP
		// is actually granted.
		yield return StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(m_ExperienceToAdd)));

		// At max character level the XP is only shown in the bar and never added. When AddEarnedXp
		// returns true it is treated as a level up: a sound, the level-up trigger and the new
		// level number.
		if (!MonoSingleton<CharacterLevelManager>.Instance.IsMaxCharacterLevel) {
			if (MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(m_ExperienceToAdd, false)) {

				MonoSingleton<AudioManager>.Instance.PlaySound(LEVEL_SFX);
				m_ExperienceResultScreenAnimator.SetTrigger(ANIMLEVELUP);
				m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
				// The reset to empty is started without waiting and with no animation; the bar
				// then animates from empty to the fill for the current XP of the new level.
				StartCoroutine(m_ExperienceBar.SetProgressBar(0f, EProgressAnim.NoAnim));
				yield return StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(0)));
			}
		}
	}
	#endregion
}
