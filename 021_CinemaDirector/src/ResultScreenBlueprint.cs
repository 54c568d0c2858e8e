using BelmeZa;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#if ENABLE_ANALYTICS
#endif

public class ResultScreenBlueprint : UIScreen, IBlueprintAnimReceiver {

	private enum EBlueprintState {
		Closed,
		Opening,
		Open,
		Closing,
        Finished
	}

	private enum EButtonType {
		ButtonMap,
		ButtonGarage,
		ButtonKnightUpgrade,
		ButtonMechUpgrade
	}

	public TextMeshProUGUI m_RewardLabel;
	public TextMeshProUGUI m_TotalLabel;

	public Animator m_BlueprintResultScreenAnimator;

	public GameObject m_MemoryBitRewardIcon;

	public GameObject m_ButtonParent;
	public GameObject m_WorldMapButton;
	public GameObject m_KnightUpgradeButton;
	public GameObject m_MechUpgradeButton;
	public GameObject m_GarageButton;
	public GameObject m_PrevBPButton;
	public GameObject m_NextBPButton;
	public GameObject m_SkipButton;
	public Image m_GlobalTouchBlocker;

	private EBlueprintState m_CurrentBPState = EBlueprintState.Closed;
	private List<EButtonType> m_ActiveButtons = new List<EButtonType>();

	private PhysicalBlueprint m_CurrentDisplayedBlueprint;

	public PhysicalBlueprint m_BronzeBlueprint;
	public PhysicalBlueprint m_SilverBlueprint;
	public PhysicalBlueprint m_GoldBlueprint;
	public GameObject m_NotifIcon;
	public Animator m_XpBarAnimator;
	public GameObject m_VehicleToken;

	private const string OPEN_BP_ANIM = "TriggerOpen";
	private const string OPEN_IDLE_ANIM = "InstantOpen";
	private const string CLOSE_ANIM = "TriggerClose";

	public GameObject m_WaitToOpenBronzeFX;
	public GameObject m_WaitToOpenSilverFX;
	public GameObject m_WaitToOpenGoldFX;

	public GameObject m_TransitionToBronzeFX;
	public GameObject m_TransitionToSilverFX;
	public GameObject m_TransitionToGoldFX;

	private Coroutine m_ProgressBarCoroutine;

	private const string XP_PARAMETER_NAME = "State";
	private const int OPEN_XP_ANIM = 0;
	private const int OPEN_XP_IDLE_ANIM = 1;
	private const int CLOSE_XP_ANIM = 2;

	public Image m_KnightIcon;
	public NexProgressBar m_ProgressBar;
	public ImageIgloo m_ProgressBarMeterFX;
	public PageDotsDisplayer m_PageDisplayer;


	private int m_CurrentBlueprintIndex = -1;
	public Color[] m_BlueprintColors = new Color[5];

	private Dictionary<Blueprint, int> m_BlueprintPreviousProgression = new Dictionary<Blueprint, int>();

	public float m_BlueprintScreenFadeInDelay = 2;
	public float m_BlueprintScreenActionDelay = 1;
	public float m_BlueprintScreenFadeOutDelay = 2;
	public float m_FlashSFXDelay = 1.0f;
	public TextMeshProUGUI m_BlueprintLevel;
	public TextMeshProUGUI m_BlueprintQuantity;

	private AudioObject m_BlueprintOpenSFX;

	private bool m_TutoHandPopupShown = false;
	private float m_TutoHandTimer = 0.0f;
	private const float TUTO_HAND_TIMER = 5.0f;

	// Data
	private MissionData m_MissionData;
	private int m_LootEarned = 0;

	// Localization keys
	private const string LOC_REWARD = "Reward/Reward";
	private const string LOC_TOTAL = "ResultScreen/Total";

	private const string MERLOKTAG = "Merloc";

	private const string BLUEPRINTIMAGEPATH = "Screens/ResultScreen/Images/{0}/";
	private const string KNIGHT_PORTRAIT_NAME_FORMAT = "UiKnightPict{0}_Ui";

	// Animation
	public float m_PositionZAllButtons;
	public float m_PositionYAllButtons = 100.0f;
	public float m_WidthLeftMapButton = 680.0f;
	public float m_HeightAllButtons = 200.0f;
	private const int DISTANCE_BETWEEN_BUTTON = 380;
	private const string FADEOUT = "OnFadeOut";
	private const string REWARDMEMORYBITS = "OnRewardMemoryBits";

