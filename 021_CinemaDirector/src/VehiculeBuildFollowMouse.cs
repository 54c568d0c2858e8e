using UnityEngine;
using System;
using BelmeZa;
using System.Collections.Generic;

/// <summary>
/// 	Cette classe gère l'interface de construction du véhicule.
/// 	La partie est assignée à la souris, avec des contraintes d'emplacement.
/// 	Le tout-petit paquet de code ci-dessous étend les utilisations de la classe plus loin qu'un simple `drag and drop'.
/// 	Le "jeu" a plusieurs étapes qui devaient être gérées de manière spécifique.
/// </summary>
public class VehiculeBuildFollowMouse : MonoBehaviour
{
	/// <summary>
	/// États de la machine d'état du comportement de la partie à construire
	/// </summary>
	private enum EState
	{
		NONE,
		WAIT_FOR_CAMERA_PLACEMENT,
		WAIT_FOR_FADEIN,
		WAIT_FOR_CLICK,
		DRAG_N_DROP_TUTO_FADE_IN,
		DRAG_N_DROP_TUTO_LERP,
		DRAG_N_DROP_TUTO_FADE_OUT,
		DRAGGING,
		LERPBACK,
		ENDING
	}

	/// <summary>
	/// Configuration du tutoriel et des temps nécessaires lors du build d'une partie du véhicule 
	/// </summary>  
	[Serializable]
	public class VehiculeBuildConfig
	{
		public float m_WaitTimeBeforeShowingDragNDropTutorial;
		public float m_DissolveTime = 1f;
		public float m_PingPongGlowSpeed = 2f;
		public float m_LerpbackTime = 3f;
		public float m_DragNDropTutoLerpTime = 2f;
		public float m_DragNDropIdleOutTime = 1f;
	}

	/// <summary>
	/// Distance acceptable entre le collider parent de la partie en place et la partie à construire à partir de laquelle elle
	/// passe en mode "en place" pendant la phase de construction.
	/// </summary>
	private const float STICK_ON_TARGET_DISTANCE = 0.6f;

	/// <summary>
	/// Facteur appliqué lors d'un redimensionnement des écrans.
	/// </summary>
	private const float SCREEN_FACTOR = 2f;

	/// <summary>
	/// Chaîne de caractère utilisée pour atteindre l'intensité de couleur des matériaux associés.
	/// </summary>
	private const string STR_HOLO_COLOR_CONTENT = "_Color";

	/// <summary>
	/// Chaîne de caractère utilisée pour atteindre la valeur de dissolving.
	/// </summary>
	private const string STR_VEHICLE_DISSOLVE_PROP_CONTENT = "_Dissolve";

	/// <summary>
	/// Chaîne de caractère utilisée pour atteindre le paramètre d'entrée de l'animation du tutoriel.
	/// </summary>
	private const string STR_IN_TUTO_ANIM = "In";

	/// <summary>
	/// Valeur de dissolving au début de l'état WAIT_FOR_FADEIN.
	/// </summary>
	private const float MIN_DISSOLVE = -0.5f;

	/// <summary>
	/// Valeur de dissolving à la fin de l'état WAIT_FOR_FADEIN.
	/// </summary>
	private const float MAX_DISSOLVE = 1f;

	/// <summary>
	/// Référence de la caméra à manipuler.
	/// </summary>
	public Camera MainCamera;

	/// <summary>
	/// Référence au transform de la position cible.
	/// </summary>
	public Transform TargetPosition;

	/// <summary>
	/// Référence à la classe VehiculePart correpondante à la partie que l'on construit actuellement.
	/// </summary>
	public VehiculePart VehiculePart;

	/// <summary>
	/// La couleur Orange utilisée à l'intérieur du glow.
	/// </summary>
	private readonly Color COLOR_ORANGE = new Color(1.0f, 0.5f, 0.0f, 1.0f);

	public float m_PingPongGlowSpeed = 2f;
	public float m_LerpbackTime = 3f;
	public float m_DragNDropTutoLerpTime = 2f;
	public float m_DragNDropIdleOutTime = 1f;
	public bool m_PreventGlow;
	public float m_DissolveTime = 1f;

