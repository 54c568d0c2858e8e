using UnityEngine;
using System.Collections;
using BelmeZa;
using System;
using System.Collections.Generic;

#if ENABLE_ANALYTICS
#endif


public class GarageManager : MonoSingleton<GarageManager>
{
    private const float MOVE_CAMERA_DURATION = 1f;
    private const string VEHICLE_ANIM_NAME = "Interact";
    private const float TIME_BEFORE_FADE = 2f;

    public Camera MainCamera;
    public VehiculeAnchor m_VehiculeAnchor;
    public GameObject m_CameraPositionBuild;
    public GameObject m_AnchorPositionBuild;
    public Color m_NotEnoughBluePrint;
    public Color m_EnoughBluePrint;
    public LocalizationID m_CompletedID;
    public GameObject m_VehicleRotater;
    public FollowMouseLimiter m_FollowMouseLimiter;
    public PartToBuildSpawnLocation m_AddonSpawnLocation;
    public VehiculeBuildFollowMouse.VehiculeBuildConfig m_BuildPartConfig;
    public float m_MaxRotationForClick = 0.0001f;
    public float m_MaxRotationSpeed = 40f;
    public float m_MaxLooseRotationSpeed = 40f;
    public float m_RotationSpeed = 20f;
    public float m_DecelSpeed = 10f;

    public float m_BuildWaitTime = 3f;
    public float m_CelebrationTime = 4f;

    public float m_MinMovePartY;
    public float m_MaxMovePartY;
	
    private int m_CurrentVehicleIndex = ProgressionManager.Instance.IsKnightTypeUnlocked(EKnightType.Axl) ?1:0;
    private VehiculeData mCurrentVehiculeDisplayed;
    private VehiculeProgression mCurrentVehiculeProgression;
    private GameObject mCurrentVehicule;
    private VehiculeReference mVehiculeReference;
    private Animator mVehiculeAnimator;
    private GameObject mVehiculePartToBuild;
    private Vector3 mOriginalAnchorPosition;
    private Vector3 mOriginalCameraPosition;
    private EGarageState mCurrentState;

    private GarageScreen m_GarageScreen;
    private int[] m_UpgradeCount = new int[3];
    private List<List<Material>> m_MaterialsToGlowWhenBuilding = new List< List<Material> >();
    private List<Material> m_MaterialsToFadeInWhenBuilding = new List<Material>();


    public enum EGarageState
    {
        INTERACTION_MODE,
        BUILD_MODE,
        UPGRADE_MODE
    }
    public event System.Action<VehiculePart> PartBuilded;
    public event System.Action<GameObject> OnNewVehiclePresented;
    public event System.Action OnCameraTransitionStart;
    public event System.Action OnCameraTransitionEnded;

    private EGarageState CurrentState
    {
        set {
            mCurrentState = value;
            m_VehicleRotater.SetActive(value == EGarageState.UPGRADE_MODE || value == EGarageState.INTERACTION_MODE);
        }
    }

    //Accessors
    public int CurrentVehicleIndex { get { return m_CurrentVehicleIndex; } set { m_CurrentVehicleIndex = value; } }
    public GarageScreen GarageScreen { get {return m_GarageScreen; } }
    // Access current vehicule
    public GameObject CurrentVehicule { 
		get { 
			return mCurrentVehicule; 
		} 
		private set{
            if (OnNewVehiclePresented != null)
            {
                OnNewVehiclePresented.Invoke(value);
            }
			mCurrentVehicule = value;
		} 
	}
    public VehiculeData CurrentVehiculeData { get { return mCurrentVehiculeDisplayed;  } }
	public VehiculeProgression CurrentVehiculeProgression {
		get{
			return mCurrentVehiculeProgression ?? ProgressionManager.Instance.GarageProgression.GetVehiculeProgressionByKnight( EKnightType.Clay );
		}
	}
    public GameObject CurrentVehiculePartToBuild { get { return mVehiculePartToBuild; } }

    public List<List<Material>> MaterialsToGlowWhenBuilding { get { return m_MaterialsToGlowWhenBuilding; } }
    public List<Material> MaterialsToFadeInWhenBuilding { get { return m_MaterialsToFadeInWhenBuilding; } }

    //Methods
	public bool IsInUpgradeMode(){ return mCurrentState == EGarageState.UPGRADE_MODE; }
	public bool IsInBuildMode(){ return mCurrentState == EGarageState.BUILD_MODE; }
	
