/*
 * Plays the Iron Hair FX sequences on the caster's body. Init collects the helmet, chest and base
 * renderers, hands them to both player sequences and plays the in sequence. IronHairPower later
 * calls PlayOutSequence for the outro.
 */
using System.Collections.Generic;
using UnityEngine;

public class IronHairSequence : MonoBehaviour
{
    public List<Renderer> m_PlayerRenderers;

    public FxSequence m_FxSequencePlayerIn;
    public FxSequence m_FxSequencePlayerOut;

    public FxSequence m_FxSequenceHairIn;
    public FxSequence m_FxSequenceHairOut;

    public bool m_DebugNexPlaySequenceOut = false;

    public void Init(KnightController a_Caster)
    {
        // The list is rebuilt on each Init, so renderers from an earlier caster do not remain.
        m_PlayerRenderers = new List<Renderer>();
        
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.m_HelmetPart);
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.ChestPart);
        m_PlayerRenderers.Add(a_Caster.KnightVisualRef.m_BasePart);

        m_FxSequencePlayerIn.AssignRenderers(m_PlayerRenderers);
        m_FxSequencePlayerOut.AssignRenderers(m_PlayerRenderers);

        m_FxSequencePlayerIn.Play();
    }

    public void PlayOutSequence()
    {
        m_FxSequencePlayerOut.Play();
    }
}
