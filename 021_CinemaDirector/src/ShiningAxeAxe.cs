/*
 * Handles a single spinning axe that follows the caster and hits each character it touches.
 * Collisions are reported by a CollisionSampler taken from the FX reference. Init subscribes to
 * its event and OnEnterPool unsubscribes, so every reuse of a pooled axe must go through Init
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShiningAxeAxe : MonoBehaviour, BelmeZa.IPoolableObject
{
    public SimpleFollow m_FollowScript;
    public FXReference m_FXRef;

    private CollisionSampler m_Sampler;

    private ShiningAxeData m_Data;
    private HitData m_HitData;
    private CharacterController m_Caster;
    private List<CharacterController> m_AlreadyHitEnemies;
    
    /// <summary>
    /// Takes the sampler from slot 0 of the FX reference, points the follow script at the caster
    /// and starts a fresh list of characters already hit.
    /// </summary>
    public void Init(ShiningAxeData aPowerData, CharacterController aCaster, HitData aHitData)
    {
        m_Data = aPowerData;
        m_Caster = aCaster;
        m_HitData = aHitData;

        m_Sampler = m_FXRef.GetSpecificScript(0) as CollisionSampler;
        m_FXRef.GetSpecificChild(1).GetComponent<Animator>();

        m_Sampler.OnCollisionStart += OnCollisionStart;

        m_FollowScript.m_Target = m_Caster.transform;

        m_AlreadyHitEnemies = new List<CharacterController>();
    }

    /// <summary>
    /// Each character is damaged and knocked back at most once per axe life, even when its
    /// collision starts several times. The push runs from the caster to the target, normalized, so
    /// the force does not depend on distance.
    /// </summary>
    private void OnCollisionStart(GameObject aOther)
    {
        CharacterController characterController = aOther.GetComponent<CharacterController>();

        if (characterController != null && characterController.IsTargetable() && !m_AlreadyHitEnemies.Contains(characterController))
        {
            characterController.ReceiveHit(m_HitData);
            
            characterController.KnockBack((characterController.Position - m_Caster.Position).normalized , m_Data.m_KnockBackForce);
            
            m_AlreadyHitEnemies.Add(characterController);
        }
    }

    /// <summary>
    /// Unsubscribing here keeps a pooled axe from stacking handlers when Init subscribes again on
    /// reuse.
    /// </summary>
    public void OnEnterPool()
    {
        m_Sampler.OnCollisionStart -= OnCollisionStart;

        StopAllCoroutines();

        transform.position = Vector3.zero;

        if( m_AlreadyHitEnemies != null )
        {
            m_AlreadyHitEnemies.Clear();
            m_AlreadyHitEnemies = null;
        }
    }

    public void OnExitPool()
    {

    }
}