	// Sounds
	private const string SILVER_SCROLL_SFX = "Silver_VFX_SFX";
	private const string GOLD_SCROLL_SFX = "Gold_VFX_SFX";
	private const string BRONZE_SCROLL_OPEN = "Bronze_Scroll_SFX";
	private const string SILVER_SCROLL_OPEN = "Silver_Scroll_SFX";
	private const string GOLD_SCROLL_OPEN = "Gold_Scroll_SFX";
	private const string OUT_SFX = "Result Screen_OUT_SFX";
	private const string BOOP_SFX = "ResultScreen_Boop_SFX";
	private const string FLASH_SFX = "ResultScreen_Flash_SFX";
	private const string BUTTON_SFX = "Resultscreen_ButtonPress_SFX";
	private const string MENU_SCROLL_SFX = "MenuScroll_SFX";

	// Progress bar sprites
	protected const string PROGRESSBAR_GREEN_SPRITENAME = "UiMeterGreen_Ui";
	protected const string PROGRESSBAR_ORANGE_SPRITENAME = "UiMeterYellow_Ui";
	protected const string PROGRESSBAR_GREEN_LINE_SPRITENAME = "UiLineFxGreen_Ui";
	protected const string PROGRESSBAR_ORANGE_LINE_SPRITENAME = "UiLineFxOrange_Ui";

	private EKnightType m_KnightToSelectForUpgrade = EKnightType.None;

	private bool m_ButtonAlreadyClicked = false;

    public int PreviousBPCount { get; set; }
	public int CurrentBPCount { get; set; }
	public int CurrentBPTotalCount { get; set; }
	public string CurrentBPTexturePath { get; set; }
	public EKnightType CurrentBPKnightType { get; set; }
	public bool MustDisplayNotifIcon { get; set; }

	public override void InitInfos(object a_Infos) {
		object[] infos = (object[]) a_Infos;
		m_MissionData = infos[0] as MissionData;

		InputManager.Instance.RegisterBackButton(this.OnBackClicked);
	}

	private void Start() {
		Setup();

		AnalyticsManager.ScreenAnalytics.StartLogResultScreenEvent();

		if(LootManager.Instance.WonBlueprints.Count < 1) {
			DisplayButtons();
		}
		else {
			// We defer the opening of the first bp so the animation can be played
			UpdateBlueprintIndex(0, false);

			DisplayWaitingGlow();
		}
	}

	public void OnBackClicked() {
		BelmeZa.MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
	}

	protected void OnDestroy() {
		BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(this.OnBackClicked);

		base.OnDestroy();
	}

	private void DisplayWaitingGlow() {
		switch (LootManager.Instance.WonBlueprints[0].m_Rarity) {
			case ERarity.BRONZE: {
				m_WaitToOpenBronzeFX.SetActive(true);
				break;
			}

			case ERarity.SILVER: {
				m_WaitToOpenSilverFX.SetActive(true);
				break;
			}

			case ERarity.GOLD: {
				m_WaitToOpenGoldFX.SetActive(true);
				break;
			}
		}
	}

	private void OpenCurrentBlueprint(bool aInstantOpen) {
		if (m_ProgressBarCoroutine != null) {
			StopCoroutine(m_ProgressBarCoroutine);
		}
		
		m_ProgressBarCoroutine = StartCoroutine(UpdateProgressBarStatus(aInstantOpen));
		
		DisplayBluePrintType();

		if (aInstantOpen) {
			m_CurrentDisplayedBlueprint.m_Animator.SetTrigger(OPEN_IDLE_ANIM);
			
			m_XpBarAnimator.SetInteger(XP_PARAMETER_NAME, OPEN_XP_IDLE_ANIM);
		} else {
            PlayBPOPenSound();

			m_CurrentBPState = EBlueprintState.Opening;
			m_CurrentDisplayedBlueprint.m_Animator.SetTrigger(OPEN_BP_ANIM);

			m_XpBarAnimator.SetInteger(XP_PARAMETER_NAME, OPEN_XP_ANIM);

			if (m_CurrentBlueprintIndex == LootManager.Instance.WonBlueprints.Count - 1) {
				DisplayButtons();
			}
		}

		m_WaitToOpenBronzeFX.SetActive(false);
		m_WaitToOpenSilverFX.SetActive(false);
		m_WaitToOpenGoldFX.SetActive(false);
	}

