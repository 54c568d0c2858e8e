/*
 * Runs a reward popup that reveals a chest's loot in stages: the chest appears, opens on a tap,
 * then shows a stud, a memory-bit amount and each won blueprint with a progress bar. OnEnable
 * starts RewardSequence, which waits between stages for m_SkipButtonPressed, the flag that OnClick
 * sets. Setup has to store the rarity, amount and stud entry before RewardSequence reads them
 * after m_ChestGlowDelay. The blueprint phase is a small state machine that taps and animation
 * events drive: UpdateBlueprintIndex picks the shown blueprint and computes its before and after
 * counts, and OpenCurrentBlueprint animates it. Closing goes through OnCloseButtonClicked, and
 * OnPopupClosed fires only after the screen animator reports completion.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BelmeZa;
using I2.Loc;

public class ChestRewardScreen : UIScreen, IBlueprintAnimReceiver
{
	/// <summary>
	/// Seconds RewardSequence waits after enable before it shows the chest and its glow.
	/// </summary>
	public float m_ChestGlowDelay = 0.5f;

	public UnityEngine.GameObject m_OkButton;
	public Image m_GlobalTouchBlocker;

	public LootChestInScreen m_LootChestInScreen;

    public TMPro.TextMeshProUGUI m_ScreenTitleLabel;
	public TMPro.TextMeshProUGUI m_RewardTitleLabel;
	public TMPro.TextMeshProUGUI m_MemoryBitGainedLabel;
	public TMPro.TextMeshProUGUI m_RewardDescriptionLabel;

	public Animator m_AnimatorToEnable;

	public UnityEngine.GameObject m_ChestGlowFX;
	public UnityEngine.GameObject m_StudReward;
    public RawImage m_StudImage;
    public RawImage m_StudFxImage;
	public UnityEngine.GameObject m_MemoryBitsReward;
	public UnityEngine.GameObject m_BlueprintReward;

	public LegoNexScreenAnimator m_Animator;

	public TMPro.TextMeshProUGUI m_RewardLabel;

	/// <summary>
	/// Stud textures for COMMON studs, picked by colour; all common colours share the single
	/// m_StudImageFxColor effect texture.
	/// </summary>
	public RData m_StudImage_Red;
    public RData m_StudImage_Blue;
    public RData m_StudImage_Green;
    public RData m_StudImage_Yellow;
    public RData m_StudImage_White;
    public RData m_StudImageFxColor;

    /// <summary>
    /// Metal-rarity stud textures, each with its own effect texture; the bronze pair is also
    /// ShowStud's default when the rarity matches no branch.
    /// </summary>
    public RData m_StudImage_Bronze;
    public RData m_StudImageFx_Bronze;
    public RData m_StudImage_Silver;
    public RData m_StudImageFx_Silver;
    public RData m_StudImage_Gold;
    public RData m_StudImageFx_Gold;

	/// <summary>
	/// Invoked from OnAnimComplete once the hide animation has finished, not directly when the
	/// close button is pressed.
	/// </summary>
	public System.Action OnPopupClosed;

	private const string REWARD_TITLE_TXT_ID = "Reward/Reward";

	private ERarity m_ChestRarity;
	private int m_MemoryBitAmount;
	private LootTableStudEntry m_LootTableStudEntry;

	/// <summary>
	/// Set by every OnClick and cleared by RewardSequence when it passes a stage. A tap that
	/// arrives while no stage is waiting stays set and lets the next wait pass at once.
	/// </summary>
	private bool m_SkipButtonPressed;

	/// <summary>
	/// Hidden until the first blueprint shows. Closed waits for a tap. Opening is set when the open
	/// trigger fires, and Open is set by the animation event. A tap sets Closing, and the close
	/// animation's event then moves to the next blueprint. Finished follows DisplayButtons, and
	/// OnClick ignores it.
	/// </summary>
	private enum EBlueprintState
	{
		Hidden,
		Closed,
		Opening,
		Open,
		Closing,
		Finished
	}

	private EBlueprintState m_CurrentBPState;

	private const string LOC_REWARD = "Reward/Reward";

	/// <summary>
	/// -1 means no blueprint is shown yet, so the first UpdateBlueprintIndex(0) gets past the
	/// same-index guard.
	/// </summary>
	int m_CurrentBlueprintIndex = -1;
	/// <summary>
	/// One of the three rarity objects below, reused and swapped as the index changes; null until
	/// the first blueprint is shown.
	/// </summary>
	PhysicalBlueprint m_CurrentDisplayedBlueprint = null;

	public PhysicalBlueprint m_BronzeBlueprint;
	public PhysicalBlueprint m_SilverBlueprint;
	public PhysicalBlueprint m_GoldBlueprint;

    /// <summary>
    /// Indexed by the integer value of the knight type from MechUtil, so that value has to stay
    /// below the array length.
    /// </summary>
    public UnityEngine.Color[] m_BlueprintColors = new UnityEngine.Color[5];
    /// <summary>
    /// Inventory count per won blueprint taken before the reward was added, then raised by one on
    /// each animated reveal. For example, if the same blueprint appears twice with 3 owned, the
    /// first reveal shows 3→4 and the second 4→5.
    /// </summary>
    private System.Collections.Generic.Dictionary<Blueprint, int> m_BlueprintPreviousProgression = new System.Collections.Generic.Dictionary<Blueprint, int>();

	public GameObject m_NotifIcon;

	public float m_BlueprintScreenFadeInDelay = 2.0f;
    public float m_BlueprintScreenActionDelay = 1.0f;
    public float m_BlueprintScreenFadeOutDelay = 2.0f;
    public float m_FlashSFXDelay = 1.0f;

    public Animator m_XpBarAnimator;
	public GameObject m_VehicleToken;

	/// <summary>
	/// Filled by UpdateBlueprintIndex and read by the UpdateProgressBarStatus coroutine that
	/// OpenCurrentBlueprint starts afterwards.
	/// </summary>
	public int PreviousBPCount { get; set; }
	public int CurrentBPCount { get; set; }
    public int CurrentBPTotalCount { get; set; }
    public string CurrentBPTexturePath { get; set; }
    public EKnightType CurrentBPKnightType { get; set; }

    /// <summary>
    /// Decided in UpdateBlueprintIndex, but applied to m_NotifIcon only once the progress bar
    /// update reaches that point.
    /// </summary>
    public bool MustDisplayNotifIcon { get; set; }

	/// <summary>
	/// Trigger names on the displayed PhysicalBlueprint's animator.
	/// </summary>
	private const string OPEN_BP_ANIM = "TriggerOpen";
	private const string OPEN_IDLE_ANIM = "InstantOpen";
	private const string CLOSE_ANIM = "TriggerClose";

	public GameObject m_WaitToOpenBronzeFX;
	public GameObject m_WaitToOpenSilverFX;
	public GameObject m_WaitToOpenGoldFX;

	public GameObject m_TransitionToBronzeFX;
	public GameObject m_TransitionToSilverFX;
	public GameObject m_TransitionToGoldFX;

	/// <summary>
	/// Kept so that opening another blueprint first stops a bar animation that is still running.
	/// </summary>
	Coroutine m_ProgressBarCoroutine;

	/// <summary>
	/// Once set, the next OnClick closes the screen instead of advancing.
	/// </summary>
	bool m_ReadyToClose = false;

	/// <summary>
	/// Values written to the XP bar animator's integer "State" parameter.
	/// </summary>
	const string XP_PARAMETER_NAME = "State";
    const int OPEN_XP_ANIM = 0;
    const int OPEN_XP_IDLE_ANIM = 1;
    const int CLOSE_XP_ANIM = 2;

    /// <summary>
    /// The {0} placeholder is filled by string.Replace with the knight type name, not by
    /// string.Format.
    /// </summary>
    const string KNIGHT_PORTRAIT_NAME_FORMAT = "UiKnightPict{0}_Ui";

	public Image m_KnightIcon;

    public NexProgressBar m_ProgressBar;
    public ImageIgloo m_ProgressBarMeterFX;
    public TMPro.TextMeshProUGUI m_BlueprintLevel;
    public TMPro.TextMeshProUGUI m_BlueprintQuantity;

	public Animator m_HanAnimator;
	public float m_HandDisplayDelay;
	/// <summary>
	/// Shows the hint hand after m_HandDisplayDelay; clicks, skip and close stop it, hide the hand
	/// and null the field.
	/// </summary>
	Coroutine m_HandDelayTimer;

	/// <summary>
	/// SetProgressBarColor swaps between these: the green pair when the bar is full, the other pair
	/// below full.
	/// </summary>
	protected const string PROGRESSBAR_GREEN_SPRITENAME = "UiMeterGreen_Ui";
	protected const string PROGRESSBAR_ORANGE_SPRITENAME = "UiMeterYellow_Ui";

	protected const string PROGRESSBAR_GREEN_LINE_SPRITENAME = "UiLineFxGreen_Ui";
	protected const string PROGRESSBAR_ORANGE_LINE_SPRITENAME = "UiLineFxOrange_Ui";

	const string SILVER_SCROLL_SFX = "Silver_VFX_SFX";
    const string GOLD_SCROLL_SFX = "Gold_VFX_SFX";
    const string BRONZE_SCROLL_OPEN = "Bronze_Scroll_SFX";
    const string SILVER_SCROLL_OPEN = "Silver_Scroll_SFX";
    const string GOLD_SCROLL_OPEN = "Gold_Scroll_SFX";
    const string OUT_SFX = "Result Screen_OUT_SFX";

    const string BOOP_SFX = "ResultScreen_Boop_SFX";
    const string FLASH_SFX = "ResultScreen_Flash_SFX";

    const string BUTTON_SFX = "Resultscreen_ButtonPress_SFX";
    const string MENU_SCROLL_SFX = "MenuScroll_SFX";

	/// <summary>
	/// Clears the labels and hides every reward panel so nothing shows before the staged reveal. It
	/// also registers the back button, which OnCloseButtonClicked unregisters.
	/// </summary>
	private void Awake()
	{
		m_ScreenTitleLabel.text = LocalizationManager.GetTermTranslation(REWARD_TITLE_TXT_ID);

		m_MemoryBitGainedLabel.text = string.Empty;
		m_RewardDescriptionLabel.text = string.Empty;

		m_RewardTitleLabel.text = string.Empty;

		m_StudReward.SetActive(false);
		m_MemoryBitsReward.SetActive(false);
		m_BlueprintReward.SetActive(false);

		m_OkButton.SetActive(false);

		m_CurrentBPState = EBlueprintState.Hidden;

		m_HanAnimator.gameObject.SetActive(false);

		InputManager.Instance.RegisterBackButton(OnCloseButtonClicked);
	}

	private void Start()
	{
		m_AnimatorToEnable.enabled = true;
	}

	/// <summary>
	/// Detaches the completion handler in case the screen is destroyed before the close animation
	/// reports.
	/// </summary>
	protected void OnDestroy()
	{
		if(null != m_Animator)
		{
			m_Animator.OnAnimComplete -= OnAnimComplete;
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Each enable restarts the reveal sequence and the hint timer; the blueprint index and state
	/// are not reset here.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine(RewardSequence());

        m_HandDelayTimer = StartCoroutine(HandDisplayTimer(m_HandDisplayDelay));
	}

	/// <summary>
	/// Hides the glow and reward panels so the next enable starts from a blank screen.
	/// </summary>
	private void OnDisable()
	{
        m_ChestGlowFX.SetActive(false);
		
        m_StudReward.SetActive(false);
		m_MemoryBitsReward.SetActive(false);
		m_BlueprintReward.SetActive(false);
	}

	IEnumerator HandDisplayTimer(float aTime)
	{
		yield return new WaitForSeconds(aTime);

		m_HanAnimator.gameObject.SetActive(true);
	}

	public void Setup(ERarity aRarity, int aMemoryBitAmount, LootTableStudEntry aLootTableStudEntry)
	{
		m_ChestRarity = aRarity;
		m_MemoryBitAmount = aMemoryBitAmount;
		m_LootTableStudEntry = aLootTableStudEntry;

		m_RewardTitleLabel.text = "RewardTitle";
	}

	public void SetTitle(string aTitle)
	{
		m_ScreenTitleLabel.text = aTitle;
	}

	/// <summary>
	/// The single tap handler. It always sets the skip flag for RewardSequence; while
	/// RewardSequence runs, the state is Hidden, so the flag is all that matters. Afterwards it
	/// either closes, or opens a Closed blueprint, or starts closing an Opening/Open one, whose
	/// close-animation event then shows the next blueprint. Other states are ignored.
	/// </summary>
	public void OnClick(BaseEventData aData)
	{
		m_SkipButtonPressed = true;

		if (m_ReadyToClose)
		{
			m_ReadyToClose = false;
			OnCloseButtonClicked();
		}
		else
		{
			if (m_HandDelayTimer != null)
			{
				StopCoroutine(m_HandDelayTimer);
				m_HanAnimator.gameObject.SetActive(false);
				m_HandDelayTimer = null;
			}

			switch (m_CurrentBPState)
			{
				case EBlueprintState.Closed:
					OpenCurrentBlueprint(false);
					break;
				case EBlueprintState.Opening:
				case EBlueprintState.Open:
					m_CurrentBPState = EBlueprintState.Closing;
					m_CurrentDisplayedBlueprint.m_Animator.SetTrigger(CLOSE_ANIM);
					m_CurrentDisplayedBlueprint.m_FXOpen.SetActive(false);
					m_XpBarAnimator.SetInteger(XP_PARAMETER_NAME, CLOSE_XP_ANIM);
					break;
			}
		}
	}

	/// <summary>
	/// Each stage waits for a tap by yielding one frame at a time. The flag is cleared after each
	/// wait so the same tap cannot also skip the following stage.
	/// </summary>
	IEnumerator RewardSequence()
	{
		yield return new WaitForSeconds(m_ChestGlowDelay);

		m_MemoryBitGainedLabel.text = m_MemoryBitAmount.ToString();

		m_ChestGlowFX.SetActive(true);
		m_LootChestInScreen.DisplayChest(m_ChestRarity);
		m_LootChestInScreen.Spawn();

		while (!m_SkipButtonPressed)
		{
			yield return 0;
		}

		m_SkipButtonPressed = false;
		m_LootChestInScreen.Open();

		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(FLASH_SFX);

		// After the chest opens, the stud appears after about 3 seconds of frame time, or sooner
		// on a tap; at 60 fps that is about 180 frames.
		float delay = 3.0f;

		while(!m_SkipButtonPressed && delay > 0.0f)
		{
			delay -= Time.deltaTime;
			yield return 0;
		}

		m_SkipButtonPressed = false;
		ShowStud();
		while(!m_SkipButtonPressed)
		{
			yield return 0;
		}

		m_SkipButtonPressed = false;
		ShowMemoryBit();
		while(!m_SkipButtonPressed)
		{
			yield return 0;
		}

		m_SkipButtonPressed = false;
		ShowBlueprint();
	}

	/// <summary>
	/// Picks a texture pair by stud rarity. COMMON picks the image by colour and uses the shared
	/// colour effect; an unmatched colour keeps the bronze image. Bronze, silver and gold use their
	/// own pairs.
	/// </summary>
	public void ShowStud()
	{
		m_StudReward.SetActive(true);
		m_MemoryBitsReward.SetActive(false);
		m_BlueprintReward.SetActive(false);

		PlayTransitionFX(true);

	    RData d = m_StudImage_Bronze;
		RData dfx = m_StudImageFx_Bronze;

		if (m_LootTableStudEntry.m_StudRarity == EChallengeRarity.COMMON)
		{
			switch (m_LootTableStudEntry.m_Color)
			{
				case EPowerColor.RED: d = m_StudImage_Red; break;
				case EPowerColor.BLUE: d = m_StudImage_Blue; break;
				case EPowerColor.GREEN: d = m_StudImage_Green; break;
				case EPowerColor.YELLOW: d = m_StudImage_Yellow; break;
				case EPowerColor.WHITE: d = m_StudImage_White; break;
			}

			dfx = m_StudImageFxColor;
		}
		else if (m_LootTableStudEntry.m_StudRarity == EChallengeRarity.BRONZE)
		{
			d = m_StudImage_Bronze;
			dfx = m_StudImageFx_Bronze;
		}
		else if (m_LootTableStudEntry.m_StudRarity == EChallengeRarity.SILVER)
		{
			d = m_StudImage_Silver;
			dfx = m_StudImageFx_Silver;
		}
		else if (m_LootTableStudEntry.m_StudRarity == EChallengeRarity.GOLD)
		{
			d = m_StudImage_Gold;
			dfx = m_StudImageFx_Gold;
		}

		// At Fastest quality, new RData are built with every "/HD" in the path replaced by "/SD",
		// so lower-resolution textures with the same name and type are loaded.
		if (MonoSingleton<BelmeZa.QualityManager>.Instance.CurrentQuality == (int)EQualitySettings.Fastest)
		{
			RData lowData = new RData (d.path.Replace("/HD", "/SD"), d.name, d.type);
			m_StudImage.texture = lowData.target as Texture;

			RData fxData = new RData (dfx.path.Replace("/HD", "/SD"), dfx.name, dfx.type);
			m_StudFxImage.texture = fxData.target as Texture;
		}
		else
		{
			m_StudImage.texture = d.target as Texture;
			m_StudFxImage.texture = dfx.target as Texture;
		}

		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("ResultScreen_In_SFX");
	}

	/// <summary>
	/// When no blueprints were won, this is the last stage: it arms closing and brings in the OK
	/// button.
	/// </summary>
	public void ShowMemoryBit()
	{
		m_MemoryBitGainedLabel.text = m_MemoryBitAmount.ToString();

		PlayTransitionFX(true);

		m_StudReward.SetActive(false);
		m_MemoryBitsReward.SetActive(true);
		m_BlueprintReward.SetActive(false);

		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("ResultScreen_In_SFX");
		if (MonoSingleton<LootManager>.Instance.WonBlueprints.Count == 0)
		{
			//No more rewards!
			m_ReadyToClose = true;

			m_OkButton.SetActive(true);
			m_AnimatorToEnable.SetTrigger("BtnConfirm_In");
		}
	}

	/// <summary>
	/// SetupRewards has to run before UpdateBlueprintIndex, because it records the pre-reward
	/// counts that UpdateBlueprintIndex looks up by key. It also adds the blueprints to the
	/// inventory before the live counts are read.
	/// </summary>
	public void ShowBlueprint()
	{
		m_StudReward.SetActive(false);
		m_MemoryBitsReward.SetActive(false);
		m_BlueprintReward.SetActive(true);

		PlayTransitionFX(true);
		
		SetupRewards();
		UpdateBlueprintIndex(0, true);
		
		SetupLevelLabels();

	}

	
	private void SetupLevelLabels()
	{
		m_RewardLabel.text = LocalizationManager.GetTermTranslation(LOC_REWARD);
	}

	/// <summary>
	/// For each won blueprint, takes the inventory count for its vehicle or equipment slot before
	/// adding it. Only the first occurrence of a blueprint is recorded. The inventory is then saved
	/// once after all additions.
	/// </summary>
	void SetupRewards()
	{
		for (int i = 0; i < MonoSingleton<LootManager>.Instance.WonBlueprints.Count; i++)
		{
			var bp = MonoSingleton<LootManager>.Instance.WonBlueprints[i];

	        if (!m_BlueprintPreviousProgression.ContainsKey(bp))
	        {
				//We need to save the first totals for all bp for the progress bar and label
				int count = 0;
				if (bp.m_BlueprintType == EBlueprintType.Vehicle)
	            {
					VehicleBlueprint vehiculeBluePrint = bp as VehicleBlueprint;
					count = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(bp.m_Knight, vehiculeBluePrint.m_VehiclePartType);
	            }
	            else
	            {
					EquipmentBlueprint equipementBluePrint = bp as EquipmentBlueprint;
					count = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForKnightEquipmentSlot(bp.m_Knight, equipementBluePrint.m_SlotType);
	            }

	            m_BlueprintPreviousProgression.Add(MonoSingleton<LootManager>.Instance.WonBlueprints[i], count);
	        }

			MonoSingleton<LootManager>.Instance.AddBlueprintToInventory(MonoSingleton<LootManager>.Instance.WonBlueprints[i], EEconomyEventLocation.EndBattleMissionLootTable);
		}

		BelmeZa.MonoSingleton<SaveManager>.Instance.SaveGameData();
	}


    /// <summary>
    /// With a single blueprint, next, previous and the close event all wrap to index 0, which
    /// equals the current index, so this returns with no change. Indexes past the won list are also
    /// ignored.
    /// </summary>
    void UpdateBlueprintIndex(int aID, bool aMustOpen, bool aInstantOpen = false)
    {
		if (m_CurrentBlueprintIndex == aID)
            return;
		
		if (aID >= MonoSingleton<LootManager>.Instance.WonBlueprints.Count)
			return;
		
		m_CurrentBlueprintIndex = aID;

		if (m_CurrentDisplayedBlueprint != null)
        {
            // Releases the portrait and particle texture loaded for the previous blueprint before
            // new ones are loaded.
            Resources.UnloadAsset(m_KnightIcon.sprite);
            Resources.UnloadAsset(m_CurrentDisplayedBlueprint.m_BlueprintParticle.GetComponent<Renderer>().material.GetTexture("_MainTex"));
            m_CurrentDisplayedBlueprint.m_BlueprintGO.SetActive(false);
		}

        Blueprint displayedBluePrint = MonoSingleton<LootManager>.Instance.WonBlueprints[aID];
		m_CurrentDisplayedBlueprint = GetBluePrintObjByColor(displayedBluePrint.m_Rarity);

		CurrentBPKnightType = displayedBluePrint.m_Knight;		
		CurrentBPTexturePath = displayedBluePrint.UITexturePath;

        m_CurrentDisplayedBlueprint.m_BlueprintGO.SetActive(true);

		EKnightType knightType = MechUtil.GetKnightTypeByMechType(displayedBluePrint.m_Knight);

        // Builds the path "Combat/UI/Portraits/" + retina value + "/UiKnightPict" + knight type
        // name + "_Ui".
        m_KnightIcon.sprite = Resources.Load<UnityEngine.Sprite>("Combat/UI/Portraits/" + BelmeZa.MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue + "/" + KNIGHT_PORTRAIT_NAME_FORMAT.Replace("{0}", knightType.ToString()));
		m_CurrentDisplayedBlueprint.m_MeshRenderer.materials[0].color = m_BlueprintColors[(int)knightType];

        m_NotifIcon.SetActive(false);
		m_BlueprintLevel.gameObject.SetActive(displayedBluePrint.m_BlueprintType != EBlueprintType.Vehicle);
		m_VehicleToken.SetActive(displayedBluePrint.m_BlueprintType == EBlueprintType.Vehicle);

        // Vehicles use the stack size as the maximum and notify when full. Equipment uses the next
        // level's cost as the maximum and notifies when the slot can be upgraded. The level label
        // shows only for equipment.
        int count;
		int currentMax = 0;
		if (displayedBluePrint.m_BlueprintType == EBlueprintType.Vehicle)
        {
			VehicleBlueprint vehiculeBluePrint = displayedBluePrint as VehicleBlueprint;
            count = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(displayedBluePrint.m_Knight, vehiculeBluePrint.m_VehiclePartType);
			currentMax = vehiculeBluePrint.m_MaxStackSize;

			MustDisplayNotifIcon = count == currentMax;
        }
        else
        {
			EquipmentBlueprint equipementBluePrint = displayedBluePrint as EquipmentBlueprint;

			KnightEquipmentProgression kep = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetKnightProgression(displayedBluePrint.m_Knight);
			KnightEquipmentProgressionData slot = kep.ProgressionByEquipmentSlot[(int)equipementBluePrint.m_SlotType];

			m_BlueprintLevel.text = slot.Level.ToString();

            count = MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForKnightEquipmentSlot(displayedBluePrint.m_Knight, equipementBluePrint.m_SlotType);
			currentMax = slot.NextLevelBlueprintCost;

			MustDisplayNotifIcon = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.CanUpdateEquipment(equipementBluePrint.m_SlotType, displayedBluePrint.m_Knight);
        }

        // Instant opens read the live inventory, which already includes the reward, so previous is
        // count−1. Animated reveals use the snapshot instead, e.g. 3 gives previous 3 and current
        // 4, and 4 is stored back for the next reveal.
        if (aInstantOpen)
        {
            PreviousBPCount = count - 1;
			CurrentBPCount = count;
        }
        else
        {
            PreviousBPCount = m_BlueprintPreviousProgression[displayedBluePrint];
            CurrentBPCount = PreviousBPCount + 1;

            m_BlueprintPreviousProgression[displayedBluePrint] = CurrentBPCount;

			if (CurrentBPCount < CurrentBPTotalCount)
				MustDisplayNotifIcon = false;
        }

		CurrentBPTotalCount = currentMax;		

        // Starts with the previous count; UpdateProgressBarStatus later writes the current one.
        m_BlueprintQuantity.text = PreviousBPCount + "/" + currentMax;
        
        // Otherwise the blueprint waits in the Closed state for a tap in OnClick.
        if (aMustOpen)
        {
            OpenCurrentBlueprint(aInstantOpen);
		}
        else
        {
            m_CurrentBPState = EBlueprintState.Closed;
            m_CurrentDisplayedBlueprint.m_FXOpen.SetActive(false);
        }
    }

	/// <summary>
	/// Restarts the bar coroutine and loads the blueprint's texture and glow colour. An animated
	/// open on the last index also finishes the screen and shows OK. Instant opens leave
	/// m_CurrentBPState untouched.
	/// </summary>
	void OpenCurrentBlueprint(bool aInstantOpen)
	{
		if (m_ProgressBarCoroutine != null)
			StopCoroutine(m_ProgressBarCoroutine);

		m_ProgressBarCoroutine = StartCoroutine(UpdateProgressBarStatus(aInstantOpen));
		DisplayBluePrintType();

		if (aInstantOpen)
		{
			m_CurrentDisplayedBlueprint.m_Animator.SetTrigger(OPEN_IDLE_ANIM);
			m_XpBarAnimator.SetInteger(XP_PARAMETER_NAME, OPEN_XP_IDLE_ANIM);
		}
		else
		{
            PlayBPOPenSound();

            m_CurrentBPState = EBlueprintState.Opening;
			m_CurrentDisplayedBlueprint.m_Animator.SetTrigger(OPEN_BP_ANIM);

			m_XpBarAnimator.SetInteger(XP_PARAMETER_NAME, OPEN_XP_ANIM);

			if (m_CurrentBlueprintIndex == MonoSingleton<LootManager>.Instance.WonBlueprints.Count - 1)
			{
				DisplayButtons();

				m_OkButton.SetActive(true);
				m_AnimatorToEnable.SetTrigger("BtnConfirm_In");
			}
		}

		
		m_WaitToOpenBronzeFX.SetActive(false);
		m_WaitToOpenSilverFX.SetActive(false);
		m_WaitToOpenGoldFX.SetActive(false);
	}

	/// <summary>
	/// Arms closing and sets Finished so further taps close instead of cycling. It closes the chest
	/// and stops explosion effects after a short delay.
	/// </summary>
	void DisplayButtons()
	{
        m_ReadyToClose = true;
		m_CurrentBPState = EBlueprintState.Finished;

		m_LootChestInScreen.Close();
        StartCoroutine(KillExplosionFXsOnBluePrints());
    }

    /// <summary>
    /// Plays the open sound matching the current blueprint's rarity.
    /// </summary>
    void PlayBPOPenSound ()
    {
		switch (MonoSingleton<LootManager>.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity)
		{
            case ERarity.BRONZE:
                MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(BRONZE_SCROLL_OPEN);
                break;
            case ERarity.SILVER:
                MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(SILVER_SCROLL_OPEN);
                break;
            case ERarity.GOLD:
                MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GOLD_SCROLL_OPEN);
                break;
		}
    }

    /// <summary>
    /// Plays the effect sound for browsed blueprints: silver and gold have one, bronze plays
    /// nothing.
    /// </summary>
    void PlayInstantOpenSFX()
    {
		switch (MonoSingleton<LootManager>.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity)
        {
            case ERarity.SILVER:
                MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(SILVER_SCROLL_SFX);
				break;
            case ERarity.GOLD:
                MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(GOLD_SCROLL_SFX);
                break;
        }
    }

	/// <summary>
	/// Animation event marking the end of the open animation, so a tap now starts closing.
	/// </summary>
	public void OnBlueprintOpenAnimEvent()
	{
		m_CurrentBPState = EBlueprintState.Open;
	}

	/// <summary>
	/// Animation event after the close animation: shows the next blueprint, wrapping around (e.g.
	/// index 2 of 3 goes to 0), with a transition effect matching its rarity.
	/// </summary>
	public void OnBlueprintClosedAnimEvent()
	{
		UpdateBlueprintIndex((m_CurrentBlueprintIndex + 1) % MonoSingleton<LootManager>.Instance.WonBlueprints.Count, true);
		PlayTransitionFX ();
	}

	public void OnNextBluePrintButtonClick()
	{
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(MENU_SCROLL_SFX);
        UpdateBlueprintIndex((m_CurrentBlueprintIndex + 1) % MonoSingleton<LootManager>.Instance.WonBlueprints.Count, true, true);
        PlayInstantOpenSFX();
	}

	/// <summary>
	/// Steps back with wrap-around, e.g. from index 0 with 4 blueprints to index 3, and opens it
	/// instantly.
	/// </summary>
	public void OnPreviousBluePrintButtonClick()
	{
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(MENU_SCROLL_SFX);
        UpdateBlueprintIndex(m_CurrentBlueprintIndex - 1 == -1 ? MonoSingleton<LootManager>.Instance.WonBlueprints.Count - 1 : m_CurrentBlueprintIndex - 1, true, true);
        PlayInstantOpenSFX();
	}

	/// <summary>
	/// Opens a blueprint still Closed or Opening instantly, then finishes the screen whatever the
	/// state was.
	/// </summary>
	public void OnSkipButtonClick()
	{
		if (m_HandDelayTimer != null)
		{
			StopCoroutine(m_HandDelayTimer);
			m_HanAnimator.gameObject.SetActive(false);
			m_HandDelayTimer = null;
		}

		if (m_CurrentBPState == EBlueprintState.Closed || m_CurrentBPState == EBlueprintState.Opening)
        {
			OpenCurrentBlueprint(true);
        }

        DisplayButtons();
	}

	/// <summary>
	/// Plays the out sound, waits m_BlueprintScreenFadeOutDelay, tells the result screen manager
	/// which scene to load, then hides this screen.
	/// </summary>
	IEnumerator FadeOutAndLoadNextScene(EScene aSceneToLoad)
	{
		FadeOutBlueprintScreen();
        yield return new WaitForSeconds(m_BlueprintScreenFadeOutDelay);
        MonoSingleton<ResultScreenManager>.Instance.OnResultScreenBlueprintDone(aSceneToLoad);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	void FadeOutBlueprintScreen()
	{
        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(OUT_SFX);
	}

	/// <summary>
	/// Hides all three transitions first so only one plays. The default uses the silver effect and
	/// does not read the blueprint list, which ShowStud and ShowMemoryBit need while the index is
	/// still -1.
	/// </summary>
	void PlayTransitionFX(bool aDefaultTransition = false)
	{
		m_TransitionToBronzeFX.SetActive(false);
		m_TransitionToSilverFX.SetActive(false);
		m_TransitionToGoldFX.SetActive(false);

		if (aDefaultTransition)
		{
			m_TransitionToSilverFX.SetActive(true);
		}
		else if (MonoSingleton<LootManager>.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity == ERarity.BRONZE)
		{
			m_TransitionToBronzeFX.SetActive(true);
		}
		else if (MonoSingleton<LootManager>.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity == ERarity.SILVER)
		{
			m_TransitionToSilverFX.SetActive(true);
		}
		else if (MonoSingleton<LootManager>.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity == ERarity.GOLD)
		{
			m_TransitionToGoldFX.SetActive(true);
		}
	}

	/// <summary>
	/// Ratios are capped at 1, e.g. current 4 of 5 gives 0.8 and previous 3 gives 0.6. Animated
	/// mode snaps to the previous value, pauses 0.4 s, starts the fill without waiting for it, then
	/// updates the label and icon 0.4 s later.
	/// </summary>
	IEnumerator UpdateProgressBarStatus(bool aIsInstant)
	{
        float progress = Math.Min(1, (float)CurrentBPCount / CurrentBPTotalCount);
		float previousProgress = Math.Min(1, (float)PreviousBPCount / CurrentBPTotalCount);

		//Init progress bar color
		SetProgressBarColor(previousProgress);

		if (aIsInstant)
		{
			m_BlueprintQuantity.text = CurrentBPCount + "/" + CurrentBPTotalCount;
			yield return StartCoroutine(m_ProgressBar.SetProgressBar(progress, EProgressAnim.NoAnim));
            m_NotifIcon.SetActive(MustDisplayNotifIcon);
		}
		else
		{
			//Instant
			yield return StartCoroutine(m_ProgressBar.SetProgressBar(previousProgress, EProgressAnim.NoAnim));

			yield return new WaitForSeconds(0.4f);

			//Animate new progress
			StartCoroutine(m_ProgressBar.SetProgressBar(progress, EProgressAnim.SameTime));

			yield return new WaitForSeconds(0.4f);

			m_BlueprintQuantity.text = CurrentBPCount + "/" + CurrentBPTotalCount;

            m_NotifIcon.SetActive(MustDisplayNotifIcon);

            // Flashes only when the count lands exactly on the maximum, not when it goes past it.
            if (CurrentBPCount == CurrentBPTotalCount)
			{
				m_XpBarAnimator.SetTrigger("FlashBarCompleted");
			}
		}

		// Colour is set from the previous fill at the start and from the new fill at the end, so
		// 4/5→5/5 goes from the below-full sprite to green.
		SetProgressBarColor(progress);
	}

	void SetProgressBarColor(float aFillAmount)
	{
		if (aFillAmount >= 1.0f)
		{
			m_ProgressBar.MeterFrontground.ChangeSprite(PROGRESSBAR_GREEN_SPRITENAME);
			m_ProgressBarMeterFX.ChangeSprite(PROGRESSBAR_GREEN_LINE_SPRITENAME);
		}
		else
		{
			m_ProgressBar.MeterFrontground.ChangeSprite(PROGRESSBAR_ORANGE_SPRITENAME);
			m_ProgressBarMeterFX.ChangeSprite(PROGRESSBAR_ORANGE_LINE_SPRITENAME);
		}
	}

	/// <summary>
	/// Loads the blueprint's UI texture into the particle material; UpdateBlueprintIndex and
	/// OnCloseButtonClicked unload it later. The glow is tinted with the knight's colour.
	/// </summary>
	void DisplayBluePrintType()
	{
        m_CurrentDisplayedBlueprint.m_FXOpen.SetActive(true);
        Texture2D pUsedTexture = Resources.Load<Texture2D>(CurrentBPTexturePath);
		m_CurrentDisplayedBlueprint.m_BlueprintParticle.GetComponent<Renderer>().material.SetTexture("_MainTex", pUsedTexture);
		m_CurrentDisplayedBlueprint.m_BigGlowParticle.GetComponent<Renderer>().material.color = EKnightMap.GetKnightData(CurrentBPKnightType).m_Color;
	}

	PhysicalBlueprint GetBluePrintObjByColor(ERarity aRarity)
	{
		PhysicalBlueprint bluePrint = null;

		switch (aRarity)
		{
			case ERarity.BRONZE: bluePrint = m_BronzeBlueprint; break;
			case ERarity.SILVER: bluePrint = m_SilverBlueprint; break;
			case ERarity.GOLD: bluePrint = m_GoldBlueprint; break;
		}

		return bluePrint;
	}

    /// <summary>
    /// Waits 0.3 s, then stops the explosion effects on all three physical blueprints, not only the
    /// shown one.
    /// </summary>
    IEnumerator KillExplosionFXsOnBluePrints()
    {
        yield return new WaitForSeconds(0.3f);

        StopBlueprintExplosionFX(m_BronzeBlueprint);
        StopBlueprintExplosionFX(m_SilverBlueprint);
        StopBlueprintExplosionFX(m_GoldBlueprint);
    }

    /// <summary>
    /// Particle modules are struct wrappers over the particle system, so setting fields on the
    /// local copies changes the system itself.
    /// </summary>
    void StopBlueprintExplosionFX(PhysicalBlueprint aBlueprint) 
    {
        var pixelParticlesEmission = aBlueprint.m_PixelsParticle.emission;
        pixelParticlesEmission.enabled = false;
        aBlueprint.m_ExplosionParticle.SetActive(false);
        var blueprintMain = aBlueprint.m_BlueprintParticle.main;
        blueprintMain.startDelay = 0;
    }

	/// <summary>
	/// Cancels the hint, unregisters the back button and frees the loaded assets. OnAnimComplete is
	/// subscribed before the screen is hidden, so the hide animation's completion reaches
	/// OnPopupClosed. All SFX then stop.
	/// </summary>
	public void OnCloseButtonClicked()
	{
		if (m_HandDelayTimer != null)
		{
			StopCoroutine(m_HandDelayTimer);
			m_HanAnimator.gameObject.SetActive(false);
			m_HandDelayTimer = null;
		}

        InputManager.Instance.UnregisterBackButton(OnCloseButtonClicked);

		if (m_CurrentDisplayedBlueprint != null)
		{
			Resources.UnloadAsset(m_KnightIcon.sprite);
			Resources.UnloadAsset(m_CurrentDisplayedBlueprint.m_BlueprintParticle.GetComponent<Renderer>().material.GetTexture("_MainTex"));
			m_CurrentDisplayedBlueprint.m_BlueprintGO.SetActive(false);
		}

		m_AnimatorToEnable.ResetTrigger("BtnConfirm_In");
		m_AnimatorToEnable.SetTrigger("BtnConfirm_Out");

		m_Animator.OnAnimComplete += OnAnimComplete;

		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<BelmeZa.AudioManager>.Instance.StopCategory( SoundCategory.SFX.ToString() );
	}

	/// <summary>
	/// Unsubscribes itself first, so OnPopupClosed runs once per close.
	/// </summary>
	void OnAnimComplete(UIScreen a_UIScreen)
	{
		m_Animator.OnAnimComplete -= OnAnimComplete;

		if(null != OnPopupClosed)
		{
			OnPopupClosed();
		}
	}
}