	/// <summary>
	/// Liste des matériaux des rendus à illuminer.
	/// </summary>
	private List<Material> m_VehicleMaterials = new List<Material>();

	/// <summary>
	/// Liste des couleurs des rendus à illuminer.
	/// </summary>
	private List<Color> m_VehicleColors = new List<Color>();

	/// <summary>
	/// Liste des matériaux des rendus à faire apparaître.
	/// </summary>
	private List<Material> m_AddonPartMaterials = new List<Material>();

	/// <summary>
	/// Temps d'attente avant l'apparition du tutoriel de Drag And Drop.
	/// </summary>
	public float m_WaitTimeBeforeShowingDragNDropTutorial;

	/// <summary>
	/// Attente réelle avant l'apparition du tutoriel de Drag And Drop. 
	/// </summary>
	private float m_ActualWaitTimeBeforeShowingDragNDropTutorial;

	/// <summary>
	/// Indique si la pièce est en place.
	/// </summary>
	private bool m_IsInPosition = false;

	/// <summary>
	/// Temps écoulé dans l'état courant.
	/// </summary>
	private float m_CurrentStateUpdateTime = 0f;

	/// <summary>
	/// Position de la pièce lors de son spawn.
	/// </summary>
	private Vector3 m_SpawnPosition;

	/// <summary>
	/// Position de la souris lors du relâchement d'un drag pendant l'état DRAGGING.
	/// </summary>
	private Vector3 m_MouseReleaseDragLastPos;

	/// <summary>
	/// Position du raycast au début de l'état Dragging.
	/// </summary>
	private Vector3 m_StartDraggingPos;

	/// <summary>
	/// Différence entre la position calculée de la pièce au début du Drag et son origine. 
	/// </summary>
	private Vector3 m_StartDraggingPos_PartDelta;

	/// <summary>
	/// Indique si le tutoriel de Drag And Drop a déjà lancé son fondu de sortie.
	/// </summary>
	private bool m_DragNDropTuto_HasFadedOut;

	/// <summary>
	/// Position de départ du tutoriel de Drag And Drop.
	/// </summary>
	private Vector2 m_DragNDropTuto_StartPosition;

	/// <summary>
	/// Position d'arrivée du tutoriel de Drag And Drop.
	/// </summary>
	private Vector2 m_DragNDropTuto_EndPosition;

	/// <summary>
	/// Partie de l'écran du garage chargée des interactions.
	/// </summary>
	private GarageInteractionScreenPart m_GarageInteractionScreen;

	/// <summary>
	/// Animateur de la main du tutoriel.
	/// </summary>
	private GarageHandAnimator m_GarageHandAnimator;

	/// <summary>
	/// Machine d'état du comportement de la partie à construire.
	/// </summary>
	private StateMachineGame m_StateMachine;

	/// <summary>
	/// Évènement déclenché lors de la fin du build de la pièce.
	/// </summary>
	public event Action<VehiculePart> PartBuilded;

	/// <summary>
	/// Change l'état de la machine d'état de cette classe.
	/// </summary>
	/// <param name="aState">État dans lequel on souhaite se rendre</param>
	private void SetState(EState aState)
	{
		// The timer resets before the state change so the OnEnter callback of the new state, and
		// the next Update, start counting from zero.
		m_CurrentStateUpdateTime = 0f;
		m_StateMachine.SetState(aState);
	}

