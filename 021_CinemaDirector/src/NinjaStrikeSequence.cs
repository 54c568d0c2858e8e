/*
 * Plays an effect sequence on the caster's skinned meshes. Init gathers those meshes, hands the
 * same list to both the in and out sequences, and starts the in sequence. PlayOutSequence plays
 * the out sequence later, and the two duration getters report each sequence's length including its
 * delay.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NinjaStrikeSequence : MonoBehaviour {

	public List<Renderer> m_PlayerRenderers;
	public FxSequence m_FxSequenceItemIn= null;
	public FxSequence m_FxSequenceItemOut = null;
	public bool m_DebugNexPlaySequenceOut = false;

	private KnightController m_Caster = null;

	public void  Init(KnightController a_Caster){
		m_Caster = a_Caster;

		GetPlayerRenderers ();

		m_FxSequenceItemIn.AssignRenderers (m_PlayerRenderers);
		m_FxSequenceItemOut.AssignRenderers (m_PlayerRenderers);

		m_FxSequenceItemIn.Play ();
	}

	public void PlayOutSequence(){	
		m_FxSequenceItemOut.Play ();
	}

	void Update(){
		// Setting this flag in the inspector plays the out sequence once, and the flag then clears
		// itself.
		if (m_DebugNexPlaySequenceOut) {
			m_DebugNexPlaySequenceOut = false;
			m_FxSequenceItemOut.Play ();
		}
	}


	private void GetPlayerRenderers(){
		Renderer[] rendererArray = m_Caster.transform.GetComponentsInChildren<SkinnedMeshRenderer> ();
		
		m_PlayerRenderers = rendererArray.ToList<Renderer> ();
	}

	public float GetInSequenceDurationWithDelay(){
		return m_FxSequenceItemIn.GetSequenceDurationWithDelay ();
	}

	public float GetOutSequenceDurationWithDelay(){
		return m_FxSequenceItemOut.GetSequenceDurationWithDelay ();
	}




}
