/*
 * Hazard zone with solid capsule colliders that switch off when it burrows and back on when it
 * rises, with a 2D sound for each. On unburrow, the capsules act as triggers for one frame before
 * becoming solid again. A character leaving the zone's collision sampler re-enables the capsules
 * unless a combo power is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForbiddenGPICosmic : ForbiddenGPI
{
    public System.Collections.Generic.List<CapsuleCollider> m_PhysicalColliderList = new System.Collections.Generic.List<CapsuleCollider>();

    public override void InitForbiddenGPI()
    {
        base.InitForbiddenGPI();
        // The matching removal is in OnDestroy, which needs m_EffectZone and its sampler still
        // assigned.
        m_EffectZone.m_CollisionSampler.OnCollisionEnd += OnCharacterLeftCollider;
    }

    private void OnDestroy()
    {
        m_EffectZone.m_CollisionSampler.OnCollisionEnd -= OnCharacterLeftCollider;
    }

    public void AddPhysicalCollider(CapsuleCollider aCollider)
    {
        m_PhysicalColliderList.Add(aCollider);
    }

    public void ClearAllPhysicalColliders()
    {
        m_PhysicalColliderList.Clear();
    }

    public override void Burrow()
    {
        base.Burrow();

        SetCollidersEnabled(false);
        GameAudioManager.Instance.Play2DSound("MagicGPIDisappear_SFX");
    }

    public override void UnBurrow()
    {
        base.UnBurrow();

        SetCollidersEnabled(true);
        GameAudioManager.Instance.Play2DSound("MagicGPIAppear_SFX");

        for (int i = 0; i < m_PhysicalColliderList.Count; ++i)
        {
            m_PhysicalColliderList[i].isTrigger = true;
        }

        StartCoroutine(SuperHackDeLaMuerte());
    }

    private System.Collections.IEnumerator SuperHackDeLaMuerte()
    {
        // Waiting one frame means the capsules stay triggers for exactly one frame after
        // unburrowing.
        yield return null;
        
        for (int i = 0; i < m_PhysicalColliderList.Count; ++i)
        {
            m_PhysicalColliderList[i].isTrigger = false;
        }
    }

    private void OnCharacterLeftCollider(GameObject aGo)
    {
        CharacterController lChar = aGo.GetComponent<CharacterController>();
        if (lChar != null && !ComboPowerManager.Instance.IsComboPowerActive)
        {
            SetCollidersEnabled(true);
        }
    }

    private void SetCollidersEnabled(bool aValue)
    {
        for (int i = 0; i < m_PhysicalColliderList.Count; ++i)
        {
            m_PhysicalColliderList[i].enabled = aValue;
        }
    }
}