	/// <summary>
	/// Appelé par Unity lors du spawn de l'objet.
	/// </summary>
	private void Start()
	{
		// The state machine must exist before InitStateMachine registers callbacks and before
		// SetState at the end of Start.
		m_StateMachine = new StateMachineGame();
		InitStateMachine();

		GarageManager garageManager = MonoSingleton<GarageManager>.Instance;
		VehiculeBuildConfig config = garageManager.m_BuildPartConfig;

		// These public fields are overwritten from the shared GarageManager config, so values set
		// on the component itself are lost at Start.
		m_DissolveTime = config.m_DissolveTime;
		m_PingPongGlowSpeed = config.m_PingPongGlowSpeed;
		m_LerpbackTime = config.m_LerpbackTime;
		m_WaitTimeBeforeShowingDragNDropTutorial = config.m_WaitTimeBeforeShowingDragNDropTutorial;
		m_DragNDropTutoLerpTime = config.m_DragNDropTutoLerpTime;
		m_DragNDropIdleOutTime = config.m_DragNDropIdleOutTime;

		// On récupère les matériaux à manipuler.
		m_VehicleMaterials = garageManager.MaterialsToGlowWhenBuilding[VehiculePart.m_IndexInArray];

		// On récupère la couleur que l'on doit avoir actuellement sur chaque matériau.
		m_VehicleColors.Clear();
		// Colors are read once here, before any glow, so they hold the materials' colors as they
		// were when this part spawned.
		for (int materialIndex = 0; materialIndex < m_VehicleMaterials.Count; ++materialIndex)
		{
			m_VehicleColors.Add(m_VehicleMaterials[materialIndex].GetColor(STR_HOLO_COLOR_CONTENT));
		}

		// On récupère les matériaux à faire apparaître.
		m_AddonPartMaterials = garageManager.MaterialsToFadeInWhenBuilding;
		// Every fade-in material starts fully dissolved at -0.5 so the WAIT_FOR_FADEIN lerp begins
		// from nothing.
		for (int materialIndex = 0; materialIndex < m_AddonPartMaterials.Count; ++materialIndex)
		{
			// On initialise la valeur de dissolving.
			m_AddonPartMaterials[materialIndex].SetFloat(STR_VEHICLE_DISSOLVE_PROP_CONTENT, MIN_DISSOLVE);
		}

		// On aligne le limiteur sur la profondeur de la position cible.
		garageManager.m_FollowMouseLimiter.UpdatePosition(TargetPosition.position.z);

		// On initialise les visuels de la partie.
		m_SpawnPosition = garageManager.m_AddonSpawnLocation.GetKnightVehiclePartSpawnPosition(garageManager.CurrentVehiculeData.KnightType, VehiculePart.m_IndexInArray);
		// The spawn point keeps its X from the spawn table but takes depth from the vehicle and
		// height from the floor limit, so the part starts resting on the floor in the vehicle's
		// plane.
		m_SpawnPosition.z = garageManager.CurrentVehicule.transform.position.z;
		m_SpawnPosition.y = garageManager.m_FollowMouseLimiter.FloorMinimumY;
		transform.position = m_SpawnPosition;

		// Subscribed here and removed in OnDestroy; the state only leaves
		// WAIT_FOR_CAMERA_PLACEMENT through this event.
		garageManager.OnCameraTransitionEnded += OnCameraTransitionEnded;
		SetState(EState.WAIT_FOR_CAMERA_PLACEMENT);
	}

	/// <summary>
	/// Appelé par Unity lors de la destruction de l'objet.
	/// </summary>
	private void OnDestroy()
	{
		// Hand animator handlers are removed first so a destroyed part no longer reacts to
		// tutorial animation ends.
		ClearGarageTutoStuff();

		// The guard skips the unsubscribe when the manager is already gone, as on scene teardown,
		// instead of creating or touching a missing instance.
		if (MonoSingleton<GarageManager>.IsInstantiated)
		{
			MonoSingleton<GarageManager>.Instance.OnCameraTransitionEnded -= OnCameraTransitionEnded;
		}
	}

