/*
 * Plays the veil's fade-in and fade-out FX sequences on the caster's skinned meshes. Init gathers
 * every SkinnedMeshRenderer under the caster, hands the list to both sequences and plays the in
 * sequence. PlayOutSequence plays the out one, so Init must run first. The duration getters let
 * the power plan its timing.
 */
using BelmeZa;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VeilOfConcealmentSequence : MonoBehaviour
{
    #region Public variables

    public List<Renderer> m_PlayerRenderers;
    public FxSequence m_FxSequenceItemIn;
    public FxSequence m_FxSequenceItemOut;

    /// <summary>
    /// An inspector toggle: Update plays the out sequence once, then clears the toggle.
    /// </summary>
    public bool m_DebugNexPlaySequenceOut;

    #endregion Public variables

    #region Private variables

	private KnightController m_Caster;

    #endregion Private variables

    #region Unity callbacks

    public void Init(KnightController a_Caster)
    {
		m_Caster = a_Caster;
        GetPlayerRenderers();

        m_FxSequenceItemIn.AssignRenderers(m_PlayerRenderers);
        m_FxSequenceItemOut.AssignRenderers(m_PlayerRenderers);

        m_FxSequenceItemIn.Play();
    }

    public void PlayOutSequence()
    {
        m_FxSequenceItemOut.Play();
    }

    private void Update()
    {
        if (m_DebugNexPlaySequenceOut == true)
        {
            m_DebugNexPlaySequenceOut = false;
            m_FxSequenceItemOut.Play();
        }
    }

    #endregion Unity Callbacks

    #region helper methods

    private void GetPlayerRenderers()
    {
        Renderer[] renderers = m_Caster.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        // Converts the SkinnedMeshRenderer array into the Renderer list the sequences take.
        m_PlayerRenderers = renderers.ToList<Renderer>();
    }

    #endregion helper methods

    #region Public methods

    public float GetInSequenceDurationWithDelay()
    {
        return m_FxSequenceItemIn.GetSequenceDurationWithDelay();
    }

    public float GetOutSequenceDurationWithDelay()
    {
        return m_FxSequenceItemOut.GetSequenceDurationWithDelay();
    }

    #endregion Public methods
}
