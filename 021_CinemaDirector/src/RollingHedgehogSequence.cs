/*
 * Fades the caster's skinned meshes in and out through two FxSequence components. Init collects
 * the caster's SkinnedMeshRenderers, gives them to both sequences and plays the in sequence. The
 * power later calls PlayOutSequence and reads both durations to time the knight's hidden period.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RollingHedgehogSequence : MonoBehaviour
{
    public List<Renderer> m_PlayerRenderers;

    public FxSequence m_FxSequenceItemIn;

    public FxSequence m_FxSequenceItemOut;

    /// <summary>
    /// An inspector toggle that Update turns into one playback of the out sequence and then clears.
    /// </summary>
    public bool m_DebugNexPlaySequenceOut;

    private KnightController m_Caster;

    public void Init(KnightController a_Caster)
    {
        m_Caster = a_Caster;
        // Must run before AssignRenderers, since it fills the list both sequences receive.
        GetPlayerRenderers();
        m_FxSequenceItemIn.AssignRenderers(m_PlayerRenderers);
        m_FxSequenceItemOut.AssignRenderers(m_PlayerRenderers);
        m_FxSequenceItemIn.Play();
    }

    public void PlayOutSequence()
    {
        m_FxSequenceItemOut.Play();
    }

    void Update()
    {
        if (m_DebugNexPlaySequenceOut)
        {
            m_DebugNexPlaySequenceOut = false;
            m_FxSequenceItemOut.Play();
        }
    }
    private void GetPlayerRenderers()
    {
        Renderer[] renderers  =
            m_Caster.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        // Replaces any list assigned in the inspector with the caster's current skinned meshes.
        m_PlayerRenderers = renderers.ToList();

    }

    public float GetInSequenceDurationWithDelay()
    {
        return m_FxSequenceItemIn.GetSequenceDurationWithDelay();
    }

    public float GetOutSequenceDurationWithDelay()
    {
        return m_FxSequenceItemOut.GetSequenceDurationWithDelay();
    }

}