    private void PlayBPOPenSound() {
        switch (LootManager.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity) {
            case ERarity.BRONZE: {
                if (m_BlueprintOpenSFX != null) {
                    m_BlueprintOpenSFX.Stop();
                }
                m_BlueprintOpenSFX = GameAudioManager.Instance.Play2DSound(BRONZE_SCROLL_OPEN);
                break;
            }

            case ERarity.SILVER: {
                if (m_BlueprintOpenSFX != null) {
                    m_BlueprintOpenSFX.Stop();
                }
                m_BlueprintOpenSFX = GameAudioManager.Instance.Play2DSound(SILVER_SCROLL_OPEN);
                break;
            }

            case ERarity.GOLD: {
                if (m_BlueprintOpenSFX != null) {
                    m_BlueprintOpenSFX.Stop();
                }
                m_BlueprintOpenSFX = GameAudioManager.Instance.Play2DSound(GOLD_SCROLL_OPEN);
                break;
            }
        }
    }

    private void PlayInstantOpenSFX() {
        switch (LootManager.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity) {
            case ERarity.SILVER: {
                if (m_BlueprintOpenSFX != null) {
                    m_BlueprintOpenSFX.Stop();
                }
                m_BlueprintOpenSFX = GameAudioManager.Instance.Play2DSound(SILVER_SCROLL_SFX);
                break;
            }

            case ERarity.GOLD: {
                if (m_BlueprintOpenSFX != null) {
                    m_BlueprintOpenSFX.Stop();
                }
                m_BlueprintOpenSFX = GameAudioManager.Instance.Play2DSound(GOLD_SCROLL_SFX);
                break;
            }
        }
    }

    public void OnBlueprintOpenAnimEvent() {
        m_CurrentBPState = EBlueprintState.Open;
    }

    public void OnBlueprintClosedAnimEvent() {
        // Play next bp animation
		UpdateBlueprintIndex((m_CurrentBlueprintIndex + 1) % LootManager.Instance.WonBlueprints.Count, true);

        PlayTransitionFX();
	}

    private void PlayTransitionFX() {
        m_TransitionToBronzeFX.SetActive(false);
        m_TransitionToSilverFX.SetActive(false);
        m_TransitionToGoldFX.SetActive(false);

        switch(LootManager.Instance.WonBlueprints[m_CurrentBlueprintIndex].m_Rarity) {
            case ERarity.BRONZE: {
                m_TransitionToBronzeFX.SetActive(true);
                break;
            }

            case ERarity.SILVER: {
                m_TransitionToSilverFX.SetActive(true);
                break;
            }

            case ERarity.GOLD: {
                m_TransitionToGoldFX.SetActive(true);
                break;
            }
        }
    }

    void Update() {
        UpdateTutoHand();
    }

