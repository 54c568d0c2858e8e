/*
 * Shows the post-battle victory result in two panels, then sends the player to the next scene.
 * InitInfos must supply the MissionData before Start, because Setup reads it while filling the
 * counters, labels, blueprint slots and exit-button layout. The flow itself waits for the sound
 * bank to load. The experience panel drains the XP counter into the bar and commits the XP. The
 * Next button then opens the blueprint panel, which reveals the won blueprints and moves the
 * earned memory bits into the wallet. Saving the game reveals the exit buttons, and each exit
 * fades the screen out, unloads the sound bank and changes level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using BelmeZa;
using ObreVik;
using I2.Loc;

public class CombatResultScreenWin : UIScreen
{
	//prefab reference

	public NexProgressBar m_ExperienceBar;
    public TextMeshProUGUI m_LevelTextLabel;
    public TextMeshProUGUI m_LevelNumberLabel;
	public TextMeshProUGUI m_NexoTeamLabel;
	public TextMeshProUGUI m_MissionLabel;
	public TextMeshProUGUI m_CompleteLabel;
	public TextMeshProUGUI m_RewardLabel;
	public TextMeshProUGUI m_TotalLabel;
	public TextMeshProUGUI m_LevelUpLabel; 
    
    public LootCounter        m_ExperienceGained;
    public LootCounter        m_MemoryBitsBank;
    public LootCounter        m_MemoryBitsGained;
    public Animator           m_ExperienceResultScreenAnimator;
    public Animator           m_BlueprintResultScreenAnimator;
    public GameObject         m_ExperienceIcon;
    public GameObject 		  m_ExperienceLabel;
    public GameObject         m_MemoryBitRewardIcon;
    public GameObject         m_NextButton;
	public GameObject 		  m_ButtonParent;
    public GameObject         m_WorldMapButton;
	public GameObject 		  m_WorldMapButtonHitBox;
	public GameObject 		  m_KnightUpgradeButton;
	public GameObject 		  m_KnightUpgardeButtonHitBox;
	public GameObject 		  m_GarageButton;
	public GameObject 		  m_GarageButtonHitBox;
	/// <summary>
	/// Slots matched by index to LootManager.WonBlueprints; SetupBlueprintReward marks the filled
	/// ones through m_IsActive, and DisplayBluerpintRewards later shows just those.
	/// </summary>
	public UiBlueprint[]	  m_UiBlueprints;
    public SoundBankInfo 	  m_SoundBankInfo;

    public float              m_ExperienceScreenActionDelay = 3.0f;
    public float              m_BlueprintScreenFadeInDelay = 2.0f;
    public float              m_BlueprintScreenActionDelay = 1.0f;
    public float              m_BlueprintScreenFadeOutDelay = 2.0f;
	public float 			  m_FlashSFXDelay = 1.0f;
	public float 			  m_OutDelay = 1.0f;
	/// <summary>
	/// Anchored x positions used by SetupPostion. In the two-button layout the map button sits at
	/// m_CenterPositionMapButton and the single upgrade or garage button sits at
	/// m_CenterPositionOthersButtons. In the one-button layout the map button sits at
	/// m_RightPositionMapButton.
	/// </summary>
	public  float 			  m_CenterPositionOthersButtons = -190.0f;
	public  float 			  m_RightPositionOthersButtons = 380.0f;
	public  float			  m_CenterPositionMapButton = 190.0f;
	public  float			  m_RightPositionMapButton = 0.0f;
	public  float 			  m_PositionYAllButtons = 100.0f;
	public  float 			  m_PositionZAllButtons = 0.0f;
	/// <summary>
	/// Width given to the map button and its hit box only in the one-button layout, with
	/// m_HeightAllButtons as the height.
	/// </summary>
	public  float 			  m_WidthLeftMapButton = 680.0f;
	public  float 			  m_WidhthAllButtons = 380.0f;
	public  float 			  m_HeightAllButtons = 200.0f;

	/// <summary>
	/// Minimum blueprint count for one vehicle slot of one knight that makes the garage button
	/// eligible.
	/// </summary>
	private const int         VEHICULE_BLUEPRINT_NEEDED = 3;
	private const string      LOCLEVEL = "Generic/Level";
	private const string      LOC_TEAM_NAME = "KnightSelector/NexoTeam";
	private const string	  LOC_MISSION = "ResultScreen/MissionCompleted_01";
	private const string	  LOC_COMPLETE = "ResultScreen/MissionCompleted_02";
	private const string	  LOC_REWARD = "Reward/Reward";
	private const string	  LOC_TOTAL = "ResultScreen/Total";
	private const string	  LOC_LEVELUP = "LevelUpScreen/LevelUp";
    private const string      MERLOCTAG = "Merloc";
	private const string      BLUEPRINTIMAGEPATH = "Screens/ResultScreen/Images/";
	private const string      FADEOUT = "OnFadeOut";
    private const string      LEVELUP = "OnLevelUp";
    private const string      REWARDMEMORYBITS = "OnRewardMemoryBits";
    private const string      IN_SFX = "ResultScreen_In_SFX";
    private const string      OUT_SFX ="Result Screen_OUT_SFX";
    private const string      BOOP_SFX = "ResultScreen_Boop_SFX";
    private const string      FLASH_SFX = "ResultScreen_Flash_SFX";
    private const string      LEVEL_SFX = "ResultScreen_LevelUp_SFX";
	private const string 	  BUTTON_SFX = "Resultscreen_ButtonPress_SFX";

	/// <summary>
	/// Layout flags computed by SetupButtons: exactly one of the 1, 2 or 3 selection flags ends up
	/// true, and the two Only flags mark which single extra button the two-button layout shows.
	/// </summary>
	private bool 			  m_Use1SelectionMapButton;
	private bool 			  m_Use2SelectionMapButton;
	private bool 			  m_Use3SelectionMapButton;
	private bool 			  m_UseKnightUpgradeButton;
	private bool 			  m_UseGarageButton;
	private bool 			  m_OnlyUpgradeButtonActivated;
	private bool 			  m_OnlyGarageButtonActivated;
	private MissionData 	  m_MissionData;
	/// <summary>
	/// Memory bits earned in the battle, read once in SetupLootCounters and used both to drain the
	/// gained counter and to credit the wallet.
	/// </summary>
	private int               m_LootEarned;
	private int               m_ExperienceToAdd;

    /// <summary>
    /// When this has a subscriber, leaving through the world map button calls it instead of
    /// changing level.
    /// </summary>
    public event System.Action OnContinue;

    /// <summary>
    /// The info object must be an object array whose first element is the MissionData; any other
    /// type there makes the as cast leave m_MissionData null. The back-button handler added here is
    /// removed again in OnDestroy.
    /// </summary>
    public override void InitInfos(object a_Infos)
    {
        object[] t_Infos = (object[])a_Infos;
        m_MissionData = t_Infos[0] as MissionData;

        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += this.OnBackClicked;
    }

	void Start()
	{
        // Setup runs before the sound bank loads, so the panels are hidden and the counters filled
        // while waiting; StartResultScreenFlow runs as the load callback.
        Setup();
        MonoSingleton<AudioManager>.Instance.LoadSoundBank(m_SoundBankInfo, StartResultScreenFlow); 
        AnalyticsManager.ScreenAnalytics.StartLogResultScreenEvent();
	}

    /// <summary>
    /// Back does not leave this screen; pressing it only shows a popup.
    /// </summary>
    public void OnBackClicked()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

	public void StartResultScreenFlow(SoundBankInfo aLoadedSoundBank)
	{
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		StartCoroutine(ExperienScreenFlow());
	}

    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= this.OnBackClicked;
        base.OnDestroy();
    }

	/// <summary>
	/// The Next button appears only after AddExperience has finished, which includes waiting for
	/// the bar animation and, on a level-up, the bar reset.
	/// </summary>
	IEnumerator ExperienScreenFlow()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(IN_SFX);
		m_ExperienceResultScreenAnimator.gameObject.SetActive(true);
		yield return new WaitForSeconds(m_ExperienceScreenActionDelay);
        yield return StartCoroutine(AddExperience());
		m_NextButton.SetActive(true);
	}

	/// <summary>
	/// Started by the Next button. The waits space out the experience panel's fade, its out sound
	/// and the blueprint panel's entrance, and the reveals come only once the blueprint panel is
	/// active.
	/// </summary>
	IEnumerator BlueprintScreenFlow()
	{
        m_ExperienceResultScreenAnimator.SetTrigger(FADEOUT);
        yield return new WaitForSeconds(m_OutDelay);
		MonoSingleton<AudioManager>.Instance.PlaySound(OUT_SFX);
		yield return new WaitForSeconds(m_BlueprintScreenFadeInDelay);
		MonoSingleton<AudioManager>.Instance.PlaySound(IN_SFX);
		m_BlueprintResultScreenAnimator.gameObject.SetActive(true);
		yield return new WaitForSeconds(m_BlueprintScreenActionDelay);
		DisplayBluerpintRewards();
        AddMemoryBitToInventory();
	}

    public void OnWorldMapButtonClick()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(BUTTON_SFX);
        StartCoroutine(FadeOutToWorldMap());
    }

    /// <summary>
    /// Destination priority is an OnContinue subscriber first, then the mission's override scene,
    /// then the world map. FadeOutBlueprintScreen hides every button before the wait, so a second
    /// click cannot start another transition.
    /// </summary>
    IEnumerator FadeOutToWorldMap()
	{
		AnalyticsManager.ScreenAnalytics.EndLogResultScreenEvent(EScene.WorldMap.ToString());
		FadeOutBlueprintScreen();
        MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
        yield return new WaitForSeconds(m_BlueprintScreenFadeOutDelay);
        if (OnContinue != null)
        {
            OnContinue();
        }
        else if (m_MissionData.m_OverrideEndLevelNextScene != EScene.NONE)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(m_MissionData.m_OverrideEndLevelNextScene, true);
        }
        else
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true);
        }
	}

    public void OnKnightUpgradeButtonClick()
    {
		MonoSingleton<AudioManager>.Instance.PlaySound(BUTTON_SFX);
        StartCoroutine(FadeOutToUpgarde(true));
    }

    public void OnGarageButtonClick()
    {
		MonoSingleton<AudioManager>.Instance.PlaySound(BUTTON_SFX);
        StartCoroutine(FadeOutToUpgarde(false));
    }

    /// <summary>
    /// The mission's override scene wins over the clicked button; otherwise true goes to the knight
    /// upgrade room and false to the garage.
    /// </summary>
    IEnumerator FadeOutToUpgarde(bool aIsKnightUpgradeClick)
    {
		AnalyticsManager.ScreenAnalytics.EndLogResultScreenEvent((aIsKnightUpgradeClick ? EScene.KnightUpgradeRoom : EScene.Garage).ToString());
		FadeOutBlueprintScreen();
        MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankInfo.m_RData);
        yield return new WaitForSeconds(m_BlueprintScreenFadeOutDelay);
		if(m_MissionData.m_OverrideEndLevelNextScene != EScene.NONE)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(m_MissionData.m_OverrideEndLevelNextScene, true);
		}
        else if (aIsKnightUpgradeClick)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.KnightUpgradeRoom, true);
        }
        else
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Garage, true);
        }
    }

	void FadeOutBlueprintScreen()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(OUT_SFX);
		m_BlueprintResultScreenAnimator.SetTrigger(FADEOUT);
		m_NextButton.SetActive(false);
		m_ButtonParent.SetActive(false);
		m_WorldMapButton.SetActive(false);
		m_WorldMapButtonHitBox.SetActive(false);
		m_KnightUpgradeButton.SetActive(false);
		m_KnightUpgardeButtonHitBox.SetActive(false);
		m_GarageButton.SetActive(false);
		m_GarageButtonHitBox.SetActive(false);
	}

    /// <summary>
    /// Hiding the Next button at once keeps a second press from starting BlueprintScreenFlow twice.
    /// </summary>
    public void OnContinueToNextRewardScreen()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(BUTTON_SFX);
        m_NextButton.SetActive(false);
        StartCoroutine(BlueprintScreenFlow());
    }

	/// <summary>
	/// Runs as the save callback. The map button always shows. The knight upgrade and garage
	/// buttons show in the three-button layout or when each is the single extra button, so the
	/// one-button layout shows only the map button.
	/// </summary>
	void DisplayButtons()
	{
		m_WorldMapButton.SetActive(true);
		m_WorldMapButtonHitBox.SetActive(true);
		m_KnightUpgradeButton.SetActive(m_OnlyUpgradeButtonActivated || m_Use3SelectionMapButton);
		m_KnightUpgardeButtonHitBox.SetActive(m_OnlyUpgradeButtonActivated || m_Use3SelectionMapButton);
		m_GarageButton.SetActive(m_OnlyGarageButtonActivated || m_Use3SelectionMapButton);
		m_GarageButtonHitBox.SetActive(m_OnlyGarageButtonActivated || m_Use3SelectionMapButton);
		m_ButtonParent.SetActive(true);
	}

	void DisplayBluerpintRewards()
	{
		for (int i = 0; i < m_UiBlueprints.Length; i++)
		{
			if(m_UiBlueprints[i].m_IsActive)
				m_UiBlueprints[i].m_BlueprintUIGO.SetActive(true);
		}
	}

	/// <summary>
	/// Order matters: SetupBools clears the flags before SetupButtons sets them, and
	/// SetupGameObjects runs last to hide the panels and buttons that the flows activate later.
	/// </summary>
	void Setup()
	{
		SetupBools ();
		SetupMerloc();
		SetupLootCounters ();
		SetupLevelLabels ();
		SetupExperienceProgressBar ();
		SetupBlueprintReward ();
		SetupButtons ();
		SetupGameObjects ();
	}

	void SetupBools()
	{
		m_Use1SelectionMapButton = false;
		m_Use2SelectionMapButton = false;
		m_UseKnightUpgradeButton = false;
		m_UseGarageButton = false;
		m_OnlyUpgradeButtonActivated = false;
		m_OnlyGarageButtonActivated = false;
		m_Use3SelectionMapButton = false;
	}

	void SetupGameObjects()
	{
		m_ExperienceResultScreenAnimator.gameObject.SetActive(false);
		m_BlueprintResultScreenAnimator.gameObject.SetActive(false);
		m_NextButton.SetActive(false);
		m_ButtonParent.SetActive(false);
		m_WorldMapButton.SetActive(false);
		m_KnightUpgradeButton.SetActive(false);
	}

    void SetupMerloc()
    {
        // FindWithTag returns null when no active object carries the tag, so a missing one is
        // simply skipped.
        GameObject t_Merloc = GameObject.FindWithTag(MERLOCTAG);
        if (t_Merloc != null)
        {
            t_Merloc.SetActive(false);
        }
    }

	/// <summary>
	/// Fills the UI slots by index from the won blueprints and stops at the first slot past the end
	/// of the list; a null entry leaves its slot inactive. Each won blueprint is added to the
	/// inventory here, at setup, before it is shown. For example, three UI slots and two won
	/// blueprints fill slots 0 and 1, and the loop breaks at 2.
	/// </summary>
	void SetupBlueprintReward()
	{
		for (int i = 0; i < m_UiBlueprints.Length; i++)
		{
			if (i < MonoSingleton<LootManager>.Instance.WonBlueprints.Count)
			{
				if (MonoSingleton<LootManager>.Instance.WonBlueprints[i] != null)
				{	
					m_UiBlueprints[i].m_IsActive = true;
					// Sprites are loaded from Resources under BLUEPRINTIMAGEPATH joined with the
					// blueprint's sprite names.
					m_UiBlueprints[i].m_BlueprintSprite.sprite = Resources.Load<Sprite>(BLUEPRINTIMAGEPATH + MonoSingleton<LootManager>.Instance.WonBlueprints[i].m_SpriteName);
					m_UiBlueprints[i].m_BluprintFlashSprite.sprite = Resources.Load<Sprite>(BLUEPRINTIMAGEPATH + MonoSingleton<LootManager>.Instance.WonBlueprints[i].m_FlashSpriteName);
					MonoSingleton<LootManager>.Instance.AddBlueprintToInventory(MonoSingleton<LootManager>.Instance.WonBlueprints[i], EEconomyEventLocation.EndBattleMissionLootTable);
				}
			}
			else
			{
				break;
			}
		}
	}

	void SetupLevelLabels()
	{
		m_NexoTeamLabel.text = LocalizationManager.GetTermTranslation(LOC_TEAM_NAME);
		m_LevelTextLabel.text = LocalizationManager.GetTermTranslation(LOCLEVEL);
		// Shows the level before this battle's XP is committed; AddExperience refreshes it on a
		// level-up.
		m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();

		m_MissionLabel.text = LocalizationManager.GetTermTranslation(LOC_MISSION);
		m_CompleteLabel.text = LocalizationManager.GetTermTranslation(LOC_COMPLETE);
		m_RewardLabel.text = LocalizationManager.GetTermTranslation(LOC_REWARD);
		m_TotalLabel.text = LocalizationManager.GetTermTranslation(LOC_TOTAL);
		m_LevelUpLabel.text = LocalizationManager.GetTermTranslation(LOC_LEVELUP);
	}

	void SetupLootCounters()
	{
		m_MemoryBitsBank.Init();
		m_ExperienceGained.Init(BOOP_SFX);
		m_MemoryBitsGained.Init(BOOP_SFX);
		m_LootEarned = MonoSingleton<CombatManager>.Instance.EarnedMemoryBits;
		// The mission's end battle XP, scaled by the XP modifier and truncated to int. The chest
		// memory bits are collected in battle, so they are already in EarnedMemoryBits.
		m_ExperienceToAdd = (int)(MonoSingleton<CharacterLevelManager>.Instance.GetEndBattleXP(m_MissionData.MissionDifficulty, m_MissionData.MissionOrder, true) * MonoSingleton<LootManager>.Instance.XPGainedModifier);

		// The bank starts at the wallet total before this battle's memory bits are credited.
		// AddMemoryBitToInventory later raises it by m_LootEarned as the gained counter drains.
		m_MemoryBitsBank.SetLoot(MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
		m_ExperienceGained.SetLoot(m_ExperienceToAdd);
		m_MemoryBitsGained.SetLoot(m_LootEarned);
	}

	void SetupExperienceProgressBar()
	{
		// Sets the bar to the current fill without animation, so AddExperience animates from
		// there.
		StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(), EProgressAnim.NoAnim));
	}
		
	void SetupButtons()
	{
		// With an override scene, only the map button is laid out and no upgrade checks run.
		if(m_MissionData.m_OverrideEndLevelNextScene != EScene.NONE)
		{
			SetupBools ();
			m_Use1SelectionMapButton = true;
			SetupButtonsSizePosition ();
			return;
		}

		bool UseKnightUpgrade = false;
		EBlueprintEquipmentSlotType[] aKnightEnumValues = ((EBlueprintEquipmentSlotType[])System.Enum.GetValues(typeof(EBlueprintEquipmentSlotType)));
		KnightEquipmentProgressionManager t_KnightEquipeUpgradeManager = MonoSingleton<ProgressionManager> .Instance.EquipmentProgression;

		bool UseGarageUpgrade = false;
		EBlueprintVehiclePartType[] aVehiculeEnumValues = ((EBlueprintVehiclePartType[])System.Enum.GetValues(typeof(EBlueprintVehiclePartType)));
		GarageProgressionManager t_GarageUpgradeManager = MonoSingleton<ProgressionManager> .Instance.GarageProgression;

		// Checks each unlocked knight. Once an upgradable equipment slot, or a vehicle slot with
		// enough blueprints, has been found, that check is skipped for the remaining knights.
		foreach (EKnightType t_KnightType in MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList ())
		{
	    	if (t_KnightType == EKnightType.None)
				continue;

			if(!UseKnightUpgrade)
			{
				foreach (EBlueprintEquipmentSlotType t_EquipementSlot in aKnightEnumValues)
				{
					if (t_EquipementSlot == EBlueprintEquipmentSlotType.Count)
						continue;

					KnightEquipmentProgressionData t_KnightEquipementProgression = t_KnightEquipeUpgradeManager.GetEquipmentSlotProgressionForKnight (t_EquipementSlot, t_KnightType);

                    if (t_KnightEquipementProgression != null && t_KnightEquipeUpgradeManager.CanUpdateEquipment (t_EquipementSlot, t_KnightType))
					{
						UseKnightUpgrade = true;
						break;
					}
				}

				// During a tutorial the local flag can still become true, which stops further
				// searching, but the button flag stays false.
				if(UseKnightUpgrade && !MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
				{
					m_UseKnightUpgradeButton = true;
				}
			}

			if(!UseGarageUpgrade)
			{
				foreach (EBlueprintVehiclePartType t_VehicleSlot in aVehiculeEnumValues)
				{
					int t_PiecePart = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot (t_KnightType, t_VehicleSlot);
					if (t_PiecePart >=VEHICULE_BLUEPRINT_NEEDED)
					{
						UseGarageUpgrade = true;
						break;
					}
				}

                if (UseGarageUpgrade && !MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
                {
                    m_UseGarageButton = true;
                }
            }
		}

		// Example: knight upgrade available and garage not gives And false and Or true, so the
		// two-button layout with m_OnlyUpgradeButtonActivated. Both available give the
		// three-button layout with both Only flags false. Neither gives the one-button layout.
		bool t_KnightAndGarageUpdate = m_UseKnightUpgradeButton && m_UseGarageButton;
		bool t_KnightOrGarageUpdate = m_UseKnightUpgradeButton || m_UseGarageButton;

		m_Use3SelectionMapButton = t_KnightAndGarageUpdate && t_KnightOrGarageUpdate;
		m_Use2SelectionMapButton = !t_KnightAndGarageUpdate && t_KnightOrGarageUpdate;
		m_Use1SelectionMapButton = !t_KnightAndGarageUpdate && !t_KnightOrGarageUpdate;

		m_OnlyUpgradeButtonActivated = !t_KnightAndGarageUpdate && m_UseKnightUpgradeButton;
		m_OnlyGarageButtonActivated = !t_KnightAndGarageUpdate && m_UseGarageButton;

		SetupButtonsSizePosition ();
	}

	void SetupButtonsSizePosition()
	{
		SetupSize ();
		SetupPostion ();
	}

	/// <summary>
	/// Only the one-button layout resizes the map button and its hit box; the other layouts keep
	/// their prefab sizes.
	/// </summary>
	void SetupSize()
	{
		if(m_Use1SelectionMapButton)
		{
			Vector2 t_WorldMapButtonSize;
			t_WorldMapButtonSize.x = m_WidthLeftMapButton;
			t_WorldMapButtonSize.y = m_HeightAllButtons;

			RectTransform t_WorldMapRectTransform = m_WorldMapButton.GetComponent<RectTransform>();
			RectTransform t_WorldMapHitBoxRectTransform = m_WorldMapButtonHitBox.GetComponent<RectTransform>();

			t_WorldMapRectTransform.sizeDelta = t_WorldMapButtonSize;
			t_WorldMapHitBoxRectTransform.sizeDelta = t_WorldMapButtonSize;
		}
	}

	/// <summary>
	/// Every button placed here shares the same y and z, and x is set per layout before each use.
	/// The three-button layout moves nothing and keeps the prefab positions.
	/// </summary>
	void SetupPostion()
	{
		Vector3 t_NexUpgradeAndGarageButtonPosition;
		t_NexUpgradeAndGarageButtonPosition.y = m_PositionYAllButtons;
		t_NexUpgradeAndGarageButtonPosition.z = m_PositionZAllButtons;

		RectTransform t_WorldMapRectTransform = m_WorldMapButton.GetComponent<RectTransform>();
		RectTransform t_WorldMapHitBoxRectTransform = m_WorldMapButtonHitBox.GetComponent<RectTransform>();
		RectTransform t_NexKnightUpgradeRectTransform = m_KnightUpgradeButton.GetComponent<RectTransform>();
		RectTransform t_NextKnightUpgradeHitBoxRectTransform = m_KnightUpgardeButtonHitBox.GetComponent<RectTransform>();
		RectTransform t_GarageRectTransform = m_GarageButton.GetComponent<RectTransform>();
		RectTransform t_GarageHitBoxRectTransform = m_GarageButtonHitBox.GetComponent<RectTransform>(); 

		if(m_Use1SelectionMapButton)
		{
			t_NexUpgradeAndGarageButtonPosition.x = m_RightPositionMapButton;

			t_WorldMapRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
			t_WorldMapHitBoxRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
		}
		else if(m_Use2SelectionMapButton)
		{
			t_NexUpgradeAndGarageButtonPosition.x = m_CenterPositionMapButton;

			t_WorldMapRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
			t_WorldMapHitBoxRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;

			t_NexUpgradeAndGarageButtonPosition.x = m_CenterPositionOthersButtons;
			if(m_OnlyUpgradeButtonActivated) 
			{
				t_NexKnightUpgradeRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
				t_NextKnightUpgradeHitBoxRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
			} 
			if(m_OnlyGarageButtonActivated) 
			{
				t_GarageRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
				t_GarageHitBoxRectTransform.anchoredPosition = t_NexUpgradeAndGarageButtonPosition;
			}
		}
	}

	/// <summary>
	/// The gained counter drains while the bank rises by the same amount, and the wallet is
	/// credited at once; HideMemoryBitsOnReachZero waits for the drain to finish.
	/// </summary>
	void AddMemoryBitToInventory()
	{
		m_MemoryBitsGained.RemoveLoot(m_LootEarned);
		StartCoroutine(HideMemoryBitsOnReachZero());
		m_MemoryBitsBank.AddLoot(m_LootEarned);
        MonoSingleton<LootManager>.Instance.AddMemoryBitsToWallet(m_LootEarned, EEconomyEventLocation.LootInsideBattle);
	}

	/// <summary>
	/// Polls every frame until the gained counter displays zero. The flash, the save and, through
	/// the save callback, the exit buttons all wait on that, so if the display never reaches zero
	/// the buttons never appear.
	/// </summary>
	IEnumerator HideMemoryBitsOnReachZero()
	{
		while(m_MemoryBitsGained.DisplayedLoot != 0)
		{
			yield return null;
		}

		m_MemoryBitRewardIcon.SetActive(false);
        m_BlueprintResultScreenAnimator.SetTrigger(REWARDMEMORYBITS);
		yield return new WaitForSeconds(m_FlashSFXDelay);
		MonoSingleton<AudioManager>.Instance.PlaySound(FLASH_SFX);
		MonoSingleton<SaveManager>.Instance.SaveGameData(DisplayButtons);
	}

	/// <summary>
	/// Starts the XP counter draining while the bar animates to the fill returned for the pending
	/// XP, and commits the XP only after that animation. At max level nothing is committed. When
	/// AddEarnedXp returns true, the level-up feedback plays and the label is refreshed. The bar is
	/// then reset to empty and animated to the new fill without waiting.
	/// </summary>
	IEnumerator AddExperience()
    {
        m_ExperienceGained.RemoveLoot(m_ExperienceToAdd);
        StartCoroutine(HideExperienceOnReachZero());
		yield return StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount(m_ExperienceToAdd)));
        
        if (!MonoSingleton<CharacterLevelManager>.Instance.IsMaxCharacterLevel)
        {
            if (MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(m_ExperienceToAdd))
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(LEVEL_SFX);
                m_ExperienceResultScreenAnimator.SetTrigger(LEVELUP);
                m_LevelNumberLabel.text = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel.ToString();
                
                yield return StartCoroutine(m_ExperienceBar.SetProgressBar(0, EProgressAnim.NoAnim));
                StartCoroutine(m_ExperienceBar.SetProgressBar(MonoSingleton<CharacterLevelManager>.Instance.GetExperienceBarFillAmount()));
            }
        }
	}

	/// <summary>
	/// Polls every frame and hides the XP icon and label once the counter displays zero.
	/// </summary>
	IEnumerator HideExperienceOnReachZero()
	{
		while(m_ExperienceGained.DisplayedLoot != 0)
		{
			yield return null;
		}
		m_ExperienceIcon.SetActive(false);
		m_ExperienceLabel.SetActive(false);
	}
}
