/*
 * Drives the garage menu. It builds the list of knight types the player can browse, shows one
 * vehicle at a time with one panel per part, and cycles through the vehicles with previous and
 * next. The shown vehicle's position is kept in GarageManager.CurrentVehicleIndex and used as an
 * index into mTypeKnightList, so the two must stay in step. Awake builds the list and subscribes
 * to manager events for the object's whole lifetime, while OnEnable and OnDisable wire the back
 * button and panel events only while the menu is enabled. Every redraw goes through
 * DisplayVehicule, which stores the vehicle data that UpdateDisplayPart then reads for each panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;

public class GarageMenuScreenPart : AbstractGarageScreenPart
{
    // Variables
    public TextMeshProUGUI VehiculeName = null;
    public TextMeshProUGUI Description  = null;
    public List<VehiculePartPanel> m_PanelPart = null;
    public Button m_PreviousVehicle   = null;
    public Button m_NextVehicle       = null;
    public ButtonIgloo m_ZoomButton = null;
    
    private VehiculeData mCurrentVehiculeDisplayed = null;
    /// <summary>
    /// Holds the knight types that are unlocked and have vehicle data, in enum declaration order;
    /// previous and next walk this list as a ring.
    /// </summary>
    private List<EKnightType> mTypeKnightList = new List<EKnightType>();
    
    #region MonoBehaviour func
    private void Awake()
    {
        UnityScreenManagerGame.Instance.HideTransition();
        
        // Every enum value is tested, and a type is kept only if both checks pass, so a locked
        // type or one without vehicle data never gets an index.
        foreach (EKnightType type in Enum.GetValues(typeof(EKnightType)))
        {
            if (ProgressionManager.Instance.IsKnightTypeUnlocked(type) && VehiculeManager.Instance.GetVehiculeDataByKnightType(type) != null)
            {
                mTypeKnightList.Add(type);
            }
        }
        
        // These are added in Awake and removed in OnDestroy, so part-built and camera
        // notifications still reach this part while it is disabled.
        GarageManager.Instance.PartBuilded +=  UpdateDisplayPart;
        
        GarageManager.Instance.OnCameraTransitionStart += OnCameraTransitionStart;
        GarageManager.Instance.OnCameraTransitionEnded += OnCameraTransitionEnded;
    }

    private void Start()
    {
        // The zoom button is visible only when the current vehicle progression reports itself
        // fully built.
        m_ZoomButton.gameObject.SetActive(GarageManager.Instance.CurrentVehiculeProgression.IsVehiculeFullyBuilded());
    }

    protected void OnEnable()
    {
        InputManager.Instance.RegisterBackButton(BackButtonClick);
        m_GarageScreen.m_BackButton.onClick.AddListener(BackButtonClick);
        
        // With zero or one browsable type there is nothing to cycle to, so both arrows are
        // disabled; this also re-enables them after OnButtonBuildClicked turned them off.
        bool activateButton = mTypeKnightList.Count > 1 ? true : false;
        m_PreviousVehicle.interactable = activateButton; 
        m_NextVehicle.interactable     = activateButton; 
        
        // Each panel learns its position here and sends it back in its events, where
        // OnButtonBuildClicked writes it into VehiculePart.m_IndexInArray.
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            m_PanelPart[i].m_Index = i;
            m_PanelPart[i].ButtonBuildClicked += OnButtonBuildClicked;
            m_PanelPart[i].ButtonBuildNotEnoughBlueprint += OnButtonBuildNotEnoughBlueprint;
        }
        
        // Redraws from the index stored in the manager, so coming back to the menu shows the
        // vehicle that was last selected.
        DisplayVehicule(GarageManager.Instance.CurrentVehicleIndex);
    }
    
    protected void OnDisable()
    {
        // MonoSingleton check
        if (InputManager.IsInstantiated)
            InputManager.Instance.UnregisterBackButton(BackButtonClick);
        
        m_GarageScreen.m_BackButton.onClick.RemoveListener(BackButtonClick);
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            m_PanelPart[i].ButtonBuildClicked -= OnButtonBuildClicked;
            m_PanelPart[i].ButtonBuildNotEnoughBlueprint -= OnButtonBuildNotEnoughBlueprint;
        }
    }

    protected void OnDestroy()
    {
        // MonoSingleton check
        if (GarageManager.IsInstantiated)
        {
            GarageManager.Instance.PartBuilded -= UpdateDisplayPart;
            
            GarageManager.Instance.OnCameraTransitionStart -= OnCameraTransitionStart;
            GarageManager.Instance.OnCameraTransitionEnded -= OnCameraTransitionEnded;
        }
    }
    #endregion
    
    #region Listeners
    /// <summary>
    /// During a camera move the zoom button and every panel's build and upgrade buttons are made
    /// non-interactive, so nothing can be started mid-transition; OnCameraTransitionEnded turns
    /// them back on.
    /// </summary>
    private void OnCameraTransitionStart()
    {
        m_ZoomButton.gameObject.SetActive(GarageManager.Instance.CurrentVehiculeProgression.IsVehiculeFullyBuilded());
        m_ZoomButton.interactable = false;
        
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            m_PanelPart[i].m_ButtonBuild.GetComponent<Button>().interactable = false;
            m_PanelPart[i].m_ButtonUpgrade.GetComponent<Button>().interactable = false;
            m_PanelPart[i].m_ButtonUpgrade_MissBlueprints.GetComponent<Button>().interactable = false;
        }
    }
    
    private void OnCameraTransitionEnded()
    {
        m_ZoomButton.gameObject.SetActive(GarageManager.Instance.CurrentVehiculeProgression.IsVehiculeFullyBuilded());
        m_ZoomButton.interactable = true;
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            m_PanelPart[i].m_ButtonBuild.GetComponent<Button>().interactable = true;
            m_PanelPart[i].m_ButtonUpgrade.GetComponent<Button>().interactable = true;
            m_PanelPart[i].m_ButtonUpgrade_MissBlueprints.GetComponent<Button>().interactable = true;
        }
        
        // The panels are redrawn after the buttons are re-enabled because UpdateProgressionVisual
        // sets the upgrade button back to non-interactive for any part that is short of
        // blueprints.
        UpdateDisplayPart(null);
    }
    #endregion

    /// <summary>
    /// Reads the same shared index that the previous and next handlers update.
    /// </summary>
    public EKnightType GetKnightVehicleShown()
    {
        return mTypeKnightList[GarageManager.Instance.CurrentVehicleIndex];
    }
    
    #region Methodes
    /// <summary>
    /// Method to change the vehicule display to the previous knight type in the list
    /// </summary>
    public void DisplayPreviousVehiculeClick()
    {
        // The panels are reset first so their meter visual and any running coroutine do not carry
        // over to the next vehicle.
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            m_PanelPart[i].Clean();
        }
        
        int indexVehiculeShown = GarageManager.Instance.CurrentVehicleIndex;
        // Wraps to the end of the list: with three types, index 0 becomes 2 and index 2 becomes 1.
        indexVehiculeShown = indexVehiculeShown == 0 ? mTypeKnightList.Count - 1 : indexVehiculeShown - 1;
        
        // The index is stored in GarageManager so it survives this part being disabled, because
        // OnEnable reads it back from there.
        GarageManager.Instance.CurrentVehicleIndex = indexVehiculeShown;
        DisplayVehicule(indexVehiculeShown);
        
        m_ZoomButton.gameObject.SetActive(GarageManager.Instance.CurrentVehiculeProgression.IsVehiculeFullyBuilded());
    }
    
    /// <summary>
    /// Method to change the vehicule display to the next knight type in the list
    /// </summary>
    public void DisplayNextVehiculeClick()
    {
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            m_PanelPart[i].Clean();
        }
        
        int indexVehiculeShown = GarageManager.Instance.CurrentVehicleIndex;
        // Wraps to the start of the list: with three types, index 2 becomes 0 and index 0 becomes
        // 1.
        indexVehiculeShown = indexVehiculeShown +1 == mTypeKnightList.Count ? 0 : indexVehiculeShown +1;
        
        GarageManager.Instance.CurrentVehicleIndex = indexVehiculeShown;
        DisplayVehicule(indexVehiculeShown);
        
        m_ZoomButton.gameObject.SetActive(GarageManager.Instance.CurrentVehiculeProgression.IsVehiculeFullyBuilded());
    }
    
    public void ZoomClick()
    {
        // Zoom does nothing unless the manager is in upgrade mode.
        if (GarageManager.Instance.IsInUpgradeMode())
        {
            GarageManager.Instance.SwitchScreenToInteraction();
        }
    }
    
    /// <summary>
    /// BackButton has been clicked
    /// </summary>
    public override void BackButtonClick()
    {
        // early exit
        if (ApplicationManager.Instance.IsValidateCameraRestrictionCoroutineRunning) return;
        
        // Back is ignored while the back button is non-interactive, while a popup layer is active
        // or while a video is playing.
        if (m_GarageScreen.m_BackButton.interactable && BelmeZa.ScreenManager.Instance.IsLayerActive(UnityScreenManagerGame.Instance.m_PopupLayer) == false && VideoPlaybackManager.Instance.IsPlaying == false)
        {
            // Both back hooks are dropped before going back, so further presses do not reach this
            // part until OnEnable registers them again.
            InputManager.Instance.UnregisterBackButton(BackButtonClick);
            m_GarageScreen.m_BackButton.onClick.RemoveListener(BackButtonClick);
            UnityScreenManagerGame.Instance.GoBack();
        }
    }
    
    public void ScanButtonClick()
    {
        // The scan starts only through the success callback, after ApplicationManager has
        // validated the camera restriction.
        ApplicationManager.Instance.ValidateCameraRestriction(ValidateCameraRestrictionSuccess, m_GarageScreen);
    }

    private void ValidateCameraRestrictionSuccess()
    {
        CombatTransitionManager.Instance.BeginScan(false);
    }
    #endregion
    
    #region Vehicule Part Display and build
    /// <summary>
    /// The argument is ignored and every panel is redrawn from the current vehicle and its
    /// progression, so the null calls made after a transition or a vehicle change do the same work
    /// as a PartBuilded notification.
    /// </summary>
    private void UpdateDisplayPart(VehiculePart aVehiculePart)
    {
        EKnightType type = mTypeKnightList[GarageManager.Instance.CurrentVehicleIndex];
        VehiculeProgression VehiculeProgression = ProgressionManager.GarageProgressionManager.GetVehiculeProgressionByKnight(type);
        
        for (int i = 0; i < m_PanelPart.Count; ++i)
        {
            // Panel i shows part i of the vehicle data, so the vehicle must define at least as
            // many parts as there are panels.
            VehiculePart vehiculePart = mCurrentVehiculeDisplayed.m_VehiculePart[i];
            VehiculePartProgression vehiculePartProgression = VehiculeProgression.GetPartProgressionByVehiclePartType(vehiculePart.PartType);
            m_PanelPart[i].DisplayPart(mCurrentVehiculeDisplayed.KnightType, vehiculePart, vehiculePartProgression);
        }
    }
    
    private void OnButtonBuildClicked(VehiculePart aVehiculePart, int aIndex)
    {
        // The panel's position is written onto the part before the part is handed to the build
        // screen.
        aVehiculePart.m_IndexInArray = aIndex;
        
        GarageManager.Instance.SwitchScreenToBuild(aVehiculePart);
        
        // Browsing stays locked while building; OnEnable unlocks it again when more than one type
        // exists.
        m_PreviousVehicle.interactable = false;
        m_NextVehicle.interactable = false;
    }

    private void OnButtonBuildNotEnoughBlueprint(VehiculePart aVehiculePart, int aIndex)
    {
        // The choice of popup depends only on whether the shop is unlocked.
        if (OnboardingManager.Instance.IsShopUnlocked)
        {
            BelmeZa.ScreenManager.Instance.ShowScreen(EScreenMap.GetValue(EScreen.BlueprintMissingPopup).m_Screen);
        }
        else
        {
            BelmeZa.ScreenManager.Instance.ShowScreen(EScreenMap.Value[EScreen.BlueprintPopup].m_Screen);
        }
    }
    
    private void DisplayVehicule(int aIndex)
    {
        // Sets the field that UpdateDisplayPart reads, so it must run before that call.
        mCurrentVehiculeDisplayed = VehiculeManager.Instance.GetVehiculeDataByKnightType(mTypeKnightList[aIndex]);

        VehiculeName.text = mCurrentVehiculeDisplayed.m_NameLocID.Text;
        Description.text = mCurrentVehiculeDisplayed.m_DescriptionLocID.Text;
        UpdateDisplayPart(null);
        GarageManager.Instance.DisplayVehicule(mCurrentVehiculeDisplayed);
    }
    #endregion
}
