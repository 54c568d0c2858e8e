/*
 * Sends a lightning bolt from character to character. Init resets the state and runs the first
 * jump at once. Each SeekNextTarget call finds the nearest knight- or enemy-layer character in
 * range that is neither the caster nor already hit, draws an arc to it, hits it and moves onto it.
 * It then waits 0.22 seconds and repeats until the hit count reaches the jump limit. The arc
 * effect's children are parented to the characters while it plays and are returned to the effect
 * when it goes back to the pool.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class ChainLightningProjectile : MonoBehaviour
{
    private CharacterController m_PreviousTarget;
    private HitData m_HitData;
    private float m_Range;
    private int m_MaxJumps;

    private RData m_LightningFX;

    private Ruina m_Caster;

    private const string CHAIN_LIGHTNING_SFX = "Ruina_ChainLightning_SFX";

    /// <summary>
    /// Stops the chain from hitting the same character twice; its count also serves as the number
    /// of jumps made so far.
    /// </summary>
    private List<CharacterController> m_CharactersAlreadyHitList = new List<CharacterController>();

    public void Init(HitData aHitData, int aMaxJumps, float aRange, RData aLightningFX, Ruina aCaster)
    {
        m_HitData = aHitData;
        m_Range = aRange;
        m_MaxJumps = aMaxJumps;
        // A null previous target makes the first arc start at the caster's staff.
        m_PreviousTarget = null;
        m_LightningFX = aLightningFX;
        m_Caster = aCaster;
        // Clearing the list lets a pooled instance be reused without remembering targets from its
        // last cast.
        m_CharactersAlreadyHitList.Clear();
        SeekNextTarget();
    }

    private void SeekNextTarget()
    {
        int lLayerMask = (1 << LayerConstants.KNIGHT) |
                         (1 << LayerConstants.ENEMY);

        Collider[] rCharacters = Physics.OverlapSphere(transform.position, m_Range, lLayerMask);

        // Starting at infinity means any valid candidate wins the first comparison.
        float rSqrDistance = float.PositiveInfinity;
        CharacterController rNextTarget = null;

        for (int i = 0; i < rCharacters.Length; i++)
        {
            var rCharacterController = rCharacters[i].GetComponent<CharacterController>();

            if (rCharacterController == m_Caster || m_CharactersAlreadyHitList.Contains(rCharacterController))
                continue;

            // Squared distance avoids a square root and still ranks candidates in the same order.
            float lSqrDistance = (transform.position - rCharacters[i].transform.position).sqrMagnitude;

            if (lSqrDistance < rSqrDistance)
            {
                rSqrDistance = lSqrDistance;
                rNextTarget = rCharacterController;
            }
        }

        if (rNextTarget != null)
        {
            // This runs before m_PreviousTarget is updated, so the arc starts from the last target
            // rather than the new one.
            PlayLightningArcFX(rNextTarget);

            m_CharactersAlreadyHitList.Add(rNextTarget);

            rNextTarget.ReceiveHit(m_HitData);

            // Moving onto the target centres the next overlap search on it, so the chain spreads
            // outward from each hit.
            transform.position = rNextTarget.transform.position;

            m_PreviousTarget = rNextTarget;

            // With m_MaxJumps = 3, the counts after each hit are 1, 2 and 3, so the third hit
            // stops the chain.
            if (m_CharactersAlreadyHitList.Count < m_MaxJumps)
            {
                this.StartCoroutine(DelayNextLightning());
            }
        }
        else
        {
            // With no valid character in range, the projectile returns itself to the pool.
            GetComponent<PlayingFX>().AddToPool();
        }
    }

    private void PlayLightningArcFX(CharacterController aNextCharacter)
    {
        // Children 0 to 3 of the effect are treated as a fixed layout: two start pieces and two
        // end pieces.
        PlayingFX rLightningArcFX = MonoSingleton<FXManager>.Instance.PlayFX(m_LightningFX, 1.8f, "CombatSpecific", 0.8f);
        GameObject lLightningPointer = rLightningArcFX.GetComponent<FXReference>().GetSpecificChild(0);
        GameObject lThunder = rLightningArcFX.GetComponent<FXReference>().GetSpecificChild(1);
        GameObject lEndThunder = rLightningArcFX.GetComponent<FXReference>().GetSpecificChild(2);
        GameObject lEndThunderP = rLightningArcFX.GetComponent<FXReference>().GetSpecificChild(3);

        // The start pieces sit at the previous target's hit point, or at the caster's staff on the
        // first jump.
        lLightningPointer.transform.position = m_PreviousTarget != null ? m_PreviousTarget.VisualReference.HitFXParent.position : m_Caster.Staff.position;
        // Parenting makes the arc follow the characters if they move while it plays.
        lLightningPointer.transform.SetParent(m_PreviousTarget != null ? m_PreviousTarget.VisualReference.HitFXParent : m_Caster.Staff);

        lThunder.transform.position = m_PreviousTarget != null ? m_PreviousTarget.VisualReference.HitFXParent.position : m_Caster.Staff.position;
        lThunder.transform.SetParent(m_PreviousTarget != null ? m_PreviousTarget.VisualReference.HitFXParent : m_Caster.Staff);

        lEndThunder.transform.position = aNextCharacter.VisualReference.HitFXParent.position;
        lEndThunder.transform.SetParent(aNextCharacter.VisualReference.HitFXParent);

        lEndThunderP.transform.position = aNextCharacter.VisualReference.HitFXParent.position;
        lEndThunderP.transform.SetParent(aNextCharacter.VisualReference.HitFXParent);
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(CHAIN_LIGHTNING_SFX, aNextCharacter.VisualReference.HitFXParent.position);
        
        // When the effect is pooled, the borrowed children are moved back under it.
        rLightningArcFX.OnAddedToPool += OnLightFXAddedToPool;
    }

    private void OnLightFXAddedToPool(PlayingFX aFX)
    {
        // Unsubscribing first keeps a reused pooled effect from calling back into this projectile
        // later.
        aFX.OnAddedToPool -= OnLightFXAddedToPool;

        // The same four children are returned to the effect's root at its local origin so the next
        // use starts in a known place.
        for(int i =0; i<4; ++i)
        {
            GameObject lFXChild = aFX.GetComponent<FXReference>().GetSpecificChild(i);
            lFXChild.transform.SetParent(aFX.transform);
            lFXChild.transform.localPosition = Vector3.zero;
        }
    }
    
    private IEnumerator DelayNextLightning()
    {
        // This delay separates one jump from the next.
        yield return new WaitForSeconds(0.22f);
        
        SeekNextTarget();
    }
}
