/*
 * Reparents the flag object under the overhead transform of the first CharacterVisualReference
 * found at its root, retrying each Update until one appears. OnEnable clears the cached state so
 * every reuse searches again. OnDisable puts the flag back under the parent it had before.
 */
using UnityEngine;

public class ScurrierCommanderFX : MonoBehaviour
{
    public GameObject m_FlagObj;
    private Transform m_OriginalParent;
    private CharacterVisualReference m_Visual;

    void Update()
    {
        if (m_Visual != null)
            return;

        m_Visual = transform.root.GetComponent<CharacterVisualReference>();
        if (m_Visual != null)
        {
            m_OriginalParent = m_FlagObj.transform.parent;
            m_FlagObj.transform.SetParent(m_Visual.OverheadTransform);
            m_FlagObj.transform.localPosition = Vector3.zero;
        }
    }

    void OnEnable()
    {
        m_Visual = null;
        m_OriginalParent = null;
    }

    void OnDisable()
    {
        if (m_OriginalParent != null)
        {
            m_FlagObj.transform.SetParent(m_OriginalParent);
        }
    }
}
