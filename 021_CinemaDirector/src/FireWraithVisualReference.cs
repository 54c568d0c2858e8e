/*
 * Scene references for the fire wraith model: belly fire effect, fist and boomerang anchors, the
 * held lava-blade renderer and the thrown blade, and the boomerang collision samplers. OnDestroy
 * clears three of these before base cleanup.
 */
using UnityEngine;

public class FireWraithVisualReference : EnemyVisualReference
{
    public GameObject m_FireBellyFX;
    public Transform m_FistCrushPos;
    public Transform m_BoomerangLeftBlade;
    public Transform m_BoomerangRightBlade;
    public SkinnedMeshRenderer m_LeftLavaBladeRenderer;
    public FireWraithBlade m_LavaBlade;
    public CollisionSampler[] m_BoomerangBlade;

    protected override void OnDestroy()
    {
        m_LeftLavaBladeRenderer = null;
        m_LavaBlade = null;
        m_FireBellyFX = null;
        base.OnDestroy();
    }
}
