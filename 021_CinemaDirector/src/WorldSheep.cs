using BelmeZa;
using UnityEngine;

/// <summary>
/// A sheep of the world map: it grazes, runs off when the Fortrex comes near, and is sheared
/// (hidden under a wool burst) when its shear collider is touched.
/// </summary>
public class WorldSheep : MonoBehaviour
{
    protected enum eSheepState
    {
        Idle,
        Flee,
        Shear
    }

    protected const string SHEEP_SHEAR_SOUND = "SheepShear";

    /// <summary>
    /// Squared flat distance to the Fortrex under which the sheep runs off.
    /// </summary>
    public float m_FearDistance = 100f;
    /// <summary>
    /// Move speeds are per second squared: 300 at 0.02 s frames moves 6 units a second.
    /// </summary>
    public float m_FleeSpeed = 300f;
    public Renderer m_Mesh;
    public CollisionSampler m_ShearCollider;
    public RData m_WoolExplosionFX;
    public RData m_SheepSoundBank;

    protected StateMachineGame m_StateMachine;
    protected PlayingFX m_WoolExplosion;
    protected AudioObject m_ShearSound;
    protected float m_SqrDistanceFromFortrex = float.MaxValue;

    protected virtual void Awake()
    {
        m_StateMachine = new StateMachineGame();
        AddStateMachineStates();
        if (m_ShearCollider != null)
        {
            m_ShearCollider.OnCollisionStart += OnShearColliderEnter;
        }
    }

    protected virtual void Start()
    {
        GotoInitialState();
    }

    protected virtual void AddStateMachineStates()
    {
        m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.OnExit, OnExitIdle);
        m_StateMachine.AddState(eSheepState.Flee, StateMachineGame.TypeActionState.Update, FearFortrex);
        m_StateMachine.AddState(eSheepState.Shear, StateMachineGame.TypeActionState.OnEnter, OnEnterShear);
        m_StateMachine.AddState(eSheepState.Shear, StateMachineGame.TypeActionState.OnExit, OnExitShear);
    }

    protected virtual void GotoInitialState()
    {
        m_StateMachine.SetState(eSheepState.Idle);
    }

    protected virtual void Update()
    {
        FortrexController vFortrex = WorldMapManager.IsInstantiated ? WorldMapManager.Instance.m_Fortrex : null;
        if (vFortrex != null)
        {
            Vector3 vOffset = vFortrex.transform.position - transform.position;
            vOffset.y = 0f;
            m_SqrDistanceFromFortrex = vOffset.sqrMagnitude;
        }
        m_StateMachine.SMUpdate();
    }

    protected virtual void OnEnterIdle()
    {
    }

    protected virtual void OnUpdateIdle()
    {
        if (m_SqrDistanceFromFortrex < m_FearDistance)
        {
            m_StateMachine.SetState(eSheepState.Flee);
        }
    }

    protected virtual void OnExitIdle()
    {
    }

    /// <summary>
    /// Runs straight away from the Fortrex until out of reach.
    /// </summary>
    protected virtual void FearFortrex()
    {
        Vector3 vAway = transform.position - WorldMapManager.Instance.m_Fortrex.transform.position;
        vAway.y = 0f;
        transform.LookAt(transform.position + vAway);
        UpdateMove(m_FleeSpeed);
        if (m_SqrDistanceFromFortrex >= m_FearDistance)
        {
            m_StateMachine.SetState(eSheepState.Idle);
        }
    }

    protected void UpdateMove(float aSpeed)
    {
        transform.position += transform.forward * (aSpeed * Time.deltaTime * Time.deltaTime);
    }

    protected virtual void OnShearColliderEnter(GameObject aCollider)
    {
        m_StateMachine.SetState(eSheepState.Shear);
    }

    protected virtual void OnEnterShear()
    {
        m_Mesh.enabled = false;
        PlayShearingFX();
        PlaySheepShearSound();
    }

    protected virtual void OnExitShear()
    {
        m_Mesh.enabled = true;
    }

    protected bool IsAudioLoaded()
    {
        return !RData.IsNullOrEmpty(m_SheepSoundBank) && MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(m_SheepSoundBank);
    }

    protected virtual void PlaySheepShearSound()
    {
        if (IsAudioLoaded())
        {
            m_ShearSound = MonoSingleton<GameAudioManager>.Instance.Play2DSound(SHEEP_SHEAR_SOUND);
        }
    }

    protected virtual void PlayShearingFX()
    {
        m_WoolExplosion = MonoSingleton<FXManager>.Instance.PlayFX(m_WoolExplosionFX, Vector3.zero, Vector3.zero, 2f, "Map");
        PlaceShearingFX();
    }

    protected void PlaceShearingFX()
    {
        if (m_WoolExplosion != null)
        {
            m_WoolExplosion.transform.position = transform.position;
        }
    }
}