    protected override void Init()
    {
    }

    IEnumerator Start()
    {
        CurrentState = EGarageState.UPGRADE_MODE;
        mOriginalAnchorPosition = m_VehiculeAnchor.transform.position;
        mOriginalCameraPosition = MainCamera.transform.position;
        AnalyticsManager.ScreenAnalytics.StartLogVehicleUpgradeScreenEvent();
        m_MaterialsToGlowWhenBuilding.Add(new List<Material>());
        m_MaterialsToGlowWhenBuilding.Add(new List<Material>());
        m_MaterialsToGlowWhenBuilding.Add(new List<Material>());
        yield return UnityScreenManagerGame.Instance.ChangeScreen(EScreen.GarageScreen).coroutine;
        yield return null;
        m_GarageScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GarageScreen].m_Screen) as GarageScreen;
        m_GarageScreen.ActivateMenu();
        DisplayVehicule( VehiculeManager.Instance.GetVehiculeDataByKnightType( EKnightType.Clay ) );
    }
    // detroi le véhicule 
    protected void OnDestroy()
    {
        DestroyPreviousVehicule();
        if ( AnalyticsManager.IsInstantiated )
        {
#if ENABLE_ANALYTICS
            AnalyticsManager.ScreenAnalytics.EndLogVehicleUpgradeScreenEvent();
#endif
        }
    }

    public void SwitchScreenToInteraction()
    {
        CurrentState = EGarageState.INTERACTION_MODE;
        StopAllCoroutines();     
        ShowGarageInteractionScreen(false);
    }

    public void SwitchScreenToUpgradeView()
    {
        StopAllCoroutines();  
        CurrentState = EGarageState.UPGRADE_MODE;
        DeleteVehiculePartToBuild();
        m_GarageScreen.m_CallbackOnCameraTransitionDone = () => m_GarageScreen.ActivateMenu();
        m_GarageScreen.m_InteractionPart.m_PlacerTutorialAnimator.gameObject.SetActive(false);
		StartCoroutine(MoveCameraAndAnchor(mOriginalAnchorPosition, mOriginalCameraPosition, false));
        mCurrentVehicule.GetComponent<BoxCollider>().enabled = true;
        if (mCurrentVehiculeDisplayed.KnightType == EKnightType.Lance && mVehiculeAnimator.GetBool(VEHICLE_ANIM_NAME))
        {
			mVehiculeAnimator.SetBool(VEHICLE_ANIM_NAME, false);
        }
    }

    public void SwitchScreenToBuild(VehiculePart aVehiculePart)
    {

        CurrentState = EGarageState.BUILD_MODE;
        mCurrentVehicule.GetComponent<BoxCollider>().enabled = false;
        StopAllCoroutines();
        ShowGarageInteractionScreen( true );
        DisplayVehiculePartToBuild( aVehiculePart ) ;
    }

    public void DisplayVehicule(VehiculeData aVehiculeData)
    {
        Vector3 lRotation = Vector3.zero;
        if (mCurrentVehicule != null)
        {
            lRotation = mCurrentVehicule.transform.eulerAngles;
            DestroyPreviousVehicule();
        }

        mCurrentVehiculeDisplayed = aVehiculeData;
        mCurrentVehiculeProgression = ProgressionManager.Instance.GarageProgression.GetVehiculeProgressionByKnight(mCurrentVehiculeDisplayed.KnightType);

		CurrentVehicule = Instantiate(mCurrentVehiculeDisplayed.VehiculeMesh.target) as GameObject;
		mVehiculeReference = mCurrentVehicule.GetComponent<VehiculeReference>();
		mVehiculeAnimator = mCurrentVehicule.GetComponentInChildren<Animator>();
        mVehiculeReference.transform.eulerAngles = lRotation;
		mVehiculeReference.transform.SetParent( m_VehiculeAnchor.transform ,true);
		mVehiculeReference.transform.localPosition = Vector3.zero;
		m_VehiculeAnchor.VehiculeTransform = mVehiculeReference.transform;
        m_VehiculeAnchor.m_Platform.SetParent(m_VehiculeAnchor.VehiculeTransform);

        if (mCurrentVehiculeProgression.IsVehiculeFullyBuilded())
        {
            m_VehiculeAnchor.PlayCelebrationFX(false);
        }
        else
        {
            m_VehiculeAnchor.KillCelebrationFX();
        }
        
        DeactivatePart();
    }

    private void DeleteVehiculePartToBuild()
    {
        if (mVehiculePartToBuild == null)
        {
            return;
        }
        VehiculeBuildFollowMouse lVBFM = mVehiculePartToBuild.GetComponent<VehiculeBuildFollowMouse>();
        lVBFM.PartBuilded -= OnPartBuilded;
        Destroy(mVehiculePartToBuild);
        mVehiculePartToBuild = null;
    }

    #region GarageInteractionScreen
    // passe en mode build part to upgrade
    private void ShowGarageInteractionScreen( bool aVehiculeFaceCam )
    {
		m_GarageScreen.ActivateInteraction();
        m_GarageScreen.m_InteractionPart.m_TapToPlayText.gameObject.SetActive(false);
        mOriginalAnchorPosition = m_VehiculeAnchor.transform.position;
        mOriginalCameraPosition = MainCamera.transform.position;

        StartCoroutine(MoveCameraAndAnchor(m_AnchorPositionBuild.transform.position, m_CameraPositionBuild.transform.position, aVehiculeFaceCam));
    }
    #endregion


    private void DisplayVehiculePartToBuild(VehiculePart aVehiculePart)
    {
        mVehiculePartToBuild = Instantiate(mCurrentVehiculeDisplayed.VehiculeMesh.target) as GameObject;
        mVehiculePartToBuild.transform.rotation = m_VehiculeAnchor.transform.rotation;
        mVehiculePartToBuild.transform.localScale = m_VehiculeAnchor.transform.GetChild(0).localScale;

        mVehiculePartToBuild.transform.position = new Vector3(m_VehiculeAnchor.transform.position.x, m_VehiculeAnchor.transform.position.y, m_VehiculeAnchor.transform.position.z);

        VehiculeBuildFollowMouse lVBFM = mVehiculePartToBuild.AddComponent<VehiculeBuildFollowMouse>();
        lVBFM.MainCamera = MainCamera;
        lVBFM.TargetPosition = m_VehiculeAnchor.transform;
        lVBFM.PartBuilded += OnPartBuilded;
        lVBFM.VehiculePart = aVehiculePart;

        VehiculeReference lVehiculeRef = mVehiculePartToBuild.GetComponent<VehiculeReference>();

        m_MaterialsToFadeInWhenBuilding.Clear();
        for (int i = 0; i < lVehiculeRef.PartsData.Count; i++)
        {
            if (i == aVehiculePart.m_IndexInArray)
            {
                for (int j = 0; j < lVehiculeRef.PartsData[i].m_Mesh.Count; j++)
                {
                    lVehiculeRef.PartsData[i].m_Mesh[j].materials = mVehiculeReference.PartsData[i].m_BuildedMat.ToArray();
                    m_MaterialsToFadeInWhenBuilding.AddRange(lVehiculeRef.PartsData[i].m_Mesh[j].materials);
                    VehiculePartFX lFX = lVehiculeRef.PartsData[i].m_Mesh[j].GetComponent<VehiculePartFX>();
                    if (lFX != null)
                    {
                        lFX.PlayFXGlowOrange();
                    }
                }
            }
            else
            {
                for (int j = 0; j < lVehiculeRef.PartsData[i].m_Mesh.Count; j++)
                {
                    lVehiculeRef.PartsData[i].m_Mesh[j].gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnPartBuilded(VehiculePart aVehiculePart)
    {
        VehiculePartProgression lCurrentProgression = mCurrentVehiculeProgression.GetPartProgressionByVehiclePartType(aVehiculePart.PartType);

        {
            if (InventoryManager.Instance.ConsumeBlueprintForVehiculeSlot(mCurrentVehiculeDisplayed.KnightType, aVehiculePart.PartType))
            {
                lCurrentProgression.CurrentLevel++;
                lCurrentProgression.IsBuilded = true;
                lCurrentProgression.UpgradeTimer.Ongoing = false;
                lCurrentProgression.IsPlacedOnVehicule = true;
                
                DisplayVehicule(mCurrentVehiculeDisplayed);
                for (int i = 0; i < mVehiculeReference.PartsData.Count; i++)
                {

                    if (i == aVehiculePart.m_IndexInArray || mCurrentVehiculeProgression.IsVehiculeFullyBuilded())
                    {
                        for (int j = 0; j < mVehiculeReference.PartsData[i].m_Mesh.Count; j++)
                        {
                            VehiculePartFX lFX = mVehiculeReference.PartsData[i].m_Mesh[j].GetComponent<VehiculePartFX>();
                            if ( lFX!= null)
                            {
                                lFX.PlayFXDissolve();
                            }
                        }
                    }
                }
                if (PartBuilded != null)
                {
                    PartBuilded.Invoke(aVehiculePart);
                }

                RemoveVehicleNotificationFlow(aVehiculePart);

                DeleteVehiculePartToBuild();
                StartCoroutine(PartBuildedCelebration());
                m_UpgradeCount[(int)aVehiculePart.PartType]++;

                //Save Point
                SaveManager.Instance.SaveGameData(null, false); 
            }           
        }
    }

    private void RemoveVehicleNotificationFlow(VehiculePart aVehiclePart)
    {
        NotifIconManager lNotifIconManager = NotifIconManager.Instance;
        switch (aVehiclePart.PartType)
        {
            case EBlueprintVehiclePartType.VehiclePart1:
                switch(mCurrentVehiculeDisplayed.KnightType)
                {
                    case EKnightType.Aaron:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageAaronTopPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.AaronCarTopPart);
                        }
                        break;
                    case EKnightType.Axl:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageAxlTopPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.AxlCarTopPart);
                        }
                        break;
                    case EKnightType.Clay:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageClayMiddlePart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.ClayCarMiddlePart);
                        }
                        break;
                    case EKnightType.Macy:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageMacyDownPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.MacyCarDownPart);
                        }
                        break;
                    case EKnightType.Lance:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageLanceMiddlePart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.LanceCarMiddlePart);
                        }
                        break;
                }
                
                break;
            case EBlueprintVehiclePartType.VehiclePart2:
                switch (mCurrentVehiculeDisplayed.KnightType)
                {
                    case EKnightType.Aaron:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageAaronMiddlePart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.AaronCarMiddlePart);
                        }
                        break;
                    case EKnightType.Axl:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageAxlMiddlePart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.AxlCarMiddlePart);
                        }
                        break;
                    case EKnightType.Clay:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageClayDownPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.ClayCarDownPart);
                        }
                        break;
                    case EKnightType.Macy:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageMacyMiddlePart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.MacyCarMiddlePart);
                        }
                        break;
                    case EKnightType.Lance:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageLanceTopPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.LanceCarTopPart);
                        }
                        break;
                }
                
                break;
            case EBlueprintVehiclePartType.VehiclePart3:
                switch (mCurrentVehiculeDisplayed.KnightType)
                {
                    case EKnightType.Aaron:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageAaronDownPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.AaronCarDownPart);
                        }
                        break;
                    case EKnightType.Axl:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageAxlDownPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.AxlCarDownPart);
                        }
                        break;
                    case EKnightType.Clay:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageClayTopPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.ClayCarTopPart);
                        }
                        break;
                    case EKnightType.Macy:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageMacyTopPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.MacyCarTopPart);
                        }
                        break;
                    case EKnightType.Lance:
                        if (lNotifIconManager.CheckStepActive(ENotifIconStep.GarageLanceDownPart, true))
                        {
                            lNotifIconManager.RemoveFlow(ENotifIconFlow.LanceCarDownPart);
                        }
                        break;
                }
                
                break;
        }
    }

    private IEnumerator PartBuildedCelebration()
    {
        float lWaitTime = m_BuildWaitTime;
        float lRemoveTimeFromWaitTime = 0f;

        bool lIsFullyBuilt = mCurrentVehiculeProgression.IsVehiculeFullyBuilded();
        if (lIsFullyBuilt)
        {
#if ENABLE_ANALYTICS
           // Logging.
           AnalyticsManager.EconomyAnalytics.LogVehicleBuilt( mCurrentVehiculeProgression.m_KnightType );
#endif
           bool lButtonMnuType = (mCurrentVehiculeProgression.m_KnightType == EKnightType.Clay || mCurrentVehiculeProgression.m_KnightType == EKnightType.Aaron);
            m_GarageScreen.m_InteractionPart.m_IconShoot.SetActive( lButtonMnuType );
            m_GarageScreen.m_InteractionPart.m_IconPlay.SetActive( !lButtonMnuType );
            m_GarageScreen.m_InteractionPart.m_InteractionButton.gameObject.SetActive(true);
            m_GarageScreen.m_InteractionPart.m_InteractionButton.interactable = false;
            m_GarageScreen.m_BackButton.interactable = false;
            m_VehiculeAnchor.PlayCelebrationFX(true);
            m_GarageScreen.m_InteractionPart.PlayCelebration(mCurrentVehiculeProgression.m_KnightType);
            m_GarageScreen.m_InteractionPart.PlayKnightTopSpeedSFX(mCurrentVehiculeProgression.m_KnightType, 2f);
            yield return new WaitForSeconds(2f);
            lRemoveTimeFromWaitTime = 2f;
            m_GarageScreen.m_InteractionPart.PlayPositiveQuote(mCurrentVehiculeProgression.m_KnightType);
            lWaitTime = m_CelebrationTime ;
        }

        yield return new WaitForSeconds(lWaitTime - lRemoveTimeFromWaitTime);
        
        if (!lIsFullyBuilt)
        {
            SwitchScreenToUpgradeView();
        }

        else
        {
            CurrentState = EGarageState.INTERACTION_MODE;
            m_GarageScreen.m_InteractionPart.m_InteractionButton.interactable = true;
            m_GarageScreen.m_BackButton.interactable = true;
        }
    }

    private void DeactivatePart()
    {
        for (int i = 0; i < mCurrentVehiculeProgression.m_Parts.Count; i++)
        {
            m_MaterialsToGlowWhenBuilding[i].Clear();
        }

        for (int i = 0; i < mCurrentVehiculeProgression.m_Parts.Count; i++ )
        {
            int lPartIndex = GetPartIndex((EBlueprintVehiclePartType)i);
            if (mCurrentVehiculeProgression.m_Parts[i].CurrentLevel ==0)
            {
                for (int j = 0; j < mVehiculeReference.PartsData[lPartIndex].m_Mesh.Count; j++)
                {
                    mVehiculeReference.PartsData[lPartIndex].m_Mesh[j].materials = mVehiculeReference.PartsData[lPartIndex].m_NotBuildedMat.ToArray();
                    m_MaterialsToGlowWhenBuilding[lPartIndex].AddRange(mVehiculeReference.PartsData[lPartIndex].m_Mesh[j].materials);
                }   
            }
            else
            {
                for (int j = 0; j < mVehiculeReference.PartsData[lPartIndex].m_Mesh.Count; j++)
                {
                    mVehiculeReference.PartsData[lPartIndex].m_Mesh[j].materials = mVehiculeReference.PartsData[lPartIndex].m_BuildedMat.ToArray();
                }   
            }
        }
    }

    private int GetPartIndex(EBlueprintVehiclePartType aPartType)
    {
        List<VehiculePart> lPartList = mCurrentVehiculeDisplayed.m_VehiculePart;
        int lPartIndex = 0;
        for (int i = 0; i < lPartList.Count; i++)
        {
            if (lPartList[i].PartType == aPartType)
            {
                lPartIndex = i;
                break;
            }
        }
        return lPartIndex;
    }

    private void DestroyPreviousVehicule()
    {
        Destroy(mCurrentVehicule);
        mCurrentVehicule = null;
        mVehiculeReference = null;
    }

    private IEnumerator MoveCameraAndAnchor(Vector3 aAnchorPosition, Vector3 aCameraPosition, bool aResetVehiculeRotation)
    {
        if (OnCameraTransitionStart != null)
        {
            OnCameraTransitionStart.Invoke();
        }

        float time = 0f;
        m_VehiculeAnchor.IsActive = !m_VehiculeAnchor.IsActive;
        Vector3 lStartPosition = MainCamera.transform.position;
		Vector3 startVehiculeRotation = m_VehiculeAnchor.VehiculeTransform.rotation.eulerAngles;
		do
        {
            time += Time.deltaTime;
            MainCamera.transform.position = Vector3.Lerp(lStartPosition, aCameraPosition, time);
			if (aResetVehiculeRotation)
			{
				m_VehiculeAnchor.VehiculeTransform.localEulerAngles = new Vector3(m_VehiculeAnchor.VehiculeTransform.localEulerAngles.x, Mathf.Lerp(startVehiculeRotation.y, 0f, time), m_VehiculeAnchor.VehiculeTransform.localEulerAngles.z);
			}
			yield return null;
        }
		while (time < MOVE_CAMERA_DURATION);

        if (OnCameraTransitionEnded != null)
        {
            OnCameraTransitionEnded.Invoke();
        }
    }
}
