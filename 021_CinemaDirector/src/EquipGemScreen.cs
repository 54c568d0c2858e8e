/*
 * Runs the pre-fight screen where the player fills a left and a right gem slot and reviews the
 * powers those gems boost, for either a knight (shield view) or a mech (3D model view). Start
 * picks the mode from the next combat, InitFromPreCombatSelector fills power icons, hooks each
 * slot's scroll list and poses the mech or loads the knight shield, and OnIntroAnimationFinished
 * syncs slot visuals. Opening a slot unequips its gem and lists equipable gems; hiding the list
 * makes RefreshInfo equip the selected one. A fight click plays one energy animation per equipped
 * gem and raises OnSelectionFinished once all have reported back.
 */
using UnityEngine;
using I2.Loc;
using BelmeZa;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;

public class EquipGemScreen : UIScreen 
{
	public event System.Action OnSelectionFinished;
	public event System.Action OnBackRequested;
	public event System.Action OnCraftingRequested;
    public event Action<bool, EquipGemScreen> OnForbiddenMissionExit;
    public TextMeshProUGUI 		m_LastUseTextLeft;
    public TextMeshProUGUI 		m_LastUseTextRight;
    public GraphicRaycaster 	m_GraphicRayCaster;
	public List<GemScreenInfo> 	m_ScreenGemInfo;
	public List<PowerIconInfo>	m_PowerIconInfo;
	public TextMeshProUGUI  	m_Title;
    public NotifIcon			m_NotifIcon;
	public ButtonIgloo 			m_BackButton;              
	public ButtonIgloo 			m_CraftButton;                           
	public ButtonIgloo 			m_FightButton;                              
	public ButtonIgloo 			m_EquipLeftSlotButton;                      
	public ButtonIgloo 			m_EquipRightSlotButton;                     
	public ButtonIgloo 			m_UnequipLeftSlotButton;                   
	public ButtonIgloo 			m_UnequipRightSlotButton;
	public ButtonIgloo 			m_InfosLeftGemStatsBtn;
	public List<RData>			m_KnightShieldMatRData;
	public MeshRenderer 		m_ShieldRenderer;
	public GameObject 			m_KnightShieldGO;
	public GameObject 			m_MechGO;              
	public List<GameObject>		m_MechContainerList = new List<GameObject>();
	public RData 				m_LegoSlotRData;
	public GameObject			m_MechLights;

	/// <summary>
	/// Mech taken from the combat manager in SetupMech; it stays null on the knight screen, so
	/// mech-only paths check or avoid it.
	/// </summary>
	private MechController		m_Mech;
	private GameObject 			m_LeftSlot;
	private GameObject 			m_RightSlot;
	/// <summary>
	/// Gems shown in the open scroll list, index-aligned with its elements, so the list's
	/// SelectedElement indexes straight into it.
	/// </summary>
	private List<Gem> 			m_EquipableGems = new List<Gem>();

	/// <summary>
	/// Slot whose scroll list is open; RefreshInfo sets it back to NONE after equipping, and
	/// CloseCurScrollList treats NONE and COUNT as no open list.
	/// </summary>
	private EGemEquipSlot 		m_CurScrollListGemSlot;
	/// <summary>
	/// Counts energy animations finished after a fight click; combat starts when it equals the
	/// number of equipped gems.
	/// </summary>
	private int		    		m_AnimationFinishCallbackCount;
	private bool          		m_IsKnightScreen;
	private bool	 			m_FightStarted;
	/// <summary>
	/// Set once the tutorial gem slot is opened, so ShowLeftScrollList cannot reopen it during the
	/// tutorial.
	/// </summary>
	private bool 				m_IsTutorialGemClicked;
	/// <summary>
	/// Parking spot that moves the gem slot models out of view when the mech leaves this screen,
	/// instead of destroying them.
	/// </summary>
	private	Vector3        		FAR_OUT_POS = new Vector3(999, 0, 0);

	private const string 		LOC_ID_TILE           			= "Crafting/Equip/Title";
    private const string 		ENERGY_USED_ID        			= "EnergyUsed";
	private const string		LAST_ENERGY_USED_ID  			= "LastEnergyUsed";
	private const string		NO_AVAILABLE_GEM     			= "NoAvailableGem";
	private const string		GEM_EQUIP_SOUND					= "GemEquip_SFX";
	private const string 		LAST_GEM_LOC_PATH              	= "Crafting/Equip/LastUse";