	/// <summary>
	/// Initialise la machine d'état du comportement des pièces à construire.
	/// </summary>
	private void InitStateMachine()
	{
		m_StateMachine.AddState(EState.WAIT_FOR_CAMERA_PLACEMENT, StateMachineGame.TypeActionState.OnEnter, OnEnterWaitForCameraPlacement);
		m_StateMachine.AddState(EState.WAIT_FOR_CAMERA_PLACEMENT, StateMachineGame.TypeActionState.OnExit, OnExitWaitForCameraPlacement);

		m_StateMachine.AddState(EState.WAIT_FOR_FADEIN, StateMachineGame.TypeActionState.OnEnter, OnEnterWaitForFadeIn);
		m_StateMachine.AddState(EState.WAIT_FOR_FADEIN, StateMachineGame.TypeActionState.Update, OnUpdateWaitForFadeIn);

		m_StateMachine.AddState(EState.WAIT_FOR_CLICK, StateMachineGame.TypeActionState.Update, OnUpdateWaitForClick);

		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_FADE_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterDragNDropTutoFadeIn);
		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_FADE_IN, StateMachineGame.TypeActionState.Update, OnUpdateDragNDropTutoFadeInOrOut);
		// The three tutorial states share one exit callback; it checks the next state so the hand
		// fades out only when leaving the tutorial altogether.
		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_FADE_IN, StateMachineGame.TypeActionState.OnExit, OnExitDragNDropTuto);

		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_LERP, StateMachineGame.TypeActionState.Update, OnUpdateDragNDropTutoLerp);
		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_LERP, StateMachineGame.TypeActionState.OnExit, OnExitDragNDropTuto);

		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_FADE_OUT, StateMachineGame.TypeActionState.Update, OnUpdateDragNDropTutoFadeInOrOut);
		m_StateMachine.AddState(EState.DRAG_N_DROP_TUTO_FADE_OUT, StateMachineGame.TypeActionState.OnExit, OnExitDragNDropTuto);

		m_StateMachine.AddState(EState.DRAGGING, StateMachineGame.TypeActionState.OnEnter, OnEnterDragging);
		m_StateMachine.AddState(EState.DRAGGING, StateMachineGame.TypeActionState.Update, OnUpdateDragging);

		m_StateMachine.AddState(EState.LERPBACK, StateMachineGame.TypeActionState.OnEnter, OnEnterLerpback);
		m_StateMachine.AddState(EState.LERPBACK, StateMachineGame.TypeActionState.Update, OnUpdateLerpback);

		m_StateMachine.AddState(EState.ENDING, StateMachineGame.TypeActionState.OnEnter, OnEnterEnding);
	}

	/// <summary>
	/// Appelé par Unity à chaque frame.
	/// Permet de mettre à jour la machine d'état du comportement.
	/// </summary>
	private void Update()
	{
		m_StateMachine.SMUpdate();
	}

	/// <summary>
	/// Callback d'entrée de l'état WAIT_FOR_CAMERA_PLACEMENT de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnEnterWaitForCameraPlacement()
	{
		// On désactive l'affichage de cette partie pendant que la caméra se déplace.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Callback de sortir de l'état WAIT_FOR_CAMERA_PLACEMENT de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnExitWaitForCameraPlacement()
	{
		// On récupère le script de la partie qui se charge de tout ce qui se passe sur l'écran.
		m_GarageInteractionScreen = MonoSingleton<GarageManager>.Instance.GarageScreen.m_InteractionPart;

		// On réactive l'affichage de cette partie.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Callback d'entrée de l'état WAIT_FOR_FADEIN de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnEnterWaitForFadeIn()
	{
		m_GarageInteractionScreen.PlayVehicleAppearSFX();
	}

	/// <summary>
	/// Callback de mise à jour de l'état WAIT_FOR_FADEIN de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnUpdateWaitForFadeIn()
	{
		// On glow le renderer, le but étant d'attirer le regard du joueur.
		GlowRenderers();

        // With m_DissolveTime 1 and a 0.5 s frame, the lerp factor goes 0, 0.5, 1 and the state
        // ends on the next frame once the timer exceeds 1.
        if (m_CurrentStateUpdateTime <= m_DissolveTime)
        {
			// On continue de faire apparître les modèles un par un.
			for (int index = 0; index < m_AddonPartMaterials.Count; ++index)
			{
				m_AddonPartMaterials[index].SetFloat(STR_VEHICLE_DISSOLVE_PROP_CONTENT, Mathf.Lerp(MIN_DISSOLVE, MAX_DISSOLVE, m_CurrentStateUpdateTime / m_DissolveTime));
			}

			m_CurrentStateUpdateTime += Time.deltaTime;
        }
        else
        {
            // The tutorial delay is copied when the fade-in ends, so the WAIT_FOR_CLICK timer
            // compares against it from zero.
            m_ActualWaitTimeBeforeShowingDragNDropTutorial = m_WaitTimeBeforeShowingDragNDropTutorial;
            SetState(EState.WAIT_FOR_CLICK);
		}
	}

	/// <summary>
	/// Callback de mise à jour de l'état WAIT_FOR_CLICK de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnUpdateWaitForClick()
	{
		GlowRenderers();

        // The timer is checked before it is incremented, so the tutorial starts one frame after
        // the delay is passed.
        if (m_CurrentStateUpdateTime > m_ActualWaitTimeBeforeShowingDragNDropTutorial)
		{
			SetState(EState.DRAG_N_DROP_TUTO_FADE_IN);
		}

		m_CurrentStateUpdateTime += Time.deltaTime;
	}

	/// <summary>
	/// Callback d'entrée de l'état DRAG_N_DROP_TUTO_FADE_IN de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnEnterDragNDropTutoFadeIn()
	{
		m_GarageInteractionScreen.m_PlacerTutorialAnimator.SetBool(STR_IN_TUTO_ANIM, true);
		m_DragNDropTuto_HasFadedOut = false;

		// Initialisation de la position de départ et des positions de l'animation.
		m_GarageHandAnimator = m_GarageInteractionScreen.m_PlacerTutorialAnimator.GetComponent<GarageHandAnimator>();
		// Subscribed on each tutorial entry; ClearGarageTutoStuff removes them on destroy.
		m_GarageHandAnimator.OnHandInFinished += OnHandInFinished;
		m_GarageHandAnimator.OnHandOutFinished += OnHandOutFinished;

		m_DragNDropTuto_StartPosition = MainCamera.WorldToViewportPoint(CalculateDragNDropTutoStartPosition());
		m_DragNDropTuto_EndPosition = MainCamera.WorldToViewportPoint(MonoSingleton<GarageManager>.Instance.CurrentVehicule.GetComponent<BoxCollider>().bounds.center);

		// On ajuste les valeurs du clampage à l'écran.
		Vector3 position = m_GarageInteractionScreen.m_PlacerTutorialAnimator.transform.localPosition;
		// Viewport 0..1 maps to -width..+width: x 0.25 on a 1000 px screen gives -1000 +
		// 2*1000*0.25 = -500.
		position.x = -Screen.width + SCREEN_FACTOR * Screen.width * m_DragNDropTuto_StartPosition.x;
		position.y = -Screen.height + SCREEN_FACTOR * Screen.height * m_DragNDropTuto_StartPosition.y;
		m_DragNDropTuto_StartPosition = position;

		position = m_GarageInteractionScreen.m_PlacerTutorialAnimator.transform.localPosition;
		position.x = -Screen.width + SCREEN_FACTOR * Screen.width * m_DragNDropTuto_EndPosition.x;
		position.y = -Screen.height + SCREEN_FACTOR * Screen.height * m_DragNDropTuto_EndPosition.y;
		m_DragNDropTuto_EndPosition = position;

		// On place le tuto dans la position de départ.
		m_GarageInteractionScreen.m_PlacerTutorialAnimator.transform.localPosition = m_DragNDropTuto_StartPosition;
	}

	/// <summary>
	/// Calcule la position de départ de la main du tutoriel de drag and drop à partir des maillages actifs de la partie.
	/// </summary>
	/// <returns>Le centre moyen des maillages actifs, ou le centre du rendu de remplacement s'il existe.</returns>
	private Vector3 CalculateDragNDropTutoStartPosition()
	{
		Vector3 centerSum = Vector3.zero;
		int centerCount = 0;
		VehiculeReference vehiculeReference = GetComponent<VehiculeReference>();

		for (int partIndex = 0; partIndex < vehiculeReference.PartsData.Count; ++partIndex)
		{
			VehiculeSkinnedMeshData partData = vehiculeReference.PartsData[partIndex];

			// On ignore les pièces inactives.
			if (!partData.m_Mesh[0].gameObject.activeInHierarchy)
			{
				continue;
			}

			// Un rendu de remplacement a priorité sur tous les autres.
			if (partData.m_UseForHandStartOverride != null)
			{
				// An override replaces any sum already gathered and stops the loop, so it wins
				// only when no earlier active part came before it in PartsData order.
				centerSum = partData.m_UseForHandStartOverride.bounds.center;
				centerCount = 1;
				break;
			}

			for (int meshIndex = 0; meshIndex < partData.m_Mesh.Count; ++meshIndex)
			{
				if (partData.m_Mesh[meshIndex].gameObject.activeInHierarchy)
				{
					centerSum += partData.m_Mesh[meshIndex].bounds.center;
					++centerCount;
				}
			}
		}

		// With no active mesh the hand starts at world origin instead of dividing by zero.
		if (centerCount == 0)
		{
			return Vector3.zero;
		}

		centerSum /= centerCount;
		return centerSum;
	}

	/// <summary>
	/// Callback de mise à jour de l'état DRAG_N_DROP_TUTO_FADE_IN de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnUpdateDragNDropTutoFadeInOrOut()
	{
		// On glow les renderers.
		GlowRenderers();
	}

	/// <summary>
	/// Callback de mise à jour de l'état DRAG_N_DROP_TUTO_LERP de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnUpdateDragNDropTutoLerp()
	{
		// On glow les renderers.
		GlowRenderers();

		// On lerp la position du tutoriel.
		m_GarageInteractionScreen.m_PlacerTutorialAnimator.transform.localPosition = Vector2.Lerp(m_DragNDropTuto_StartPosition, m_DragNDropTuto_EndPosition, m_CurrentStateUpdateTime / m_DragNDropTutoLerpTime);

		// Lerp clamps its factor at 1, so the hand stays on the end point for the frame that
		// triggers the fade out.
		if (m_CurrentStateUpdateTime >= m_DragNDropTutoLerpTime)
		{
			// The fade-out is forced here because the next state is a tutorial state and the
			// normal exit check would skip it.
			OnExitDragNDropTuto(true);
			SetState(EState.DRAG_N_DROP_TUTO_FADE_OUT);
		}

		m_CurrentStateUpdateTime += Time.deltaTime;
	}

	/// <summary>
	/// Callback de sortie de l'état DRAG_N_DROP_TUTO_FADE_IN/LERP/FADE_OUT de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnExitDragNDropTuto()
	{
		OnExitDragNDropTuto(false);
	}

	/// <summary>
	/// Callback de sortie de l'état DRAG_N_DROP_TUTO_FADE_IN/LERP/FADE_OUT de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	/// <param name="aAvoidNextStateCheck">Force un fondu de sortie sans vérifier l'état suivant</param>
	private void OnExitDragNDropTuto(bool aAvoidNextStateCheck)
	{
		if (aAvoidNextStateCheck || !IsNextStateTuto())
		{
			// The flag keeps the "In" parameter from being cleared twice when both the forced exit
			// and a later state exit run.
			if (!m_DragNDropTuto_HasFadedOut)
			{
				m_GarageInteractionScreen.m_PlacerTutorialAnimator.SetBool(STR_IN_TUTO_ANIM, false);
				m_DragNDropTuto_HasFadedOut = true;
			}
		}
	}

	/// <summary>
	/// Callback d'entrée de l'état DRAGGING de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnEnterDragging()
	{
		// On récupère la position dans le monde du curseur.
		Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
		float enter = 0;
		// If the ray misses the plane, enter is left at 0 by Plane.Raycast or negative, so the
		// point falls back on or behind the ray origin.
		MonoSingleton<GarageManager>.Instance.m_FollowMouseLimiter.m_LimiterWallPlane.Raycast(ray, out enter);
		m_StartDraggingPos = ray.GetPoint(enter);
		// The grab offset ignores depth so the part stays on the wall plane while keeping where it
		// was grabbed in X and Y.
		m_StartDraggingPos_PartDelta = m_StartDraggingPos - transform.position;
		m_StartDraggingPos_PartDelta.z = 0f;
	}

	/// <summary>
	/// Callback de mise à jour de l'état DRAGGING de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnUpdateDragging()
	{
		// On glow les renderers.
		GlowRenderers();

		FollowMouseLimiter followMouseLimiter = MonoSingleton<GarageManager>.Instance.m_FollowMouseLimiter;

		Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
		float enter = 0;
		followMouseLimiter.m_LimiterWallPlane.Raycast(ray, out enter);
		transform.position = ray.GetPoint(enter) - m_StartDraggingPos_PartDelta;

		// Clamping du déplacement de la pièce par rapport au sol.
		if (transform.position.y < followMouseLimiter.FloorMinimumY)
		{
			Vector3 position = transform.position;
			position.y = followMouseLimiter.FloorMinimumY;

			transform.position = position;
		}

		// Déplacement de la position de la pièce au niveau du colisseur de l'élément à attacher.
		float currentDistanceFromTarget = Vector3.SqrMagnitude((transform.position - TargetPosition.position));
		// Squared distances are compared, so 0.6 units becomes a 0.36 threshold without a square
		// root.
		if (currentDistanceFromTarget < STICK_ON_TARGET_DISTANCE * STICK_ON_TARGET_DISTANCE)
		{
			m_IsInPosition = true;
			Vector3 zOnlyOffset;
			zOnlyOffset.x = zOnlyOffset.z = 0;
			// The part snaps onto the target with a tiny upward offset; the variable name mentions
			// z but only y is set.
			zOnlyOffset.y = 0.001f;
			transform.position = TargetPosition.position + zOnlyOffset;
		}
		else
		{
			m_IsInPosition = false;
		}
	}

	/// <summary>
	/// Callback d'entrée de l'état LERPBACK de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnEnterLerpback()
	{
		// On récupère la position de la partie.
		m_MouseReleaseDragLastPos = transform.position;
	}

	/// <summary>
	/// Callback de mise à jour de l'état LERPBACK de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnUpdateLerpback()
	{
		// On glow les renderers.
		GlowRenderers();

		// On met à jour le temps de lerp back.
		m_CurrentStateUpdateTime += Time.deltaTime;

		// Déplacement manuel de la pièce vers son point de spawn.
		transform.position = Vector3.Lerp(m_MouseReleaseDragLastPos, m_SpawnPosition, m_CurrentStateUpdateTime / m_LerpbackTime);

		// On clampe le dépalacement lorsque le temps de lerp back est atteint.
		if (m_CurrentStateUpdateTime > m_LerpbackTime)
		{
			// Lerp clamps at 1, so the part is exactly on its spawn point when WAIT_FOR_CLICK
			// resumes and the tutorial delay restarts.
			SetState(EState.WAIT_FOR_CLICK);
		}
	}

	/// <summary>
	/// Callback d'entrée de l'état ENDING de la machine d'état du comportement de la partie du véhicule à construire.
	/// </summary>
	private void OnEnterEnding()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Upgrade_Vehicle", 1f, 0f, 0f);

		if (PartBuilded != null)
		{
			PartBuilded(VehiculePart);	// Déclenchement de l'animation
		}
			
		// On réinitialise cette variable lors de la fin du build de la partie
		m_IsInPosition = false;
	}

	/// <summary>
	/// Méthode chargée d'appliquer le glow aux matériaux préalablement récupérés.
	/// </summary>
	private void GlowRenderers()
	{
		// On n'applique pas le glow si cette fonctionnalité a été désactivée.
		if (m_PreventGlow)
		{
			return;
		}

		// Couleur utilisée pour le glow.
		Color color = Color.Lerp(COLOR_ORANGE, COLOR_ORANGE * 2f, Mathf.Abs(Mathf.Sin(Time.time * 2.0f)));

		// Application à chacun des matériaux.
		for (int materialIndex = 0; materialIndex < m_VehicleMaterials.Count; ++materialIndex)
		{
			m_VehicleMaterials[materialIndex].SetColor(STR_HOLO_COLOR_CONTENT, color);
		}
	}

	/// <summary>
	/// Appelé par Unity lors du clic sur la pièce.
	/// </summary>
	private void OnMouseDown()
	{
		// On vérifie que l'action peut être effectuée.
		if (m_StateMachine.CurrentState == (int)EState.WAIT_FOR_CLICK ||
			m_StateMachine.CurrentState == (int)EState.DRAG_N_DROP_TUTO_FADE_IN ||
			m_StateMachine.CurrentState == (int)EState.DRAG_N_DROP_TUTO_LERP ||
			m_StateMachine.CurrentState == (int)EState.DRAG_N_DROP_TUTO_FADE_OUT ||
			m_StateMachine.CurrentState == (int)EState.LERPBACK)
		{
			// A click during the lerp back or any tutorial state grabs the part where it currently
			// is.
			SetState(EState.DRAGGING);
		}
	}

	/// <summary>
	/// Appelé par Unity lors du relachement du clic sur la pièce.
	/// </summary>
	private void OnMouseUp()
	{
		// On vérifie que l'action peut être effectuée.
		if (m_StateMachine.CurrentState == (int)EState.DRAGGING)
		{
			if (m_IsInPosition)
			{
				SetState(EState.ENDING);
			}
			else
			{
				SetState(EState.LERPBACK);
			}
		}
	}

	/// <summary>
	/// Callback appelé à la fin de la transition de la caméra.
	/// </summary>
	private void OnCameraTransitionEnded()
	{
		// Camera events received after the first placement are ignored.
		if (m_StateMachine.CurrentState == (int)EState.WAIT_FOR_CAMERA_PLACEMENT)
		{
			SetState(EState.WAIT_FOR_FADEIN);
		}
	}

	/// <summary>
	/// Nettoie toutes les variables liées aux tutoriels spécifiquement liés au garage.
	/// </summary>
	private void ClearGarageTutoStuff()
	{
		if (m_GarageHandAnimator != null)
		{
			m_GarageHandAnimator.OnHandInFinished -= OnHandInFinished;
			m_GarageHandAnimator.OnHandOutFinished -= OnHandOutFinished;
			m_GarageHandAnimator = null;
		}

		m_GarageInteractionScreen = null;
	}

	/// <summary>
	/// Permet de savoir si le prochain état dépend des tutoriels du drag and drop.
	/// </summary>
	/// <returns>Booléen indiquant si le prochain état se situe dans l'horizon des états liés au tutoriels du drag and drop.</returns>
	private bool IsNextStateTuto()
	{
		// Reads the state the machine is about to enter, so this is only meaningful during an exit
		// callback.
		EState nextState = (EState)m_StateMachine.NextState;
		return nextState == EState.DRAG_N_DROP_TUTO_FADE_IN ||
			nextState == EState.DRAG_N_DROP_TUTO_LERP ||
			nextState == EState.DRAG_N_DROP_TUTO_FADE_OUT;
	}

	/// <summary>
	/// Callback appelé lorsque le hand animator a terminé son animation d'entrée.
	/// </summary>
	private void OnHandInFinished()
	{
		// On vérifie que l'action peut être effectuée.
		if (m_StateMachine.CurrentState == (int)EState.DRAG_N_DROP_TUTO_FADE_IN)
		{
			SetState(EState.DRAG_N_DROP_TUTO_LERP);
		}
	}

	/// <summary>
	/// Callback appelé lorsque le hand animator a terminé son animation de sortie.
	/// </summary>
	private void OnHandOutFinished()
	{
		// On vérifie que l'action peut être effectuée.
		if (m_StateMachine.CurrentState == (int)EState.DRAG_N_DROP_TUTO_FADE_OUT)
		{
			SetState(EState.WAIT_FOR_CLICK);
		}
	}
}
