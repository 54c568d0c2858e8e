/*
 * Exposes the goblin's main renderer and a self-destruct material, and clears the material
 * reference on destroy.
 */
using UnityEngine;

public class KamikazeGoblinVisualReference : EnemyVisualReference
{
    public Renderer MainRenderer;
    public Material m_SelfDestructMaterial;


    protected override void OnDestroy()
    {
        m_SelfDestructMaterial = null;
        base.OnDestroy();
    }
}