    void UpdateTutoHand()
    {
        if (!m_TutoHandPopupShown && m_CurrentBPState == EBlueprintState.Closed && m_CurrentBlueprintIndex == 0)
        {
            m_TutoHandTimer += Time.deltaTime;
            if (m_TutoHandTimer > TUTO_HAND_TIMER)
            {
                m_TutoHandPopupShown = true;
                BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.TutorialSonarPopup);
            }
        }
    }

    public void OnClick(BaseEventData aData) {
        switch(m_CurrentBPState) {
            case EBlueprintState.Closed: {
                OpenCurrentBlueprint(false);
                break;
            }

            case EBlueprintState.Opening:
            case EBlueprintState.Open: {
                 m_CurrentBPState = EBlueprintState.Closing;
                 m_CurrentDisplayedBlueprint.m_Animator.SetTrigger(CLOSE_ANIM);
                 m_CurrentDisplayedBlueprint.m_FXOpen.SetActive(false);

                 m_XpBarAnimator.SetInteger(XP_PARAMETER_NAME, CLOSE_XP_ANIM);
                break;
            }
        }

        // hide tuto hand
        if(m_TutoHandPopupShown)
            BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.TutorialSonarPopup);
    }

    private void UpdateBlueprintIndex(int aID, bool aMustOpen, bool aInstantOpen = false) {
        if(m_CurrentBlueprintIndex == aID) {
            return;
        }

        if(aID >= LootManager.Instance.WonBlueprints.Count) {
            return;
        }
        
        m_CurrentBlueprintIndex = aID;

		// Unload old blueprint assets
		if( m_CurrentDisplayedBlueprint != null) {
			Resources.UnloadAsset(m_KnightIcon.sprite);
			Resources.UnloadAsset(m_CurrentDisplayedBlueprint.m_BlueprintParticle.GetComponent<Renderer>().material.GetTexture("_MainTex"));
			m_CurrentDisplayedBlueprint.m_BlueprintGO.SetActive(false);
		}

		// Set new bp infos
		Blueprint wonBlueprint = LootManager.Instance.WonBlueprints[aID];
		m_CurrentDisplayedBlueprint = GetBluePrintObjByColor(wonBlueprint.m_Rarity);
        CurrentBPKnightType = wonBlueprint.m_Knight;
		CurrentBPTexturePath = wonBlueprint.UITexturePath;

        // Display new blueprint
        m_CurrentDisplayedBlueprint.m_BlueprintGO.SetActive(true);

		EKnightType portraitKnightType = MechUtil.GetKnightTypeByMechType(wonBlueprint.m_Knight);
		m_KnightIcon.sprite = Resources.Load<Sprite>("Combat/UI/Portraits/" + AssetBundleManager.Instance.CurrentRetinaValue + "/" + KNIGHT_PORTRAIT_NAME_FORMAT.Replace("{0}", portraitKnightType.ToString()));

		m_CurrentDisplayedBlueprint.m_MeshRenderer.materials[0].color = m_BlueprintColors[(int)portraitKnightType];
		m_NotifIcon.SetActive(false);

		m_BlueprintLevel.gameObject.SetActive(wonBlueprint.m_BlueprintType != EBlueprintType.Vehicle);
		m_VehicleToken.SetActive(wonBlueprint.m_BlueprintType == EBlueprintType.Vehicle);

		int currentBpCount;
		int bpTotalCount = 0;
        
		if (wonBlueprint.m_BlueprintType == EBlueprintType.Vehicle) {
			VehicleBlueprint b = wonBlueprint as VehicleBlueprint;
			
			VehiculeProgression vehiculeProgression = ProgressionManager.Instance.GarageProgression.GetVehiculeProgressionByKnight(wonBlueprint.m_Knight);
			
            currentBpCount = InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(wonBlueprint.m_Knight, b.m_VehiclePartType);
            bpTotalCount = b.m_MaxStackSize;
            MustDisplayNotifIcon = currentBpCount == bpTotalCount;
		} else {
			EquipmentBlueprint c = wonBlueprint as EquipmentBlueprint;
			KnightEquipmentProgression knightEqProgressionTmp = ProgressionManager.Instance.EquipmentProgression.GetKnightProgression(wonBlueprint.m_Knight);
			KnightEquipmentProgressionData knightEqProgressionPartTmp = knightEqProgressionTmp.ProgressionByEquipmentSlot[(int)c.m_SlotType];
			
            m_BlueprintLevel.text = knightEqProgressionPartTmp.Level.ToString();
            currentBpCount = InventoryManager.Instance.GetBlueprintCountForKnightEquipmentSlot(wonBlueprint.m_Knight, c.m_SlotType);
            bpTotalCount = knightEqProgressionPartTmp.NextLevelBlueprintCost;		   
            MustDisplayNotifIcon = ProgressionManager.Instance.EquipmentProgression.CanUpdateEquipment(c.m_SlotType, wonBlueprint.m_Knight);
        }

		if (aInstantOpen) {
			m_PageDisplayer.SetPageCount(aID, LootManager.Instance.WonBlueprints.Count - 1);
			PreviousBPCount = currentBpCount - 1;
			CurrentBPCount = currentBpCount;
		} else {
			PreviousBPCount = m_BlueprintPreviousProgression[wonBlueprint];
			CurrentBPCount = PreviousBPCount + 1;

			m_BlueprintPreviousProgression[wonBlueprint] = CurrentBPCount;
			
            // The NotifIcon should be displayed only when we obtain the respective blueprint badge (check CurrentBPCount == CurrentBPTotalCount).
            if (CurrentBPCount < bpTotalCount) {
			    MustDisplayNotifIcon = false;
            }
		}

		CurrentBPTotalCount = bpTotalCount;

        m_BlueprintQuantity.text = PreviousBPCount + "/" + bpTotalCount;
        if (aMustOpen) {
            OpenCurrentBlueprint(aInstantOpen);
        }
        else {
            m_CurrentBPState = EBlueprintState.Closed;
            m_CurrentDisplayedBlueprint.m_FXOpen.SetActive(false);
        }
    }

    IEnumerator UpdateProgressBarStatus(bool aIsInstant) {
        float aProgress = Math.Min(1, CurrentBPCount / (float)CurrentBPTotalCount);
        float aPreviousProgress = Math.Min(1, PreviousBPCount / (float)CurrentBPTotalCount);

		SetProgressBarColor(aPreviousProgress);
		
        if(aIsInstant) {
            m_BlueprintQuantity.text = CurrentBPCount + "/" + CurrentBPTotalCount;

            yield return StartCoroutine(m_ProgressBar.SetProgressBar(aProgress, EProgressAnim.NoAnim));
            
            m_NotifIcon.SetActive(MustDisplayNotifIcon);
        } else {
            yield return StartCoroutine(m_ProgressBar.SetProgressBar(aPreviousProgress, EProgressAnim.NoAnim));
            
            yield return new WaitForSeconds(0.4f);
            StartCoroutine(m_ProgressBar.SetProgressBar(aProgress, EProgressAnim.SameTime));
            
            yield return new WaitForSeconds(0.4f);
            m_BlueprintQuantity.text = CurrentBPCount + "/" + CurrentBPTotalCount;
            m_NotifIcon.SetActive(MustDisplayNotifIcon);

            if(CurrentBPCount == CurrentBPTotalCount) {
                m_XpBarAnimator.SetTrigger("FlashBarCompleted");
            }
        }

	        SetProgressBarColor(aProgress);
    }

    private void SetProgressBarColor(float aFillAmount) {
        if(aFillAmount >= 1) {
			m_ProgressBar.MeterFrontground.ChangeSprite(PROGRESSBAR_GREEN_SPRITENAME);
			m_ProgressBarMeterFX.ChangeSprite(PROGRESSBAR_GREEN_LINE_SPRITENAME);
		} else {
			m_ProgressBar.MeterFrontground.ChangeSprite(PROGRESSBAR_ORANGE_SPRITENAME);
			m_ProgressBarMeterFX.ChangeSprite(PROGRESSBAR_ORANGE_LINE_SPRITENAME);
		}
    }

    private void DisplayBluePrintType() {
		m_CurrentDisplayedBlueprint.m_FXOpen.SetActive(true);

        Texture2D tex = Resources.Load<Texture2D>(CurrentBPTexturePath);
        m_CurrentDisplayedBlueprint.m_BlueprintParticle.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);

        m_CurrentDisplayedBlueprint.m_BigGlowParticle.GetComponent<Renderer>().material.color = EKnightMap.GetKnightData(CurrentBPKnightType).m_Color;
    }

    private PhysicalBlueprint GetBluePrintObjByColor(ERarity aRarity) {
        PhysicalBlueprint ret = null;

        switch (aRarity) {
            case ERarity.BRONZE: {
                ret = m_BronzeBlueprint;
                break;
            }
            case ERarity.SILVER: {
                ret = m_SilverBlueprint;
                break;
            }
            case ERarity.GOLD: {
                ret = m_GoldBlueprint;
                break;
            }
        }
        return ret;
    }

    //Button events
    public void OnWorldMapButtonClick() {
        ClickToScene(EScene.WorldMap);
    }

    public void OnKnightUpgradeButtonClick() {
        ProgressionManager.Instance.m_SelectedKnightType = m_KnightToSelectForUpgrade;
        ClickToScene(EScene.KnightUpgradeRoom);   
    }

    public void OnMechUpgradeButtonClick() {
        ProgressionManager.Instance.m_SelectedKnightType = m_KnightToSelectForUpgrade;
        ClickToScene(EScene.MechUpgradeRoom);  
    }

    public void OnGarageButtonClick() {
        ClickToScene(EScene.Garage);
    }
        
    private void ClickToScene(EScene aScene) {
        if(!m_ButtonAlreadyClicked) {            
            m_ButtonAlreadyClicked = true;
            BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(BUTTON_SFX);
            StartCoroutine(FadeOutAndLoadNextScene(aScene));
        }
    }

    public void OnNextBluePrintButtonClick() {
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(MENU_SCROLL_SFX);
        UpdateBlueprintIndex((m_CurrentBlueprintIndex + 1) % LootManager.Instance.WonBlueprints.Count, true, true);
        PlayInstantOpenSFX();
    }

    public void OnPreviousBluePrintButtonClick() {
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(MENU_SCROLL_SFX);
		UpdateBlueprintIndex((m_CurrentBlueprintIndex - 1 == -1) ? LootManager.Instance.WonBlueprints.Count-1 : m_CurrentBlueprintIndex - 1, true, true);
        PlayInstantOpenSFX();
    }

    public void OnSkipButtonClick() {
        if(m_CurrentBPState == EBlueprintState.Closed || (m_CurrentBPState == EBlueprintState.Opening)) {
            OpenCurrentBlueprint(true);
        }

        DisplayButtons();
    }

    IEnumerator FadeOutAndLoadNextScene(EScene aSceneToLoad) {
        AnalyticsManager.ScreenAnalytics.EndLogResultScreenEvent(aSceneToLoad.ToString());

        FadeOutBlueprintScreen();

        yield return new WaitForSeconds(m_BlueprintScreenFadeOutDelay);
        ResultScreenManager.Instance.OnResultScreenBlueprintDone(aSceneToLoad);

		// No need to hide button here we dont want them to be displayed when popup income is shown
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }

    private void FadeOutBlueprintScreen() {
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(OUT_SFX);
        m_BlueprintResultScreenAnimator.SetTrigger(FADEOUT);
        m_ButtonParent.SetActive(false);
        m_WorldMapButton.SetActive(false);
        m_KnightUpgradeButton.SetActive(false);
        m_MechUpgradeButton.SetActive(false);
        m_GarageButton.SetActive(false);
    }

    private void DisplayButtons() {
        m_CurrentBPState = EBlueprintState.Finished;

        m_WorldMapButton.SetActive(true);
        if (OnboardingManager.Instance.CurrentOnboardingStep > EOnboardingStep.PopupMechUpgrade) {
            m_KnightUpgradeButton.SetActive(m_ActiveButtons.Contains(EButtonType.ButtonKnightUpgrade));
            m_MechUpgradeButton.SetActive(m_ActiveButtons.Contains(EButtonType.ButtonMechUpgrade));
            m_GarageButton.SetActive(m_ActiveButtons.Contains(EButtonType.ButtonGarage));
        }
        
        m_ButtonParent.SetActive(true);


		m_NextBPButton.SetActive(LootManager.Instance.WonBlueprints.Count > 1);
		m_PrevBPButton.SetActive(LootManager.Instance.WonBlueprints.Count > 1);

        m_GlobalTouchBlocker.raycastTarget = false;
        m_SkipButton.SetActive(false);

        m_PageDisplayer.gameObject.SetActive(true);
		m_PageDisplayer.SetPageCount(m_CurrentBlueprintIndex, LootManager.Instance.WonBlueprints.Count - 1);

        // hide tuto hand
        if(m_TutoHandPopupShown)
            BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.TutorialSonarPopup);

        StartCoroutine(KillExplosionFXsOnBluePrints());
    }

    private IEnumerator KillExplosionFXsOnBluePrints() {
        yield return new WaitForSeconds(0.3f);

        StopBlueprintExplosionFX(m_BronzeBlueprint);
        StopBlueprintExplosionFX(m_SilverBlueprint);
        StopBlueprintExplosionFX(m_GoldBlueprint);
    }

    private void StopBlueprintExplosionFX(PhysicalBlueprint aBlueprint) {
		ParticleSystem.EmissionModule aEmission = aBlueprint.m_PixelsParticle.emission;
		aEmission.enabled = false;
        ParticleSystem.MainModule aMain = aBlueprint.m_BlueprintParticle.main;
		aMain.startDelay = 0f;
		aBlueprint.m_ExplosionParticle.SetActive(false);
    }

    private void Setup() {
        SetupMerlok();
        SetupLevelLabels();
        SetupRewards();
        SetupButtons();
        SetupGameObjects();  
    }

    private void SetupGameObjects() {
        m_ButtonParent.SetActive(false);
        m_WorldMapButton.SetActive(false);
		m_KnightUpgradeButton.SetActive(false);
		m_GarageButton.SetActive(false);
		m_MechUpgradeButton.SetActive(false);
    }

    private void SetupMerlok() {
        GameObject merlok = GameObject.FindWithTag(MERLOKTAG);
        if(merlok != null) {
            merlok.SetActive(false);
        }
    }

    private void SetupRewards() {
		m_LootEarned = CombatManager.Instance.EarnedMemoryBits;

		if (CombatManager.Instance.GauntletDoubleReward)
			m_LootEarned *= 2;

		LootManager.Instance.AddMemoryBitsToWallet(m_LootEarned, EEconomyEventLocation.LootInsideBattle);

        for (int i = 0; i < LootManager.Instance.WonBlueprints.Count; i++) {
            Blueprint blueprint = LootManager.Instance.WonBlueprints[i];

            if (!m_BlueprintPreviousProgression.ContainsKey(blueprint)) {
                int currentBpCount = 0;
                if (blueprint.m_BlueprintType == EBlueprintType.Vehicle) {
                    VehicleBlueprint vehicleBlueprint = blueprint as VehicleBlueprint;
					currentBpCount = InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(blueprint.m_Knight, vehicleBlueprint.m_VehiclePartType);
                }
                else {
                    EquipmentBlueprint equipmentBlueprint = blueprint as EquipmentBlueprint;
					currentBpCount = InventoryManager.Instance.GetBlueprintCountForKnightEquipmentSlot(blueprint.m_Knight, equipmentBlueprint.m_SlotType);
                }

                m_BlueprintPreviousProgression.Add(LootManager.Instance.WonBlueprints[i], currentBpCount);
            }
            
            LootManager.Instance.AddBlueprintToInventory(LootManager.Instance.WonBlueprints[i], EEconomyEventLocation.EndBattleMissionLootTable);
        }

		SaveManager.Instance.SaveGameData();
    }

    private void SetupLevelLabels() {
        m_RewardLabel.text = LocalizationManager.GetTermTranslation(LOC_REWARD);
        m_TotalLabel.text = LocalizationManager.GetTermTranslation(LOC_TOTAL);
    }

    private void SetupButtons() {
        bool knightUpgradeToDisplay = false;
        ProgressionManager.Instance.m_SelectedKnightType = EKnightType.None;
		m_KnightToSelectForUpgrade = EKnightType.None;

		if (m_MissionData.m_OverrideEndLevelNextScene != EScene.NONE) {
			m_ActiveButtons.Add(EButtonType.ButtonMap);

			SetupButtonsSizePosition();
			return;
		}

		bool mechUpgradeToDisplay = false;
		bool garageUpgradeToDisplay = false;

		// Comparaison - Equipment
		EBlueprintEquipmentSlotType[] equipTypes = (EBlueprintEquipmentSlotType[])Enum.GetValues(typeof(EBlueprintEquipmentSlotType));
		KnightEquipmentProgressionManager equipManager = ProgressionManager.Instance.EquipmentProgression;
		
		// Comparaison - Vehicle
		bool vehicleComparaisonDone = false;
		EBlueprintVehiclePartType[] vehicleTypes = (EBlueprintVehiclePartType[])Enum.GetValues(typeof(EBlueprintVehiclePartType));

		foreach (EKnightType knight in ProgressionManager.Instance.GetUnlockedKnightList()) {

			if (knight == EKnightType.None || knight == EKnightType.Count)
				continue;

			// Knight comparaison
			if (!knightUpgradeToDisplay) {
				bool canDisplayKnightUpgradeButton = !MechUtil.IsMechMission(m_MissionData) || (m_MissionData.m_KnightSpecificBattle != EKnightType.None);

				for (int i = 0; i < 4; ++i) {
					EBlueprintEquipmentSlotType equipType = equipTypes[i];
					KnightEquipmentProgressionData eqProgressionPartTmpKnight = equipManager.GetEquipmentSlotProgressionForKnight(equipType, knight);
					if (eqProgressionPartTmpKnight != null && equipManager.CanUpdateEquipment(equipType, knight) && OnboardingManager.Instance.IsKnightUpgradeUnlocked && canDisplayKnightUpgradeButton) {
						
						if (!knightUpgradeToDisplay) {
							knightUpgradeToDisplay = true;
							m_KnightToSelectForUpgrade = knight;
						}
						
						m_ActiveButtons.Add(EButtonType.ButtonKnightUpgrade);
						
						knightUpgradeToDisplay = true;
						break;
					}
				}	
			}
			
			// Vehicle comparaison
			if (!vehicleComparaisonDone) {
				foreach (EBlueprintVehiclePartType vehicleType in vehicleTypes) {
					int currentBpCount = InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(knight, vehicleType);
					VehiculeData mechData = VehiculeManager.Instance.GetVehiculeDataByKnightType(knight);
					
					for (int j = 0; j < mechData.m_VehiculePart.Count; ++j) {
						VehicleBlueprint b = mechData.m_VehiculePart[0].BlueprintRef.target as VehicleBlueprint;
						
						if (currentBpCount >= b.m_MaxStackSize) {
							m_ActiveButtons.Add(EButtonType.ButtonGarage);
							vehicleComparaisonDone = true;
							break;
						}
					}

					if (vehicleComparaisonDone)
						break;
				}
			}
		}

        foreach (EKnightType knight in ProgressionManager.Instance.GetUnlockedMechList()) {

            if (knight == EKnightType.None || knight == EKnightType.Count)
                continue;

			// Mech comparaison
			if (!mechUpgradeToDisplay && OnboardingManager.Instance.IsMechUpgradeActive) {
				bool canDisplayMechUpgradeButton = MechUtil.IsMechMission(m_MissionData) || (m_MissionData.m_KnightSpecificBattle != EKnightType.None);
				for (int i = 0; i < 4; ++i) {
					EBlueprintEquipmentSlotType equipType = equipTypes[i];
					KnightEquipmentProgressionData eqProgressionPartTmpMech = equipManager.GetEquipmentSlotProgressionForKnight(equipType, knight);
					if (eqProgressionPartTmpMech != null && equipManager.CanUpdateEquipment(equipType, knight) && canDisplayMechUpgradeButton) {
						
						if (!knightUpgradeToDisplay) {
							knightUpgradeToDisplay = true;
							m_KnightToSelectForUpgrade = knight;
						}

						m_ActiveButtons.Add(EButtonType.ButtonMechUpgrade);
						mechUpgradeToDisplay = true;
						break;
					}
				}
			}
        }

		m_ActiveButtons.Add(EButtonType.ButtonMap);

        SetupButtonsSizePosition();
    }

    private void SetupButtonsSizePosition() {
        SetupSize();
        SetupPostion();
    }

    private void SetupSize() {
        if(m_ActiveButtons.Count == 1) {
            Vector2 left = new Vector2();
            left.x = m_WidthLeftMapButton;
            left.y = m_HeightAllButtons;

            RectTransform r = m_WorldMapButton.GetComponent<RectTransform>();
            r.sizeDelta = left;
        }
    }

    private void SetupPostion() {
        // First button
        Vector3 movedButtonPosition = new Vector3();
        movedButtonPosition.x = -((m_ActiveButtons.Count - 1)*(DISTANCE_BETWEEN_BUTTON/2));
        movedButtonPosition.y = m_PositionYAllButtons;
        movedButtonPosition.z = m_PositionZAllButtons;

        RectTransform worldMap = m_WorldMapButton.GetComponent<RectTransform>();
        RectTransform knight = m_KnightUpgradeButton.GetComponent<RectTransform>();
        RectTransform mech = m_MechUpgradeButton.GetComponent<RectTransform>();
        RectTransform garage = m_GarageButton.GetComponent<RectTransform>();

        for(int i = 0; i < m_ActiveButtons.Count; i++) {
            switch(m_ActiveButtons[i]) {
                case EButtonType.ButtonGarage: {
                    garage.anchoredPosition = movedButtonPosition;
                break;
                }

                case EButtonType.ButtonKnightUpgrade: {
					knight.anchoredPosition = movedButtonPosition;
                break;
                }

                case EButtonType.ButtonMechUpgrade: {
					mech.anchoredPosition = movedButtonPosition;
                break;
                }

                case EButtonType.ButtonMap: {
					worldMap.anchoredPosition = movedButtonPosition;
                break;
                }
            }

            movedButtonPosition.x += DISTANCE_BETWEEN_BUTTON;
        }
    }
}
