/*
 * Extra model references for forbidden bosses: the shield bone and overlay, and the shield
 * renderer along with the material slot that receives the forbidden texture.
 */
using UnityEngine;

public class ForbiddenEnemyVisualReference : EnemyVisualReference
{
    public Transform m_ShieldBone;
    public Transform m_ShieldOverlay;
    public Renderer m_ForbiddenShieldRenderer;
    public int m_ForbiddenRendererIndex;
    
    protected override void OnDestroy()
    {
        m_ForbiddenShieldRenderer = null;
        base.OnDestroy();
    }
}
