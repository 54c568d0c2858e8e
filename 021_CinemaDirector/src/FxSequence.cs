using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A material effect on a set of renderer slots: after m_Delay, each slot gets its own copy of
/// m_Material for m_Duration; Revert puts the slots' own materials back.
/// </summary>
public class FxSequence : MonoBehaviour
{
    public Material m_Material;
    public float m_Delay;
    public float m_Duration;

    public List<FxRendererIndex> fxRendererIndexes = new List<FxRendererIndex>();

    private Coroutine m_Sequence;

    public void AssignRenderers(List<Renderer> aRenderers)
    {
        fxRendererIndexes = FxRendererIndex.FromRendererList(aRenderers);
    }

    public float GetSequenceDurationWithDelay()
    {
        return m_Delay + m_Duration;
    }

    public void Play()
    {
        Stop();
        m_Sequence = StartCoroutine(PlaySequence());
    }

    private IEnumerator PlaySequence()
    {
        if (m_Delay > 0f)
        {
            yield return new WaitForSeconds(m_Delay);
        }
        if (m_Material != null)
        {
            foreach (FxRendererIndex lIndex in fxRendererIndexes)
            {
                lIndex.AssignWithInstantiate(m_Material);
            }
        }
        m_Sequence = null;
    }

    public void Stop()
    {
        if (m_Sequence != null)
        {
            StopCoroutine(m_Sequence);
            m_Sequence = null;
        }
    }

    public void Revert()
    {
        foreach (FxRendererIndex lIndex in fxRendererIndexes)
        {
            lIndex.RevertMaterial();
        }
    }
}
