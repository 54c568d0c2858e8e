/*
 * Adds a melee collision sampler and, on destroy, sets the shield's second material _Dissolve to
 * 1.
 */
using BelmeZa;
using UnityEngine;

public class JestroFBVisualReference : ForbiddenEnemyVisualReference
{
    public CollisionSampler m_MeleeAttackSampler;
    
    protected override void OnDestroy()
    {
        m_ForbiddenShieldRenderer.materials[1].SetFloat("_Dissolve", 1.0f);
        base.OnDestroy();
    }
}
