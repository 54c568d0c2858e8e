/*
 * Provides the shared frame of a world-map sheep. Awake builds the state machine, registers the
 * Idle and Shear handlers and subscribes to the shear collider, and Start enters Idle. Each Update
 * measures distance only while the world map manager exists, then ticks the machine, so Idle's
 * update handler reads this frame's distance. Subclasses supply the idle behaviour, the shear
 * exit, the effect and the sound.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// Base of the world map's golden sheep: a state machine updated each frame with the flat squared
/// distance to the Fortrex; touching its shear collider shears it (mesh hidden while the subclass
/// plays the burst and the sound).
/// </summary>
public abstract class WorldSheep : MonoBehaviour
{
    protected enum eSheepState
    {
        Idle,
        Shear
    }

    public Renderer m_Mesh;
    public CollisionSampler m_ShearCollider;
    public RData m_SheepSoundBank;

    protected StateMachineGame m_StateMachine;
    protected PlayingFX m_WoolExplosion;
    protected AudioObject m_ShearSound;
    /// <summary>
    /// Starts at float.MaxValue, so the sheep reads as maximally far until the Fortrex is found. It
    /// keeps its last value if the Fortrex later goes away.
    /// </summary>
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
        // If a contact sheared the sheep between Awake and Start, this moves it back to Idle and
        // runs OnExitShear.
        GotoInitialState();
    }

    protected virtual void AddStateMachineStates()
    {
        // Shear has no Update handler, so a sheared sheep does nothing per frame until it leaves
        // that state.
        m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.OnExit, OnExitIdle);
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
            // Height is ignored: a Fortrex at (3, 5, 4) with the sheep at the origin gives 25, a
            // distance of 5.
            vOffset.y = 0f;
            m_SqrDistanceFromFortrex = vOffset.sqrMagnitude;
        }
        m_StateMachine.SMUpdate();
    }

    protected abstract void OnEnterIdle();

    protected abstract void OnUpdateIdle();

    protected abstract void OnExitIdle();

    protected abstract void FearFortrex();

    /// <summary>
    /// Speeds are per second squared: 300 at 0.02 s frames moves 6 units a second.
    /// </summary>
    protected void UpdateMove(float aSpeed)
    {
        transform.position += transform.forward * (aSpeed * Time.deltaTime * Time.deltaTime);
    }

    protected virtual void OnShearColliderEnter(GameObject aCollider)
    {
        // SetState ignores repeats, so further contacts while already sheared do nothing.
        m_StateMachine.SetState(eSheepState.Shear);
    }

    protected virtual void OnEnterShear()
    {
        // m_Mesh must be assigned, and the mesh is hidden before the effect and sound start.
        m_Mesh.enabled = false;
        PlayShearingFX();
        PlaySheepShearSound();
    }

    protected abstract void OnExitShear();

    protected bool IsAudioLoaded()
    {
        // The bank is checked for null or emptiness first, so AudioManager is never asked about a
        // missing bank.
        return !RData.IsNullOrEmpty(m_SheepSoundBank) && MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(m_SheepSoundBank);
    }

    protected abstract void PlaySheepShearSound();

    protected abstract void PlayShearingFX();

    protected void PlaceShearingFX()
    {
        if (m_WoolExplosion != null)
        {
            // Moves the effect to the sheep's position, and does nothing until a subclass has set
            // m_WoolExplosion.
            m_WoolExplosion.transform.position = transform.position;
        }
    }
}
