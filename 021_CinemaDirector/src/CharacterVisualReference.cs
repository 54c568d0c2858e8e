using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The anchors of a character's visual: the visual root, where hit FX and overhead icons go, the
/// camera target, its size and its renderers.
/// </summary>
public class CharacterVisualReference : MonoBehaviour
{
    public Transform m_VisualParent;
    public Transform HitFXParent;
    public Transform OverheadTransform;
    public Transform m_CamTarget;
    public float Radius = 0.5f;

    private List<Renderer> m_RendererList;

    /// <summary>
    /// Every renderer under the character, gathered on first use.
    /// </summary>
    public List<Renderer> RendererList
    {
        get
        {
            if (m_RendererList == null)
            {
                m_RendererList = new List<Renderer>(GetComponentsInChildren<Renderer>(true));
            }
            return m_RendererList;
        }
    }

    protected virtual void OnDestroy()
    {
        m_VisualParent = null;
        HitFXParent = null;
        OverheadTransform = null;
        m_CamTarget = null;
        m_RendererList = null;
    }
}
