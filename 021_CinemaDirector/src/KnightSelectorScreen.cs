/*
 * Runs the pre-fight knight picker. Start reads the current challenge to set how many picks are
 * allowed and fills mSelectedKnight with that many None placeholders. It also maps each slot by
 * knight type, dims locked slots and loads every knight's voice soundbank; IsInitialized turns
 * true once all the banks are loaded. InitKnightSelector does more than register the back button
 * only after Start has filled the selection; it then sets the title, applies any forced picks and
 * starts the unlock reveal. Slot clicks go through OnKnightSelected, which fills or clears
 * entries; the fight button shows only when no None entry remains. OnFightClicked turns the picks
 * into the party, and OnDestroy unloads the soundbanks and atlas textures.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using I2.Loc;
using TMPro;


public class KnightSelectorScreen : UIScreen
{
	/// <summary>
	/// Each event starts with an empty delegate, so it can be raised without a null check even when
	/// nobody has subscribed.
	/// </summary>
	public event System.Action OnSelectionFinished = delegate { };
	public event System.Action<EKnightType> OnKnightClicked = delegate { };
	public event System.Action OnBackRequested = delegate { };
	public event System.Action<bool, KnightSelectorScreen> OnForbiddenMissionExit = delegate { };

	public TextMeshProUGUI m_Title;
	public List<KnightSelectorSlot> KnightSlot;
	public TextMeshProUGUI LevelText;
	public TextMeshProUGUI LevelNumText;
	public GameObject FightButton;
	public LocalizationID m_lvlLoc;
	public ButtonIgloo m_BackButton;
	public ImageIgloo m_AtlasRef;
	public ImageIgloo m_AtlasRefHitFx;
	public Color LockedColor;
	public Color m_UnlockedColor;
	public GraphicRaycaster m_GraphicRaycaster;
	public ESFX m_SelectedSFX;
	public ESFX m_UnselectedSFX;

	/// <summary>
	/// One entry per pick, with None marking an empty pick. Start sizes it to m_MaxKnightSelected,
	/// but InitTitle replaces it with a single-entry list for a mech mission that is not forced.
	/// </summary>
	private List<EKnightType> mSelectedKnight;
    /// <summary>
    /// Built in Start from KnightSlot. Dictionary.Add throws if two slots share a KnightType, and
    /// forced picks look up their slot here by knight type.
    /// </summary>
    private Dictionary<EKnightType, KnightSelectorSlot> mKnightSlotByKnightType;
    private bool mIsMechMission = false;

	const string KNIGHT_NAME_LOC_ID = "Cutscene/Character/";

	const string ONE_KNIGHT_TITLE = "KnightSelector/TitleOneKnight";
	const string TWO_KNIGHT_TITLE = "KnightSelector/Title";

	const string ONE_KNIGHT_FORCED = "KnightSelector/TitleOneKnightForced";
	const string TWO_KNIGHT_FORCED = "KnightSelector/TitleTwoKnightsForced";

	const float NAME_COLOR_UNSELECTED = 0.5019608f; //128 / 255
	const int MAX_KNIGHT_SELECTED = 2;

	/// <summary>
	/// Stays 0 until InitChallenge runs in Start, so Start's placeholder loop depends on that call
	/// coming first.
	/// </summary>
	int m_MaxKnightSelected = 0;

	ChallengeData m_CurrentChallenge = null;

    /// <summary>
    /// Set only in one-pick mode, so the next click on a different knight can clear this slot's
    /// highlight before taking index 0.
    /// </summary>
    KnightSelectorSlot m_SingleKnightSelection;

    /// <summary>
    /// Set only at the end of LoadKnightSoundbank. OnBackClicked does nothing while it is false.
    /// </summary>
    bool mIsInitialized = false;

	/// <summary>
	/// A null aInfos or an empty array leaves mIsMechMission unchanged. Any other value must be an
	/// object array whose first element is a boolean, or the casts throw.
	/// </summary>
	public override void InitInfos(object aInfos)
	{
		base.InitInfos(aInfos);

		object[] KnightSelectInfo = (object[]) aInfos;

		if (KnightSelectInfo != null && KnightSelectInfo.Length > 0)
		{
			mIsMechMission = (bool)KnightSelectInfo[0];
		}
	}

	/// <summary>
	/// Set by InitChallenge for SINGLE_FORCED and TEAM_FORCED. While it is true, InitTitle keeps
	/// the full selection list and ChallengeUpdate makes the picks itself.
	/// </summary>
	bool m_IsForced = false;

	// Use this for initialization
	void Start()
	{
		mSelectedKnight = new List<EKnightType>();
		// InitChallenge must run before the loop because it sets m_MaxKnightSelected. For example,
		// SINGLE_FREE gives [None] and having no challenge gives [None, None].
		InitChallenge();

		for (int i = 0; i < m_MaxKnightSelected; i++)
		{
			mSelectedKnight.Add(EKnightType.None);
		}

		LevelText.text = m_lvlLoc.Text;
		LevelNumText.text = MonoSingleton<ProgressionManager>.Instance.TeamLevel.ToString();

		mKnightSlotByKnightType = new Dictionary<EKnightType, KnightSelectorSlot>();

		// disable knight if not unlocked
		foreach (KnightSelectorSlot lKnightSlot in KnightSlot)
		{
			mKnightSlotByKnightType.Add(lKnightSlot.KnightType, lKnightSlot);
			// Every slot click goes to OnKnightSelected until ChallengeUpdate or OnDestroy
			// detaches the handler.
			lKnightSlot.KnightClicked += OnKnightSelected;

			lKnightSlot.KnightName.text = EKnightMap.GetKnightData(lKnightSlot.KnightType).LocalizedFirstName;

			// In mech missions the unlock check uses the mech variant of the slot's knight. A slot
			// can therefore be usable for knights but locked for mechs.
			var lKnightPlayerType = mIsMechMission ? MechUtil.GetMechTypeByKnightType(lKnightSlot.KnightType) : lKnightSlot.KnightType;
			// A slot is also dimmed when its knight is unlocked but its onboarding unlock step is
			// not done. PlayNewUnlockedKnight later reveals exactly those slots.
			if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(lKnightPlayerType) || !IsSingleOnboardingKnightUnlockComplete(lKnightPlayerType))
			{
				lKnightSlot.GetComponent<ButtonIgloo>().interactable = false;
				lKnightSlot.KnightName.color = new Color(lKnightSlot.KnightName.color.r, lKnightSlot.KnightName.color.g, lKnightSlot.KnightName.color.b, 0.5f);
				lKnightSlot.SlotImage.color = LockedColor;
				// The name is blanked here and only restored by the unlock reveal.
				lKnightSlot.KnightName.text = string.Empty;

				// The incentive object is shown only on a locked slot whose player type is
				// AxlMech.
				if (lKnightPlayerType == EKnightType.AxlMech && lKnightSlot.m_LegoIdIncentive != null)
				{
					lKnightSlot.m_LegoIdIncentive.SetActive(true);
				}
			}
		}

		FightButton.SetActive(false);

		// IsInitialized becomes true only when this coroutine has loaded every bank.
		StartCoroutine(LoadKnightSoundbank());
	}

	public void InitKnightSelector(bool aIsMech)
	{
		// This runs before the early return, so the back handler is registered even if Start has
		// not filled the selection yet.
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackClicked);

		if (mSelectedKnight == null || mSelectedKnight.Count < 1)
		{
			return;
		}

		// This reflects the selection as it is now; ChallengeUpdate and InitTitle may change it
		// further down.
		if (mSelectedKnight.Contains(EKnightType.None) == false)
		{
			FightButton.SetActive(true);
		}
		else
		{
			FightButton.SetActive(false);
		}

		// This overrides the value from InitInfos. InitTitle and PlayNewUnlockedKnight both read
		// it.
		mIsMechMission = aIsMech;

		InitTitle();

		ChallengeUpdate();

		StartCoroutine(PlayNewUnlockedKnight());
	}

	void InitTitle()
	{
		// A non-forced mech mission resets the selection to a single empty pick, whatever
		// m_MaxKnightSelected is, so only one mech can be chosen.
		if ((mIsMechMission == true) && (m_IsForced == false))
		{
			mSelectedKnight = new List<EKnightType>();
			mSelectedKnight.Add(EKnightType.None);

			m_Title.text = LocalizationManager.GetTermTranslation("2017/MechSelection/Title");
		}
		else
		{
			switch (m_MaxKnightSelected)
			{
				case 1:
					// SINGLE_FREE uses the generic title. Otherwise this is a one-entry forced
					// challenge, and the forced knight's name is inserted through the term
					// KNIGHT_NAME_LOC_ID plus its type name; an entry that converts to Axl reads
					// Cutscene/Character/Axl.
					m_Title.text = (MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId == EChallenge.SINGLE_FREE) ? LocalizationManager.GetTermTranslation(ONE_KNIGHT_TITLE) :
                        String.Format(LocalizationManager.GetTermTranslation(ONE_KNIGHT_FORCED), LocalizationManager.GetTermTranslation(KNIGHT_NAME_LOC_ID + MechUtil.GetKnightTypeByMechType(m_CurrentChallenge.m_KnightList[0]).ToString()));
				break;

				case 2:
					// With no challenge or a free team challenge, the plain two-knight title is
					// used. TEAM_FORCED fills in both forced knights' names.
					if (MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId == EChallenge.TEAM_FORCED)
					{
						m_Title.text = String.Format(LocalizationManager.GetTermTranslation(TWO_KNIGHT_FORCED),
									LocalizationManager.GetTermTranslation(KNIGHT_NAME_LOC_ID + MechUtil.GetKnightTypeByMechType(m_CurrentChallenge.m_KnightList[0]).ToString()),
									LocalizationManager.GetTermTranslation(KNIGHT_NAME_LOC_ID + MechUtil.GetKnightTypeByMechType(m_CurrentChallenge.m_KnightList[1]).ToString())
									);
					}
					else
					{
						m_Title.text = LocalizationManager.GetTermTranslation(TWO_KNIGHT_TITLE);
					}
				break;

				// Any other pick count leaves the title text unchanged.
				default:
				break;
			}
		}
	}

	/// <summary>
	/// After a one-second wait, slots are revealed one after another. A slot qualifies when its
	/// player type is unlocked but its onboarding step is still open. Each reveal plays the flash
	/// FX and sound, restores the slot 0.5 s later, and stops the FX after another 0.5 s. It then
	/// completes the step, so the next Start no longer dims that slot.
	/// </summary>
	IEnumerator PlayNewUnlockedKnight()
	{
		yield return new WaitForSeconds(1.0f);

		for (int i = 0; i < KnightSlot.Count; ++i)
		{
			KnightSelectorSlot lKnightSlot = KnightSlot[i];
			EKnightType lPlayerType = mIsMechMission ? MechUtil.GetMechTypeByKnightType(lKnightSlot.KnightType) : lKnightSlot.KnightType;
			if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(lPlayerType) && !IsSingleOnboardingKnightUnlockComplete(lPlayerType))
			{
				// A new PlayingFX component is added to the FX object for every reveal; its Stop
				// ends the effect further down.
				PlayingFX lPlayingFX = lKnightSlot.m_UnlockFX.AddComponent<PlayingFX>();
				lKnightSlot.m_UnlockFX.SetActive(true);
				
				MonoSingleton<GameAudioManager>.Instance.Play2DSound("CharacterFlash_SFX");
				
				yield return new WaitForSeconds(0.5f);
				
				lKnightSlot.GetComponent<ButtonIgloo>().interactable = true;
				lKnightSlot.KnightName.color = new Color(lKnightSlot.KnightName.color.r, lKnightSlot.KnightName.color.g, lKnightSlot.KnightName.color.b, 1);
				lKnightSlot.KnightName.text = EKnightMap.GetKnightData(lKnightSlot.KnightType).LocalizedFirstName;
				lKnightSlot.SlotImage.color = m_UnlockedColor;
				if (lKnightSlot.m_LegoIdIncentive != null)
				{
					lKnightSlot.m_LegoIdIncentive.SetActive(false);
				}
				
				yield return new WaitForSeconds(0.5f);
				
				lPlayingFX.Stop();
				
				// complete * Single player only * single onboarding step related to the entrance levels
				CompleteSingleOnboardingStep(lPlayerType);
			}
		}
	}

	/// <summary>
	/// Clay and ClayMech have no onboarding step, so nothing is recorded for them.
	/// </summary>
	void CompleteSingleOnboardingStep(EKnightType aKnightType)
	{
		if (aKnightType == EKnightType.Clay || aKnightType == EKnightType.ClayMech)
		{
			//return early, does not count for onboarding
			return;
		}
		var lNewOnboarding = GetOnboardingStepFromKnight(aKnightType);
		MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(lNewOnboarding, true);
	}

	// for backward compatibility with onboarding step from EKnightType
	bool IsSingleOnboardingKnightUnlockComplete(EKnightType aKnightType)
	{
		//free knights, never count for onboarding
		if (aKnightType == EKnightType.Clay ||
			aKnightType == EKnightType.ClayMech ||
			aKnightType == EKnightType.Macy ||
			aKnightType == EKnightType.Aaron  ||
			aKnightType == EKnightType.None   ||
			aKnightType == EKnightType.Lance)
		{
			return true;
		}
		var lNewOnboarding = GetOnboardingStepFromKnight(aKnightType);
		return MonoSingleton<OnboardingManager>.Instance.IsSingleOnboardingStepCompleted(lNewOnboarding);
	}

	/// <summary>
	/// Types without a case, such as Clay or None, fall back to UnlockAaron. The callers above
	/// filter those types out first.
	/// </summary>
	ESingleOnboardingStep GetOnboardingStepFromKnight(EKnightType aKnightType)
	{
		switch (aKnightType)
		{
			case EKnightType.Aaron:
				return ESingleOnboardingStep.UnlockAaron;
			case EKnightType.Axl:
				return ESingleOnboardingStep.UnlockAxl;
			case EKnightType.Lance:
				return ESingleOnboardingStep.UnlockLance;
			case EKnightType.Macy:
				return ESingleOnboardingStep.UnlockMacy;
			case EKnightType.AaronMech:
				return ESingleOnboardingStep.UnlockAaronMech;
			case EKnightType.AxlMech:
				return ESingleOnboardingStep.UnlockAxlMech;
			case EKnightType.LanceMech:
				return ESingleOnboardingStep.UnlockLanceMech;
			case EKnightType.MacyMech:
				return ESingleOnboardingStep.UnlockMacyMech;
			default:
				return ESingleOnboardingStep.UnlockAaron;
		}
	}

	/// <summary>
	/// Works out the pick count from the current challenge. A forced challenge uses its list
	/// length, for example 2 entries for TEAM_FORCED. SINGLE_FREE gives 1, any other challenge
	/// gives 2, and no challenge gives 2.
	/// </summary>
	void InitChallenge()
	{
		m_IsForced = false;
		m_CurrentChallenge = MonoSingleton<ChallengeManager>.Instance.CurrentChallenge;

		if (m_CurrentChallenge != null)
		{
			if ((m_CurrentChallenge.m_Id == EChallenge.SINGLE_FORCED) || (m_CurrentChallenge.m_Id == EChallenge.TEAM_FORCED))
			{
				m_IsForced = true;
				m_MaxKnightSelected = m_CurrentChallenge.m_KnightList.Length;
			}
			else
			{
				m_MaxKnightSelected = (m_CurrentChallenge.m_Id == EChallenge.SINGLE_FREE) ? 1 : 2;
			}
		}
		else
		{
			m_MaxKnightSelected = 2;
		}
	}

	/// <summary>
	/// Each forced entry is converted to a knight type and clicked through its slot, which runs
	/// OnKnightSelected while the handler is still attached. The screen's OnKnightClicked event is
	/// then raised for that type. A forced type with no matching slot makes the dictionary lookup
	/// throw.
	/// </summary>
	void ChallengeUpdate()
	{
		if (m_IsForced == true)
		{

			for (int i = 0 ; i < m_MaxKnightSelected ; i++)
			{
				mKnightSlotByKnightType[MechUtil.GetKnightTypeByMechType(m_CurrentChallenge.m_KnightList[i])].OnKnightClicked();
				OnKnightClicked(mKnightSlotByKnightType[MechUtil.GetKnightTypeByMechType(m_CurrentChallenge.m_KnightList[i])].KnightType);
			}

			// Detaching the handlers locks the forced picks so the player cannot change them, and
			// the fight button is enabled directly.
			foreach (KnightSelectorSlot lKnightSlot in KnightSlot)
			{
				lKnightSlot.KnightClicked -= OnKnightSelected;
			}

			FightButton.SetActive(true);
		}
		else
		{
			UpdateFightButton();
		}
	}

	/// <summary>
	/// Banks load one at a time; each load finishes before the next starts. OnDestroy unloads the
	/// same banks slot by slot.
	/// </summary>
	IEnumerator LoadKnightSoundbank()
	{
		for (int i = 0, len = KnightSlot.Count; i < len; i++)
		{
			KnightData knightData = EKnightMap.GetKnightData(KnightSlot[i].KnightType);
			RData knightVOSoundBank = knightData.m_SoundBankVO.LocalizedSoundBank;
			yield return StartCoroutine(MonoSingleton<CombatTransitionManager>.Instance.LoadSoundBank(knightVOSoundBank, SoundCategory.SFX.ToString()));
		}
        mIsInitialized = true;
	}

    public bool IsInitialized
    {
        get
        {
            return mIsInitialized;
        }
    }

	/// <summary>
	/// Back presses are ignored until the soundbanks are loaded and while the back button is not
	/// interactable. A handled press unloads the fight, raises both exit events and unregisters
	/// itself.
	/// </summary>
	public void OnBackClicked()
	{
        if (IsInitialized)
        {
            if (m_BackButton.interactable == false)
            {
                return;
            }

            MonoSingleton<CombatManager>.Instance.UnloadFight();

            OnBackRequested();

			OnForbiddenMissionExit(false, this);

            MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackClicked);
        }
	}

    /// <summary>
    /// Undoes Start: it unregisters back handling, unloads each slot's voice bank and detaches the
    /// click handlers. It then unloads the texture of each atlas reference at the best resolution
    /// index.
    /// </summary>
    protected void OnDestroy()
    {
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackClicked);

		for (int i = 0, len = KnightSlot.Count; i < len; i++)
		{
			//Unloads from the combat transition manager
			KnightData knightData = EKnightMap.GetKnightData(KnightSlot[i].KnightType);
			RData knightVOSoundBank = knightData.m_SoundBankVO.LocalizedSoundBank;
			MonoSingleton<CombatTransitionManager>.Instance.UnloadSoundBank(knightVOSoundBank);

			KnightSlot[i].KnightClicked -= OnKnightSelected;
		}

		mKnightSlotByKnightType = null;

		if (m_AtlasRef != null)
		{
			AtlasData lAtlasData = m_AtlasRef.m_Atlas.GetEntry(ResolutionManager.BestResolutionIndex).target as AtlasData;
			Resources.UnloadAsset(lAtlasData.m_Texture.target as Texture);
		}

		// This relies on Unity's implicit bool conversion, which is false for a missing or
		// destroyed object.
		if (m_AtlasRefHitFx)
		{
			AtlasData lAtlasData = m_AtlasRefHitFx.m_Atlas.GetEntry(ResolutionManager.BestResolutionIndex).target as AtlasData;
			Resources.UnloadAsset(lAtlasData.m_Texture.target as Texture);
		}

        base.OnDestroy();
    }

    /// <summary>
    /// Hiding the button first stops a second click. The party is cleared and rebuilt; in a mech
    /// mission the mech variant of the first pick is added before the entries of mSelectedKnight.
    /// </summary>
    public void OnFightClicked()
    {
        FightButton.SetActive(false);

        MonoSingleton<ProgressionManager>.Instance.ClearParty();

		if (mIsMechMission)
		{
			MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(MechUtil.GetMechTypeByKnightType(mSelectedKnight[0]));
		}

		foreach(var lKnightType in mSelectedKnight)
		{
			MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(lKnightType);
		}

        OnSelectionFinished();
    }

    /// <summary>
    /// Clicking a selected knight clears its entry, and clicking a new one fills the first None
    /// entry. For example, [Axl, None] plus Axl gives [None, None], and plus Macy gives [Axl,
    /// Macy]. In one-pick mode, clicking Macy on [Axl] first clears Axl's slot, then places Macy at
    /// index 0. On a full [Axl, Macy], clicking Lance finds no free entry, so the selection stays
    /// the same, though OnKnightClicked still fires.
    /// </summary>
    private void OnKnightSelected(KnightSelectorSlot aKnightSlot)
    {
		int KnightAlreadySelectedIndex = mSelectedKnight.IndexOf(aKnightSlot.KnightType);
		bool isOneKnightSelection = (mSelectedKnight.Count == 1);
		// Index 0 is read unconditionally, so the list must hold at least one entry.
		bool isKnightSelected = !(mSelectedKnight[0] == EKnightType.None);

		bool unselect = (KnightAlreadySelectedIndex != -1) || (isOneKnightSelection == true && isKnightSelected == true);

		if (unselect)
        {
			// In one-pick mode the entry cleared is always index 0, whichever slot was clicked.
			mSelectedKnight[(isOneKnightSelection == true && isKnightSelected == true) ? 0 : KnightAlreadySelectedIndex] = EKnightType.None;
            KnightSelectorSlot lSlot = (isOneKnightSelection == true && isKnightSelected == true) ? m_SingleKnightSelection : aKnightSlot;
            lSlot.SetKnightIndex(-1);
            lSlot.KnightPlayerNum.GetComponent<KnightSelectorNumber>().SetKnightIndex(-1);
            lSlot.GetComponent<ImageIgloo>().color = aKnightSlot.StartColor;
            lSlot.KnightName.color = new Color(aKnightSlot.KnightName.color.r, aKnightSlot.KnightName.color.g, aKnightSlot.KnightName.color.b, NAME_COLOR_UNSELECTED);

            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_UnselectedSFX.ToString());
        
        }

		// Only a knight that was not already selected is placed. The entry index it takes becomes
		// the player number shown on the slot.
		if (KnightAlreadySelectedIndex == -1)
        {
			for (int i = 0; i < mSelectedKnight.Count; i++)
            {
				if (mSelectedKnight[i] == EKnightType.None)
                {
					mSelectedKnight[i] = aKnightSlot.KnightType;
                    aKnightSlot.SetKnightIndex(i);
                    aKnightSlot.KnightPlayerNum.GetComponent<KnightSelectorNumber>().SetKnightIndex(i);
                    aKnightSlot.GetComponent<ImageIgloo>().color = new Color(1.0f, 1.0f, 1.0f);
                    aKnightSlot.KnightName.color = new Color(aKnightSlot.KnightName.color.r, aKnightSlot.KnightName.color.g, aKnightSlot.KnightName.color.b, 1);
                    MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_SelectedSFX.ToString());
					MonoSingleton<GameAudioManager>.Instance.PlayVO("Player_Switch_" + aKnightSlot.KnightType.ToString(), VOType.QuoteVO);
                    break;
                }
            }

            if (isOneKnightSelection)
            {
                m_SingleKnightSelection = aKnightSlot;
            }

            OnKnightClicked(aKnightSlot.KnightType);
        }

        // Runs after every click, so a selection with any None entry hides the fight button again.
        UpdateFightButton();
    }

    private void UpdateFightButton()
    {
		// For example, [Axl, None] hides the button and [Axl, Macy] shows it.
		bool isActivate = !(mSelectedKnight.Contains(EKnightType.None));
        FightButton.SetActive(isActivate);
    }
}
