/*
 * A world-map popup that confirms a mission before combat: it tracks an anchor object on screen
 * and shows a difficulty-styled fight button, the mission number or a random-mission timer, and a
 * row of selectable challenges. RefreshMissionConfirm is the entry point. It stores the mission
 * and the anchor, styles the fight button through InitDifficulty, lets InitChallenge decide
 * whether challenges are shown, and plays the in-animation. Update then moves the screen camera
 * every frame so the panel follows the anchor. When ChallengeManager holds a last-played challenge
 * from this mission, ChallengeFeedBack queues a delayed success or fail animation, and later
 * callbacks re-enable the buttons and may grant the completion reward. The InitOnboarding
 * subscription added on refresh is removed in HideMissionConfirm or OnDestroy.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 168
public class MissionConfirm : UIScreen
{
	/// <summary>
	/// Format strings whose {0} is filled with string.Replace, not string.Format; for example "Red"
	/// turns FIGHT_BUTTON_SPRITE into "UiBtnMissionRedNormal_Ui".
	/// </summary>
	const string FRAME_SPRITE = "UiPanel02{0}_Ui";
	const string FIGHT_BUTTON_SPRITE = "UiBtnMission{0}Normal_Ui";
    const string FIGHT_BUTTON_PRESSED = "UiBtnMission{0}Pressed_Ui";
	const string FIGHT_BUTTON_SPRITE_ICON = "UiIconAttackMap{0}_Ui";
    const string CHALLENGE_STAGE_COMPLETED = "ChallengeCompleteSingle_SFX";
	const string FULL_CHALLENGE_COMPLETED = "ChallengesComplete";
	const string SUCCESS_ANIMATION = "Succeed";
	const string FAIL_ANIMATION = "Failed";
	const string CHALLENGE_COMPLETION_ANIM = "AllChallengeDone";

	/// <summary>
	/// Seconds DelayFeedBack waits, with the buttons locked, before firing the challenge result
	/// trigger.
	/// </summary>
	const float FEEDBACK_TIME_DELAY = 2.25f;


	public GameObject m_ForbiddenPanel;
	public TextMeshProUGUI m_ForbiddenName;

	public ImageIgloo m_FightButtonSprite;
	public LinkImageIgloo m_FightButtonSpriteIcon;
	public ButtonIgloo m_FightButton;
	public TextMeshProUGUI m_MissionIdText;
	public GameObject m_ChallengeContainer;
	public RawImage m_ChallengeIcon;
	public TextMeshProUGUI m_ChallengeDescText;
	/// <summary>
	/// These arrays are indexed in parallel by challenge slot. DeactiveAllButtons and
	/// ActiveAllButtons index m_ChallengeTweenColor with the button index, so it must be at least
	/// as long as m_ChallengeButtonList.
	/// </summary>
	public ButtonIgloo[] m_ChallengeButtonList;
	public LinkImageIgloo[] m_ChallengeIconList;
	public Animator[] m_ChallengeButtonAnimator;
	public Animator m_ObjectiveAnimator;
	public Animator m_ChallengeAnimator;
	public Canvas m_Canvas;
	/// <summary>
	/// Set by InitChallenge. It is true when challenges are hidden for this mission.
	/// </summary>
	public bool m_IsChallengeBlock = false;

	public ChallengeIconTweenColor[] m_ChallengeTweenColor;
	
	private WorldMapHUD m_MapHUD;

	private Camera m_ScreenCamera;
	private Camera m_MainCamera;
	private MissionData m_MissionData;
	private GameObject m_Parent;

	[Header("Offset from 0.0 to 1.0")]
	public Vector2 m_Offset = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// The panel rect size and its half. They are read in RefreshMissionConfirm and read again in
	/// Update while either side is below 1, because the rect can still be zero-sized before layout.
	/// </summary>
	private Vector2 m_SizeDelta;
	private Vector2 m_HalfDelta;

	/// <summary>
	/// -1 means nothing is selected yet. OnChallengeClicked tests this to skip the objective
	/// animation on the first selection after InitChallenge.
	/// </summary>
	private int m_CurrentChallengeSelected;
	/// <summary>
	/// Blocks repeated fight clicks until EnableCanvas(true) clears it.
	/// </summary>
	private bool m_IsFightLaunched;

	public bool m_IsMissionConfirmActive = false;

	private EChallengeRarity m_CompletionChallengeRarity;

	/// <summary>
	/// ChallengeFeedBack fills this field and the slot index below, and DelayFeedBack reads both
	/// after its wait.
	/// </summary>
	private string m_FeedbackTrigger;
	private int m_ChallengeFeedbackIndex;
	/// <summary>
	/// Captured in InitChallengeVisual and read in AnimationFeedbackFinish to decide whether the
	/// completion reward follows the feedback animation.
	/// </summary>
	private bool m_IsReadyForCompletion;

	private LegoNexScreenAnimator m_ScreenAnimator;

	private Coroutine m_ObjectiveAnimatorUpdate = null;

	private Coroutine m_DelayFeedback = null;

	/// <summary>
	/// Tints used only for random battles, picked by battle type in GetRandomMissionColors.
	/// </summary>
	public Color m_GoldButton = new Color();
	public Color m_GoldIcon = new Color();
	
	public Color m_SilverButton = new Color();
	public Color m_SilverIcon = new Color();
	
	public Color m_BronzeButton = new Color();
	public Color m_BronzeIcon = new Color();


	public GameObject m_MissionNumPanel;
	public GameObject m_MissionTimePanel;
	public TextMeshProUGUI m_RandomMissionTimer;

	/// <summary>
	/// The cast yields null if the registered screen is not a WorldMapHUD, and OnClickFight checks
	/// for that.
	/// </summary>
	public override void InitInfos(object a_Infos)
	{
		m_MapHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
		base.InitInfos(a_Infos);
	}

	public void RefreshMissionConfirm(MissionData aMissionData, GameObject aGameObject)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

		m_MissionData = aMissionData;
		m_Parent = aGameObject;
		m_MainCamera = Camera.main;
		// The first screen camera renders this panel. It is disabled here, and Update enables it
		// in the same frame it first positions it, which happens only once both Camera.main and
		// the anchor exist.
		m_ScreenCamera = m_ScreenCameras[0];
		m_ScreenCamera.enabled = false;
		m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
		m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);

		// OnChallengeClicked passes only a slot index to SetCurrentChallenge, so the mission must
		// be set before InitChallenge runs.
		ChallengeManager.Instance.SetCurrentMission(m_MissionData);

		InitDifficulty(m_MissionData.BattleType);

		if (m_MissionData.m_ZoneIndex != EZoneIndex.LAVALAND)
		{
			// Both parts are shown one-based: zone value 0 with index in zone 2 gives "1-3".
			// LAVALAND shows its raw zone value before the dash.
			m_MissionIdText.text = ((int)m_MissionData.m_ZoneIndex + 1) + "-" +  (m_MissionData.m_IndexInZone + 1);
		}
		else
		{
			m_MissionIdText.text = (int)m_MissionData.m_ZoneIndex + "-" +  (m_MissionData.m_IndexInZone + 1);
		}
		bool isForbidden = m_MissionData.BattleType == EBattleType.MECH_FORBIDDEN;
		SetForbiddenPower(isForbidden);

		InitChallenge();

		// Each refresh adds one handler and HideMissionConfirm or OnDestroy removes one, so
		// refreshes without a hide in between stack duplicate calls.
		if (OnboardingManager.Instance.IsOnboardingActive)
		{
			OnboardingManager.Instance.OnOnboardingStepCompleted += InitOnboarding;
			InitOnboarding();
		}

		ScreenAnimator.PlayAnimIn(null);

		m_IsMissionConfirmActive = true;
	}

	/// <summary>
	/// Runs on refresh and after every completed onboarding step. Most mission steps act only when
	/// this confirm's MissionOrder matches the step: 1_2 with order 1 points the arrow at the fight
	/// button, the other ShowArrowOnMission steps hide the arrow, and PopupChallenge with order 8
	/// opens the challenge context popup. ShowArrowOnFortrexMenu2 disables every button for any
	/// mission.
	/// </summary>
	private void InitOnboarding()
	{
		if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_2 && m_MissionData.MissionOrder == 1)
		{
			OnboardingManager.Instance.HideTutorialArrow();
			OnboardingManager.Instance.ShowTutorialArrowAndTouchScreenMarker(m_FightButton.transform, m_ScreenCameras[0], TutorialArrowScreen.ArrowOrientation.Down, 0.0f);

		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_3 && m_MissionData.MissionOrder == 2)
		{
			OnboardingManager.Instance.HideTutorialArrow();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnFortrexMenu2)
		{
			DeactiveAllButtons();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_4 && m_MissionData.MissionOrder == 3)
		{
			OnboardingManager.Instance.HideTutorialArrow();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_1 && m_MissionData.MissionOrder == 4)
		{
			OnboardingManager.Instance.HideTutorialArrow();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_2 && m_MissionData.MissionOrder == 5)
		{
			OnboardingManager.Instance.HideTutorialArrow();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_3 && m_MissionData.MissionOrder == 6)
		{
			OnboardingManager.Instance.HideTutorialArrow();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_4 && m_MissionData.MissionOrder == 7)
		{
			OnboardingManager.Instance.HideTutorialArrow();
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.PopupChallenge && m_MissionData.MissionOrder == 8)
		{
			OnChallengeTutoInitialized();
		}
	}

	/// <summary>
	/// Removes the onboarding handler first. When the step and MissionOrder match, it asks
	/// MissionManager to show the mission arrow again for that order, bringing back the arrow
	/// InitOnboarding hid. ExplainSonar locks the Fortrex and the HUD and opens the sonar tutorial
	/// popup.
	/// </summary>
	public void HideMissionConfirm()
	{
		if (OnboardingManager.Instance.IsOnboardingActive)
		{
			OnboardingManager.Instance.OnOnboardingStepCompleted -= InitOnboarding;
		}

		if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_2 && m_MissionData.MissionOrder == 1)
		{
			OnboardingManager.Instance.HideTutorialArrow();
			MissionManager.Instance.ShowArrowOnMission(1);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_3 && m_MissionData.MissionOrder == 2)
		{
			MissionManager.Instance.ShowArrowOnMission(2);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_4 && m_MissionData.MissionOrder == 3)
		{
			MissionManager.Instance.ShowArrowOnMission(3);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_1 && m_MissionData.MissionOrder == 4)
		{
			MissionManager.Instance.ShowArrowOnMission(4);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_2 && m_MissionData.MissionOrder == 5)
		{
			MissionManager.Instance.ShowArrowOnMission(5);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_3 && m_MissionData.MissionOrder == 6)
		{
			MissionManager.Instance.ShowArrowOnMission(6);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_4 && m_MissionData.MissionOrder == 7)
		{
			MissionManager.Instance.ShowArrowOnMission(7);
		}
		else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainSonar)
		{
			WorldMapManager.Instance.m_Fortrex.DisableControls(false);
			WorldMapManager.Instance.WorldMapHud.SetButtonsInteractability(false);
			UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.TutorialSonarPopup, null);
		}

		ScreenAnimator.PlayAnimOut(null);
		m_ForbiddenPanel.SetActive(false);
		m_IsMissionConfirmActive = false;
	}

	public void ReplayAnimIn()
	{
		// Deactivating the object stops every coroutine running on it, such as the feedback delay
		// or the random-mission timer, and runs Unity's disable and enable callbacks before the
		// in-animation is replayed.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		ScreenAnimator.PlayAnimIn(null);
		m_IsMissionConfirmActive = true;
	}

	private void OnChallengeTutoInitialized()
	{
		RData screen = EScreenMap.GetValue(EScreen.ChallengeContextPopup).m_Screen;
		ScreenManager.Instance.ShowScreen(screen, new System.Action(OnChallengeContextPopupClosed));
	}

	// The challenge popup read, the challenges unlock and the confirm shows its mission's.
	private void OnChallengeContextPopupClosed()
	{
		// The step is completed before InitChallenge, which reads IsChallengeActive when deciding
		// whether challenges are blocked.
		OnboardingManager.Instance.CompleteCurrentStep();
		InitChallenge();
	}

	/// <summary>
	/// Turns off the button and tween components rather than their interactable flags, so the flags
	/// set by OnChallengeClicked survive. Slots listed in aExcludedIndex keep their current state.
	/// The fight button gets aFightButtonActive, which defaults to false.
	/// </summary>
	public void DeactiveAllButtons(List<int> aExcludedIndex = null, bool aFightButtonActive = false)
	{
		if (m_FightButton != null) 
		{
			m_FightButton.enabled = aFightButtonActive;
		}

		for (int i = 0; i < m_ChallengeButtonList.Length; i++)
		{
			if(aExcludedIndex != null && aExcludedIndex.Contains(i))
			{
				continue;
			}
			m_ChallengeButtonList[i].enabled = false;
			m_ChallengeTweenColor[i].enabled = false;
		}
	}

	/// <summary>
	/// Re-enables every challenge slot, including any slot that was excluded when the buttons were
	/// disabled, and then the fight button. Unlike DeactiveAllButtons, it does not check
	/// m_FightButton for null.
	/// </summary>
	public void ActiveAllButtons()
	{
		for (int i = 0; i < m_ChallengeButtonList.Length; i++)
		{
			m_ChallengeButtonList[i].enabled = true;
			m_ChallengeTweenColor[i].enabled = true;
		}

		m_FightButton.enabled = true;
	}

    protected void OnDestroy()
    {
        if (OnboardingManager.Instance.IsOnboardingActive)
        {
            OnboardingManager.Instance.OnOnboardingStepCompleted -= InitOnboarding;
        }

        // Releases the reference taken by AddTextureReference in OnChallengeClicked. The two calls
        // are paired there and here.
        if (m_ChallengeIcon.texture != null)
        {
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_ChallengeIcon.texture);
            m_ChallengeIcon.texture = null;
        }

		if(m_ObjectiveAnimatorUpdate != null)
		{
			StopCoroutine(m_ObjectiveAnimatorUpdate);
		}

		if(m_DelayFeedback != null)
		{
			StopCoroutine(m_DelayFeedback);
		}

		m_ObjectiveAnimator.enabled = false;

        base.OnDestroy();
    }

	/// <summary>
	/// Challenges are blocked when the onboarding has not enabled them, when the mission has none,
	/// when it is a BOSS_GAUNTLET, DAILY or MECH_FORBIDDEN battle, or when the mission is not yet
	/// completed. For example, a DAILY mission with challenges is blocked.
	/// </summary>
	public void InitChallenge()
	{
		m_MissionNumPanel.SetActive(true);
		m_MissionTimePanel.SetActive(false);

		// Resetting to -1 makes the next OnChallengeClicked count as the initial selection, so no
		// objective animation plays.
		m_CurrentChallengeSelected = -1;
		//if the player is on tutorial we don't init the challenge to avoid completing the first challenge automatically
		m_IsChallengeBlock = !OnboardingManager.Instance.IsChallengeActive 
			|| m_MissionData.m_ChallengeDataList == null || m_MissionData.m_ChallengeDataList.Length == 0 || m_MissionData.BattleType == EBattleType.BOSS_GAUNTLET 
			|| m_MissionData.BattleType == EBattleType.DAILY || m_MissionData.BattleType == EBattleType.MECH_FORBIDDEN 
			|| !ProgressionManager.Instance.IsMissionCompleted(m_MissionData.Id);
		// A blocked, non-random mission clears the selection with index -1 and hides the
		// container. A random battle ignores the block: it uses slot 0, hides the container and
		// swaps the mission number for the timer panel. Any other case, including a random battle
		// with a null or empty list, goes to InitChallengeVisual.
		if (m_IsChallengeBlock && !m_MissionData.m_IsRandomBattle)
		{
			OnChallengeClicked(-1);
			m_ChallengeContainer.SetActive(false);
			ChallengeManager.Instance.CurrentChallenge = null;
		}
		else if (m_MissionData.m_IsRandomBattle && m_MissionData.m_ChallengeDataList != null && m_MissionData.m_ChallengeDataList.Length > 0)
		{
			OnChallengeClicked(0);
			m_ChallengeContainer.SetActive(false);
			ChallengeManager.Instance.CurrentChallenge = m_MissionData.m_ChallengeDataList[0];
			m_MissionNumPanel.SetActive(false);
			m_MissionTimePanel.SetActive(true);
			// Each pass through this branch starts a further timer coroutine, and this code does
			// not keep a handle to stop it.
			StartCoroutine(UpdateRandomMissionTimer());
		}
		else
		{
			InitChallengeVisual();
		}
	}

	/// <summary>
	/// Walks the icon slots and skips any slot without a challenge. A done challenge gets its
	/// reward colour unless it is the recorded last challenge still awaiting acknowledgement; that
	/// one stays plain so DelayFeedBack can colour it after the success animation. The first undone
	/// slot is selected, for example slot 1 when slot 0 is done and slots 1 and 2 are not, and slot
	/// 0 is selected when every slot is done.
	/// </summary>
	void InitChallengeVisual()
	{
        ChallengeData challengeData = null;
        int indexToSelect = -1;
        for (int i = 0; i < m_ChallengeIconList.Length; i++)
        {
            challengeData = m_MissionData.GetChallengeByIndex(i);
            if (challengeData == null)
            {
                continue;
            }
            bool isDone = ChallengeManager.Instance.IsChallengeDone(challengeData.m_UniqueId);

            bool isLast = false;
            if (isDone)
            {
                ChallengeData lastChallengeData = ChallengeManager.Instance.GetLastChallenge();
                isLast = lastChallengeData != null && lastChallengeData.m_UniqueId == challengeData.m_UniqueId 
                    && !ChallengeManager.Instance.IsLastChallengeDone(lastChallengeData.m_UniqueId);
            }
            else if (indexToSelect == -1)
            {
                indexToSelect = i;
            }

            bool useChallengeColorInIcon = isDone && !isLast;
            ChangeIcon(i, useChallengeColorInIcon);
			
		}

		// Read before ChallengeFeedBack calls CompleteLastChallenge and ResetLastChallenge on
		// ChallengeManager, and used later in AnimationFeedbackFinish.
		m_IsReadyForCompletion = ChallengeManager.Instance.IsCompletionReadyFor(m_MissionData);
		ChallengeFeedBack();
		
        OnChallengeClicked(indexToSelect != -1 ? indexToSelect : 0);
		m_ChallengeContainer.SetActive(true);
	}


	/// <summary>
	/// A false flag uses EPowerColor.NONE. The colour's string replaces {0} in the challenge icon
	/// sprite name.
	/// </summary>
	private  void ChangeIcon(int aIndex, bool aUseChallengeColor)
	{
		LinkImageIgloo linkImage = m_ChallengeIconList[aIndex];
		EPowerColor color = EPowerColor.NONE;
		if (aUseChallengeColor)
		{
			ChallengeData challenge = m_MissionData.GetChallengeByIndex(aIndex);
			color = challenge.m_RewardColor;
		}
		linkImage.ChangeSprite("UiIconChallenge{0}_Ui".Replace("{0}", ChallengeManager.ConvertPowerColorToString(color, 1)));
	}

	/// <summary>
	/// Returns without resetting anything when there is no last challenge or when it belongs to
	/// none of this mission's slots, which leaves it recorded. A done challenge not yet
	/// acknowledged is acknowledged and gets Succeed. A done challenge already acknowledged gets no
	/// trigger, and an undone one gets Failed.
	/// </summary>
	private void ChallengeFeedBack()
	{
		ChallengeData lastChallenge = ChallengeManager.Instance.GetLastChallenge();
		if (lastChallenge == null)
		{
			return;
		}
		// GetChallengeDataIndex skips icon slots for which GetChallengeByIndex returns null.
		m_ChallengeFeedbackIndex = GetChallengeDataIndex(lastChallenge);
		if (m_ChallengeFeedbackIndex == -1)
		{
			return;
		}
		m_FeedbackTrigger = null;

		int challengeId = lastChallenge.m_UniqueId;
		if (ChallengeManager.Instance.IsChallengeDone(challengeId))
		{
			if (!ChallengeManager.Instance.IsLastChallengeDone(challengeId))
			{
				ChallengeManager.Instance.CompleteLastChallenge();
				m_FeedbackTrigger = SUCCESS_ANIMATION;
			}
		}
		else
		{
			m_FeedbackTrigger = FAIL_ANIMATION;
		}
		// Runs whether or not a trigger was chosen, so each recorded challenge produces at most
		// one feedback animation.
		ChallengeManager.Instance.ResetLastChallenge();

		if (string.IsNullOrEmpty(m_FeedbackTrigger))
		{
			return;
		}
		// Restarting the coroutine keeps a single pending feedback, so earlier delays do not fire
		// twice.
		if(m_DelayFeedback != null)
		{
			StopCoroutine(m_DelayFeedback);
		}
		m_DelayFeedback = StartCoroutine(DelayFeedBack());
	}

	/// <summary>
	/// Linear search over the icon slots by unique id. It returns the first matching slot, or -1
	/// when there is none.
	/// </summary>
	int GetChallengeDataIndex(ChallengeData aChallengeData)
	{
		for (int i = 0, imax = m_ChallengeIconList.Length; i < imax; i++)
		{
			if (m_MissionData.GetChallengeByIndex(i) != null && m_MissionData.GetChallengeByIndex(i).m_UniqueId == aChallengeData.m_UniqueId)
			{
				return i;
			}
		}
		return -1;
	}


	/// <summary>
	/// Locks the buttons and the Fortrex for the delay, then fires the result trigger on that
	/// slot's animator. The same sound plays for success and failure, and only success recolours
	/// the icon. This coroutine does not unlock anything; AnimationFeedbackFinish does.
	/// </summary>
	IEnumerator DelayFeedBack()
	{
		DeactiveAllButtons();
		WorldMapManager.Instance.SetFortrexAndVisualInteractability(false);
		yield return new WaitForSeconds(FEEDBACK_TIME_DELAY);

		m_ChallengeButtonAnimator[m_ChallengeFeedbackIndex].SetTrigger(m_FeedbackTrigger);

		GameAudioManager.Instance.Play2DSound(CHALLENGE_STAGE_COMPLETED, 1.0f);

		if (m_FeedbackTrigger == SUCCESS_ANIMATION)
		{
			ChangeIcon(m_ChallengeFeedbackIndex, true);
		}
	}

	/// <summary>
	/// Undoes DelayFeedBack's locks. The completion reward then starts only if the mission was
	/// ready when InitChallengeVisual ran.
	/// </summary>
	public void AnimationFeedbackFinish()
	{
		ActiveAllButtons();
		WorldMapManager.Instance.SetFortrexAndVisualInteractability(true);
		if (m_IsReadyForCompletion)
		{
			OnEnterCompletionReward();
		}
	}

	/// <summary>
	/// The reward is granted and recorded as claimed before the animation plays, and the rarity is
	/// kept for the reward popup. The game is saved right away. Interactability stays off until the
	/// popup end callback.
	/// </summary>
	private void OnEnterCompletionReward()
	{
		GameAudioManager.Instance.Play2DSound(FULL_CHALLENGE_COMPLETED);
		m_CompletionChallengeRarity = ChallengeManager.Instance.GiveChallengeCompletionReward(m_MissionData);
		ChallengeManager.Instance.CompleteRewardCompletion(m_MissionData.MissionChallengeId);

		WorldMapManager.Instance.SetFortrexAndVisualInteractability(false);
		m_ChallengeAnimator.SetTrigger(CHALLENGE_COMPLETION_ANIM);

		SaveManager.Instance.SaveGameData();
	}

	private void OnShowChallengeRewardPopupStartAnimEvent()
	{
		WorldMapManager.Instance.SetFortrexAndVisualInteractability(false);
	}

	/// <summary>
	/// Hides this canvas while the reward popup is open. The popup receives the callback and the
	/// rarity as an object array, and RewardCallBack shows the canvas again and re-enables Fortrex
	/// controls.
	/// </summary>
	private void OnShowChallengeRewardPopupEndAnimEvent()
	{
		WorldMapManager.Instance.SetFortrexAndVisualInteractability(true);
		EnableCanvas(false);

		System.Action rewardCallBack = RewardCallBack;
		UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ChallengeRewardPopup, new object[]{ rewardCallBack, m_CompletionChallengeRarity});
	}

	private void RewardCallBack()
	{
		EnableCanvas(true);
		WorldMapManager.Instance.m_Fortrex.EnableControls();		
	}

	/// <summary>
	/// Enabling also clears m_IsFightLaunched, so the fight button works again after the canvas
	/// returns.
	/// </summary>
	public void EnableCanvas(bool aEnable)
	{
		m_Canvas.enabled = aEnable;
		if (aEnable)
		{
			m_IsFightLaunched = false;
		}
	}

	/// <summary>
	/// Maps the battle type to a colour token for the frame and a token for the icon, for example
	/// HARD gives "UiBtnMissionRedNormal_Ui" and "UiIconAttackMap03_Ui". Unlisted types leave both
	/// tokens empty. A random battle replaces them with "Grey" and "05" and is tinted by
	/// GetRandomMissionColors, while every other mission is reset to white.
	/// </summary>
	void InitDifficulty(EBattleType aEBattleType)
	{
		string difficultyColor = string.Empty;
		string missionNumber = string.Empty;
		switch (aEBattleType)
		{
		case EBattleType.EASY:
			difficultyColor = "Green";
			missionNumber = "01";
			break;
		case EBattleType.REGULAR:
			difficultyColor = "Orange";
			missionNumber = "02";
			break;
		case EBattleType.HARD:
			difficultyColor = "Red";
			missionNumber = "03";
			break;
		case EBattleType.BOSS:
			difficultyColor = "Red";
			missionNumber = "03";
			break;
		case EBattleType.BOSS_GAUNTLET:
			difficultyColor = "Red";
			missionNumber = "03";
			break;
		case EBattleType.ARENA:
			difficultyColor = "Green";
			missionNumber = "01";
			break;
		case EBattleType.MECH_EASY:
			difficultyColor = "Green";
			missionNumber = "MMission01";
			break;
		case EBattleType.MECH_REGULAR:
			difficultyColor = "Orange";
			missionNumber = "MMission02";
			break;
		case EBattleType.MECH_HARD:
			difficultyColor = "Red";
			missionNumber = "MMission03";
			break;
		case EBattleType.MECH_FORBIDDEN:
			difficultyColor = "Purple";
			missionNumber = "FMission";
			break;
		}

		if(m_MissionData.m_IsRandomBattle)
		{
			difficultyColor = "Grey";
			missionNumber = "05";
		}


		m_FightButtonSprite.ChangeSprite(FIGHT_BUTTON_SPRITE.Replace("{0}", difficultyColor));
		m_FightButton.PressedSpriteName = FIGHT_BUTTON_PRESSED.Replace("{0}", difficultyColor);
		m_FightButtonSpriteIcon.ChangeSprite(FIGHT_BUTTON_SPRITE_ICON.Replace("{0}", missionNumber));
		// The highlight reuses the normal sprite read back after ChangeSprite, and the disabled
		// state reuses the pressed sprite, before Refresh applies them.
		m_FightButton.HighlightSpriteName = m_FightButtonSprite.SpriteName;
		m_FightButton.DisabledSpriteName = m_FightButton.PressedSpriteName;

		if(m_MissionData.m_IsRandomBattle)
		{
			List<Color> colors = GetRandomMissionColors();
			m_FightButtonSprite.color = colors[0];
			m_FightButtonSpriteIcon.color = colors[1];
		}
		else
		{
			m_FightButtonSprite.color = Color.white;
			m_FightButtonSpriteIcon.color = Color.white;
		}
		
		m_FightButton.Refresh();
		
	}
	
	/// <summary>
	/// EASY maps to bronze, REGULAR to silver and HARD to gold, and any other type stays white. The
	/// list holds the button colour first and the icon colour second, as InitDifficulty expects.
	/// </summary>
	private List<Color> GetRandomMissionColors()
	{
		Color buttonColor = Color.white;
		Color iconColor = Color.white;

		switch (m_MissionData.BattleType)
		{
			case EBattleType.EASY:
				buttonColor = m_BronzeButton;
				iconColor = m_BronzeIcon;
				break;
			case EBattleType.REGULAR:
				buttonColor = m_SilverButton;
				iconColor = m_SilverIcon;
				break;
			case EBattleType.HARD:
				buttonColor = m_GoldButton;
				iconColor = m_GoldIcon;
				break;
			default:
				break;
		}

		List<Color> colors = new List<Color>();
		colors.Add(buttonColor);
		colors.Add(iconColor);
		return colors;
	}

	/// <summary>
	/// initDone is taken from the previous selection before it is overwritten. The old texture
	/// reference is released before a new one is taken. The selected button becomes
	/// non-interactable and every other button interactable: index 1 with three buttons gives true,
	/// false, true, and -1 leaves all three interactable.
	/// </summary>
	public void OnChallengeClicked(int a_Index)
	{
		bool initDone = !(m_CurrentChallengeSelected == - 1);
		m_CurrentChallengeSelected = a_Index;
		ChallengeManager.Instance.SetCurrentChallenge(m_CurrentChallengeSelected);
        
        string link = ChallengeManager.Instance.CurrentChallengeLinkageTexture;

        if (m_ChallengeIcon.texture != null)
        {
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_ChallengeIcon.texture);
            m_ChallengeIcon.texture = null;
        }

        if (ChallengeManager.Instance.CurrentChallenge != null)
        {
            m_ObjectiveAnimator.gameObject.SetActive(true);
            m_ChallengeIcon.texture = SpriteResourcesManager.InstanceOrCreate.AddTextureReference(link);
            m_ChallengeDescText.text = ChallengeManager.Instance.GetCurrentChallengeDescription();
			if(initDone)
			{
				PlayObjectiveAnimator();
			}
        }
        else
        {
            m_ObjectiveAnimator.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_ChallengeButtonList.Length; i++)
        {
            m_ChallengeButtonList[i].interactable = !(i == a_Index);
        }

	}

	/// <summary>
	/// Each call restarts the countdown, so the animator stays enabled for 13 seconds after the
	/// latest selection.
	/// </summary>
	private void PlayObjectiveAnimator()
	{
		m_ObjectiveAnimator.enabled = true;
		m_ObjectiveAnimator.SetTrigger("Activated");
		if(m_ObjectiveAnimatorUpdate != null)
		{
			StopCoroutine(m_ObjectiveAnimatorUpdate);
		}
		m_ObjectiveAnimatorUpdate = StartCoroutine("WaitObjectiveAnimator");
	}

	/// <summary>
	/// Counts scaled frame time, so the 13 seconds pause while Time.timeScale is zero. The animator
	/// is then disabled.
	/// </summary>
	private IEnumerator WaitObjectiveAnimator()
	{
		float time = 0f;
		while(time < 13f)
		{
			time += Time.deltaTime;
			yield return null;
		}
		m_ObjectiveAnimator.enabled = false;
		
	}

	/// <summary>
	/// Keeps retrying Camera.main until it and the anchor exist. The anchor is set only by
	/// RefreshMissionConfirm, so nothing moves before the first refresh.
	/// </summary>
	void Update()
	{
		if (m_MainCamera == null || m_Parent == null)
		{
			m_MainCamera = Camera.main;
			
			return;
		}
		
		if (!m_ScreenCamera.enabled)
		{
			m_ScreenCamera.enabled = true;
		}
		
		if (m_SizeDelta.x < 1.0f || m_SizeDelta.y < 1.0f)
		{
			m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
			m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);
		}


		// The camera moves opposite to the anchor's offset from the centre. With an 800x600 panel
		// and the anchor at viewport (0.75, 0.5), x becomes -(600 - 400) = -200 and y becomes 0,
		// so the panel appears to the right of centre. The camera's z is kept.
		Vector3 pos = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);
		pos = new Vector3(pos.x + m_Offset.x, pos.y + m_Offset.y, pos.z);
		Vector3 temp = new Vector3(-(pos.x * m_SizeDelta.x - m_HalfDelta.x), -(pos.y * m_SizeDelta.y - m_HalfDelta.y) , m_ScreenCamera.transform.localPosition.z);
		m_ScreenCamera.transform.localPosition = temp;
	}

	/// <summary>
	/// The first click stops the Fortrex, locks the HUD, completes the matching onboarding step and
	/// launches the mission; later clicks do nothing until EnableCanvas(true). Mission order 5
	/// loads the battle-suit cutscene instead of PrepareCombat, and the first time it also records
	/// the CutSceneMechIntro step.
	/// </summary>
	public void OnClickFight()
	{
		if (!m_IsFightLaunched)
		{
			WorldMapManager.Instance.ForceStopFortrex();
			if (m_MapHUD != null)
			{
				m_MapHUD.ButtonsInteractables = false;
			}

			WorldMapManager.Instance.SonarManager.HideTutorialSonarPopup();

			m_IsFightLaunched = true;

			if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_2 && m_MissionData.MissionOrder == 1)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}
			else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_3 && m_MissionData.MissionOrder == 2)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}
			else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_1_4 && m_MissionData.MissionOrder == 3)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}
			else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_1 && m_MissionData.MissionOrder == 4)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}
			else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_2 && m_MissionData.MissionOrder == 5)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}
			else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_3 && m_MissionData.MissionOrder == 6)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}
			else if (OnboardingManager.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnMission_2_4 && m_MissionData.MissionOrder == 7)
			{
				MissionManager.Instance.HideArrowOnMission();
				OnboardingManager.Instance.CompleteCurrentStep();
			}

			if (!OnboardingManager.Instance.IsSingleOnboardingStepCompleted(ESingleOnboardingStep.CutSceneMechIntro) 
				&& m_MissionData.MissionOrder == 5)
			{ 
		        OnboardingManager.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.CutSceneMechIntro, true);
		        UnityScreenManagerGame.Instance.ChangeLevel(EScene.BattleSuitCutscene, true);
	        }
			else if (m_MissionData.MissionOrder == 5)
			{
				UnityScreenManagerGame.Instance.ChangeLevel(EScene.BattleSuitCutscene, true);
			}
			else
			{
				CombatTransitionManager.Instance.PrepareCombat(m_MissionData);
			}
		}
	}
	public MissionData GetMissionData()
	{
		return m_MissionData;
	}

	/// <summary>
	/// Looks up the component lazily and caches it. If the component is missing, the property
	/// returns null and tries again on the next access.
	/// </summary>
	public LegoNexScreenAnimator ScreenAnimator
	{
		get
		{
			if(m_ScreenAnimator == null)
			{
				m_ScreenAnimator = GetComponent<LegoNexScreenAnimator>();

			}
			return m_ScreenAnimator;
		}
	}

	public void  OnAnimationOutCallback()
	{
		WorldMapManager.Instance.RemoveConfirmFromAnim();
	}

	/// <summary>
	/// The name is filled whenever forbidden power data is found, even when the panel stays hidden.
	/// </summary>
	void SetForbiddenPower(bool aIsForbidden)
	{
		m_ForbiddenPanel.SetActive(aIsForbidden);
		GenericPowerData power = EForbiddenPowerMap.GetForbiddenPowerData(GetMissionData().m_ForbiddenPower);
		if (power != null)
		{
			m_ForbiddenName.text = power.m_PowerNameLocID.Text;
		}
	}

	/// <summary>
	/// Refreshes the timer text once a second with no exit condition. It stops only when the object
	/// is deactivated or destroyed.
	/// </summary>
	IEnumerator UpdateRandomMissionTimer()
	{
		while(true)
		{
			m_RandomMissionTimer.text = RandomMissionTimerManager.Instance.GetCurrentMissionTimer();
			yield return new WaitForSeconds(1.0f);
		}
	}
}
#pragma warning restore 168
