/*
 * Drives one falling feather. It accelerates downward under an added gravity force until its
 * collision sampler reports ground contact, then freezes in place. After a short delay it notifies
 * the power and hits every enemy in range, stunning those still targetable. Init must run before
 * each drop to build the hit and stun data and subscribe to contacts.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;
using System;
using System.Collections;

public class MechanicalGriffinFeather : UnityBehaviour, IPoolableObject
{
    public Action<MechanicalGriffinFeather> OnGroundHit;
    private const string HIT = "HitSFX";
    /// <summary>
    /// Delay in seconds between landing and dealing the hit.
    /// </summary>
    private const float ANIMATIONTIMING = 0.1f;

    public Rigidbody m_Body;
    public CollisionSampler m_Sampler;

    private HitData m_HitData;

    private MechanicalGriffinData m_Data;
    private CharacterController m_Caster;
    private StatusEffectData m_StunEffectData;
    private bool m_HasHitGround;
    
    public void Init(MechanicalGriffinData aData, CharacterController aCaster)
    {
        m_Data = aData;
        m_Caster = aCaster;
        m_HasHitGround = false;
        
        SetHitData();
        SetStunEffect();

        m_Sampler.OnCollisionStart += OnCollided;
    }

    private void SetHitData()
    {
        m_HitData = new HitData(m_Data.m_BaseDamage, m_Caster, m_Data.GenericData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_Data.m_DamageAttackPercent;
        m_HitData.PowerColor = m_Data.GenericData.PowerColor;
    }
    
    /// <summary>
    /// A force of gravity times mass gives an acceleration equal to Physics.gravity on each physics
    /// step while the feather is airborne.
    /// </summary>
    private void FixedUpdate()
    {
        if(!m_HasHitGround)
        {
            m_Body.AddForce(Physics.gravity * m_Body.mass);
        }
    }

    private void SetStunEffect()
    {
        m_StunEffectData = new StatusEffectData()
        {
            m_Caster = m_Caster,
            m_Duration = m_Data.m_StunDuration,
            m_StatusClass = typeof(StunnedEffect),
            m_PowerColor = m_Data.GenericData.PowerColor,
            m_PowerElement = m_Data.GenericData.m_PowerElement,
        };
    }

    /// <summary>
    /// Resets the physics state for reuse, including isKinematic, so the next drop falls.
    /// OnGroundHit listeners are left for the power to remove.
    /// </summary>
    public void OnEnterPool()
    {
        m_Sampler.OnCollisionStart -= OnCollided;
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
        m_HasHitGround = false;
        m_Body.isKinematic = false;
    }

    public void OnExitPool()
    {

    }

    /// <summary>
    /// Only ground-layer contacts count. The handler unsubscribes so later contacts are ignored,
    /// and the body turns kinematic to stay where it landed.
    /// </summary>
    private void OnCollided(GameObject aCollidedObject)
    {
        if (aCollidedObject.layer == LayerConstants.GROUND)
        {
            m_Sampler.OnCollisionStart -= OnCollided;
            m_HasHitGround = true;
            m_Body.angularVelocity = Vector3.zero;
            m_Body.velocity = Vector3.zero;
            m_Body.isKinematic = true;

            StartCoroutine("DealEffect");
        }
    }

    private IEnumerator DealEffect()
    {
        yield return new WaitForSeconds(ANIMATIONTIMING);

        if (OnGroundHit != null)
        {
            OnGroundHit(this);
        }

        SmashEnemies(transform.position);
    }

    /// <summary>Gets all the closeby enemies and hits them</summary>
    /// <param name="aSmashPos">POInt from where to search closeby enemies</param>
    private void SmashEnemies(Vector3 aSmashPos)
    {
        // Every enemy in range takes the hit, but only those still targetable afterwards get a
        // stun. AddStatusEffect may return null, and then no stun is initialised.
        List<CharacterController> closeByEnemies = CombatEnemyUtil.GetEnemiesInRange(aSmashPos, m_Data.m_FeatherStrikeRange);


        GameAudioManager.Instance.Play3DSound(HIT, aSmashPos);

        for (int i = 0; i < closeByEnemies.Count; ++i)
        {
            closeByEnemies[i].ReceiveHit(m_HitData);
            if (closeByEnemies[i].IsTargetable())
            {
                StunnedEffect stunEffect = closeByEnemies[i].AddStatusEffect<StunnedEffect>(m_Data.GenericData.PowerColor, false);
                if (stunEffect != null)
                {
                    stunEffect.Init(m_StunEffectData);
                }                
            }
        }
        
    }
}
