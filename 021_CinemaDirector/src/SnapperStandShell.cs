/*
 * A physics shell that bounces among enemies until it has used up a hit budget. Init stores the
 * power data, the caster and the budget, and StartMoving enables physics and fires a downward
 * impulse. Each collision is handled by layer. An enemy hit deals damage, turns the shell away
 * along the contact normal, relaunches it and lowers the budget, raising OnLifeCompleted once the
 * budget reaches zero. Other non-ground layers redirect the shell toward the closest enemy, and
 * the ground spawns one crack FX per pool cycle. IsCollisionCollider switches between a simulated
 * state and a frozen kinematic state, and OnEnterPool resets the FX and the ground flag.
 */
using UnityEngine;
using BelmeZa;
using System;


public class SnapperStandShell : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// The ground-level height used by StartMoving unless the caller keeps the current y.
    /// </summary>
    private const float DEFAULT_Y = 0.5f;

    public Action OnLifeCompleted;

    // Shell movement
    private SnapperStandData m_TypedPowerData;
    public Rigidbody m_Rigidbody;
    public Collider m_Collider;

    private CharacterController m_Caster;
    private Transform m_CasterTransform;

    //Max hit reached
    private int m_CurrentHitCount;

    private PlayingFX m_HitFX;

    private PlayingFX m_SmokeFX;
    /// <summary>
    /// Set on the first ground contact and cleared in OnEnterPool, so each reuse spawns exactly one
    /// crack FX.
    /// </summary>
    private bool m_FirstTimeBallTouch = false;

    #region Initiate

    public void Init(SnapperStandData aTypedPowerData, CharacterController aCaster)
    {
        m_TypedPowerData = aTypedPowerData;
        // The budget counts down from m_ShellHitCount, one step per enemy collision.
        m_CurrentHitCount = aTypedPowerData.m_ShellHitCount;
        m_Caster = aCaster;
        m_CasterTransform = aCaster.transform;
    }

    public void StartMoving(bool aOverrideDefaultY = false)
    {
        if (!aOverrideDefaultY)
        {
            // Initialize at the ground level
            transform.position = new Vector3(transform.position.x, DEFAULT_Y, transform.position.z);
        }

        IsCollisionCollider(true);
        AddFallingForce(m_TypedPowerData.m_ShellStartingForce);
    }
    #endregion

    #region ShellCollision

    private void OnCollisionEnter(Collision a_Collision)
    {
        if (a_Collision.gameObject.layer == LayerConstants.ENEMY)
        {
            AddHitData(a_Collision.gameObject.GetComponent<CharacterController>());

            // Aims at a point a set distance off the contact along its normal, so the forward
            // impulse sends the shell away from the enemy.
            transform.LookAt(a_Collision.contacts[0].point + a_Collision.contacts[0].normal * m_TypedPowerData.m_ShellLookAtDistance);
            AddForwardForce(m_TypedPowerData.m_ShellStartingForce);
            m_CurrentHitCount--;

            // This fires on the hit that brings the count to zero and again on any later enemy hit
            // while a handler is still attached. For example, with m_ShellHitCount 3 it fires on
            // the third enemy hit.
            if (m_CurrentHitCount <= 0 && OnLifeCompleted != null)
            {
                OnLifeCompleted.Invoke();
            }
        }
        else if (a_Collision.gameObject.layer != LayerConstants.GROUND) // Is a wall
        {
            // Random angles in degrees, taken from the min/max range, are converted to radians and
            // used as small x/z offsets added to the contact normal.
            Vector3 lOffsetDir = new Vector3(GameConstants.DEG_TO_RAD * UnityEngine.Random.Range(m_TypedPowerData.m_ShellMinRandom, m_TypedPowerData.m_ShellMaxRandom), 0, GameConstants.DEG_TO_RAD * UnityEngine.Random.Range(m_TypedPowerData.m_ShellMinRandom, m_TypedPowerData.m_ShellMaxRandom));
            // Faces the closest enemy if there is one, otherwise the randomly offset reflection
            // point.
            TargetRandomEnemy(a_Collision.contacts[0].point + (a_Collision.contacts[0].normal + lOffsetDir) * m_TypedPowerData.m_ShellLookAtDistance);

            // On the KNIGHT layer, the enemy aim is overridden with a plain reflection off the
            // contact normal.
            if (a_Collision.gameObject.layer == LayerConstants.KNIGHT)
            {                
                transform.LookAt(a_Collision.contacts[0].point + a_Collision.contacts[0].normal * m_TypedPowerData.m_ShellLookAtDistance);
            }
            
            AddForwardForce(m_TypedPowerData.m_ShellStartingForce);
        }
        else //is ground
        {
            TouchGround();
        }

        //Add shell hit sound
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ShellHitSfxLinkage, m_CasterTransform);
    }

    private void TouchGround()
    {
        if (!m_FirstTimeBallTouch)
        {
            m_FirstTimeBallTouch = true;
            m_SmokeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_CrackFX, new Vector3(transform.position.x, 0.2f, transform.position.z), Vector3.zero, 2f, "Power");
        }
    }
    #endregion

    private void StopVelocity()
    {
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
    }

    #region ForceAdding
    /// <summary>
    /// Both force helpers zero the velocity first, so each relaunch depends only on the impulse and
    /// the facing, not on earlier motion.
    /// </summary>
    private void AddFallingForce(float a_Force)
    {
        StopVelocity();
        m_Rigidbody.AddForce(-transform.up * a_Force, ForceMode.Impulse);
    }

    private void AddForwardForce(float a_Force)
    {
        StopVelocity();
        m_Rigidbody.AddForce(transform.forward * a_Force, ForceMode.Impulse);
    }
    #endregion

    private void TargetRandomEnemy(Vector3 a_DefaultVector)
    {
        CharacterController lEnemy = CombatEnemyUtil.GetClosestEnemy(transform.position, null, true);

        transform.LookAt(lEnemy != null ? lEnemy.transform.position : a_DefaultVector);
    }

    private void AddHitData(CharacterController a_CharacterController)
    {
        // An enemy-layer object without a CharacterController takes no damage, but the shell still
        // bounces off it.
        if (a_CharacterController == null)
        {
            return;
        }

        // A fresh HitData is built per hit from flat damage, the attack percent, the power colour
        // and the impact FX.
        HitData lHitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, m_Caster, m_TypedPowerData.GenericData.m_PowerElement);
        // Set global power data
        lHitData.AttackPowerPercent = m_TypedPowerData.m_AttackPercentDamage;
        lHitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
        lHitData.HitFX = m_TypedPowerData.m_ImpactFX;
        lHitData.FxPoolName = "Power";
        a_CharacterController.ReceiveHit(lHitData);
    }

    #region IPoolableObject Member

    //reset the particle as the player may input several times the power fast
    public void OnExitPool()
    {
        IsCollisionCollider(false);
    }

    public void OnEnterPool()
    {
        IsCollisionCollider(false);        
        if (m_HitFX != null)
        {
            m_HitFX.Stop();
            m_HitFX = null;
        }
        if (m_SmokeFX != null)
        {
            m_SmokeFX.Stop();
            m_SmokeFX = null;
        }
        m_FirstTimeBallTouch = false;

    }

    #endregion

    /// <summary>
    /// False stops all motion and makes the body kinematic, without gravity or a collider. True
    /// restores gravity, simulation and the collider.
    /// </summary>
    public void IsCollisionCollider(bool a_IsCollisionCollider)
    {
        if (!a_IsCollisionCollider)
        {
            StopVelocity();
        }
        m_Rigidbody.useGravity = a_IsCollisionCollider;
        m_Rigidbody.isKinematic = !a_IsCollisionCollider;
        m_Collider.enabled = a_IsCollisionCollider;
    }
}
