/*
 * A pooled thrown weapon flies out from its caster along a flat line, then flies back along the
 * same line. Init records the caster and the horizontal direction and distance to the target, then
 * enters FORWARD. FORWARD adds up the distance travelled until it passes max(10, initial distance
 * + path bonus). BACKWARD flips the sign of the same move vector, and once the weapon is within 5
 * units of the caster it switches to EXIT, firing OnReverseSequence as it leaves BACKWARD. Unity's
 * Update, FixedUpdate and LateUpdate only forward to the state machine, and trigger contacts with
 * the knight layer apply the data's hit at most once per 0.3 s.
 */
using BelmeZa;
using System;
using UnityEngine;

public class LavariaUltimateWeapon : MonoBehaviour, IPoolableObject
{
    /// <summary>
    /// Written into the x Euler angle by OnExitPool each time the weapon leaves the pool.
    /// </summary>
    private const float INIT_ROTATION = 90.0f;
    private const float MIN_DISTANCE_FOR_LAVARIA_ANIM = 5f;
    /// <summary>
    /// Floor on the outbound distance: a target 2 units away with a path bonus of 5 gives max(10,
    /// 7) = 10.
    /// </summary>
    private const float MAX_DISTANCE_MIN = 10f;
    /// <summary>
    /// Seconds between two hits; m_CanDamageTimer is set back to this after each hit.
    /// </summary>
    private const float ATTACK_FREQUENCY = 0.3f;

    public Transform m_LeftSide;
    public Transform m_RightSide;

    /// <summary>
    /// Raised from OnExitBackward, that is when the weapon stops returning and enters EXIT.
    /// </summary>
    public Action OnReverseSequence;

    private TossAttackWeaponData m_Data = null;
    private float m_InitialDistanceWithTarget;
    private CharacterController m_Caster = null;
    private Vector3 m_WeaponDirection;
    private Vector3 m_NewRotation;
    private Vector3 m_MoveVector;   
    /// <summary>
    /// +1 outbound and -1 on the way back; UpdateMove multiplies the move vector by it, so both
    /// legs share one vector.
    /// </summary>
    private float m_Orientation;
    private float m_MaxDistance;
    private float m_CumulDistance;
    private StateMachineGame m_StateMachine;

    /// <summary>
    /// Counts down in every state through UpdateMove. Hits are allowed while it is at or below
    /// zero, and Init resets it to 0, so the first contact always lands.
    /// </summary>
    private float m_CanDamageTimer = 0.0f;
    private Vector3 m_RotationDirection = Vector3.forward;

    private enum eWeaponState
    {
        FORWARD = 0,
        BACKWARD,
        EXIT
    }

    /// <summary>
    /// The state machine is built here, so Init must only be called after Awake has run.
    /// </summary>
    public void Awake()
    {
        m_StateMachine = new StateMachineGame();
        InitStateMachine();
    }
    private void InitStateMachine()
    {
        m_StateMachine.AddState(LavariaUltimateWeapon.eWeaponState.FORWARD, StateMachineGame.TypeActionState.OnEnter, OnEnterForward);
        m_StateMachine.AddState(LavariaUltimateWeapon.eWeaponState.FORWARD, StateMachineGame.TypeActionState.Update, OnUpdateForward);
        m_StateMachine.AddState(LavariaUltimateWeapon.eWeaponState.BACKWARD, StateMachineGame.TypeActionState.OnEnter, OnEnterBackward);
        m_StateMachine.AddState(LavariaUltimateWeapon.eWeaponState.BACKWARD, StateMachineGame.TypeActionState.Update, OnUpdateBackward);
        m_StateMachine.AddState(LavariaUltimateWeapon.eWeaponState.BACKWARD, StateMachineGame.TypeActionState.OnExit, OnExitBackward);
        m_StateMachine.AddState(LavariaUltimateWeapon.eWeaponState.EXIT, StateMachineGame.TypeActionState.Update, OnUpdateExit);
    }
    private void Update()
    {
        if (m_StateMachine != null)
            m_StateMachine.SMUpdate();
    }
    private void FixedUpdate()
    {
        if (m_StateMachine != null)
            m_StateMachine.SMFixedUpdate();
    }
    private void LateUpdate()
    {
        if (m_StateMachine != null)
            m_StateMachine.SMLateUpdate();
    }
    /// <summary>
    /// aCaster must be non-null. The y component is zeroed before the magnitude is taken, so the
    /// distance is horizontal: caster (0,0,0) and target (3,5,4) give a distance of 5 and a
    /// direction of (0.6,0,0.8).
    /// </summary>
    public void Init(CharacterController aCaster, Vector3 aTargetPosition, TossAttackWeaponData aData)
    {
        m_Caster = aCaster;
        m_WeaponDirection = aTargetPosition - m_Caster.transform.position;
        m_WeaponDirection.y = 0;
        m_InitialDistanceWithTarget = m_WeaponDirection.magnitude;
        m_WeaponDirection.Normalize();
        m_Data = aData;
        m_CanDamageTimer = 0.0f;


        m_StateMachine.SetState(eWeaponState.FORWARD);
    }

