/*
 * Plays the end-of-mission experience sequence: team experience fills the level bar, then each
 * power slot gains its own experience, with sounds, animator triggers and pooled sparkle effects.
 * InitInfos takes the mission data and prepares effect pools. Start fills the labels, bar and
 * power slots, then ExperienScreenFlow runs the steps in order, with m_XpFlow and m_XpStep
 * tracking the running coroutines. The m_IsXpReceived and m_IsPowerXpReceived flags are shared by
 * the flow, OnClick and OnContinueToNextRewardScreen, so each grant is applied once whichever path
 * ends the screen. Leaving tells ResultScreenManager the experience step is done.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResultScreenExperience : UIScreen
{
	#region Public Members

    /// <summary>
    /// Waits in seconds, tunable in the inspector. The experience delay is used twice in the flow:
    /// before and after the team experience fill.
    /// </summary>
    public float m_ExperienceScreenActionDelay = 2f;
    public float m_PowerScreenActionDelay = 2.5f;
    public float m_TapAnywhereDelay = 2f;
    public float m_OutDelay1 = 1f;
    public float m_OutDelay2 = 2f;
    public float m_PowerXpSparkleDelay = 0.2f;
    public float m_PowerMasteryDelay = 0.9f;

    public NexProgressBar m_ExperienceBar;

    /// <summary>
    /// One entry per power slot. SetupPower reads the equipped power list by the same index.
    /// </summary>
    public List<ResultScreenPowerExperience> m_PowerXp;

    public TextMeshProUGUI m_LevelNumberLabel;
    public TextMeshProUGUI m_NexoTeamLabel;
    public TextMeshProUGUI m_MissionLabel;
    public TextMeshProUGUI m_CompleteLabel;
    public TextMeshProUGUI m_LevelUpLabel;

    public Animator m_ExperienceResultScreenAnimator;

    public RData m_BarSparkles;

    public Image m_GlobalClickCatcher;
    public ButtonIgloo m_SkipButton;
    #endregion

    #region Private Members

    private MissionData m_MissionData;

	/// <summary>
	/// Team experience computed in SetupLootCounters. It is both the target of the bar animation
	/// and the amount granted.
	/// </summary>
	private int m_ExperienceToAdd;

    /// <summary>
    /// Only the latest bar sparkle is kept, because each power slot overwrites this field.
    /// </summary>
    private PlayingFX m_XpBarSparkleFX;
    /// <summary>
    /// Slot sparkles that are still playing. FadeSparkle removes them one at a time, and OnClick
    /// and OnDestroy return any left over and null the list.
    /// </summary>
    private List<PlayingFX> m_SparkleFXList;

    /// <summary>
    /// Exit coroutine. While it is non-null, OnClick does not start the fade-out again.
    /// </summary>
    private Coroutine m_OutAnim;

    /// <summary>
    /// Whole flow coroutine. It becomes null right after power experience is applied, which
    /// switches OnClick from skipping to leaving.
    /// </summary>
    private Coroutine m_XpFlow;
	/// <summary>
	/// The team or power step the flow is waiting on. A skip stops it together with the flow.
	/// </summary>
	private Coroutine m_XpStep;
    /// <summary>
    /// Grant-once flags, checked before adding experience or computing power gains on any path.
    /// </summary>
    private bool m_IsXpReceived;
    private bool m_IsPowerXpReceived;
    private bool m_IsLevelXpReceived;
    #endregion

    #region Constant Members

    private const string LOCLEVEL = "Generic/Level";
    private const string LOC_TEAM_NAME = "KnightSelector/NexoTeam";
    private const string LOC_MISSION = "ResultScreen/MissionCompleted_01";
    private const string LOC_COMPLETE = "ResultScreen/MissionCompleted_02";
    private const string LOC_LEVELUP = "LevelUpScreen/LevelUp";
    private const string LOC_TEAMLEVEL_CHALLENGE = "Challenge/TeamLevel";
    private const string LOC_TEAMLEVEL_RANDOM = "Challenge/RandomMission";
    private const string MERLOCTAG = "Merloc";
    private const string FADEOUT = "OnFadeOut";
    private const string LEVELUP = "OnLevelUp";
    private const string POWERXP = "OnPowerXP(Idle)";
    private const string POWERLEVELUP = "OnPower{0}_Star";
    private const string POWERLEVELOUT = "OnPowerStarOut";
    private const string SKIPANIM = "SkipAnim";

	private const string IN_SFX = "ResultScreen_In_SFX";
	private const string OUT_SFX = "Result Screen_OUT_SFX";
	private const string BOOP_SFX = "ResultScreen_Boop_SFX";
	private const string FLASH_SFX = "ResultScreen_Flash_SFX";
	private const string LEVEL_SFX = "ResultScreen_LevelUp_SFX";
    private const string BUTTON_SFX = "ButtonClick";
    private const string XP_INCREASE = "ResultScreenXPIncrease_SFX";
    private const string POWER_MASTERED_SFX = "ResultScreenPowerMastered";
    private const string SHIELD_APPEAR_SFX = "ResultScreen_ShieldReveal_SFX";

    /// <summary>
    /// Below 30 initial experience the bar sparkle width is InitialXp × 16. At 30 or more it is
    /// fixed at 500.
    /// </summary>
    private const int BOTTOM_SECTION = 30;
    private const int XP_TO_X_SCALE_CONVERSION = 16;

    private const float SPARKLE_REMOVE_DELAY = 0.5f;

    #endregion

    #region Methods

    /// <summary>
    /// Initialize Screen Infos
    /// </summary>
    /// <param name="a_Infos">Object containing the parameters</param>
    public override void InitInfos( object a_Infos )
	{
		// The cast throws if a_Infos is not an object array. The first element is read with as, so
		// a value that is not MissionData leaves m_MissionData null.
		object[] a_ParamArray = (object[])a_Infos;

		this.m_MissionData = a_ParamArray[0] as MissionData;

        // Paired with the unregister call in OnDestroy. The handler only shows a forbidden popup,
        // so back cannot leave this screen.
        MonoSingleton<InputManager>.Instance.RegisterBackButton( OnBackClicked );

        // Three instances of each sparkle effect are pooled for this screen. OnDestroy removes
        // these pools.
        MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 3);
        MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.POWER_EXPERIENCE_BAR_SPARKLE], 3);
        MonoSingleton<FXManager>.Instance.LoadUISPecificPools();

        // The list is created here, so InitInfos must run before the flow adds sparkles to it.
        this.m_SparkleFXList = new List<PlayingFX>();
	}

	/// <summary>
	/// OnStart Callback
	/// </summary>
	private void Start()
	{
        // Setup computes m_ExperienceToAdd, which the flow started below needs.
        this.Setup(); 

        MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing = false;

        AnalyticsManager.ScreenAnalytics.StartLogResultScreenEvent();

        this.m_IsXpReceived = false;
        this.m_IsPowerXpReceived = false;
        this.m_XpFlow = StartCoroutine( this.ExperienScreenFlow() );
	}

    public void OnBackClicked()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

	/// <summary>
	/// OnDestroy CallBack
	/// </summary>
	protected void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton( OnBackClicked );
       
        MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();

        // The bar sparkle is returned to the pool only if it is still active in the hierarchy.
        if (this.m_XpBarSparkleFX != null && this.m_XpBarSparkleFX.gameObject.activeInHierarchy)
        {
            this.m_XpBarSparkleFX.AddToPool();
            this.m_XpBarSparkleFX = null;
        }

        if (this.m_SparkleFXList != null)
        {
            for (int i = 0; i < this.m_SparkleFXList.Count; i++)
            {
                this.m_SparkleFXList[i].AddToPool();
                this.m_SparkleFXList[i] = null;
            }

            this.m_SparkleFXList = null;
        }
        
        base.OnDestroy();
    }

    /// <summary>
    /// MAIN - Flow: xp > power xp > level xp > end
    /// </summary>
    private IEnumerator ExperienScreenFlow()
	{
        MonoSingleton<AudioManager>.Instance.PlaySound( IN_SFX , 1f , 0f , 0f );

        // A single WaitForSeconds object is reused for both waits of this length.
        YieldInstruction l_WaitActionDelay = new WaitForSeconds( this.m_ExperienceScreenActionDelay );
        
		yield return l_WaitActionDelay;

		this.m_XpStep = StartCoroutine( this.AddExperience() );
		yield return this.m_XpStep;
		this.m_XpStep = null;

		yield return l_WaitActionDelay;

        this.m_ExperienceResultScreenAnimator.SetTrigger(POWERXP);

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(SHIELD_APPEAR_SFX, 1f, 0f);

        YieldInstruction l_WaitPowerActionDelay = new WaitForSeconds(this.m_PowerScreenActionDelay);
        yield return l_WaitPowerActionDelay;

		this.m_XpStep = StartCoroutine( this.AddPowerExperience() );
		yield return this.m_XpStep;
		this.m_XpStep = null;
		// The flow counts as finished here, before the final wait. From now on a click starts the
		// exit instead of skipping.
		this.m_XpFlow = null;

        YieldInstruction l_WaitTapAnywhereDelay = new WaitForSeconds( this.m_TapAnywhereDelay );
        yield return l_WaitTapAnywhereDelay;
	}

    /// <summary>
    /// onClick - skip animation
    /// </summary>
    public void OnClick( BaseEventData aData )
	{
		if ( this.m_XpFlow == null && this.m_OutAnim == null)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound( BUTTON_SFX , 1f , 0f , 0f );
			this.m_OutAnim = StartCoroutine(this.UpdateAnimOut());
            this.m_GlobalClickCatcher.raycastTarget = false;
            return;
		}

		StopCoroutine(this.m_XpFlow);
		this.m_XpFlow = null;

		if (this.m_XpStep != null)
		{
			StopCoroutine(this.m_XpStep);
			this.m_XpStep = null;
		}

        this.m_ExperienceResultScreenAnimator.SetTrigger(SKIPANIM);

        // Team experience is granted here only if AddExperience had not reached its grant. The bar
        // is then set to the current fill with no animation. At max level nothing is added.
        if (!this.m_IsXpReceived)
        {
            this.m_IsXpReceived = true;
            if (!MonoSingleton<CharacterLevelManager>.Instance.IsMaxCharacterLevel)
            {
                MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(this.m_ExperienceToAdd, false);
                StartCoroutine(this.m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(0), EProgressAnim.NoAnim));
            }
        }

        // AddPowerExperience sets this flag before computing gains, so a skip in the middle of its
        // loop does not compute them a second time.
        if (!this.m_IsPowerXpReceived)
        {
            this.m_IsPowerXpReceived = true;
            ProgressionManager.PowerProgressionManager.ComputePowerXPGain();
        }

        if (this.m_SparkleFXList != null)
        {
            for (int i = 0; i < this.m_SparkleFXList.Count; i++)
            {
                this.m_SparkleFXList[i].AddToPool();
                this.m_SparkleFXList[i] = null;
            }

            this.m_SparkleFXList = null;
        }

        // Each slot jumps to its final experience, and stars appear for slots that level up. This
        // matches the end state of AddPowerExperience.
        for (int i = 0; i < this.m_PowerXp.Count; i++)
        {
            this.m_PowerXp[i].SetPowerExperience();
            if (this.m_PowerXp[i].NeedLevelUp)
            {
                this.m_PowerXp[i].m_Star.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Trigger anim out, then wait before hiding the screen
    /// </summary>
    private IEnumerator UpdateAnimOut()
    {
        // The out sound plays after m_OutDelay1 (1 s by default), and the screen is hidden after
        // m_OutDelay2 more (2 s), so 3 s in total.
        this.m_ExperienceResultScreenAnimator.SetTrigger(FADEOUT);

        YieldInstruction l_WaitFirstDelay = new WaitForSeconds( this.m_OutDelay1 );
        yield return l_WaitFirstDelay;

		MonoSingleton<AudioManager>.Instance.PlaySound( OUT_SFX , 1f , 0f , 0f );
        
		YieldInstruction l_WaitSecondDelay = new WaitForSeconds( this.m_OutDelay2 );
		yield return l_WaitSecondDelay;

        MonoSingleton<ResultScreenManager>.Instance.OnResultScreenExperienceDone();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen( this );
    }

	/// <summary>
	/// Skip animation on BigButton is pressed.
	/// </summary>
	public void OnContinueToNextRewardScreen()
	{
        // A running fade-out is stopped so that only this path reports the step and hides the
        // screen.
        if (this.m_OutAnim != null)
        {
            StopCoroutine(this.m_OutAnim);
            this.m_OutAnim = null;
        }

        this.m_GlobalClickCatcher.raycastTarget = false;
        this.m_SkipButton.interactable = false;
        // Team experience is added here only if neither the flow nor a skip has added it yet,
        // and never at max level.
        if ( !this.m_IsXpReceived )
        {
            this.m_IsXpReceived = true;
            if ( !MonoSingleton<CharacterLevelManager>.Instance.IsMaxCharacterLevel )
                MonoSingleton<ProgressionManager>.Instance.AddEarnedXp( this.m_ExperienceToAdd , false );
        }


        // Power gains are still computed here even though no animation shows them.
        if ( !this.m_IsPowerXpReceived )
        {
            this.m_IsPowerXpReceived = true;
            ProgressionManager.PowerProgressionManager.ComputePowerXPGain();
        }

        MonoSingleton<ResultScreenManager>.Instance.OnResultScreenExperienceDone();
        BelmeZa.ScreenManager.Instance.HideScreen(this);
    }

    /// <summary>
    /// Setups the screen.
    /// </summary>
    private void Setup()
    {
        // SetupLootCounters stores m_ExperienceToAdd for the flow. The other steps prepare visuals
        // from the managers.
        this.SetupMerloc();

        this.SetupLootCounters();

        this.SetupLevelLabels();

        this.SetupExperienceProgressBar();

        this.SetupPower();
    }

    /// <summary>
    /// Hides the Merloc if there is any.
    /// </summary>
    private void SetupMerloc()
    {
        // Any object tagged Merloc is deactivated. If none is found, nothing happens.
        GameObject l_Merloc = GameObject.FindWithTag(MERLOCTAG);

        if (l_Merloc != null)
        {
            l_Merloc.SetActive(false);
        }
    }

    
    /// <summary>
    /// Setups the level labels.
    /// </summary>
    private void SetupLevelLabels()
    {
        this.m_NexoTeamLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(LOC_TEAM_NAME);
        this.m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();

        // A challenge run shows the challenge label and hides the complete label. Otherwise a
        // random battle gets its own label and a normal mission gets the mission label, both with
        // the complete label shown.
        bool l_IsChallenge = MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE;
		if( l_IsChallenge)
		{
			this.m_MissionLabel.text = I2.Loc.LocalizationManager.GetTermTranslation( LOC_TEAMLEVEL_CHALLENGE );
		}
		else if( MonoSingleton<CombatManager>.Instance.MissionData.m_IsRandomBattle )
		{
			this.m_MissionLabel.text = I2.Loc.LocalizationManager.GetTermTranslation( LOC_TEAMLEVEL_RANDOM );
		}
		else
		{
			this.m_MissionLabel.text = I2.Loc.LocalizationManager.GetTermTranslation( LOC_MISSION );
		}

		this.m_CompleteLabel.text = I2.Loc.LocalizationManager.GetTermTranslation( LOC_COMPLETE );
		this.m_CompleteLabel.gameObject.SetActive( !l_IsChallenge );

		this.m_LevelUpLabel.text = I2.Loc.LocalizationManager.GetTermTranslation( LOC_LEVELUP );
	}

	/// <summary>
	/// Sets the up loot counters.
	/// </summary>
	private void SetupLootCounters()
	{
		// Example: a base of 100 from difficulty and order is doubled to 200 by the gauntlet
		// reward. A modifier of 1.25 then gives 250, and the floor drops any fraction.
		this.m_ExperienceToAdd = MonoSingleton<CharacterLevelManager>.Instance.GetEndBattleXP( this.m_MissionData.MissionDifficulty , this.m_MissionData.MissionOrder, true );
		if( MonoSingleton<CombatManager>.Instance.GauntletDoubleReward )
		{
			this.m_ExperienceToAdd *= 2;
		}
		this.m_ExperienceToAdd = Mathf.FloorToInt( this.m_ExperienceToAdd * MonoSingleton<LootManager>.Instance.XPGainedModifier );
	}

	/// <summary>
	/// Setups the experience progress bar.
	/// </summary>
	private void SetupExperienceProgressBar()
	{
		// Shows the current progress without animation, before any experience is added.
		StartCoroutine( this.m_ExperienceBar.SetProgressBar( MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount( 0 ) , EProgressAnim.NoAnim ) );
	}

	/// <summary>
	/// Setups the power bar, level and loot counter.
	/// </summary>
	private void SetupPower()
	{
		ReadOnlyCollection<EPower> l_Powers;
        // Mech missions take equipped powers from ComboPowerManager. Other missions take them from
        // the inventory.
        if (MechUtil.IsMechMission(this.m_MissionData))
        {
            l_Powers = MonoSingleton<ComboPowerManager>.Instance.GetEquippedPowers();
        }
        else
        {
            l_Powers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
		}

		// A power already placed in an earlier slot is skipped, leaving that slot untouched, while
		// NONE is always passed on. For powers A, A, NONE: slot 0 gets A, slot 1 is skipped and
		// slot 2 gets NONE.
		List<EPower> l_CheckSimilarPower = new List<EPower>();

        // l_Powers is read by slot index, so it needs at least as many entries as m_PowerXp.
        for (int i = 0; i < this.m_PowerXp.Count; ++i)
        {
            if (l_Powers[i] == EPower.NONE || !l_CheckSimilarPower.Contains(l_Powers[i]))
            {
                this.m_PowerXp[i].SetupPower(l_Powers[i]);
                l_CheckSimilarPower.Add(l_Powers[i]);
            }
        }
    }

    /// <summary>
	/// Fills the experience bar and handles the level up.
	/// </summary>
	private IEnumerator AddExperience()
    {
		// The bar animates toward the fill it would show with m_ExperienceToAdd included, before
		// the experience is actually granted.
		yield return StartCoroutine(this.m_ExperienceBar.SetProgressBar( MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount( this.m_ExperienceToAdd ) ));
        // The flag is set before the grant, so a skip from this point does not grant again.
        this.m_IsXpReceived = true;
        // The grant is skipped at max level. A true result from AddEarnedXp is handled as a
        // level-up.
        if ( !MonoSingleton<CharacterLevelManager>.Instance.IsMaxCharacterLevel && MonoSingleton<ProgressionManager>.Instance.AddEarnedXp( this.m_ExperienceToAdd, false ) )
		{
            this.m_IsLevelXpReceived = true;
            MonoSingleton<AudioManager>.Instance.PlaySound( LEVEL_SFX , 1f , 0f , 0f );
			this.m_ExperienceResultScreenAnimator.SetTrigger( LEVELUP );

            MonoSingleton<GameAudioManager>.Instance.Play2DSound(XP_INCREASE, 1f, 0f);

            this.m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
			// On a level-up the bar snaps to empty, then animates to the fill of the new level.
			StartCoroutine( this.m_ExperienceBar.SetProgressBar( 0f , EProgressAnim.NoAnim ) );
			yield return StartCoroutine( this.m_ExperienceBar.SetProgressBar( MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount( 0 ) ) );
		}
	}

    /// <summary>
    /// Shows the experience gained by each power.
    /// </summary>
    private IEnumerator AddPowerExperience()
    {
        // The flag and gain computation come before any animation, so a skip mid-loop only has to
        // jump the slots to their final state.
        this.m_IsPowerXpReceived = true;
        ProgressionManager.PowerProgressionManager.ComputePowerXPGain();

        for ( int i = 0 ; i < this.m_PowerXp.Count ; ++i )
        {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(SHIELD_APPEAR_SFX, 1f, 0f);
            // Slots that are empty or already at the maximum skip both sparkles and run their own
            // animation with no bar sparkle.
            if (this.m_PowerXp[i].InitialXp != ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade && !this.m_PowerXp[i].IsEmpty)
            {
                PlayingFX l_PowerSparkleFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0f, "UISpecific");
                l_PowerSparkleFX.transform.SetParent(this.m_PowerXp[i].transform);
                l_PowerSparkleFX.transform.localPosition = Vector3.zero;
                // The slot sparkle sits 100 units below the slot centre, at scale 500.
                l_PowerSparkleFX.transform.localPosition = new Vector3(0f, -100f, 0f);
                l_PowerSparkleFX.transform.localScale = new Vector3(500f, 500f, 500f);

                this.m_SparkleFXList.Add(l_PowerSparkleFX);

                this.m_XpBarSparkleFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POWER_EXPERIENCE_BAR_SPARKLE, Vector3.zero, Vector3.zero, 0f, "UISpecific");
                this.m_XpBarSparkleFX.transform.SetParent(this.m_PowerXp[i].transform);

                GenericPowerData powerData = EPowerMap.GetPowerData(this.m_PowerXp[i].m_Power);

                PowerChargedFX l_ChargedFX = l_PowerSparkleFX.gameObject.GetComponent <PowerChargedFX > ();
                if( l_ChargedFX != null )
                {
                    l_ChargedFX.m_Outline.SetActive( !powerData.m_IsForbiddenPower );
                    l_ChargedFX.m_ForbiddenOutline.SetActive( powerData.m_IsForbiddenPower );
                }

                // The bar sparkle follows the initial experience. InitialXp 20 gives y = 20 × 2 −
                // 100 = −60 and width 20 × 16 = 320. InitialXp 40 gives y = −20 and width 500.
                float yPosition = this.m_PowerXp[i].InitialXp * 2f - 100f;
                this.m_XpBarSparkleFX.transform.localPosition = new Vector2(0f, yPosition);

                if (this.m_PowerXp[i].InitialXp < BOTTOM_SECTION)
                {
                    this.m_XpBarSparkleFX.transform.localScale = new Vector3(this.m_PowerXp[i].InitialXp * XP_TO_X_SCALE_CONVERSION, 1f);
                }
                else
                {
                    this.m_XpBarSparkleFX.transform.localScale = new Vector3(500f, 1f);
                }

                MonoSingleton<GameAudioManager>.Instance.Play2DSound(XP_INCREASE, 1f, 0f);
                yield return StartCoroutine(this.m_PowerXp[i].AddPowerExperience(this.m_XpBarSparkleFX));

                YieldInstruction l_Delay = new WaitForSeconds(this.m_PowerXpSparkleDelay);
                yield return l_Delay;

                // This is not awaited, so the next slot starts while this sparkle fades.
                StartCoroutine(this.FadeSparkle(l_PowerSparkleFX));
            }
            else
            {
                yield return StartCoroutine(this.m_PowerXp[i].AddPowerExperience(null));   
            }

            if ( this.m_PowerXp[i].NeedLevelUp )
            {
                // Trigger names count from 1, so slot 0 fires OnPower1_Star.
                this.m_ExperienceResultScreenAnimator.SetTrigger( string.Format( POWERLEVELUP , (i + 1).ToString() ) );
                MonoSingleton<GameAudioManager>.Instance.Play2DSound(POWER_MASTERED_SFX, 1f, 0f);
            }
        }

        // Stars appear only after this pause, once every slot has run. POWERLEVELOUT then closes
        // the star animation.
        YieldInstruction l_PowerMasteryDelay = new WaitForSeconds(this.m_PowerMasteryDelay);
        yield return l_PowerMasteryDelay;

        for ( int i = 0 ; i < this.m_PowerXp.Count ; ++i )
        {
            if ( this.m_PowerXp[i].NeedLevelUp )
            {
                this.m_PowerXp[i].m_Star.gameObject.SetActive( true );
            }
        }
        this.m_ExperienceResultScreenAnimator.SetTrigger( POWERLEVELOUT );
    }

    private IEnumerator FadeSparkle(PlayingFX aPowerSparkleFX)
    {
        // After 0.5 s the sparkle is stopped and returned to its pool. Removal from the list is
        // skipped if OnClick or OnDestroy has already cleared the list.
        YieldInstruction l_WaitRemoveSparkle = new WaitForSeconds(SPARKLE_REMOVE_DELAY);
        yield return l_WaitRemoveSparkle;

        aPowerSparkleFX.Stop();
        aPowerSparkleFX.AddToPool();

        if (this.m_SparkleFXList != null)
        {
            this.m_SparkleFXList.Remove(aPowerSparkleFX);
        }
    }
    #endregion
}
