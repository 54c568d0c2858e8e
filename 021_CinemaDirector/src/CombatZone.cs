#define SERIALIZE_TO_DISK

#if UNITY_EDITOR
#define TO_STRING
#endif // #define UNITY_EDITOR

using System.Collections.Generic;
using UnityEngine;

public class CombatZone : MonoBehaviour
{
    public Limits m_CollisionLimits = new Limits { m_Left = 12f, m_Right = 14f };
    public List<Transform> m_InitialSpawnPoints = new List<Transform>();
    public List<SpawnPoint> m_SpawnPoints = new List<SpawnPoint>();
    public Transform m_Center;
    public bool m_InfiniteSpawnEnemy;
    public CamMoveTo m_SpecificCamMoveTo;
    public Collider m_GauntletFirewallEntrence;
    public Collider m_GauntletFirewallExit;
    public bool m_IsArenaMission;
    private ChestSpawnPoint mChestSpawnPoint;

    private bool m_TeleportCam;

    private IcePatch m_IcePatch;

    // Use this for initialization
    void Start()
    {
        mChestSpawnPoint = GetComponentInChildren<ChestSpawnPoint>();
    }

    public void AddIcePatch()
    {
        if (m_IcePatch != null)
        {
            return;
        }

        m_IcePatch = BelmeZa.MonoSingleton<LootManager>.Instance.SpawnIcePatch(mChestSpawnPoint.transform.position, true, true);

    }

    public void KillIcePatch()
    {
        if (m_IcePatch == null)
        {
            return;
        }

        m_IcePatch.Kill();
    }