    /// <summary>
    /// Shared by all three states. Only m_Orientation changes direction, so the spin keeps the same
    /// sense on the way back.
    /// </summary>
    private void UpdateMove()
    { 
        m_CanDamageTimer -= Time.deltaTime;
        transform.position += (m_MoveVector * m_Orientation) * Time.deltaTime;
        transform.Rotate(m_NewRotation * Time.deltaTime);
    }

    private void OnEnterForward()
    {
        m_NewRotation = m_RotationDirection * m_Data.m_RotationSpeed;
        m_MoveVector = m_WeaponDirection * m_Data.m_MovementSpeed;
        // With target distance 12 and path bonus 5, the weapon goes 17 units before it turns.
        m_MaxDistance = Mathf.Max(MAX_DISTANCE_MIN, m_InitialDistanceWithTarget + m_Data.m_PathBonusDistance);
        m_CumulDistance = 0;
        m_Orientation = 1.0f;
    }
	private void OnUpdateForward()
    {
        UpdateMove();
        // The distance is added after the move, so the state switches on the frame after the sum
        // passes the limit. At speed 0.5 and a limit of 10, that takes about 20 seconds.
        if (m_CumulDistance <= m_MaxDistance)
        {
            float _DeltaTime = Time.deltaTime;
            if (_DeltaTime < 0)
                return;
            m_CumulDistance += m_MoveVector.magnitude * _DeltaTime;
        }
        else
        {
            m_StateMachine.SetState(eWeaponState.BACKWARD);
        }       
    }

    private void OnEnterBackward()
    {
        // The move vector and rotation are kept, so the weapon retraces the outbound line toward
        // where it was thrown from, not toward where the caster is now.
        m_Orientation = -1.0f;            
    }
    private void OnUpdateBackward()
    {
        UpdateMove();
        // Measured in 3D against the caster's current position each frame.
        float _Distance = (m_Caster.transform.position - transform.position).magnitude;
        if (_Distance < MIN_DISTANCE_FOR_LAVARIA_ANIM)
        {
            m_StateMachine.SetState(eWeaponState.EXIT);
        }
    }
    private void OnExitBackward()
    {
        if (OnReverseSequence != null)
            OnReverseSequence();
    }
    /// <summary>
    /// The state machine has no transition out of EXIT, so the weapon keeps drifting backward until
    /// it is pooled from outside this class.
    /// </summary>
    private void OnUpdateExit()
    {
        UpdateMove();
    }

    /// <summary>
    /// The damage timer is one field for every knight, so a second knight touched within 0.3 s of a
    /// hit takes no damage.
    /// </summary>
    void OnTriggerEnter(Collider aCollider)
    {          
        GameObject _Target = aCollider.gameObject;
        if (_Target != null)
        {
            if (_Target.layer == LayerConstants.KNIGHT)
            {
                if (m_CanDamageTimer <= 0)
                {
                    ApplyDamage(_Target);
                    m_CanDamageTimer = ATTACK_FREQUENCY;
                }
            }
        }
    }

    /// <summary>
    /// Reads m_Data, so it relies on Init having run before any trigger contact.
    /// </summary>
    private void ApplyDamage(GameObject aTarget)
    {
        KnightController _knightCtrl = aTarget.GetComponent<KnightController>();
        if (_knightCtrl != null)
        {
			_knightCtrl.ReceiveHit(this.m_Data.m_HitData);
        }
    }
     
    /// <summary>
    /// Resets the transform and distance counters. The state is set again only by Init.
    /// </summary>
    public void OnEnterPool()
    {
        Quaternion _Rot = Quaternion.identity;
        transform.rotation = _Rot;
        transform.position = Vector3.zero;
        m_MaxDistance = 0;
        m_CumulDistance = 0;        
    }
    /// <summary>
    /// Keeps the current y and z Euler angles and forces x to INIT_ROTATION.
    /// </summary>
    public void OnExitPool()
    {
        Vector3 _Rot = transform.rotation.eulerAngles;
        _Rot.x = INIT_ROTATION;
        transform.rotation = Quaternion.Euler( _Rot );
    }
}
