/*
 * Scene references for the fire-spitting goblin's model: its main renderer, mouth and flame
 * anchors, and a self-destruct material. OnDestroy clears the renderer and material before base
 * cleanup.
 */
using UnityEngine;

public class FireSpitterGloblinVisualReference : EnemyVisualReference
{
    public Renderer MainRenderer;
    public Transform m_Mouth;

    public Transform m_FlameBase;

    public Material m_SelfDestructMat;

    protected override void OnDestroy()
    {
        MainRenderer = null;
        m_SelfDestructMat = null;
        base.OnDestroy();
    }
}
