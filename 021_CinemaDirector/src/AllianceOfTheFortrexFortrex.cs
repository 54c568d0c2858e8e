/*
 * Drives a spawned cannon vehicle that aims at the closest enemy, fires both cannons on a fixed
 * interval, then backs off. Init sets the timer and starting aim and starts the attack animation.
 * OnFortrexAnimEnd then flags it as spawned and starts ShootCanons, after which Update steers the
 * aim through GetTarget each frame. Kill, reached when the timer expires or ManageDone is called,
 * sets m_ShootingDone, which ends the volley loop and, if still spawned, sends the fortrex off
 * once through GetOutOfScreen. Pool hooks swap which colliders are active.
 */
using BelmeZa;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AllianceOfTheFortrexFortrex : MonoBehaviour, IPoolableObject
{
    // AUDIO CLIP
    private const string SHOT_SOUND = "AllianceOfTheFortrex_Fire_SFX";
    private const string ACCELERAION_SOUND = "AllianceOfTheFortrex_Accelerate_SFX";
    private const string GUN_MOTOR_SOUND = "AllianceOfTheFortrex_Motor_SFX";
    
    //Const
    private const float SHOT_FX_DURATION = 1f;
    /// <summary>
    /// The initial aim and default target sit this many units toward negative x from the fortrex.
    /// </summary>
    private const float X_OFFSET_FOR_RANDOM = 15;
    private const float BULLET_LIFETIME = 3;
    /// <summary>
    /// Subtracted from the power duration for the shooting timer, and reused as the speed factor
    /// when the cannon bones rotate back.
    /// </summary>
    private const float TIME_TO_BACK_OFF = 4.0f;
    /// <summary>
    /// Delay before the first volley, after the motor sound starts.
    /// </summary>
    private const float MOTOR_SPIN_SOUND_TIME = 2;

    // Programmation data
    private AllianceOfTheFortrexData m_Data;
    private float m_PowerTimer;
    private bool m_ShootingDone;
    private bool m_IsSpawn;
    private bool m_TargetIsDead;
    private bool m_IsFirstTarget;
    private Vector3 m_TargetPos;
    private Vector3 m_CurrentCanonPosition;
    private Vector3 m_DefaultTarget;
    private Animator m_Animator;
    private CharacterController m_Target;

    // lists
    public GameObject m_Collider;
    public List<GameObject> m_CollidersToDeactivate;

    // Bones
    public Transform m_RightCanonBone;
    public Transform m_LeftCanonBone;

    // Spawn points
    public Transform m_RightCanonTransform;
    public Transform m_LeftCanontransform;

    public bool GetShootingDone()
    {
        return m_ShootingDone;
    }

    //auto self-init
    public void Init(AllianceOfTheFortrexData aData, float aDuration)
    {
        // Turns off the listed colliders and turns on m_Collider; OnEnterPool reverses this.
        SetColliders(false);
        m_Animator = GetComponent<Animator>();
        m_Animator.SetTrigger("AttackTrigger");

        // Shooting ends this many seconds before the power itself: a 10 s duration leaves 6 s. A
        // duration under 4 s starts the timer at or below zero, so the first Update calls Kill.
        m_PowerTimer = aDuration - TIME_TO_BACK_OFF;
        m_IsFirstTarget = true;
        m_TargetIsDead = true;
        m_ShootingDone = false;
        m_Data = aData;
        m_DefaultTarget = new Vector3(transform.position.x - X_OFFSET_FOR_RANDOM, 0, transform.position.z);
        // Starting aim point: x is 1 - 15 from the fortrex x, so 14 units toward negative x, at
        // the right cannon's height.
        m_TargetPos = new Vector3(Vector3.right.x - X_OFFSET_FOR_RANDOM+ transform.position.x, m_RightCanonTransform.position.y, transform.position.z);

        transform.rotation = Quaternion.Euler(0, -90, 0);
    }

    void SetColliders(bool aTrigger)
    {
        for (int i = 0; i < m_CollidersToDeactivate.Count; i++)
            m_CollidersToDeactivate[i].SetActive(aTrigger);

        m_Collider.SetActive(!aTrigger);
    }

    public void ManageDone(bool aIsCanceled)
    {
        m_PowerTimer = 0;
        m_IsSpawn = false;
        Kill();
    }

    // Update is called once per frame
    void Update()
    {
        // The timer keeps running even before spawn, so Kill can happen before the animation ends;
        // in that case OnFortrexAnimEnd skips shooting.
        float deltaTime = Time.deltaTime;

        m_PowerTimer -= deltaTime;

        if (m_PowerTimer <= 0)
            Kill();

        if (!m_IsSpawn)
            return;

        if (m_ShootingDone)
        {
            // Clearing m_IsSpawn makes the exit run only once; later frames return at the check
            // above.
            m_IsSpawn = false;
            GetOutOfScreen();
        }
        else
            GetTarget();
    }

    IEnumerator ShootCanons()
    {
        // The loop condition is checked before each volley, so after Kill only the wait in
        // progress finishes and no further shots are fired.
        yield return new WaitForSeconds(MOTOR_SPIN_SOUND_TIME);

        while (!m_ShootingDone)
        {
            for (int i = 0; i < 2; i++)
                ShootBullet(i);

            // With the default 0.5 s, each cannon fires about twice per second.
            yield return new WaitForSeconds(m_Data.m_ShootFrequency);
        }
    }

    void ShootBullet(int currentCanon)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SHOT_SOUND, transform);

        // Index 0 is the left cannon and any other value the right; each bullet is aimed at
        // m_CurrentCanonPosition, the randomized point from GetRandomPositionAroundTarget.
        if (currentCanon == 0)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_Shot, m_LeftCanontransform.position, -m_LeftCanonBone.transform.forward);
            GameObject fxObject = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_Projectile, m_LeftCanontransform.position, (Vector3.zero), BULLET_LIFETIME).gameObject;
            AllianceOfTheFortrexBullet bullet = fxObject.GetComponent<AllianceOfTheFortrexBullet>();
            bullet.Init(m_Data, m_LeftCanontransform.position, m_CurrentCanonPosition);
        }
        else
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_Shot, m_RightCanonTransform.position, -m_RightCanonTransform.forward);
            GameObject fxObject = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_Projectile, m_RightCanonTransform.position, (Vector3.zero), BULLET_LIFETIME).gameObject;
            AllianceOfTheFortrexBullet bullet = fxObject.GetComponent<AllianceOfTheFortrexBullet>();
            bullet.Init(m_Data, m_RightCanonTransform.position, m_CurrentCanonPosition);
        }
    }

    private void OnFortrexAnimEnd()
    {
        if (!m_ShootingDone)
        {
            m_IsSpawn = true;

            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(GUN_MOTOR_SOUND, transform);

            StartCoroutine(ShootCanons());
        }
    }

    void GetOutOfScreen()
    {
        StartCoroutine(RotateToBaseRotation());
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACCELERAION_SOUND, transform);

        m_Animator.SetTrigger("ReverseTrigger");
    }

    //for manager
    void GetTarget()
    {
        // A new closest enemy is only looked up after the previous target was flagged dead or
        // lost.
        if (m_TargetIsDead)
        {
            m_TargetIsDead = false;
            m_Target = CombatEnemyUtil.GetClosestEnemy(transform.position);
        }

        if (m_IsFirstTarget && m_Target != null)
            m_IsFirstTarget = false;

        if (m_Target != null && m_Target.IsTargetable())
        {
            if (!m_Target.IsDead())
            {
                m_TargetIsDead = false;
                GoToNextTarget(m_Target.transform.position);
            }
            else
            {
                m_TargetIsDead = true;

                m_Target = CombatEnemyUtil.GetClosestEnemy(transform.position);
            }
        }
        else if (m_IsFirstTarget)
        {
            // On the very first pass with no usable target, the aim is not moved this frame. Later
            // frames drift toward m_DefaultTarget instead, which is the last point the aim snapped
            // to.
            m_TargetIsDead = true;
            m_IsFirstTarget = false;
        }
        else
        {
            m_TargetIsDead = true;
            GoToNextTarget(m_DefaultTarget);
        }

        // A fresh random aim point is drawn every frame, within m_SpreadRadius of the current aim.
        GetRandomPositionAroundTarget();
    }

    void GoToNextTarget(Vector3 aNextTargetPos)
    {
        // Within 1 unit, the aim snaps onto the target and that spot becomes the new fallback.
        // Otherwise it moves at m_CanonMoveSpeed: 5 units per second is about 0.083 units per
        // frame at 60 frames per second.
        if (Vector3.Distance(m_TargetPos, aNextTargetPos) < 1)
        {
            m_TargetPos = aNextTargetPos;
            m_DefaultTarget = m_TargetPos;
        }
        else
            m_TargetPos = Vector3.MoveTowards(m_TargetPos, aNextTargetPos, m_Data.m_CanonMoveSpeed * Time.deltaTime);

        OrientCanons();
    }

    void GetRandomPositionAroundTarget()
    {
        m_CurrentCanonPosition = CombatEnemyUtil.GetRandomPositionAroundPosition(m_TargetPos, m_Data.m_SpreadRadius, 0, 0.7f);
    }

    void Kill()
    {
        // Only flags the end; ShootCanons and Update react to the flag on their next check.
        m_ShootingDone = true;

        m_Target = null;
    }

    void OrientCanons()
    {
        m_RightCanonBone.LookAt(m_TargetPos);
        m_LeftCanonBone.LookAt(m_TargetPos);
    }

    /// <summary>
    /// Never ends by itself; it runs until the component's coroutines are stopped or the object is
    /// deactivated. Each frame, each bone covers a Time.deltaTime * 4 fraction of the remaining
    /// rotation toward the identity rotation, about 6.7% per frame at 60 frames per second.
    /// </summary>
    IEnumerator RotateToBaseRotation()
    {
        Quaternion baseRotation = Quaternion.LookRotation(Vector3.forward);

        while (true)
        {
            m_RightCanonBone.localRotation = Quaternion.Lerp(m_RightCanonBone.localRotation, baseRotation, Time.deltaTime * (TIME_TO_BACK_OFF));
            m_LeftCanonBone.localRotation = Quaternion.Lerp(m_LeftCanonBone.localRotation, baseRotation, Time.deltaTime * (TIME_TO_BACK_OFF));

            yield return null;
        }
    }
    
    /// <summary>
    /// Entering the pool reactivates the listed colliders and turns off m_Collider.
    /// </summary>
    public void OnEnterPool()
    {
        SetColliders(true);
    }

    public void OnExitPool()
    {
    }
}