	#region unity
	void Start()
	{
		// Each slot's scroll list empties itself when disabled, and every slot's finish callback
		// feeds the shared counter in OnGemUsedAnimationFinish.
		for(int i=0; i < m_ScreenGemInfo.Count; i++)
		{
			m_ScreenGemInfo[i].m_ScrollListScript.m_ClearListOnDisable = true;
            m_ScreenGemInfo[i].m_GemInfoCallback.m_AnimationFinishCallback += OnGemUsedAnimationFinish;
            //When move started, all icons need to return to a flat state.
            m_ScreenGemInfo[i].m_ScrollListScript.OnStartMove += ResetRotationSelection;
            //When snap finished, target icon need to be rotated.
			m_ScreenGemInfo[i].m_ScrollListScript.OnDestinationReached += UpdateRotationSelection;
		}
		for (int i = 0; i < m_PowerIconInfo.Count; i++)
		{
			m_PowerIconInfo[i].m_PowerIcon.OnDisplayTextByAnim += DisplayTextByAnim;
		}
        // Screen mode is fixed here for the object's lifetime; every later branch on
        // m_IsKnightScreen follows this value.
        m_IsKnightScreen = !MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatMech;
		m_KnightShieldGO.SetActive(m_IsKnightScreen);
        m_MechGO.SetActive(!m_IsKnightScreen);
		if (!m_IsKnightScreen)
		{
			m_MechLights.SetActive(true);
			// Slot models are only needed on the mech, so only the mech screen loads them.
			StartCoroutine(LoadGemCaps());
		}
        m_AnimationFinishCallbackCount = 0;
        m_Title.text = LocalizationManager.GetTermTranslation(LOC_ID_TILE);
		m_FightStarted = false;
		m_IsTutorialGemClicked = false;
	}

