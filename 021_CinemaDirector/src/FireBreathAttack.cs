/*
 * Handles a breath attack with a charge effect and a fire effect, both tracked and both pooled by
 * StopAttack. While the attack is active and a sampler is set, frame time accumulates. Each time
 * it exceeds the delay, the hit callback runs for every character found. The layer to search is
 * chosen anew on every check: enemies when the thrower is an ally, and knights otherwise,
 * including when no thrower has been set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
 
public class FireBreathAttack : MonoBehaviour
{
    public CollisionSampler m_CollisionSampler;
    private CharacterController m_Thrower;
    private float m_DamageDelay;
    private float m_CurrentDelay;
    private bool m_IsAttackActive;
    
    private Action<CharacterController> m_OnHit;

    private PlayingFX m_ChargeFX;
    private PlayingFX m_FireFX;
    
    void Update()
    {
        // Unlike the beam attack, time only accumulates here while a sampler is assigned.
        if (m_IsAttackActive && m_CollisionSampler != null)
        {
            m_CurrentDelay += Time.deltaTime;
            if (m_CurrentDelay > m_DamageDelay)
            {
                int tLayerMask = (int)LayerMaskConstants.KNIGHT;

                // Re-evaluated on every check, so a thrower that changes side mid-breath changes
                // the targets on the next check.
                if (m_Thrower != null && m_Thrower.IsAlly())
                {
                    tLayerMask = (int)LayerMaskConstants.ENEMY;
                }

                m_CurrentDelay = 0f;
                List<GameObject> tCollisionList = m_CollisionSampler.GetCollisions(tLayerMask);
                foreach (GameObject tCollider in tCollisionList)
                {
                    CharacterController tCharacter = tCollider.GetComponent<CharacterController>();
                    if (tCharacter)
                    {
                        // Requires a callback registered through SetHitCallback. It is invoked
                        // once per character per check.
                        m_OnHit(tCharacter);
                    }
                }
            }
        }
    }

    public void SetHitCallback(Action<CharacterController> OnHit)
    {
        // Uses += rather than =, so each registration adds one more handler that fires per hit.
        m_OnHit += OnHit;
    }

    public void SetThrower(CharacterController aEnemy)
    {
        m_Thrower = aEnemy;
    }

    public void StartCharge(RData aFX, Transform aTransform)
    {
        m_ChargeFX = FXManager.Instance.PlayFX(aFX, this.transform.position, this.transform.forward, 3f, "CombatSpecific");
        m_ChargeFX.transform.parent = aTransform;
    }

    public void StartAttack(RData aFX, float aDamageDelay, Transform aTransform)
    {
        m_DamageDelay = aDamageDelay;
        m_IsAttackActive = true;
        m_FireFX = FXManager.Instance.PlayFX(aFX, this.transform.position, this.transform.forward, 10f, "CombatSpecific");
        m_FireFX.transform.parent = aTransform;
    }

    public void StopAttack()
    {
        m_IsAttackActive = false;
        m_CurrentDelay = 0f;
        // Both effects are null-checked and cleared, so StopAttack can run before any start or run
        // twice.
        if(m_ChargeFX != null)
        {
            m_ChargeFX.transform.parent = null;
            m_ChargeFX.AddToPool();
            m_ChargeFX = null;
        }
        if (m_FireFX != null)
        {
            m_FireFX.transform.parent = null;
            m_FireFX.AddToPool();
            m_FireFX = null;
        }
    }
}
