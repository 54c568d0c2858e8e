/*
 * Drives the in-combat heads-up display: knight and boss life bars, the arena, loot and boss
 * header panels, the loot counter, the pause flow and the elite elemental weakness indicators.
 * Awake registers the back button and hides the arena and boss headers. Start subscribes to
 * CombatManager and EnemySpawnManager events and caches the three header Animators, so the methods
 * that trigger those animators depend on Start having run. Entering a battle zone shows the arena
 * header and fight count, and a finished fight re-enables knight switching. DisplayBossHUD swaps
 * the arena and loot headers out for the boss header until the boss's DeathReached event calls
 * HideBossHud, and the shared m_IsDisplayingBoss flag keeps zone entry from bringing the arena
 * header back over a boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BelmeZa;
using BelmeZa.Extension.Unity;
using ObreVik;

public class CombatHUD : UIScreen
{
	[Header("LifeBar")]
	public KnightLifeBar		CurrentKnightLifeBar      = null;
	public BossLifeBar			CurrentBossLifeBar        = null;
	
	[Header("Dynamic Header")]
	public GameObject			m_AreanaObject            = null;
    public GameObject           m_WeeklyBossContainer      = null;
	public GameObject			m_LootObject              = null;
	public GameObject			m_BossObject              = null;
	
	[Header("Components")]
	public LootCounter			CurrencyCounter           = null;
	public CombatPowerHUD		PowerHUD                  = null;
    public WeeklyBossScore      m_WeeklyBossScore         = null;
	public UITweener            m_ArenaCounterTweener;
	public TextMeshProUGUI 		ArenaCounter              = null;
	public TextMeshProUGUI 		ArenaTotalCounter         = null;
    public ButtonIgloo			PauseButton               = null;
    public GameObject           m_PauseIcon                = null;
    public GameObject           m_BackToPowerIcon          = null;
    public GameObject           m_PowerProgressBar;
    public GameObject           m_FXTeamKnight;

    [Header("ChallengeHUD")] 
    public TextMeshProUGUI     m_ArenaChallengeTimer;
    public GameObject          m_ChallengeTimerSection;
    public ChallengeTimer      m_ChallengeTimer;

    [Header("3Dsmart")]
    public GameObject m_ArrowGoRightTarget;

    [Header("EliteElementWeakness")]
    public GameObject m_EliteElementWeaknessPanel;
    public GameObject m_SuperEffectiveHit;

    /// <summary>
    /// UI slots paired by index with the boss's weakness list; each slot's m_Element records the
    /// element it currently shows, and NONE when the slot is hidden.
    /// </summary>
    public List<PowerElementUIInfo> m_EliteElementWeakness;
    public Animator m_StrongPanelAnimator;

    /// <summary>
    /// Handle of the running HidePowerWeaknessAfterTime coroutine, kept so a new super-effective
    /// hit can restart the timer instead of starting a second one.
    /// </summary>
    private Coroutine           m_PowerWeaknessHide = null;
    
    protected Animator			m_LootAnimator            = null;
	protected Animator			m_BossAnimator            = null;
	protected Animator			m_AreanaAnimator          = null;
    
	/// <summary>
	/// Set by DisplayBossHUD and cleared by HideBossHud; it blocks a second boss bar and stops
	/// OnReachNewBattleZone from reshowing the arena header during a boss.
	/// </summary>
	protected bool				m_IsDisplayingBoss        = false;
	
	
	/// <summary>
	/// Maps each knight type to the life bar currently showing that knight; filled by
	/// OnKnightRegistered and rotated by OnKnightSwitched.
	/// </summary>
	protected Dictionary<EKnightType, KnightLifeBar> mKnightTypeBySlot = null;
	
#region Initialization

	private void Awake()
	{
		
		InputManager.Instance.RegisterBackButton(OnBackClicked);

		// The power-active effect pool, three instances, is prepared only for missions that are
		// not mech missions.
		if (!MonoSingleton<CombatManager>.Instance.IsCurrentMissionMech())
		{
			FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 3);
			FXManager.Instance.LoadUISPecificPools();
		}
		// Both headers start hidden; OnReachNewBattleZone turns the arena header on and
		// WaitLootandArenaOut turns the boss header on.
		m_AreanaObject.SetActive(false);
		m_BossObject.SetActive(false);
	}

	private void Start()
	{
		CurrencyCounter.SetLoot(0);
		
		mKnightTypeBySlot = new Dictionary<EKnightType, KnightLifeBar>();
		
        MonoSingleton<CombatManager>.Instance.OnKnightSpawn         += OnKnightRegistered;
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted  += IntroCompleted;
        
		MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone     += OnReachNewBattleZone;
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone        += OnFightDone;
		
		m_AreanaAnimator = m_AreanaObject.GetComponent<Animator>();
		m_LootAnimator   = m_LootObject  .GetComponent<Animator>();
		m_BossAnimator   = m_BossObject  .GetComponent<Animator>();
		
        // In the TryPower scene the pause button shows a back-to-power icon, and PauseGame takes
        // its exit branch instead of pausing.
        bool isPowerMission = MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower;
        m_PauseIcon      .SetActive(!isPowerMission);
        m_BackToPowerIcon.SetActive( isPowerMission);

		// Switching stays locked until IntroCompleted decides whether a reserve knight exists.
		SetKnightsSwitchable(false);
	}

	private void IntroCompleted()
	{
		// Unsubscribes itself so intro completion is handled only once.
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= IntroCompleted;
		
		// A party of one or a mech mission has no reserve knight, so its bar is removed; otherwise
		// switching is requested, still subject to the checks in SetKnightsSwitchable.
		if (MonoSingleton<ProgressionManager>.Instance.GetPartyCount() <= 1 || MechUtil.IsMechMission(MonoSingleton<CombatManager>.Instance.MissionData))
		{
			CurrentKnightLifeBar.RemoveReserveKnight();
		}
		else
		{
			SetKnightsSwitchable(true);
		}
	}
#endregion
	
	public void AddLoot(int aLootToAdd)
	{
		CurrencyCounter.AddLoot(aLootToAdd);
	}


	public void PauseGame()
	{
		if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower)
		{
            //call by the close button of the power mission
            AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.QuitTryPower, MonoSingleton<CombatManager>.Instance.GetControlledKnight().HP, MonoSingleton<CombatManager>.Instance.MissionData);

            ScreenInfo lInfoComeBack = new ScreenInfo(EScreen.PowerCollectionScreen, null);
            // Ends combat back to the power collection screen, clears the mission data and hides
            // this HUD, returning before any of the normal pause checks.
            MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.PowerCollection, true, lInfoComeBack);
            MonoSingleton<CombatTransitionManager>.Instance.CurrentMissionData = null;
            ScreenManager.Instance.HideScreen(this);
            return;
        }

		// A normal pause needs no loading screen, an interactable pause button and a dialog screen
		// that exists but is not shown, so the pause menu never opens over a dialog.
		if (!MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) && PauseButton.interactable)
		{
			UIScreen currentScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen);
			
			if (currentScreen != null && ! currentScreen.gameObject.activeInHierarchy)
			{
				MonoSingleton<CombatManager>.Instance.GetPauseScreen().PauseGame();
				MonoSingleton<CombatManager>.Instance.OnGamePaused();
			}
		}
	}

	public void ShowChallengeReminderNotification()
	{
		MonoSingleton<ChallengeManager>.Instance.ShowLastReminderNotification();
	}

	
	public void DisplayBossHUD(EnemyController aBoss)
	{
		// Ignored while the HUD is inactive or a boss is already displayed, so a second boss
		// arriving in that time gets no bar.
		if (!gameObject.activeSelf || m_IsDisplayingBoss)
		{
			return;
		}
		
		//Tuto onboarding hack: if user is a noob, charge the power during his first boss
		if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.WinMission_2_2)
		{
			MonoSingleton<PowerActivationManager>.Instance.ChargePower(float.MaxValue);
		}

		// For boss gauntlets the weekly boss score container is shown and set to track this boss.
		if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.BOSS_GAUNTLET)
		{
			if ( m_AreanaAnimator.isInitialized && m_AreanaAnimator.isActiveAndEnabled)
			{
				m_AreanaAnimator.SetTrigger("CombatArenaIn");
			}
            
            if (!m_WeeklyBossContainer.activeSelf)
            {
                m_WeeklyBossContainer.SetActive(true);
            }
            m_WeeklyBossScore.gameObject.SetActive(true);
            m_WeeklyBossScore.SetTrackingBoss(aBoss);
		}
		
		
		
		
		if (m_AreanaAnimator && m_AreanaAnimator.isInitialized && m_AreanaAnimator.isActiveAndEnabled)
		{
			m_AreanaAnimator.SetTrigger("CombatArenaOut");
		}
		

		if (m_LootAnimator && m_LootAnimator.isInitialized && m_LootAnimator.isActiveAndEnabled)
		{
			m_LootAnimator.SetTrigger("LootOut");
		}

		// Set before the coroutine starts so a second call in the same frame returns early.
		m_IsDisplayingBoss = true;

        DisplayEliteElementWeakness(aBoss);
		// The boss header is shown one frame later by WaitLootandArenaOut.
		StartCoroutine(WaitLootandArenaOut(aBoss));

	}

    private void DisplayEliteElementWeakness(EnemyController aBoss)
    {
        // The panel stays hidden when the elite power modifier is off, combat is forbidden, or the
        // boss has no weakness data.
        if (!MonoSingleton<OnboardingManager>.Instance.IsElitePowerModifierActive || MonoSingleton<CombatTransitionManager>.Instance.IsCombatForbidden)
        {
            m_EliteElementWeaknessPanel.SetActive(false);
            return;
        }

        m_EliteElementWeaknessPanel.SetActive(true);
        // Clears any super-effective state left over from a previous boss.
        m_StrongPanelAnimator.SetTrigger("Out");
        m_SuperEffectiveHit.SetActive(false);
        EnemyData ladata = aBoss.GetEnemyData();

        if (ladata == null || ladata.m_EliteElementalWeakness == null || ladata.m_EliteElementalWeakness.Count == 0)
        {
            m_EliteElementWeaknessPanel.SetActive(false);
            return;
        }

        for (int i = 0; i < m_EliteElementWeakness.Count; i++)
        {
            // Slot i shows the boss's i-th weakness. Extra UI slots, NONE entries and null slot
            // infos are hidden. A null slot is skipped by both branches.
            if (i < ladata.m_EliteElementalWeakness.Count && ladata.m_EliteElementalWeakness[i] != EElement.NONE && m_EliteElementWeakness[i] != null)
            {
                //Can display Weakness
                m_EliteElementWeakness[i].m_Parent.SetActive(true);
                m_EliteElementWeakness[i].m_Icon.ChangeSprite(PowerUtil.GetPowerElementLinkage(ladata.m_EliteElementalWeakness[i]));
                m_EliteElementWeakness[i].m_Element = ladata.m_EliteElementalWeakness[i];
                m_EliteElementWeakness[i].m_EffectiveGO.SetActive(false);
            }
            else if (m_EliteElementWeakness[i] != null)
            {
                m_EliteElementWeakness[i].m_Parent.SetActive(false);
                m_EliteElementWeakness[i].m_Element = EElement.NONE;
            }
        }
    }

    public void UpdatePowerElementAgainstEliteWeakness(List<EElement> aElementReceived)
    {
        // Same gate as DisplayEliteElementWeakness, so no highlight appears when the panel was
        // never shown.
        if (!MonoSingleton<OnboardingManager>.Instance.IsElitePowerModifierActive || MonoSingleton<CombatTransitionManager>.Instance.IsCombatForbidden)
        {
            return;
        }

        // Example: slots hold FIRE and WATER and WATER is received; slot 1 is highlighted, slot 0
        // is cleared and the panel plays "In". Hidden slots hold NONE and never match.
        bool lHasActiveWeakness = false;

        for (int i = 0; i < m_EliteElementWeakness.Count; i++)
        {
            if (m_EliteElementWeakness[i].m_Element != EElement.NONE && aElementReceived.Contains(m_EliteElementWeakness[i].m_Element))
            {
                //Display Highlight
                m_EliteElementWeakness[i].m_EffectiveGO.SetActive(true);
                lHasActiveWeakness = true;
            }
            else
            {
                m_EliteElementWeakness[i].m_EffectiveGO.SetActive(false);
            }

        }

        if (lHasActiveWeakness)
        {
            //Display Super effective
            m_StrongPanelAnimator.SetTrigger("In");
            m_SuperEffectiveHit.SetActive(true);
            
            // Stopping the previous timer means the highlight stays up until 2 seconds after the
            // last matching hit.
            if (m_PowerWeaknessHide != null)
            {
                StopCoroutine(m_PowerWeaknessHide);
            }
            m_PowerWeaknessHide = StartCoroutine(HidePowerWeaknessAfterTime());
              
        }
    }

    IEnumerator HidePowerWeaknessAfterTime()
    {
        // After 2 seconds the panel plays "Out", the super-effective marker is hidden and every
        // slot highlight is cleared.
        yield return new WaitForSeconds(2.0f);

        m_StrongPanelAnimator.SetTrigger("Out");
        m_SuperEffectiveHit.SetActive(false);

        for (int i = 0; i < m_EliteElementWeakness.Count; i++)
        {
           m_EliteElementWeakness[i].m_EffectiveGO.SetActive(false); 
        }
    }

    void OnApplicationFocus(bool state)
    {
        // Losing focus while time is running pauses the game; nothing happens when Time.timeScale
        // is already 0.
        if (!state && Time.timeScale != 0f)
            {
                PauseGame();
            }
    }

    IEnumerator WaitLootandArenaOut(EnemyController aBoss)
	{
		// Waits one frame after the arena and loot out triggers before the boss header is
		// activated.
		yield return null;
		m_BossObject.SetActive(true);

		m_BossAnimator.SetTrigger("BossIn");
            
		// Links the boss's death to HideBossHud, which removes this subscription itself.
		aBoss.DeathReached += HideBossHud;
		
		CurrentBossLifeBar.SetCharacter(aBoss);
	}
	
	
	/// <summary>
	/// Reverses DisplayBossHUD: the arena and loot headers go back in, the boss header goes out and
	/// is deactivated, and the flag is cleared so the next boss or zone can show.
	/// </summary>
	public void HideBossHud(CharacterController aBoss)
	{
		aBoss.DeathReached -= HideBossHud;

		if (m_AreanaAnimator.isInitialized && m_AreanaAnimator.isActiveAndEnabled)
		{
			m_AreanaAnimator.SetTrigger("CombatArenaIn");
		}

		if (m_LootAnimator.isInitialized && m_LootAnimator.isActiveAndEnabled)
		{
			m_LootAnimator.SetTrigger("LootIn");
		}
		
		if (m_BossAnimator.isInitialized && m_BossAnimator.isActiveAndEnabled)
		{
			m_BossAnimator.SetTrigger("BossOut");
		}

		m_BossObject.SetActive(false);
        
		m_IsDisplayingBoss = false;
	}

	public void DisablePauseButton()
	{
		PauseButton.interactable = false;
	}
	
	public void EnablePauseButton()
	{
		PauseButton.interactable = true;
	}

	/// <summary>
	/// Registers a knight through the same path as the OnKnightSpawn event.
	/// </summary>
	public void SetKnightController(KnightController aKnightController)
	{
		OnKnightRegistered(aKnightController);
	}
	
	/// <summary>
	/// Enabling is refused while a fight is ongoing or a knight is KO; disabling always reaches the
	/// life bar, and aSecondKnightForced is passed through unchanged.
	/// </summary>
	public void SetKnightsSwitchable(bool aValue, bool aSecondKnightForced = true)
	{
		if (aValue)
		{
            if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing || MonoSingleton<CombatManager>.Instance.HasOneKnigthKO)
            {
				return;
			}
		}
		
		CurrentKnightLifeBar.SetKnightsSwitchable(aValue, aSecondKnightForced);
	}


	public void SwitchKnights()
	{
		// Ignored during a fight or while a swap is in progress; switching is locked before the
		// swap so the control cannot start a second one.
		if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing || MonoSingleton<CombatManager>.Instance.IsSwitchingKnight)
		{
			return;
		}
        SetKnightsSwitchable(false); 

		MonoSingleton<CombatManager>.Instance.SwapKnights();
	}

	public void RemoveReserveKnight()
	{
		CurrentKnightLifeBar.RemoveReserveKnight();
	}

	public bool HasReservedKnight()
	{
		return CurrentKnightLifeBar.HasReservedKnight();
	}
	
	
	/// <summary>
	/// Example: knight A is on the main bar and B on the reserve bar; selecting B puts B on the
	/// main bar (0.2 argument) and A on the former reserve bar, and the map becomes A to reserve
	/// and B to main.
	/// </summary>
	private void OnKnightSwitched(KnightController aPreviouslySelected, KnightController aCurrentlySelected)
	{
		StartCoroutine(CurrentKnightLifeBar.SetCharacter(aCurrentlySelected, 0.2f));
		StartCoroutine(mKnightTypeBySlot[aCurrentlySelected.GetKnightType()].SetCharacter(aPreviouslySelected));
		// The reserve bar that showed the newly selected knight now belongs to the previous
		// knight's type, and the main bar belongs to the new one. Keep the right-hand side read
		// before the next line overwrites it.
		mKnightTypeBySlot[aPreviouslySelected.GetKnightType()] = mKnightTypeBySlot[aCurrentlySelected.GetKnightType()];
		mKnightTypeBySlot[aCurrentlySelected.GetKnightType()] = CurrentKnightLifeBar;
        
        AnalyticsManager.BattleAnalytics.OnKnightSwitched(aCurrentlySelected.GetKnightType());
    }

	
	#region Cleanup
    protected void OnDestroy()
    {
		InputManager.Instance.UnregisterBackButton(OnBackClicked);
		
		// Each manager is checked with IsInstantiated before its events are removed.
		if (MonoSingleton<CombatManager>.IsInstantiated)
		{
			MonoSingleton<CombatManager>.Instance.OnKnightSpawn        -= OnKnightRegistered;
			MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= IntroCompleted;
		}
		
		if (MonoSingleton<EnemySpawnManager>.IsInstantiated)
		{
			MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachNewBattleZone;
			MonoSingleton<EnemySpawnManager>.Instance.OnFightDone        -= OnFightDone;
		}
		
		if (MonoSingleton<SpriteResourcesManager>.IsInstantiated)
		{
			MonoSingleton<SpriteResourcesManager>.Instance.Destroy();
		}
		
		FXManager.Instance.RemoveUISpecificPools();
        
        // Challenge timer and curse are stopped whenever the HUD is destroyed, then base cleanup
        // runs last.
        MonoSingleton<ChallengeManager>.Instance.StopChallengeTimer(true);
        MonoSingleton<ChallengeManager>.Instance.StopChallengeCurse();
		
		base.OnDestroy();
	}
	#endregion
	
	#region Input management
	private void OnBackClicked()
	{
		if (CanBack())
		{
			PauseGame();
        }
    }

    /// <summary>
    /// Back navigation is allowed only with no dialog visible, the HUD active, no video playing and
    /// the game not paused.
    /// </summary>
    public bool CanBack()
    {
        bool isDialogOpen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen).gameObject.activeSelf;

        bool isCombatHUDActive = gameObject.activeSelf;
        bool isVideoPlaying = MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying;
        bool isGamePaused = MonoSingleton<CombatManager>.Instance.IsGamePaused();

        return !isDialogOpen && isCombatHUDActive && !isVideoPlaying && !isGamePaused;
    }

	#endregion

	#region Call Back

	private void OnKnightRegistered(KnightController aKnightController)
	{
		// Only handled while the main bar is active; the knight becomes the main bar's character
		// and its type maps to that bar.
		if (CurrentKnightLifeBar.isActiveAndEnabled)
		{
			mKnightTypeBySlot[aKnightController.GetKnightType()] = CurrentKnightLifeBar;

			StartCoroutine(CurrentKnightLifeBar.SetCharacter(aKnightController));
		}
	}

	private void OnReachNewBattleZone(int aTileIndex)
	{
		// Entering a zone locks switching until OnFightDone unlocks it.
		SetKnightsSwitchable(false);
		
		// While a boss is displayed the arena header and counter are left untouched.
		if (m_IsDisplayingBoss)
		{
			return;
		}
		
		if (!m_AreanaObject.activeSelf)
		{
			m_AreanaObject.SetActive(true);
		}
		
		m_AreanaAnimator.SetTrigger("CombatArenaIn");

		RefreshArenaCounter();
	}
	
	/// <summary>
	/// Writes fights done and total fights into two labels, and turns the counter tween on;
	/// StopBattleTextTween turns it off after twice its duration.
	/// </summary>
	public void RefreshArenaCounter()
	{
		m_ArenaCounterTweener.enabled = true;
		ArenaCounter.text = MonoSingleton<EnemySpawnManager>.Instance.FightDoneCount.ToString();
		ArenaTotalCounter.text = MonoSingleton<EnemySpawnManager>.Instance.TotalFightCount.ToString();
		StartCoroutine(StopBattleTextTween());
	}

	private IEnumerator StopBattleTextTween()
	{
		yield return new WaitForSeconds(m_ArenaCounterTweener.duration * 2);
		m_ArenaCounterTweener.enabled = false;
	}
    
	private void OnFightDone()
	{
		SetKnightsSwitchable(true);
	}
	
	#endregion
}
