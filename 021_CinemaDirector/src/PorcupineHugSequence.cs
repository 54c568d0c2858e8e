/*
 * Collects the caster's helmet, chest and base renderers and gives them to both the in and out
 * effect sequences, then plays the in sequence. Init must run before PlayOutSequence so the out
 * sequence has its renderers. GetDuration reports the in sequence's length including its delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class PorcupineHugSequence : MonoBehaviour 
{
	public List<Renderer> m_PlayerRenderers;
	public FxSequence m_FxSequencePlayerIn;
	public FxSequence m_FxSequencePlayerOut;
	public bool m_DebugNexPlaySequenceOut;

    public PorcupineHugSequence()
    {
    }

	public void Init(KnightController a_Caster)
	{
		m_PlayerRenderers = new List<Renderer>();
		m_PlayerRenderers.Add (a_Caster.KnightVisualRef.m_HelmetPart);
		m_PlayerRenderers.Add (a_Caster.KnightVisualRef.ChestPart);
		m_PlayerRenderers.Add (a_Caster.KnightVisualRef.m_BasePart);
		
		m_FxSequencePlayerIn.AssignRenderers(m_PlayerRenderers);
		m_FxSequencePlayerOut.AssignRenderers(m_PlayerRenderers);

		m_FxSequencePlayerIn.Play();
	}
	
	public void PlayOutSequence()
	{
		m_FxSequencePlayerOut.Play();
	} 
	
	public float GetDuration()
	{
		return m_FxSequencePlayerIn.GetSequenceDurationWithDelay();
	}


}
