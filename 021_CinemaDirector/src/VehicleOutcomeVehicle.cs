/*
 * Moves one pooled vehicle projectile in a straight line while its yaw swings back and forth
 * within a fixed band. Init stores the settings, and Move records the launch heading and creates
 * the TargetHelper. Update runs only while that helper exists. A found enemy, or leaving the
 * arena, raises OnCollisionEnterVehicle and deletes the helper, and the vehicle then stops moving.
 * The owner must subscribe to the event and return the FX to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class VehicleOutcomeVehicle : UnityBehaviour, IPoolableObject
{
    #region Delegate events

    // Need to be registered outside manually
    public System.Action<VehicleOutcomeVehicle> OnCollisionEnterVehicle;

    #endregion Delegate events

    /// <summary>
    /// Each frame's motion is split into this many substeps, with a target check after each.
    /// </summary>
    private const int COLLISION_DETECTION_COUNT = 3;
    /// <summary>
    /// Degrees pulled back inside the band on a bounce, so the next substep does not bounce again
    /// straight away.
    /// </summary>
    private const float ROTATION_RESET_OFFSET = 0.1f;

    #region Instance state

    private TargetHelper m_TargetHelper;
    private PlayingFX m_Fx;
    /// <summary>
    /// The owner uses this handle to return the vehicle to its pool.
    /// </summary>
    public PlayingFX Fx { get { return m_Fx; } }

    private Vector3 m_InitialEulerAngles;
    private Vector3 m_CurrentEulerAngles;

    // used to oscillate Projectile
    private int m_AngleOrient;
    private float m_Speed;
    private float m_Radius;
    private float m_MinAngleOscillation;
    private float m_MaxAngleOscillation;
    private float m_AngleOscillationIncrementation;
    private float m_WaitTargetHelper;

    #endregion Instance state

    #region MonoBehaviour implementation

    public void Init(float a_Speed, float a_Radius, float a_WaitTargetHelper, float a_MaxAngleOscillation, float a_AngleOscillationIncrementation, PlayingFX a_Fx)
    {
        m_Speed = a_Speed;
        m_Radius = a_Radius;
        m_WaitTargetHelper = a_WaitTargetHelper;

        // Example: a max of 45 gives a band of -45 to +45 degrees around the launch yaw.
        m_MinAngleOscillation = a_MaxAngleOscillation * -1;
        m_MaxAngleOscillation = a_MaxAngleOscillation;
        m_AngleOscillationIncrementation = a_AngleOscillationIncrementation;

        m_Fx = a_Fx;
    }

    public void Move()
    {
        // Picks +1 or -1 at random, so vehicles start swinging either way.
        m_AngleOrient = Mathf.RoundToInt(Random.value) == 0 ? 1 : -1;
        m_InitialEulerAngles = transform.eulerAngles;
        m_CurrentEulerAngles = transform.eulerAngles;

        m_WaitTargetHelper = 0.5f;

        CreateTargetHelper();
    }

    private void Update()
    {
        // The helper is null before Move runs and after a hit, so this check both idles and
        // freezes the vehicle.
        if (m_TargetHelper == null) return;

        // Leaving the arena raises the same event as hitting an enemy.
        if (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(transform.position))
        {
            // we hit an invisible wall and are outside the arena, treat it like a collision,
            // so the explosion happens and the proejctile is deleted
            if (OnCollisionEnterVehicle != null)
                OnCollisionEnterVehicle(this);

            DeleteTargetHelper();
            return;
        }

        // Example: speed 50 at 0.02 s per frame moves 0.33 units per substep, one unit per frame,
        // with three target checks spread along the path.
        for (int i = 0; i < COLLISION_DETECTION_COUNT; i++)
        {
            m_CurrentEulerAngles.y += (m_AngleOrient * m_AngleOscillationIncrementation / COLLISION_DETECTION_COUNT) * Time.deltaTime;
            // Crossing a band edge clamps the yaw just inside it and reverses the direction.
            if (m_CurrentEulerAngles.y - m_InitialEulerAngles.y <= m_MinAngleOscillation)
            {
                m_CurrentEulerAngles.y = m_InitialEulerAngles.y + m_MinAngleOscillation + ROTATION_RESET_OFFSET;
                m_AngleOrient = 1;
            }
            if (m_CurrentEulerAngles.y - m_InitialEulerAngles.y >= m_MaxAngleOscillation)
            {
                m_CurrentEulerAngles.y = m_InitialEulerAngles.y + m_MaxAngleOscillation - ROTATION_RESET_OFFSET;
                m_AngleOrient = -1;
            }

            transform.eulerAngles = m_CurrentEulerAngles;

            transform.position += transform.forward * (m_Speed / COLLISION_DETECTION_COUNT) * Time.deltaTime;

            // The wait is decremented in each substep, so it runs down three times per frame; a
            // 0.5 wait ends after about 0.17 s.
            m_WaitTargetHelper -= Time.deltaTime;
            // The null check is needed because UpdateTargets can trigger OnCharacterAdded, which
            // deletes the helper in the middle of the loop.
            if (m_TargetHelper != null && m_WaitTargetHelper < 0f)
                m_TargetHelper.UpdateTargets();
        }
    }
    #endregion MonoBehaviour implementation

    #region TargetHelper manager

    private void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper()
        {
            OnCharacterAdded = OnCharacterAdded,
            RefreshTargetRule = RefreshTargetRule
        };
    }

    public void DeleteTargetHelper()
    {
        // Safe to call more than once; callbacks are detached, targets cleared and the helper
        // dropped, which stops Update.
        if (m_TargetHelper != null)
        {
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();

            m_TargetHelper = null;
        }
    }

    /// <summary>
    /// The first enemy the helper adds counts as the impact; only one report is raised, because the
    /// helper is deleted at once.
    /// </summary>
    private void OnCharacterAdded(CharacterController aCharacter)
    {
        if (OnCollisionEnterVehicle != null)
            OnCollisionEnterVehicle(this);

        DeleteTargetHelper();
    }

    private List<CharacterController> RefreshTargetRule()
    {
        return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_Radius);
    }

    #endregion TargetHelper manager

    #region IPoolable methods

    /// <summary>
    /// A reused instance starts with no helper and stays idle until Move runs.
    /// </summary>
    public void OnExitPool()
    {
        m_TargetHelper = null;
    }

    public void OnEnterPool()
    {
        DeleteTargetHelper();
    }

    #endregion IPoolable methods
}