    public ChestSpawnPoint ChestSpawnPoint
    {
        get
        {
            return mChestSpawnPoint;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (BelmeZa.MonoSingleton<CombatManager>.Instance.IsMechDown())
        {
            return;
        }

        if (other.GetComponent<PlayerKnightController>() != null && !BelmeZa.MonoSingleton<CombatManager>.Instance.IsInBattleEvent)
        {
            StartCombat(false);
        }
    }

    public void StartCombat(bool aTeleportCam)
    {
        m_TeleportCam = aTeleportCam;

        if (m_Center == null)
        {
            m_Center = new GameObject("ZoneCenter").transform;
            m_Center.SetParent(transform);
            m_Center.position = GetComponent<Collider>().bounds.center;
        }

        BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.ReachedCombatZone(this, m_Center.position, m_CollisionLimits);

        Destroy(GetComponent<Collider>());
    }

    public Vector3 GetRandomPosInZone()
    {
        return m_Center.position
            + new Vector3(Random.Range(-m_CollisionLimits.m_Left, m_CollisionLimits.m_Right), 0, Random.Range(-m_CollisionLimits.m_Back, m_CollisionLimits.m_Front));
    }

    public void StartCamera(float aColliderActivationDelay = 1f)
    {
        if (m_IcePatch != null)
        {
            m_IcePatch.m_IsInCombat = true;
        }

        SetCameraPosition(m_TeleportCam);

        CombatCamera lCombatCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();
        lCombatCamera.SetCombatCollisionsActive(true, aColliderActivationDelay);
        if (!BelmeZa.MonoSingleton<CombatManager>.Instance.IsCurrentMissionMech())
        {
            lCombatCamera.SetShieldHUDColiderActive(true);
        }
    }

    public void StopCamera()
    {
        BelmeZa.MonoSingleton<CombatManager>.Instance.SetKnightFollowCam(
            BelmeZa.MonoSingleton<CombatManager>.Instance.m_CameraNavigate,
            BelmeZa.MonoSingleton<CombatManager>.Instance.m_EndCombatTransitionDuration, CAM_PRIORITY.MEDIUM
        );
        CombatCamera lCombatCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();
        if (lCombatCamera)
        {
            lCombatCamera.SetCombatCollisionsActive(false, 0f);
        }
        BelmeZa.MonoSingleton<CombatManager>.Instance.CameraTarget.GetComponent<NavigationCameraTarget>().SetFocusOffset(
            new Vector3(0, 1.5f, 1.5f)
            );

        if (m_IcePatch != null)
        {
            m_IcePatch.m_IsInCombat = false;
        }
    }

    public void StopComboCamera()
    {
        SetCameraPosition(false);
    }

    public void StartComboCamera()
    {
        BelmeZa.MonoSingleton<CombatManager>.Instance.SetKnightFollowCam(
            BelmeZa.MonoSingleton<CombatManager>.Instance.m_CameraNavigate,
            BelmeZa.MonoSingleton<CombatManager>.Instance.m_EndCombatTransitionDuration, CAM_PRIORITY.MEDIUM
        );
        BelmeZa.MonoSingleton<CombatManager>.Instance.CameraTarget.GetComponent<NavigationCameraTarget>().SetFocusOffset(
            Vector3.up * 4
            );
    }

    void SetCameraPosition(bool aTeleportCamera)
    {
        MissionData lMissionData = BelmeZa.MonoSingleton<CombatManager>.Instance.MissionData;
        CombatCamera lCombatCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();

        if (lMissionData.BattleType == EBattleType.ARENA)
        {
            if (DeviceUtil.GetDeviceAspectRatio() == EDeviceAspectRatio.Ratio_4_3 || DeviceUtil.GetDeviceAspectRatio() == EDeviceAspectRatio.Ratio_3_2)
            {
                m_SpecificCamMoveTo.m_Ori.m_To = BelmeZa.MonoSingleton<ArenaCombatController>.Instance.m_4_3Cam;
                m_SpecificCamMoveTo.m_Pos.m_To = BelmeZa.MonoSingleton<ArenaCombatController>.Instance.m_4_3Cam;
            }
            else
            {
                m_SpecificCamMoveTo.m_Ori.m_To = BelmeZa.MonoSingleton<ArenaCombatController>.Instance.m_RegularCam;
                m_SpecificCamMoveTo.m_Pos.m_To = BelmeZa.MonoSingleton<ArenaCombatController>.Instance.m_RegularCam;
            }
            m_SpecificCamMoveTo.m_Ori.m_Priority = CAM_PRIORITY.MEDIUM;
            m_SpecificCamMoveTo.m_Pos.m_Priority = CAM_PRIORITY.MEDIUM;
            lCombatCamera.MoveTo(m_SpecificCamMoveTo, CAM_PRIORITY.MEDIUM);
        }
        else
            if ((lMissionData.BattleType == EBattleType.BOSS || lMissionData.BattleType == EBattleType.MECH_FORBIDDEN ||
                lMissionData.BattleType == EBattleType.BOSS_GAUNTLET)
                && m_SpecificCamMoveTo.m_Ori.m_To != null && m_SpecificCamMoveTo.m_Pos.m_To != null)
            {
                m_SpecificCamMoveTo.m_Ori.m_Priority = CAM_PRIORITY.MEDIUM;
                m_SpecificCamMoveTo.m_Pos.m_Priority = CAM_PRIORITY.MEDIUM;
                lCombatCamera.MoveTo(m_SpecificCamMoveTo, CAM_PRIORITY.MEDIUM);
            }
        else
        {
            CamFollowTarget lCamNavigate = BelmeZa.MonoSingleton<CombatManager>.Instance.m_CameraCombatZone;
            Transform lTarget = new GameObject("CombatZoneCamTarget").transform;
            lTarget.parent = m_Center;
            lTarget.gameObject.AddComponent<CombatCameraTarget>();
            lCamNavigate.m_Ori.m_Target = lTarget.transform;
            lCamNavigate.m_Pos.m_Target = lTarget.transform;
            lCamNavigate.m_Ori.m_Priority = CAM_PRIORITY.MEDIUM;
            lCamNavigate.m_Pos.m_Priority = CAM_PRIORITY.MEDIUM;

            if (aTeleportCamera)
            {
                lCombatCamera.FollowTarget(lCamNavigate, CAM_PRIORITY.MEDIUM);
            }
            else
            {
                lCombatCamera.MoveToFollowTarget(lCamNavigate, BelmeZa.MonoSingleton<CombatManager>.Instance.m_StartCombatTransitionDuration, CAM_PRIORITY.MEDIUM);
            }
        }

        if (BelmeZa.MonoSingleton<CombatManager>.Instance.CameraTarget)
        {
            BelmeZa.MonoSingleton<CombatManager>.Instance.CameraTarget.GetComponent<NavigationCameraTarget>().SetFocusOffset(
                Vector3.zero
                );
        }
    }
}