	/// <summary>
	/// Loads the slot prefab, then creates two hidden copies, one per gem slot. SetupMech
	/// dereferences both, so this coroutine has to finish before InitFromPreCombatSelector runs on
	/// the mech screen.
	/// </summary>
	private IEnumerator LoadGemCaps()
	{
		yield return m_LegoSlotRData.Load();
		m_LeftSlot = Instantiate(m_LegoSlotRData.target) as GameObject;
		m_LeftSlot.gameObject.SetActive(false);
		m_RightSlot = Instantiate(m_LegoSlotRData.target) as GameObject;
		m_RightSlot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops the AR camera, returns the scanner to the virtual view if one is given, then parents
	/// the controlled mech under the container matching its knight type with a zeroed local
	/// transform. Knight parts are hidden and physics paused, and the two slot models are attached
	/// to the mech's gem parents, element 0 for the left one and element 1 for the right one.
	/// </summary>
	private void SetupMech(Scanner aScanner)
	{
		//stop camera
		Vuforia.CameraDevice.Instance.Stop();
		
		if(aScanner)
			aScanner.GetBackToVirtualWorldSuperInstant();

		m_Mech = MonoSingleton<CombatManager>.Instance.GetControlledMech();
		EKnightType knightType = MechUtil.GetKnightTypeByMechType(m_Mech.GetKnightType());

		// The container list is indexed by the knight type's integer value, so its order must
		// follow that enum.
		m_MechContainerList[(int)knightType].SetActive(true);
		m_Mech.transform.parent = m_MechContainerList[(int)knightType].transform;
		m_Mech.transform.localPosition = Vector3.zero;
		m_Mech.transform.localScale = Vector3.one;
		m_Mech.transform.localRotation = Quaternion.identity;
		
		// Reset eulers because mech's eulers been updated frame before.
		m_Mech.VisualReference.m_VisualParent.localEulerAngles = Vector3.zero;
		m_Mech.gameObject.SetActive(true);
		SetKnightPartsVisibleInMech(false);

		MechVisualReference mechVisualRef = m_Mech.gameObject.GetComponent<MechVisualReference>();
		m_LeftSlot.gameObject.SetActive(true);
		m_RightSlot.gameObject.SetActive(true);
		
		m_LeftSlot.transform.parent         = mechVisualRef.m_GemParent[0].transform;
		m_LeftSlot.transform.localPosition  = Vector3.zero;
		m_LeftSlot.transform.localRotation  = Quaternion.identity;
		m_LeftSlot.transform.localScale     = Vector3.one;

		m_RightSlot.transform.parent        = mechVisualRef.m_GemParent[1].transform;
		m_RightSlot.transform.localRotation = Quaternion.identity;
		m_RightSlot.transform.localPosition = Vector3.zero;
		m_RightSlot.transform.localScale    = Vector3.one;
	}

    /// <summary>
    /// Undoes SetupMech: unparents the mech at the given world position, parks both slot models at
    /// FAR_OUT_POS, leaves the gem pose, triggers the exit flourish, turns it 180 degrees on Y and
    /// shows its knight parts again with physics running.
    /// </summary>
    public void RevertMechSettings(Vector3 aPosition)
    {
		m_Mech.transform.parent = null;
		m_Mech.transform.localPosition = Vector3.zero;
		m_Mech.transform.localScale = Vector3.one;
		m_Mech.transform.localRotation = Quaternion.identity;
        m_Mech.transform.position = aPosition;

		m_LeftSlot.transform.parent         = null;
		m_LeftSlot.transform.localPosition  = FAR_OUT_POS;

		m_RightSlot.transform.parent        = null;
		m_RightSlot.transform.localPosition = FAR_OUT_POS;

		m_Mech.GetAnimator().SetBool("GemScreenPose", false);
		m_Mech.GetAnimator().SetTrigger("FlourishOut");
		m_Mech.gameObject.transform.localEulerAngles = new Vector3(0, 180, 0);
		SetKnightPartsVisibleInMech(true);
    }

	/// <summary>
	/// Passing false turns gravity off, pauses the controller and hides helmet, shoulder, gem caps,
	/// weapon, shield and shield power parts; true restores them all.
	/// </summary>
	private void SetKnightPartsVisibleInMech(bool aVisible)
	{
		m_Mech.gameObject.GetComponent<Rigidbody>().useGravity = aVisible;
		m_Mech.gameObject.GetComponent<MechController>().SetPaused(!aVisible);

		MechVisualReference mechVisualRef = m_Mech.gameObject.GetComponent<MechVisualReference>();
		mechVisualRef.m_HelmetPart.gameObject.SetActive(aVisible);
		mechVisualRef.m_ShoulderTopPart.gameObject.SetActive(aVisible);
		mechVisualRef.m_LeftGemCap.gameObject.SetActive(aVisible);
		mechVisualRef.m_RightGemCap.gameObject.SetActive(aVisible);
		mechVisualRef.m_WeaponPart.gameObject.SetActive(aVisible);
		mechVisualRef.m_ShieldPart.gameObject.SetActive(aVisible);
		mechVisualRef.m_Power1ShieldPart.gameObject.SetActive(aVisible);
		mechVisualRef.m_Power2ShieldPart.gameObject.SetActive(aVisible);
		mechVisualRef.m_Power3ShieldPart.gameObject.SetActive(aVisible);
		ShowAxlVisualReference(aVisible);
	}

	/// <summary>
	/// Only the Axl visual reference has the extra base and chest parts, so other mechs skip this
	/// step.
	/// </summary>
	private void ShowAxlVisualReference(bool aShow)
	{
		var mechVisualRef = m_Mech.gameObject.GetComponent<MechVisualReference>();
		if(mechVisualRef is AxlMechVisualReference)
		{
			(mechVisualRef as AxlMechVisualReference).m_AxlBasePart.gameObject.SetActive(aShow);
			(mechVisualRef as AxlMechVisualReference).m_AxlChestPart.gameObject.SetActive(aShow);
		}
	}

	/// <summary>
	/// Animation-event entry; the null check lets it fire harmlessly before SetupMech has assigned
	/// a mech.
	/// </summary>
	public void OnMechEnteredAnimEvent()
	{
		if(m_Mech)
		{
			m_Mech.GetAnimator().SetBool("GemScreenPose", true);
		}
	}

	/// <summary>
	/// Drops the screen's back handler and every event subscription made in Start, and on the mech
	/// screen also clears the combat-specific FX pools.
	/// </summary>
	void OnDestroy()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnEquipGemBackButtonPressed);
		if (!m_IsKnightScreen)
		{
			MonoSingleton<FXManager>.Instance.RemoveAllCombatSpecificPools();
		}
		for (int i = 0; i < m_PowerIconInfo.Count; i++)
		{
			m_PowerIconInfo[i].m_PowerIcon.OnDisplayTextByAnim -= DisplayTextByAnim;
		}
        for (int i = 0; i < m_ScreenGemInfo.Count; i++)
        {
            m_ScreenGemInfo[i].m_ScrollListScript.OnStartMove -= ResetRotationSelection;
            m_ScreenGemInfo[i].m_ScrollListScript.OnDestinationReached -= UpdateRotationSelection;
        }
        m_ShieldRenderer = null;
    }
	#endregion

    /// <summary>
    /// Finds the open list's selected element and calls SetGemRotation(false) on it; with no list
    /// open, nothing happens.
    /// </summary>
    private void UpdateRotationSelection()
    {
        SnapingScrollList snapScrollList = GetSnappingScrollListOpened();
        if ( snapScrollList == null )
        {
            return;
        }

        GameObject iconSelected = snapScrollList.GetElementAtIndex(snapScrollList.SelectedElement);
        if (iconSelected != null)
        {
            GemInfoPanel gemInfoPanel = iconSelected.GetComponent<GemInfoPanel>();
            gemInfoPanel.SetGemRotation(false);
        }
    }

    /// <summary>
    /// Calls SetGemRotation(true) on every element of the open list, skipping indexes whose element
    /// is null.
    /// </summary>
    private void ResetRotationSelection()
    {
        SnapingScrollList snapScrollList = GetSnappingScrollListOpened();
        if (snapScrollList == null)
        {
            return;
        }
        int iconCount = snapScrollList.Items.Count;
        for (int i = 0; i < iconCount; i++)
        {
            GameObject icon = snapScrollList.GetElementAtIndex(i);
            if (icon != null)
            {
                GemInfoPanel gemInfoIcon = icon.GetComponent<GemInfoPanel>();
                gemInfoIcon.SetGemRotation(true);
            }
        }
    }

    /// <summary>
    /// Runs once per finished energy animation. With two gems equipped, the first call sets the
    /// count to 1 and waits, and the second sets it to 2 and launches combat.
    /// </summary>
    private void OnGemUsedAnimationFinish()
    {
        ++m_AnimationFinishCallbackCount;
		if (m_AnimationFinishCallbackCount == MonoSingleton<CraftingManager>.Instance.GetEquippedGem().Count)
        {
            LaunchCombat();
        }
    }

    /// <summary>
    /// During the equipment tutorial, reaching combat marks that tutorial step done before the
    /// listener is told the selection is over.
    /// </summary>
    private void LaunchCombat()
    {
        if (MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish && !MonoSingleton<OnboardingManager>.Instance.IsEquipmentTutorialFinished)
        {
            MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.DoneEquipGemTutorial, true);
        }
        if(OnSelectionFinished != null)
        {
            OnSelectionFinished.Invoke();
        }
    }

	/// <summary>
	/// Prepares the screen before its intro. The knight type defaults to Clay and otherwise comes
	/// from the first party member. Icons beyond the number of equipped powers get NONE, with star
	/// and animator off: with three icons and two powers, the third is blank.
	/// </summary>
	public void InitFromPreCombatSelector(Scanner aScanner)
	{
		EKnightType currKnightType = EKnightType.Clay;
		ReadOnlyCollection<EKnightType> party = MonoSingleton<ProgressionManager>.Instance.GetParty();
		if (party.Count > 0)
        {
            {
                currKnightType = MechUtil.GetKnightTypeByMechType(party[0]);
            }
        }

		ReadOnlyCollection<EPower> equipedPowers = GetEquipedPower();
		for (int i = 0; i < m_PowerIconInfo.Count; i++)
		{
			EPower curPower = i >= equipedPowers.Count ? EPower.NONE : equipedPowers[i];
			bool display = curPower != EPower.NONE;
			m_PowerIconInfo[i].m_PowerIcon.SetPower(curPower);
			m_PowerIconInfo[i].m_PowerIcon.m_Star.SetActive(display);
			m_PowerIconInfo[i].m_Animator.enabled = display;
		}

		// NONE and COUNT are markers, not real slots, so only real slots are wired. The OnHide
		// handlers added here are removed again in OnDisable.
		foreach (EGemEquipSlot slot in Enum.GetValues(typeof(EGemEquipSlot)))
		{
			if (slot == EGemEquipSlot.COUNT || slot == EGemEquipSlot.NONE)
			{
				continue;
			}
			GemScreenInfo currInfo = m_ScreenGemInfo[(int)slot];
			currInfo.m_ScrollListScript.OnHide += RefreshInfo;
			currInfo.m_ScrollListScript.OnHide += RemoveGemScrollBackListner;
			UpdateNoAvailableGem(slot);
		}
		if (!m_IsKnightScreen)
		{
			SetupMech(aScanner);
		}
		else
		{
			StartCoroutine(SetCurrentKnightShieldTexture((int)currKnightType));
		}
		m_NotifIcon.UpdateStatus();
	}

	/// <summary>
	/// Keeps the renderer's first material and puts the loaded knight material in the second
	/// position, then disposes the loaded resource.
	/// </summary>
	private IEnumerator SetCurrentKnightShieldTexture(int aKnightId)
	{
		yield return m_KnightShieldMatRData[aKnightId].Load();
		m_ShieldRenderer.materials = new Material[] 
		{ 
			m_ShieldRenderer.materials[0], 
			m_KnightShieldMatRData[aKnightId].target as Material
		};
		m_KnightShieldMatRData[aKnightId].Dispose();
	}

	/// <summary>
	/// Runs when a slot list hides: the hardware back button goes from closing the list back to
	/// leaving the screen.
	/// </summary>
	private void RemoveGemScrollBackListner()
	{
        BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(CancelGemSelection);
        BelmeZa.MonoSingleton<InputManager>.Instance.RegisterBackButton(OnEquipGemBackButtonPressed);
	}

	public void AddBackListner()
	{
		BelmeZa.MonoSingleton<InputManager>.Instance.RegisterBackButton(OnEquipGemBackButtonPressed);
	}

	public void RemoveBackListner()
	{
		BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnEquipGemBackButtonPressed);
	}

	/// <summary>
	/// RefreshInfo first brings slot and power visuals in line with the crafting state; when no
	/// list has been opened, m_EquipableGems is empty and nothing gets equipped.
	/// </summary>
	public void OnIntroAnimationFinished()
	{
		RefreshInfo();
		DisplayAllPowerText();
		if (MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish && !MonoSingleton<OnboardingManager>.Instance.IsEquipmentTutorialFinished)
		{
			InitOnboarding();
		}
		if (!m_IsKnightScreen)
		{
			m_Mech.GetAnimator().SetBool("GemScreenPose", true);
		}
	}

	/// <summary>
	/// Limits the tutorial to one action: every other button is locked, the second slot shows its
	/// no-gem state, and an arrow points at the first slot's gem.
	/// </summary>
	private void InitOnboarding()
	{
		if (m_InfosLeftGemStatsBtn != null)
			m_InfosLeftGemStatsBtn.gameObject.SetActive(false);
		m_BackButton.interactable = false;
		m_CraftButton.interactable = false;
		m_FightButton.interactable = false;
		m_UnequipLeftSlotButton.interactable = false;
		m_UnequipRightSlotButton.interactable = false;
		m_ScreenGemInfo[1].m_Animator.SetBool(NO_AVAILABLE_GEM, true);
		MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(
			m_ScreenGemInfo[0].m_ArrowOnGemRef,
			m_ScreenCameras[0],
			TutorialArrowScreen.ArrowOrientation.Down);
	}

	/// <summary>
	/// Clears the gem list and returns slot panel children to their pool; unhooking OnHide here
	/// pairs with the hooks added in InitFromPreCombatSelector.
	/// </summary>
	private void OnDisable()
	{
		m_EquipableGems.Clear();
		foreach (EGemEquipSlot slot in Enum.GetValues(typeof(EGemEquipSlot)))
		{
			if (slot == EGemEquipSlot.COUNT || slot == EGemEquipSlot.NONE)
			{
				continue;
			}
			m_ScreenGemInfo[(int)slot].m_GemInfoPanel.ReturnChildrenToPool();
			m_ScreenGemInfo[(int)slot].m_ScrollListScript.OnHide -= RefreshInfo;
			m_ScreenGemInfo[(int)slot].m_ScrollListScript.OnHide -= RemoveGemScrollBackListner;
		}
	}

	/// <summary>
	/// Does nothing while the gem stats popup is open or after the fight click. It unregisters
	/// itself before raising OnBackRequested, so one press cannot leave twice.
	/// </summary>
	public void OnEquipGemBackButtonPressed()
	{
		GemStatsPopup screen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GemStatsPopup).m_Screen) as GemStatsPopup;
		if (screen != null)
		{
			//In case the popup is open, the popup will hanlde the back button
			return;
		}

		if (OnBackRequested != null && !m_FightStarted && m_BackButton.IsInteractable())
		{
            BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnEquipGemBackButtonPressed);
            OnBackRequested.Invoke();
		}
	}

	/// <summary>
	/// Locks the screen and starts each equipped gem's energy animation, using the last-energy
	/// trigger when durability is 1 or less. With no gems, no callback will ever arrive, so combat
	/// starts at once.
	/// </summary>
	public void OnFightClicked()
	{
		m_FightStarted = true;
		List<Gem> equippedGems = MonoSingleton<CraftingManager>.Instance.GetEquippedGem();
		if(equippedGems.Count == 0)
		{
			LaunchCombat();
		}
		for (int i = 0; i < equippedGems.Count; i++)
        {
			GemScreenInfo currInfo = m_ScreenGemInfo[(int)equippedGems[i].m_EquippedSlot];
            if (equippedGems[i].m_Durability > 1)
            {
                currInfo.m_Animator.SetTrigger(ENERGY_USED_ID);
            }
            else
            {
                currInfo.m_Animator.SetTrigger(LAST_ENERGY_USED_ID);
            }
            //As we have to wait both animations to finish, we need to have a count of our callback!
            currInfo.m_GemInfoCallback.m_AnimationFinishCallback -= OnGemUsedAnimationFinish;
            currInfo.m_GemInfoCallback.m_AnimationFinishCallback += OnGemUsedAnimationFinish;
        }
        m_FightButton.interactable = false;
        m_UnequipRightSlotButton.interactable = false;
        m_UnequipLeftSlotButton.interactable = false;
		m_EquipLeftSlotButton.gameObject.SetActive(false);
		m_EquipRightSlotButton.gameObject.SetActive(false);
        m_BackButton.interactable = false;
        m_CraftButton.interactable = false;
        if (OnForbiddenMissionExit != null)
        {
			OnForbiddenMissionExit.Invoke(true, this);
		}
	}

	public void OnCraftingClicked()
	{
		if (OnCraftingRequested != null && !m_FightStarted)
		{
			OnCraftingRequested.Invoke();
		}
	}

	public void OnInfoClicked()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GemStatsPopup);
	}

	public void ShowLeftScrollList()
	{
		if (m_IsTutorialGemClicked)
		{
			return;
		}
		ShowScrollList(EGemEquipSlot.LEFT);
	}

	public void ShowRightScrollList()
	{
		ShowScrollList(EGemEquipSlot.RIGHT);
	}

	public void UnequipLeftGem()
	{
		UnequipGem(EGemEquipSlot.LEFT, true);
	}

    private void CancelGemSelection()
    {
        CloseCurScrollList();
    }

	public void UnequipRightGem()
	{
		UnequipGem(EGemEquipSlot.RIGHT, true);
	}

	/// <summary>
	/// Returns the slot's gem to the bag; when the slot was empty, nothing else changes. Otherwise
	/// the slot visuals and power info are refreshed, and the other slot's no-gem flag is rechecked
	/// because the bag contents changed.
	/// </summary>
	public void UnequipGem(EGemEquipSlot aEquipSlot, bool aDissolve)
	{
		// We need to get the slot's gem and put it back in the bag.
		bool hadGemEquipped = MonoSingleton<CraftingManager>.Instance.UnequipSlot(aEquipSlot);
		if(hadGemEquipped == false ) return;
		
		UpdateSlotStats(aEquipSlot, aDissolve);
		UpdatePowerInfo();

		// Update No available gem for scrolls situation.
		EGemEquipSlot slot = (aEquipSlot == EGemEquipSlot.LEFT) ? EGemEquipSlot.RIGHT : EGemEquipSlot.LEFT;
		UpdateNoAvailableGem(slot);
	}

	/// <summary>
	/// Hides the open list and returns true only if a real slot is recorded and its list is
	/// visible; the OnHide handlers then equip the selection.
	/// </summary>
	public bool CloseCurScrollList()
	{
		if (m_CurScrollListGemSlot == EGemEquipSlot.COUNT || m_CurScrollListGemSlot == EGemEquipSlot.NONE)
		{
			return false;
		}
		GameObject scrollList = m_ScreenGemInfo[(int)m_CurScrollListGemSlot].m_ScrollListParent;
		if (scrollList.activeInHierarchy)
		{
			m_ScreenGemInfo[(int)m_CurScrollListGemSlot].m_ScrollListScript.Hide();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the gem list for a slot. The gem already in the slot is unequipped first so it appears
	/// among the equipable gems, and its index is used as the starting focus: if it lands at index
	/// 2, the list opens on element 2. While the list is open, the back button hides it instead of
	/// leaving the screen.
	/// </summary>
	private void ShowScrollList(EGemEquipSlot aEquipSlot)
	{
        //If user clicks in a bag, we have return to equipSlot, so we register as an exit child panel, which can make some issues with the back button from the Knight screen, so unregister it
        BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnEquipGemBackButtonPressed);
        //Used to init the gem bag if the tutorial is here
        bool isInTutorial = false;
        EPowerColor powerColorTutorialCheck = EPowerColor.NONE;
		// In the equipment tutorial only the first slot can be opened; the right slot is refused
		// before any state changes.
		if (MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish && !MonoSingleton<OnboardingManager>.Instance.IsEquipmentTutorialFinished)
		{
			if (aEquipSlot == EGemEquipSlot.RIGHT)
			{
				return;
			}
			else if (aEquipSlot == EGemEquipSlot.LEFT)
			{
				m_IsTutorialGemClicked = true;
				MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
			}
		}

		m_CurScrollListGemSlot = aEquipSlot;
		// Keep track of previously equipped slot to focus it on the list.
		Gem equippedGem = MonoSingleton<CraftingManager>.Instance.GetSlotEquippedGem(m_CurScrollListGemSlot);
		UnequipGem(aEquipSlot, false);
		m_EquipableGems = MonoSingleton<CraftingManager>.Instance.GetEquipableGem(m_CurScrollListGemSlot);
		GemScreenInfo currInfo = m_ScreenGemInfo[(int)m_CurScrollListGemSlot];
		List<GameObject> gemElements = currInfo.m_ScrollListScript.AddElements(m_EquipableGems.Count, EFX.CRAFTING_ELEMENT);
		int wantedElement = 0;
		for (int i = 0; i < gemElements.Count; i++)
		{
			var gemInfoPanel = gemElements[i].GetComponent<GemInfoPanel>();
			gemInfoPanel.m_HideGemOnDisable = true;
            gemInfoPanel.ActivateNotifIcon(false);
            gemInfoPanel.UpdateSlotStats(m_EquipableGems[i], false, 0.4f, true, false);
            gemInfoPanel.ResetVisual();
			if(equippedGem == m_EquipableGems[i])
			{
				wantedElement = i;
			}
		}
		if (isInTutorial)
		{
			SetGemIndexForTutorial(powerColorTutorialCheck, ref wantedElement);
		}
		currInfo.m_ScrollListScript.GoTo(wantedElement, true);
		// The list is shown only after GoTo, so the first element never flashes up before the
		// wanted one.
		currInfo.m_ScrollListParent.SetActive(true); // Happens after the GoTo to prevent the display of first element.
        UpdateRotationSelection();
		if (MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish && !MonoSingleton<OnboardingManager>.Instance.IsEquipmentTutorialFinished)
		{
			// The tutorial locks scrolling and points the arrow at the focused gem.
			currInfo.m_ScrollListScript.m_ScrollRect.vertical = false;
			MonoSingleton<OnboardingManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(
				gemElements[wantedElement].transform,
				m_ScreenCameras[0],
				TutorialArrowScreen.ArrowOrientation.Down);
		}
        BelmeZa.MonoSingleton<InputManager>.Instance.RegisterBackButton(CancelGemSelection);
	}

	/// <summary>
	/// When the colour's integer value is above 3, picks the first gem of that colour and keeps the
	/// old index if none matches; otherwise picks index 0.
	/// </summary>
	private void SetGemIndexForTutorial(EPowerColor aPowerColorTutorialCheck, ref int aWantedElement)
	{
		bool isSpecificGem = (int)aPowerColorTutorialCheck > 3;
		if (isSpecificGem)
		{
			for (int i = 0; i < m_EquipableGems.Count; i++)
			{
				Gem currGem = m_EquipableGems[i];
				if (currGem.m_Color == aPowerColorTutorialCheck)
				{
					aWantedElement = i;
					break;
				}
			}
		}
		else
		{
            aWantedElement = 0;
		}
	}

	public bool HasScrollListOpenedByEquipSlot(EGemEquipSlot aEquipSlot)
	{
		GemScreenInfo currInfo = m_ScreenGemInfo[(int)aEquipSlot];
		return currInfo.m_ScrollListParent.activeInHierarchy;
	}

    private SnapingScrollList GetSnappingScrollListOpened()
    {
        EGemEquipSlot gemSlotOpen = GetGemEquipSlotOpened();
        if (gemSlotOpen == EGemEquipSlot.NONE)
        {
            return null;
        }
        GemScreenInfo currInfo = m_ScreenGemInfo[(int)gemSlotOpen];
        return currInfo.m_ScrollListScript;
    }

	/// <summary>
	/// Walks slot values from 0 to COUNT-1 and returns the first slot whose list is visible, or
	/// NONE; this relies on real slots being numbered from 0 without gaps.
	/// </summary>
	private EGemEquipSlot GetGemEquipSlotOpened()
	{
		for (int i = 0; i < (int)EGemEquipSlot.COUNT; i++)
        {
            EGemEquipSlot slot = (EGemEquipSlot)i;
            if (HasScrollListOpenedByEquipSlot(slot))
            {
				return slot;
            }
        }
		return EGemEquipSlot.NONE;
	}

	/// <summary>
	/// Reads the slot's current gem and syncs the unequip button, info panel and Equipped animator
	/// flag with it; the equip sound plays only when a gem is present.
	/// </summary>
	private void UpdateSlotStats(EGemEquipSlot aGemSlot, bool aDissolve)
	{
		Gem gem = MonoSingleton<CraftingManager>.Instance.GetSlotEquippedGem(aGemSlot);
		bool hasGemEquippedInSlot = gem != null;
		if (hasGemEquippedInSlot)
			PlaySoundOnGemEquippedAnim();		
		GemScreenInfo currInfo = m_ScreenGemInfo[(int)aGemSlot];
		currInfo.m_UnequipBtn.SetActive(hasGemEquippedInSlot);
		currInfo.m_GemInfoPanel.UpdateSlotStats(gem, aDissolve);
		currInfo.m_Animator.SetBool("Equipped", hasGemEquippedInSlot);
	}

	public void PlaySoundOnGemEquippedAnim()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(GEM_EQUIP_SOUND, 1f, 0f);		
	}

	/// <summary>
	/// Bound to each list's OnHide, so any way of closing a list ends here. If a list was filled,
	/// its selected gem is equipped into the recorded slot. Then every list is hidden; empty slots
	/// only update their no-gem flag, and filled slots redraw their stats with a dissolve.
	/// </summary>
	private void RefreshInfo()
	{
        ResetRotationSelection();
        m_LastUseTextLeft.text = LocalizationManager.GetTermTranslation(LAST_GEM_LOC_PATH);
        m_LastUseTextRight.text = LocalizationManager.GetTermTranslation(LAST_GEM_LOC_PATH);
        if (MonoSingleton<OnboardingManager>.Instance.IsGemTutorialFinish && !MonoSingleton<OnboardingManager>.Instance.IsEquipmentTutorialFinished)
		{
			MonoSingleton<OnboardingManager>.Instance.HideTutorialArrow();
            if (m_InfosLeftGemStatsBtn != null)
                m_InfosLeftGemStatsBtn.gameObject.SetActive(true);
			m_FightButton.interactable = true;
		}
		if (m_EquipableGems.Count > 0)
		{
            int selected = m_ScreenGemInfo[(int)m_CurScrollListGemSlot].m_ScrollListScript.SelectedElement;
            MonoSingleton<CraftingManager>.Instance.EquipGem(m_EquipableGems[selected], m_CurScrollListGemSlot);
            m_CurScrollListGemSlot = EGemEquipSlot.NONE;
		}
		foreach (EGemEquipSlot slot in Enum.GetValues(typeof(EGemEquipSlot)))
		{
			if (slot == EGemEquipSlot.COUNT || slot == EGemEquipSlot.NONE)
			{
				continue;
			}
			m_ScreenGemInfo[(int)slot].m_ScrollListParent.SetActive(false);
			if (!UpdateNoAvailableGem(slot))
			{
				UpdateSlotStats(slot, true);
			}
		}
		UpdatePowerInfo();
	}

	/// <summary>
	/// Tints each equipped power's particles with the stud colour of its power colour and sets
	/// Buffed when gems of that colour add a boost; NONE entries are skipped.
	/// </summary>
	private void UpdatePowerInfo()
	{
		ReadOnlyCollection<EPower> equipedPower = GetEquipedPower();
		for (int i = 0; i < m_PowerIconInfo.Count; i++)
		{
			EPower currPower = equipedPower[i];
			if (currPower == EPower.NONE)
			{
				continue;
			}
			EPowerColor powerColor = PowerUtil.GetPowerData(currPower).PowerColor;
			PowerIconInfo info = m_PowerIconInfo[i];
			ParticleSystem.MainModule fxMain = info.m_FX.main;
			fxMain.startColor = MonoSingleton<ChallengeManager>.Instance.GetStudColor(powerColor, true);
			int boost = GetPowerBoost(currPower);
			info.m_Animator.SetBool("Buffed", boost > 0);
		}
	}

	/// <summary>
	/// The boost depends only on the power's colour, summed by the crafting manager over the
	/// equipped gems.
	/// </summary>
	private int GetPowerBoost(EPower aPower)
	{
		EPowerColor powerColor = PowerUtil.GetPowerData(aPower).PowerColor;
		return MonoSingleton<CraftingManager>.Instance.GetEquippedGemPowerBoost(powerColor);
	}

	/// <summary>
	/// Raised by a power icon's animation; every icon showing the same power gets its level text
	/// with the current gem boost.
	/// </summary>
	private void DisplayTextByAnim(CraftPowerIcon aCraftPowerIcon)
	{
		for (int i = 0; i < m_PowerIconInfo.Count; i++)
		{
			if (m_PowerIconInfo[i].m_PowerIcon.Power == aCraftPowerIcon.Power)
			{
				DisplayPowerTextByIndex(i);
			}
		}
	}

	private void DisplayAllPowerText()
	{
		for (int i = 0; i < m_PowerIconInfo.Count; i++)
		{
			DisplayPowerTextByIndex(i);
		}
	}

	private void DisplayPowerTextByIndex(int aIndex)
	{
		EPower currPower = GetEquipedPower()[aIndex];
		if (currPower == EPower.NONE)
		{
			return;
		}		int boost = GetPowerBoost(currPower);		m_PowerIconInfo[aIndex].m_PowerIcon.DisplayPowerLevel(true, boost);	}

	/// <summary>
	/// Rechecks the no-gem flag of each real slot, then unloads the fight and clears combat FX
	/// pools.
	/// </summary>
	private void UpdateAllNoAvailableGem()
	{
		foreach (EGemEquipSlot slot in Enum.GetValues(typeof(EGemEquipSlot)))
		{
			if (slot == EGemEquipSlot.COUNT || slot == EGemEquipSlot.NONE)
			{
				continue;
			}
			UpdateNoAvailableGem(slot);
		}
		MonoSingleton<CombatManager>.Instance.UnloadFight();
		MonoSingleton<FXManager>.Instance.RemoveAllCombatSpecificPools();
	}

	/// <summary>
	/// Returns false when the slot holds a gem and leaves its visuals alone; otherwise sets the
	/// no-gem flag from whether any gem fits and returns true.
	/// </summary>
	private bool UpdateNoAvailableGem(EGemEquipSlot aEquipSlot)
	{
		Gem equippedGem = MonoSingleton<CraftingManager>.Instance.GetSlotEquippedGem(aEquipSlot);
		if (equippedGem != null)
		{
			return false;
		}
		var equipableGems = MonoSingleton<CraftingManager>.Instance.GetEquipableGem(aEquipSlot);
		m_ScreenGemInfo[(int)aEquipSlot].m_Animator.SetBool(NO_AVAILABLE_GEM, equipableGems.Count <= 0);
		return true;
	}

	/// <summary>
	/// The knight screen reads powers from the inventory, the mech screen from the combo power
	/// manager, so icons follow whichever character is about to fight.
	/// </summary>
	private ReadOnlyCollection<EPower> GetEquipedPower()
	{
		ReadOnlyCollection<EPower> equipedPower;
		if (m_IsKnightScreen)
		{
			equipedPower = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
		}
		else
		{
			equipedPower = MonoSingleton<ComboPowerManager>.Instance.GetEquippedPowers();
		}
		return equipedPower;
	}
}
