/*
 * Drives the player's world-map vehicle. A mouse press or release over the ground is raycast,
 * turned into a NavMesh path, and the path corners fill mWaypointList; two coroutines started by
 * EnableControls consume that list. SetAngle samples the ground each frame, aims m_VisualParent at
 * the next waypoint and writes a slope-following direction into mMoveDir, which MoveToDestination
 * pushes the Rigidbody along every physics step while capping speed, swapping sounds and
 * cancelling stalled paths. Entering or leaving an unlocked vehicle zone swaps the visible vehicle
 * with dissolve coroutines, along with sound names, speed limits and camera offset. InitFortrex
 * must run first, because until then m_ForceStop keeps Update idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class FortrexController : MonoBehaviour
{
    /// <summary>
    /// Active speed cap and push force; InitFortrex leaves them as set, and the zone handlers
    /// overwrite them with the Fortrex or knight values below.
    /// </summary>
    public float m_MaxSpeed = 10f;
    public float m_AccelerationForceBySec = 155000;
    public Transform mFrontSampler;
    public PhysicMaterial mFloorPhys;
    public PhysicMaterial mFloorPhysBreak;
    public Transform m_VisualParent;
    public Rigidbody m_Rigidbody;
    public float m_FortrexMaxSpeed = 10f;
    public float m_FortrexAccelerationForceBySec = 155000;
    public ZoneVehicle m_FortrexVehicle;
    public float m_KnightVehiculeMaxSpeed = 7f;
    public float m_KnightVehiculeAccelerationForceBySec = 115000;
    /// <summary>
    /// Set by FadeEffectAfterTime and cleared when SpawnFXWithMat finishes; while true,
    /// EnableControls will not restart the movement coroutines.
    /// </summary>
    [HideInInspector]
    public bool m_InTeleportationSequence;
    public Vector3 FloorMarkerOffset = new Vector3(0f, 2f, 0f);
    private List<Vector3> mWaypointList = new List<Vector3>();
    private List<Vector3> mDebugNexLineList = new List<Vector3>();
    /// <summary>
    /// Starting value for mMoveDir, assigned in InitFortrex; SetAngle replaces it once it has
    /// sampled the ground.
    /// </summary>
    private Vector3 mNullPos;
    /// <summary>
    /// Written by SetAngle and read by MoveToDestination, which also zeroes its upward component in
    /// place.
    /// </summary>
    private Vector3 mMoveDir;
    /// <summary>
    /// Target orientation along the ground slope; mLastRotation is eased toward it and applied to
    /// m_VisualParent.
    /// </summary>
    private Quaternion mTightRotation;
    private Quaternion mLastRotation;
    private bool mControlEnabled;
    private bool m_ForceStop = true;
    private ZoneVehicle m_NextVehicule;
    private ZoneVehicle m_CurrentVehicule;
    private string m_TopSpeedSound;
    private string m_IdleSound;
    /// <summary>
    /// Accumulated tread scroll applied as the Y texture offset of the vehicle's second material.
    /// </summary>
    private float mThreadOffset;
    private bool mForceMovement;
    /// <summary>
    /// Positive while the button is held (seconds held), reset and counted negative while it is
    /// released, so a release is only treated as a move command after at least one held frame.
    /// </summary>
    private float mMousedownTime;
    /// <summary>
    /// Time of the last release over the Fortrex; reset to 0 after a double click so a third click
    /// cannot chain onto the second.
    /// </summary>
    private float m_MouseLastClickTime;
    private PlayingFX mFloorMarker;
    /// <summary>
    /// Tells MoveToDestination which sound is current, so each sound is started only once per
    /// crossing of the 0.5 speed threshold.
    /// </summary>
    private bool m_IdleSoundPlaying;
    /// <summary>
    /// Handles of the running fade-out and dissolve-in coroutines, kept so a new call or ForceStop
    /// can stop the previous one.
    /// </summary>
    private Coroutine m_FadeEffectAfterTime;
    private Coroutine m_SpawnFXWithMat;
    private CamShake m_FortrexShake;
    /// <summary>
    /// The movement check in MoveToDestination cancels a path after more than this many consecutive
    /// physics steps moving less than MINIMUM_MOVEMENT.
    /// </summary>
    private const int CANCEL_MOVEMENT_MAX_COUNTER = 5;
    private const float MINIMUM_MOVEMENT = 0.1f;
    /// <summary>
    /// Passed as the speed to both dissolve coroutines when switching vehicles.
    /// </summary>
    private const float SPEED_FADE = 2f;
    private const string FORTREX_IDLE_SOUND = "Fortrex_Idle";
    private const string FORTREX_TOP_SPEED_SOUND = "Fortrex_Top_Speed";
    private const string CLAY_IDLE_SOUND = "ClayVehicle_Idle";
    private const string CLAY_TOP_SPEED_SOUND = "ClayVehicle_Top_Speed";
    private const string LANCE_IDLE_SOUND = "LanceVehicle_Idle";
    private const string LANCE_TOP_SPEED_SOUND = "LanceVehicle_Top_Speed";
    private const string MACY_IDLE_SOUND = "MacyVehicle_Idle";
    private const string MACY_TOP_SPEED_SOUND = "MacyVehicle_Top_Speed";
    private const string AXL_IDLE_SOUND = "AxlVehicle_Idle";
    private const string AXL_TOP_SPEED_SOUND = "AxlVehicle_Top_Speed";
    private const string AARON_IDLE_SOUND = "AaronVehicle_Idle";
    private const string AARON_TOP_SPEED_SOUND = "AaronVehicle_Top_Speed";
    private const string WATER_SPLOOSH_SOUND = "WaterSploosh";
    private const string ACCELERATION_WATER_SOUND = "Fortrex_Acceleration_Water";
    private const string LANDING_SOUND = "Fortrex_Landing";
    private const string DISSOLVE_ID = "_Dissolve";
    /// <summary>
    /// World-space Y bounds and per-step delta for the hovering bounce in AaronHoovering; the sign
    /// of m_FloatingStep flips at each bound.
    /// </summary>
    public float m_Max;
    public float m_Min;
    public float m_FloatingStep;
    private Vector3 m_MoveAaronVehicleFloating;
    private AudioObject m_IdleSoundObject;
    private AudioObject m_TopSpeedSoundObject;

    /// <summary>
    /// Keeps Update inert until InitFortrex clears m_ForceStop.
    /// </summary>
    private void Awake()
    {
        m_ForceStop = true;
        m_MoveAaronVehicleFloating = new Vector3();
    }

    /// <summary>
    /// Order matters here: the position is placed first, the vehicle and sound names are set before
    /// the idle sound plays, and EnableControls starts the movement coroutines before m_ForceStop
    /// is cleared. At the PopupChallenge onboarding step the body is placed one unit above the
    /// mission transform fetched with index 8; at other steps it goes to the closest node. Sound
    /// names are defaulted only when empty, so names set earlier by SwitchVehicleSounds are kept.
    /// </summary>
    public void InitFortrex()
    {
        m_Rigidbody = gameObject.GetComponent<Rigidbody>();
        mNullPos = new Vector3(1E+09f, 1E+09f, 1E+09f);
        mMoveDir = mNullPos;
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.PopupChallenge)
        {
            Transform missionTransform = MonoSingleton<MissionManager>.Instance.GetMissionTransform(8);
            if(missionTransform != null)
            transform.position = new Vector3(missionTransform.position.x, missionTransform.position.y + 1f, missionTransform.position.z);
        }
        else
            SpawnFortrexToClosestNode();

        m_CurrentVehicule = m_FortrexVehicle;
        m_NextVehicule = m_CurrentVehicule;

        if (string.IsNullOrEmpty(m_IdleSound))
            m_IdleSound = FORTREX_IDLE_SOUND;
        if (string.IsNullOrEmpty(m_TopSpeedSound))
            m_TopSpeedSound = FORTREX_TOP_SPEED_SOUND;

        m_IdleSoundObject = GameAudioManager.Instance.Play2DSound(m_IdleSound);

        EnableControls();
        m_ForceStop = false;

        // Collisions with the obstacle and arena-limit layers are turned off for the whole physics
        // scene, not just for this object.
        int fortrexLayer = LayerMask.NameToLayer("Fortrex");
        int obstacleLayer = LayerMask.NameToLayer("WorldMapObstacle");
        Physics.IgnoreLayerCollision(fortrexLayer, obstacleLayer);
        Physics.IgnoreLayerCollision(LayerConstants.FORTREX, LayerConstants.ARENA_LIMIT, true);

        // EnableControls returns early for these steps, so a forced disable is needed to freeze
        // the body and clear its state.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokThirdPower
            || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnFortrexMenu2)
            DisableControls(true);
        // Runs until ForceStop calls StopAllCoroutines.
        StartCoroutine(FortrexOutOfGroundFailsafe());
    }

    /// <summary>
    /// Tries the first query (flag true) and uses the node position as is; if that returns nothing,
    /// it retries with false and lifts the result one unit. If both lists are empty, the position
    /// is left unchanged.
    /// </summary>
    private void SpawnFortrexToClosestNode()
    {
        List<Transform> closestNodes = MonoSingleton<WorldMapManager>.Instance.GetClosestNodesFromFortrex(1, true);
        if (closestNodes.Count > 0)
            transform.position = closestNodes[0].position;
        else
        {
            closestNodes = MonoSingleton<WorldMapManager>.Instance.GetClosestNodesFromFortrex(1, false);
            if (closestNodes.Count > 0)
            {
                this.transform.position = new Vector3(closestNodes[0].position.x, closestNodes[0].position.y + 1f, closestNodes[0].position.z);
            }
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the roll is 0–1, or 0–2 when the
    /// AxlMech knight is still locked; only a roll of 2 reaches the default case. popupType starts
    /// as AxlReward, so that case needs no assignment before the analytics call records it.
    /// </summary>
    public void ShowLegoIncentive(Action aCallback)
    {
        var popupCount = 2;
        if ((!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(EKnightType.AxlMech)))
            popupCount = 3;

        var popupType = EPopUpType.AxlReward;
        switch (UnityEngine.Random.Range(0, popupCount))
        {
            case 0:
                popupType = EPopUpType.DoubleXpPopUp;
                // The same callback is passed in both callback slots of the popup arguments.
                MonoSingleton<PopupManagerGame>.Instance.ShowDoubleXPRewardPopup(new object[] { aCallback, aCallback, LoginLegoIdPopup.ButtonConfig.GAUNTLET_INCENTIVE });
                break;
            case 1:
                popupType = EPopUpType.EnableRank;
                MonoSingleton<PopupManagerGame>.Instance.ShowEnableRankPopup(new object[] { aCallback, aCallback, LoginLegoIdPopup.ButtonConfig.GAUNTLET_INCENTIVE });
                break;
            default:
                MonoSingleton<PopupManagerGame>.Instance.ShowAxlRewardPopup(new object[] { aCallback, aCallback, LoginLegoIdPopup.ButtonConfig.GAUNTLET_INCENTIVE });
                break;
        }

        AnalyticsManager.ProgressionAnalytics.AddLegoPopUp(popupType);
    }

    private void OnDestroy()
    {
        // Stops every known vehicle sound by name as well as the held AudioObjects, because the
        // current sound names may have changed since those objects were started.
        StopAllAudioFailSafe();

        if (mFloorMarker != null)
        {
            // The scale is reset before the marker goes back to the pool, so a later PlayFX reuse
            // starts at unit scale.
            mFloorMarker.transform.localScale = Vector3.one;

            if (FXManager.IsInstantiated && mFloorMarker != null)
            {
                mFloorMarker.AddToPool();
                mFloorMarker = null;
            }
        }
    }

    /// <summary>
    /// The name-based stops run only while AudioManager still exists, which may not hold during
    /// teardown; the stored AudioObjects are stopped either way.
    /// </summary>
    private void StopAllAudioFailSafe()
    {
        if (AudioManager.IsInstantiated)
        {
            AudioManager.Instance.StopSound(CLAY_IDLE_SOUND);
            AudioManager.Instance.StopSound(CLAY_TOP_SPEED_SOUND);
            AudioManager.Instance.StopSound(LANCE_IDLE_SOUND);
            AudioManager.Instance.StopSound(LANCE_TOP_SPEED_SOUND);
            AudioManager.Instance.StopSound(MACY_IDLE_SOUND);
            AudioManager.Instance.StopSound(MACY_TOP_SPEED_SOUND);
            AudioManager.Instance.StopSound(AXL_IDLE_SOUND);
            AudioManager.Instance.StopSound(AXL_TOP_SPEED_SOUND);
            AudioManager.Instance.StopSound(AARON_IDLE_SOUND);
            AudioManager.Instance.StopSound(AARON_TOP_SPEED_SOUND);
            AudioManager.Instance.StopSound(FORTREX_IDLE_SOUND);
            AudioManager.Instance.StopSound(FORTREX_TOP_SPEED_SOUND);
        }

        if (m_TopSpeedSoundObject != null)
            m_TopSpeedSoundObject.Stop();
        if (m_IdleSoundObject != null)
            m_IdleSoundObject.Stop();
    }

    public bool IsControlEnabled()
    {
        return mControlEnabled;
    }

    /// <summary>
    /// Makes the next Update compute a path from the current mouse position even with no click and
    /// even when controls are off. If controls are on, EnableControls only resets the rotation
    /// constraints and clears m_ForceStop, because the coroutines are already running.
    /// </summary>
    public void ForceMovementOnNextUpdate()
    {
        this.mForceMovement = true;
        if (this.mControlEnabled)
        {
            this.EnableControls();
        }
    }

    private void Update()
    {
        if (this.m_ForceStop)
        {
            return;
        }
        // While a challenge feedback is pending, input, sonar, shake and tread scrolling are all
        // paused.
        if (MonoSingleton<ChallengeManager>.Instance.HasLastChallengeFeedback())
        {
            return;
        }

        // Moving is ignored while a UI element is selected, so clicks on UI do not send the
        // vehicle.
        bool duringMouseMove = (EventSystem.current.currentSelectedGameObject == null) && Input.GetMouseButton(0);
        bool movementStopped = Input.GetMouseButtonUp(0) && mMousedownTime > 0f;
        // Example at 60 fps: three held frames bring mMousedownTime to about 0.05; on the release
        // frame movementStopped is true and a last path is computed; the next frame enters the
        // else branch, resets it to 0 and starts counting down.
        if (((duringMouseMove || movementStopped) && mControlEnabled) || mForceMovement)
        {
            mForceMovement = false;

            if (mMousedownTime < 0f)
                mMousedownTime = 0f;
            mMousedownTime += Time.deltaTime;

            ComputeFortrexMovementOnMousePointer(movementStopped);
        }
        else
        {
            if (mMousedownTime > 0f)
                mMousedownTime = 0f;
            mMousedownTime -= Time.deltaTime;
        }

        UpdateSonarInput();
        UpdateFortrexShake();

        if (HasDestination())
            mThreadOffset += transform.forward.magnitude * GetCurrentVehiculeSpeed() * Time.deltaTime;
        // Expects the vehicle renderer to have at least two materials; the Aaron vehicle is
        // skipped.
        if (m_CurrentVehicule != null && m_CurrentVehicule.m_VehicleID != EKnightType.Aaron)
            GetCurrentVehiculeRenderer().materials[1].mainTextureOffset = new Vector2(0f, mThreadOffset);
    }

    /// <summary>
    /// Once per second, casts down from 200 units above the body against the ground mask. If
    /// nothing is hit, or the hit collider is named "WaterCollision", the body is moved back to the
    /// closest node with gravity turned off during the move.
    /// </summary>
    private IEnumerator FortrexOutOfGroundFailsafe()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            Vector3 rayStart = transform.position;
            rayStart.y += 200f;

            RaycastHit hit;
            bool hitGround = Physics.Raycast(rayStart, -Vector3.up, out hit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND);
            if (!hitGround || hit.collider.name == "WaterCollision")
            {
                m_Rigidbody.useGravity = false;
                SpawnFortrexToClosestNode();
                m_Rigidbody.useGravity = true;
            }
        }
    }
#pragma warning restore
    /// <summary>
    /// Texture scroll speed of the current vehicle; it drives only the tread offset, not physics.
    /// </summary>
    private float GetCurrentVehiculeSpeed()
    {
        return m_CurrentVehicule.m_TextureSpeed;
    }

    private Renderer GetCurrentVehiculeRenderer()
    {
        return m_CurrentVehicule.m_Renderer;
    }

    /// <summary>
    /// Sets m_ForceStop so Update returns at once, stops both dissolve coroutines and every other
    /// coroutine (including the out-of-ground check), then zeroes motion. mControlEnabled is left
    /// as it was.
    /// </summary>
    public void ForceStop()
    {
        m_ForceStop = true;

        if (m_FadeEffectAfterTime != null)
        {
            StopCoroutine(m_FadeEffectAfterTime);
            m_FadeEffectAfterTime = null;
        }
        if (m_SpawnFXWithMat != null)
        {
            StopCoroutine(m_SpawnFXWithMat);
            m_SpawnFXWithMat = null;
        }

        StopCoroutine("MoveToDestination");
        StopCoroutine("SetAngle");
        StopAllCoroutines();
        Stop();
    }

    /// <summary>
    /// Clearing the waypoints also runs HasReachDestination, which freezes yaw, records the
    /// position and hides the marker.
    /// </summary>
    public void Stop()
    {
        ClearWaypoint();
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
    }

    public void ClearWaypoint()
    {
        mWaypointList.Clear();
        HasReachDestination();
    }

    private void ComputeFortrexMovementOnMousePointer(bool aCheckLevelCollider)
    {
        // No path is computed while a popup layer is active, while the loading screen exists,
        // while the camera is showing a map location, or when there is no main camera.
        if (ScreenManager.Instance.IsLayerActive(MonoSingleton<UnityScreenManagerGame>.Instance.m_PopupLayer) || ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Loading].m_Screen) != null)
            return;
        WorldCam worldCam = MonoSingleton<WorldMapManager>.Instance.WorldCam;
        if (worldCam.IsShowingMapLocation())
            return;
        if (Camera.main == null)
            return;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        int layerMask = (int)LayerMaskConstants.GROUND;
        RaycastHit rhInfo;
        if (Physics.Raycast(ray, out rhInfo, float.PositiveInfinity, layerMask))
        {
            // The old path is dropped as soon as the ground is hit, so a click whose path then
            // fails leaves the vehicle with no destination.
            mWaypointList.Clear();
            Vector3 destination = rhInfo.point;
            NavMeshPath navMeshPath = new NavMeshPath();
            Vector3 origin = transform.position;
            NavMeshHit navMeshHit;
            // The start is snapped onto the NavMesh within 20 units when possible, so a body
            // slightly off the mesh can still get a path.
            if (NavMesh.SamplePosition(origin, out navMeshHit, 20f, 268435455))
                origin = navMeshHit.position;
            bool pathFound = NavMesh.CalculatePath(origin, destination, 268435455, navMeshPath);
            if (!pathFound)
            {
                // Fallback: the clicked point is snapped onto the mesh within 20 units and the
                // path is retried, this time from the unsnapped body position.
                if (NavMesh.SamplePosition(destination, out navMeshHit, 20f, 268435455))
                    pathFound = NavMesh.CalculatePath(transform.position, navMeshHit.position, 268435455, navMeshPath);
            }
            if (pathFound)
            {
                for (int index = 0; index < navMeshPath.corners.Length; ++index)
                    mWaypointList.Add(navMeshPath.corners[index]);
                // The first corner is normally the start point, and this call removes it and any
                // other corner within one unit.
                PrepareWaypointList();
                // The marker goes to the raw clicked point, not to the snapped NavMesh point.
                ShowMoveDestination(destination);
            }
        }
    }

    /// <summary>
    /// Zones other than the five vehicle zones map to EKnightType.None. Nothing changes unless the
    /// zone has a requirement that is unlocked; then the vehicle, sounds, knight speed and
    /// acceleration, and camera offset are applied together.
    /// </summary>
    public void OnZoneEnter(WorldZone aWorldZone)
    {
        WorldCam worldCam = MonoSingleton<WorldMapManager>.Instance.WorldCam;
        EKnightType knightType = EKnightType.None;
        switch (aWorldZone.m_Zone)
        {
            case EZone.VehicleClay:
                knightType = EKnightType.Clay;
                break;
            case EZone.VehicleLance:
                knightType = EKnightType.Lance;
                break;
            case EZone.VehicleMacy:
                knightType = EKnightType.Macy;
                break;
            case EZone.VehicleAxl:
                knightType = EKnightType.Axl;
                break;
            case EZone.VehicleAaron:
                knightType = EKnightType.Aaron;
                break;
            default:
                knightType = EKnightType.None;
                break;
        }

        if ((bool)aWorldZone.m_ZoneRequirement && aWorldZone.m_ZoneRequirement.m_IsUnlocked)
        {
            SwitchVehicle(knightType);
            SwitchVehicleSounds(knightType);
            m_MaxSpeed = m_KnightVehiculeMaxSpeed;
            m_AccelerationForceBySec = m_KnightVehiculeAccelerationForceBySec;
            if (worldCam != null)
                worldCam.mOffset = worldCam.m_KnightVehiculeOffset;
        }
    }

    /// <summary>
    /// Mirrors OnZoneEnter under the same unlocked-requirement check, restoring the Fortrex
    /// vehicle, sounds, speed values and camera offset.
    /// </summary>
    public void OnZoneExit(WorldZone aWorldZone)
    {
        WorldCam worldCam = MonoSingleton<WorldMapManager>.Instance.WorldCam;
        if ((bool)aWorldZone.m_ZoneRequirement && aWorldZone.m_ZoneRequirement.m_IsUnlocked)
        {
            SwitchVehicle(EKnightType.None);
            SwitchVehicleSounds(EKnightType.None);
            m_MaxSpeed = m_FortrexMaxSpeed;
            m_AccelerationForceBySec = m_FortrexAccelerationForceBySec;
            if (worldCam != null)
                worldCam.mOffset = worldCam.m_FortrexOffset;
        }
    }


#pragma warning disable
    private void OnTriggerEnter(Collider other)
    {
        // Entering water cuts the top-speed sound and plays the splash at the body's transform.
        if (other.gameObject.layer == LayerConstants.WATER)
        {
            AudioManager.Instance.StopSound(FORTREX_TOP_SPEED_SOUND);
            AudioManager.Instance.PlaySound(WATER_SPLOOSH_SOUND, transform, 1f, 0f, 0f);
        }
        else
        {
            // A non-water trigger disables controls only when the ZoneRequirementSpawn component
            // reports that it showed its screen.
            ZoneRequirementSpawn zoneRequirementSpawn = other.gameObject.GetComponent<ZoneRequirementSpawn>();
            if ((bool)zoneRequirementSpawn)
                if (zoneRequirementSpawn.ShowScreen())
                    DisableControls();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerConstants.WATER)
        {
            AudioManager.Instance.StopSound(ACCELERATION_WATER_SOUND);
        }
    }
#pragma warning restore
    /// <summary>
    /// Returns before touching anything during three onboarding steps. Otherwise it restarts
    /// MoveToDestination and SetAngle only when controls were off and no vehicle fade is in
    /// progress; stopping each coroutine first prevents a duplicate copy.
    /// </summary>
    public void EnableControls()
    {
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.DialogMerlokThirdPower
            || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnFortrexMenu2
            || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ShowArrowOnFortrexMenu)
            return;
        m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        if (!mControlEnabled && !m_InTeleportationSequence)
        {
            StopCoroutine("MoveToDestination");
            StartCoroutine("MoveToDestination");
            StopCoroutine("SetAngle");
            StartCoroutine("SetAngle");
            mControlEnabled = true;
        }
        m_ForceStop = false;
    }

    /// <summary>
    /// Without aForceDisable this does nothing when controls are already off. It stops both
    /// movement coroutines, drops the path, zeroes motion, freezes every axis and hides the marker.
    /// </summary>
    public void DisableControls(bool aForceDisable = false)
    {
        if (!aForceDisable && !mControlEnabled)
            return;
        StopCoroutine("MoveToDestination");
        StopCoroutine("SetAngle");
        mControlEnabled = false;
        mWaypointList.Clear();
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
        m_Rigidbody.constraints = RigidbodyConstraints.FreezeAll;

        if (mFloorMarker != null)
            mFloorMarker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only lowers the flag, so Update stops taking mouse input while MoveToDestination and
    /// SetAngle keep running and finish any current path.
    /// </summary>
    public void DisableControls_WithoutStopping()
    {
        if (!this.mControlEnabled)
            return;
        this.mControlEnabled = false;
    }

    public Vector3 GetPos()
    {
        return transform.position;
    }

    public bool HasDestination()
    {
        return mWaypointList.Count > 0;
    }

    /// <summary>
    /// Precondition: HasDestination() must be true, or indexing an empty list throws.
    /// </summary>
    public Vector3 GetDestination()
    {
        return mWaypointList[mWaypointList.Count - 1];
    }

    /// <summary>
    /// Also requires a non-empty list; SetAngle checks HasDestination before calling it.
    /// </summary>
    public Vector3 GetNextWayPoint()
    {
        return mWaypointList[0];
    }

    /// <summary>
    /// For any knight type other than None, the vehicle comes from MissionManager's current zone
    /// and not from aKnightType itself. The dissolve-in of the next vehicle starts before the
    /// fade-out of the current one; the fade sets m_InTeleportationSequence, and the dissolve
    /// clears it when done.
    /// </summary>
    public void SwitchVehicle(EKnightType aKnightType)
    {
        if (aKnightType == EKnightType.None)
            m_NextVehicule = m_FortrexVehicle;
        else
        {
            this.m_NextVehicule = MonoSingleton<MissionManager>.Instance.GetCurrentZoneVehicle();
        }
        this.SpawnVehiculeWithDissolve(this.m_NextVehicule.gameObject, SPEED_FADE, true);
        this.FadeVehicule(this.m_CurrentVehicule.gameObject, true, SPEED_FADE, true);
        this.m_CurrentVehicule = this.m_NextVehicule;
        this.m_Rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// The sounds under the old names are stopped before the names change. The new names take
    /// effect when MoveToDestination next switches between idle and top speed, which
    /// SwitchVehicle's velocity reset makes likely on the next step.
    /// </summary>
    private void SwitchVehicleSounds(EKnightType a_VehicleType)
    {
        StopAllVehicleSounds();

        switch (a_VehicleType)
        {
            case EKnightType.Clay:
                m_IdleSound = CLAY_IDLE_SOUND;
                m_TopSpeedSound = CLAY_TOP_SPEED_SOUND;
                break;
            case EKnightType.Lance:
                m_IdleSound = LANCE_IDLE_SOUND;
                m_TopSpeedSound = LANCE_TOP_SPEED_SOUND;
                break;
            case EKnightType.Macy:
                m_IdleSound = MACY_IDLE_SOUND;
                m_TopSpeedSound = MACY_TOP_SPEED_SOUND;
                break;
            case EKnightType.Axl:
                m_IdleSound = AXL_IDLE_SOUND;
                m_TopSpeedSound = AXL_TOP_SPEED_SOUND;
                break;
            case EKnightType.Aaron:
                m_IdleSound = AARON_IDLE_SOUND;
                m_TopSpeedSound = AARON_TOP_SPEED_SOUND;
                break;
            case EKnightType.None:
                m_IdleSound = FORTREX_IDLE_SOUND;
                m_TopSpeedSound = FORTREX_TOP_SPEED_SOUND;
                break;
        }
    }

    /// <summary>
    /// On the first call the marker is created at the world origin and left inactive; on later
    /// calls it is moved to the destination plus FloorMarkerOffset and activated.
    /// </summary>
    private void ShowMoveDestination(Vector3 aDestination)
    {
        bool spawn = !(bool)mFloorMarker;
        if (spawn)
            mFloorMarker = FXManager.Instance.PlayFX(EFX.WORLD_MAP_FLOOR_MARKER, Vector3.zero, Vector3.forward, 0f, "Map");
        else
            mFloorMarker.transform.position = aDestination + FloorMarkerOffset;
        mFloorMarker.gameObject.SetActive(!spawn);
    }

    /// <summary>
    /// Drops leading waypoints within one unit of the body, with height ignored. Example: body at
    /// (0,5,0) and corner at (0.6,0,0.6) gives a flattened distance of about 0.85, so the corner is
    /// removed and the next one is tested.
    /// </summary>
    private void PrepareWaypointList()
    {
        while (mWaypointList.Count > 0)
        {
            Vector3 waypoint = mWaypointList[0];
            waypoint.y = transform.position.y;

            if (Vector3.Distance(this.transform.position, waypoint) > 1.0)
                break;
            mWaypointList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Runs once per physics step. Each pass prunes reached waypoints, snapshots the remaining path
    /// into mDebugNexLineList, pushes along mMoveDir while a destination exists, caps speed,
    /// switches sounds and checks for stalling.
    /// </summary>
    private IEnumerator MoveToDestination()
    {
        Vector3 lastPosition = new Vector3();
        int counter = 0;
        while (true)
        {
            mDebugNexLineList.Clear();
            if (mWaypointList.Count > 0)
            {
                PrepareWaypointList();
                mDebugNexLineList.Add(transform.position);
                mDebugNexLineList.AddRange(mWaypointList);
            }

            if (HasDestination())
            {
                FreezeRotationY(false);
                // The per-second force is scaled by the frame time; for example, 155000 over a
                // 0.02 s step gives 3100.
                float force = m_AccelerationForceBySec * Time.deltaTime;
                if (mMoveDir.y > 0.0f)
                    mMoveDir.y = 0f;
                // The upward part of mMoveDir is clipped first, so this force never lifts the
                // body.
                m_Rigidbody.AddForce(mMoveDir * force);
            }
            else
            {
                HasReachDestination();
                // With no path, the Aaron vehicle hovers; HasReachDestination also runs on every
                // idle step, so the stored map position follows the body.
                if (m_CurrentVehicule.m_VehicleID == EKnightType.Aaron)
                {
                    AaronHoovering();
                }
            }

            Vector3 vel = m_Rigidbody.velocity;
            // A zero or negative m_MaxSpeed disables the cap. Otherwise an overspeed is rescaled
            // along the same direction; for example, a magnitude of 12 with a cap of 10 becomes
            // 10.
            if (m_MaxSpeed > 0.0 && (double)vel.magnitude > m_MaxSpeed)
            {
                vel.Normalize();
                vel *= m_MaxSpeed;
                m_Rigidbody.velocity = vel;
            }

            // Uses the capped velocity: at 0.5 or below the idle sound starts, and above it the
            // top-speed sound starts, each only when the flag shows the other sound was current.
            if (vel.magnitude <= 0.5f && !m_IdleSoundPlaying)
            {
                PlayIdleSound();
            }
            else if (vel.magnitude > 0.5f && m_IdleSoundPlaying)
            {
                PlayAccelerationSound();
            }

            // lastPosition starts at the origin, so the first pass usually counts as movement.
            Vector3 movement = transform.position - lastPosition;
            if (movement.magnitude < MINIMUM_MOVEMENT)
            {
                counter++;
                // The path is dropped on the sixth consecutive step that moves less than 0.1
                // units, for example when the body is pushed against a wall.
                if (counter > CANCEL_MOVEMENT_MAX_COUNTER)
                {
                    this.mWaypointList.Clear();
                    HasReachDestination();
                    counter = 0;
                }
            }
            else
            {
                counter = 0;
            }
            lastPosition = transform.position;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Yaw is frozen only while idle; the position is saved into ProgressionManager and the floor
    /// marker is hidden.
    /// </summary>
    private void HasReachDestination()
    {
        FreezeRotationY(true);
        MonoSingleton<ProgressionManager>.Instance.m_FortrexPos = transform.position;
        if (mFloorMarker != null)
            mFloorMarker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the first destination, then runs every frame. It keeps the last waypoint as
    /// lookPos when the path empties, but rotates toward it only while a destination exists.
    /// </summary>
    private IEnumerator SetAngle()
    {
        while (!HasDestination())
            yield return null;
        Vector3 lookPos = GetNextWayPoint();
        while (true)
        {
            if (HasDestination())
                lookPos = GetNextWayPoint();

            Vector3 rayStart = mFrontSampler.position;
            rayStart.y += 200f;

#pragma warning restore
            bool useSamplerHit = true;

            RaycastHit hitInfo;
            // Two rays are cast downward from 200 units up, under the front sampler and under the
            // centre. When the centre ground is higher, its hit is used instead. If the centre ray
            // misses, the sampler hit is kept.
            if (Physics.Raycast(rayStart, -Vector3.up, out hitInfo, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
            {
                rayStart = transform.position;
                rayStart.y += 200f;

                RaycastHit centerHit;
                if (Physics.Raycast(rayStart, -Vector3.up, out centerHit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
                {
                    if (centerHit.point.y > hitInfo.point.y)
                        useSamplerHit = false;
                }


                var groundHit = useSamplerHit ? hitInfo : centerHit;


                Vector3 groundPoint = groundHit.point;
                ++groundPoint.y;
                // The look target is raised to one unit above the chosen ground point, so LookAt
                // turns the visual mostly around the vertical axis.
                lookPos.y = groundPoint.y;
                if (HasDestination())
                    m_VisualParent.LookAt(lookPos, Vector3.up);

                // Crossing the visual's right vector with the ground normal gives a forward along
                // the slope. On flat ground, right (1,0,0) crossed with up (0,1,0) yields (0,0,1).
                Vector3 moveDir = Vector3.Cross(m_VisualParent.right, groundHit.normal);


                mMoveDir = moveDir;
                mTightRotation = Quaternion.LookRotation(moveDir, groundHit.normal);

                // The slope tilt is eased in only when the centre ground is within two units of
                // the body's height. The factor is frame time × 10 clamped to 1, about 0.17 per
                // frame at 60 fps.
                if (Mathf.Abs(centerHit.point.y - this.transform.position.y) <= 2.0f)
                {
                    float lerpFactor = Time.deltaTime * 10f;
                    lerpFactor = Mathf.Clamp(lerpFactor, 0f, 1f);
                    mLastRotation = Quaternion.Lerp(mLastRotation, mTightRotation, lerpFactor);

                    m_VisualParent.rotation = mLastRotation;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stops both current sound names before starting the idle sound. The flag is set even when the
    /// idle name is empty.
    /// </summary>
    private void PlayIdleSound()
    {
        StopAllVehicleSounds();

        if (!string.IsNullOrEmpty(m_IdleSound))
            m_IdleSoundObject = GameAudioManager.Instance.Play2DSound(m_IdleSound);

        m_IdleSoundPlaying = true;
    }

    private void PlayAccelerationSound()
    {
        m_IdleSoundPlaying = false;
        StopAllVehicleSounds();

        if (!string.IsNullOrEmpty(m_TopSpeedSound))
            m_TopSpeedSoundObject = GameAudioManager.Instance.Play2DSound(m_TopSpeedSound);
    }

    /// <summary>
    /// Stops sounds by their current names with a 0.1 fade, so it must run before the names change.
    /// </summary>
    public void StopAllVehicleSounds()
    {
        if (!String.IsNullOrEmpty(m_IdleSound))
            AudioManager.Instance.StopSound(m_IdleSound, 0.1f);
        if (!String.IsNullOrEmpty(m_TopSpeedSound))
            AudioManager.Instance.StopSound(m_TopSpeedSound, 0.1f);
    }

    /// <summary>
    /// X and Z rotation stay frozen in both cases; Y is released only while moving.
    /// </summary>
    public void FreezeRotationY(bool aIsFrozen)
    {
        if (aIsFrozen)
        {
            this.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        }
        else
        {
            this.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX;
        }
    }

    /// <summary>
    /// Only one fade-out runs at a time; starting a new one cancels the previous fade even if it
    /// targets another object.
    /// </summary>
    public void FadeVehicule(GameObject aGameObject, bool aSetInactiveAfter = false, float aSpeed = 1f, bool aDynamicFade = false)
    {
        if (m_FadeEffectAfterTime != null)
        {
            StopCoroutine(m_FadeEffectAfterTime);
            m_FadeEffectAfterTime = null;
        }
        m_FadeEffectAfterTime = StartCoroutine(FadeEffectAfterTime(aGameObject, aSpeed, aSetInactiveAfter, aDynamicFade));
    }

    public void SpawnVehiculeWithDissolve(GameObject aGameObject, float aSpeed = 1f, bool aDynamicFade = false)
    {
        if (m_SpawnFXWithMat != null)
        {
            StopCoroutine(m_SpawnFXWithMat);
            m_SpawnFXWithMat = null;
        }
        m_SpawnFXWithMat = StartCoroutine(SpawnFXWithMat(aGameObject, aSpeed, aDynamicFade));
    }

    /// <summary>
    /// Non-dynamic mode drives _Dissolve from 1 down to -1 at aFadeSpeed per second, about 1 s at
    /// speed 2. Dynamic mode subtracts from each material's own value every frame, and the loop
    /// condition reads the last material's value before that subtraction. The object is deactivated
    /// after the loop only when aSetInactiveAfter is true.
    /// </summary>
    private IEnumerator FadeEffectAfterTime(GameObject aGameObject, float aFadeSpeed = 1f, bool aSetInactiveAfter = false, bool aDynamicFade = false)
    {
        Renderer[] renderers = aGameObject.GetComponentsInChildren<Renderer>();
        m_InTeleportationSequence = true;
        if (renderers != null)
        {
            // The particle emitters on the object are stopped before the fade begins.
            FXManager.Instance.StopParticleEmitters(aGameObject, false);
            float dissolve = 0f;
            float currentDissolve = aDynamicFade ? float.MinValue : 1f;
            do
            {
                if (aDynamicFade)
                {
                    dissolve = -Time.deltaTime * aFadeSpeed;
                }
                else
                {
                    currentDissolve -= Time.deltaTime * aFadeSpeed;
                }

                foreach (Renderer vehicleRenderer in renderers)
                {
                    foreach (Material material in vehicleRenderer.materials)
                    {
                        if (aDynamicFade)
                        {
                            currentDissolve = material.GetFloat(DISSOLVE_ID);
                            material.SetFloat(DISSOLVE_ID, currentDissolve + dissolve);
                        }
                        else
                        {
                            material.SetFloat(DISSOLVE_ID, currentDissolve);
                        }
                    }
                }
                yield return null;
            } while (currentDissolve > -1f);
        }

        if (aSetInactiveAfter)
        {
            aGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the object first so its renderers are found, then raises _Dissolve toward 1: from
    /// -1 in fixed mode, or from each material's current value in dynamic mode. When it finishes,
    /// it clears m_InTeleportationSequence so EnableControls can restart movement.
    /// </summary>
    private IEnumerator SpawnFXWithMat(GameObject aGameObject, float aSpawnSpeed = 1f, bool aDynamicFade = false)
    {
        aGameObject.SetActive(true);
        Renderer[] renderers = aGameObject.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            float dissolve = 0f;
            float currentDissolve = aDynamicFade ? float.MaxValue : -1f;
            do
            {
                if (aDynamicFade)
                {
                    dissolve = Time.deltaTime * aSpawnSpeed;
                }
                else
                {
                    currentDissolve += Time.deltaTime * aSpawnSpeed;
                }

                foreach (Renderer vehicleRenderer in renderers)
                {
                    foreach (Material material in vehicleRenderer.materials)
                    {
                        if (aDynamicFade)
                        {
                            currentDissolve = material.GetFloat(DISSOLVE_ID);
                            material.SetFloat(DISSOLVE_ID, currentDissolve + dissolve);
                        }
                        else
                        {
                            material.SetFloat(DISSOLVE_ID, currentDissolve);
                        }
                    }
                }
                yield return null;
            } while (currentDissolve < 1f);
        }

        m_InTeleportationSequence = false;
    }

    /// <summary>
    /// Moves the current vehicle by m_FloatingStep each idle physics step, reversing direction past
    /// the bounds. Example: a step of 0.01 with m_Max 0.5 rises until y exceeds 0.5, then descends
    /// by 0.01 until below m_Min.
    /// </summary>
    private void AaronHoovering()
    {
        GameObject currentVehiculeObject = m_CurrentVehicule.gameObject;
        m_MoveAaronVehicleFloating.x = currentVehiculeObject.transform.position.x;
        m_MoveAaronVehicleFloating.z = currentVehiculeObject.transform.position.z;

        if (currentVehiculeObject.transform.position.y > m_Max)
        {
            if (m_FloatingStep > 0)
            {
                m_FloatingStep *= -1;
            }
        }

        else if (currentVehiculeObject.transform.position.y < m_Min)
        {
            if (m_FloatingStep < 0)
            {
                m_FloatingStep *= -1;
            }
        }

        m_MoveAaronVehicleFloating.y = m_CurrentVehicule.transform.position.y + m_FloatingStep;

        currentVehiculeObject.transform.position = m_MoveAaronVehicleFloating;
    }

    /// <summary>
    /// A sonar pulse needs the sonar to be unlocked, either enabled controls or the ExplainSonar
    /// step, and a button release over the Fortrex that completes a double click. The pulse is
    /// emitted at the front sampler.
    /// </summary>
    private void UpdateSonarInput()
    {
        if (MonoSingleton<OnboardingManager>.Instance.IsSonarUnlocked)
            if (mControlEnabled || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainSonar)
                if (Input.GetMouseButtonUp(0))
                {
                    if (IsMouseOverFortrex())
                    {
                        if (IsDoubleClick())
                        {
                            MonoSingleton<WorldMapManager>.Instance.SonarManager.ActivateSonarPulse(mFrontSampler.position);
                        }
                    }
                }
    }

    /// <summary>
    /// Counts two releases within one second. Example: releases at 10.0 and 10.6 return true and
    /// reset the stored time to 0; a release at 11.0 then gives 0 + 1 &lt; 11, so it returns false
    /// and stores 11.0.
    /// </summary>
    private bool IsDoubleClick()
    {
        float lastClickTime = m_MouseLastClickTime;
        m_MouseLastClickTime = Time.time;
        if ((lastClickTime + 1f) > m_MouseLastClickTime)
        {
            m_MouseLastClickTime = 0f;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces any running shake and restarts it with Reset.
    /// </summary>
    public void AddFortrexShake(CamShake aFortrexShake)
    {
        m_FortrexShake = aFortrexShake;
        m_FortrexShake.Reset();
    }

    /// <summary>
    /// While time remains, the timer counts down in unscaled time and the intensity decays
    /// multiplicatively; for example, 10 with damping 0.9 gives 9, then 8.1. Each frame a random
    /// horizontal offset is drawn, and the visual moves 75% of the way toward it. After time runs
    /// out, the target is zero; once the visual is within epsilon, it snaps back and the shake is
    /// released.
    /// </summary>
    private void UpdateFortrexShake()
    {
        if (m_FortrexShake == null)
            return;
        Vector3 shakeOffset = Vector3.zero;
        if (m_FortrexShake.m_CurTimeLeft > 0.0)
        {
            m_FortrexShake.m_CurTimeLeft -= Time.unscaledDeltaTime;
            m_FortrexShake.m_CurIntensity *= m_FortrexShake.m_Damping;
            shakeOffset = UnityEngine.Random.insideUnitSphere * m_FortrexShake.m_CurIntensity * Time.deltaTime;
            shakeOffset.y = 0f;
        }
        else
        {
            if (Vector3.SqrMagnitude(m_VisualParent.localPosition - shakeOffset) < Mathf.Epsilon)
            {
                m_VisualParent.localPosition = Vector3.zero;
                m_FortrexShake = null;
                return;
            }
        }
        m_VisualParent.localPosition = Vector3.Lerp(m_VisualParent.localPosition, shakeOffset, 0.75f);
    }

    private bool IsMouseOverFortrex()
    {
        if (Camera.main != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Uses the fixed layer mask and succeeds only when the hit resolves to this object's
            // own transform.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 8192) && hit.transform == transform)
                return true;
        }
        return false;
    }

    public void MoveToMissionTurotial()
    {
        this.StartCoroutine(this.MoveToMission());
    }

    /// <summary>
    /// An index of -1 means there is no target and nothing happens. Otherwise the transform moves
    /// straight to the mission position over one second of fixed steps (50 steps at 0.02 s), facing
    /// the flat direction to it. It switches to the top-speed sound if idle and plays the idle
    /// sound at the end.
    /// </summary>
    private IEnumerator MoveToMission()
    {

        int missionID = MonoSingleton<MissionManager>.Instance.m_IndexForArrowOnNode;
        if (missionID != -1)
        {
            var missionposition = MonoSingleton<MissionManager>.Instance.GetMissionTransform(missionID).position;
            FreezeRotationY(false);
            Vector3 originalPosition = transform.position;
            float timer = 0;
            while (timer < 1f)
            {
                timer += Time.fixedDeltaTime;
                transform.position = Vector3.Lerp(originalPosition, missionposition, timer / 1f);

                Vector3 lookPos = missionposition - transform.position;
                lookPos.y = 0;
                transform.forward = lookPos;

                if (m_IdleSoundPlaying)
                {
                    PlayAccelerationSound();
                }

                yield return new WaitForFixedUpdate();
            }
            PlayIdleSound();
        }
    }
}
