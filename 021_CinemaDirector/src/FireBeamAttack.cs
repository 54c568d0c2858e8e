/*
 * Handles a beam attack. StartCharge plays an untracked charge effect, StartAttack plays the beam
 * and turns on periodic hit checks, and StopAttack ends the checks and pools the beam. While the
 * attack is active, each Update adds the frame time. Once that total exceeds the delay, it resets
 * and calls the hit callback for every character the sampler finds on the knight layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

public class FireBeamAttack : MonoBehaviour
{
    public CollisionSampler m_CollisionSampler;
    public float m_DamageDelay;

    private float m_CurrentDelay;
    private Action<CharacterController> m_OnHit;
    private bool m_IsAttackActive;
    private PlayingFX m_BeamFX;

    void Update()
    {
        if (m_IsAttackActive)
        {
            m_CurrentDelay += Time.deltaTime;
            // With a delay of 0.5, the first check comes just after 0.5 s and each later one about
            // 0.5 s apart. Any time beyond the delay is dropped at reset.
            if (m_CurrentDelay > m_DamageDelay && m_CollisionSampler != null)
            {
                m_CurrentDelay = 0f;
                List<GameObject> tCollisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
                foreach (GameObject tCollider in tCollisionList)
                {
                    CharacterController tCharacter = tCollider.GetComponent<CharacterController>();
                    if(tCharacter)
                    {
                        // A callback must be registered through SetHitCallback before the attack
                        // starts. It is called once per character per check.
                        m_OnHit(tCharacter);
                    }
                }
            }
        }
    }

    public void SetHitCallback(Action<CharacterController> OnHit)
    {
        // Uses += rather than =, so registering twice makes every hit invoke both handlers.
        m_OnHit += OnHit;
    }

    public void StartCharge(RData aFX, Transform aParent)
    {
        GameObject tChargeObject = FXManager.Instance.PlayFX(aFX, transform.position, transform.forward, 3f, "CombatSpecific").gameObject;
        tChargeObject.transform.parent = aParent;
    }

    public void StartAttack(GameObject aTarget, RData aFX, float aDamageDelay, Transform aParent)
    {
        m_DamageDelay = aDamageDelay;
        m_IsAttackActive = true;
        m_BeamFX = FXManager.Instance.PlayFX(aFX, this.transform.position, this.transform.forward, 0, "CombatSpecific");
        // Parented so the beam follows aParent. StopAttack unparents it before pooling it.
        m_BeamFX.transform.parent = aParent;
    }

    public void StopAttack()
    {
        m_IsAttackActive = false;
        m_CurrentDelay = 0f;
        if(m_BeamFX != null)
        {
            m_BeamFX.transform.parent = null;
            m_BeamFX.AddToPool();
            m_BeamFX = null;
        }
    }
}
