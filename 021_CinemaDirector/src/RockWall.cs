/*
 * A breakable wall that, on its first break, hides its aura, removes its blocking collider,
 * disables clicking, plays the crumble animation and sound, and moves to the default layer.
 */
using UnityEngine;
using BelmeZa;

public class RockWall : DestructableGPI
{
    public Animator m_Animator;
    
    public GameObject m_PhysicalCollider;
    public BoxCollider m_ClicCollider;

    public GameObject m_Aura;

    public override void BreakGPI(Vector3 aOrigin)
    {
        if(m_PhysicalCollider != null)
        {
            m_Aura.SetActive(false);
            Destroy(m_PhysicalCollider);
            m_ClicCollider.enabled = false;

            m_Animator.SetTrigger("Crumble");
            gameObject.layer = LayerConstants.DEFAULT;
            AudioManager.Instance.PlaySound("WallDestroyed_SFX", transform);
        }
    }

    public override bool IsTargetable()
    {
        return false;
    }
}
