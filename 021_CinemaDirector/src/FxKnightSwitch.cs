/*
 * Points an effect sequence at a knight's helmet, chest, base, weapon and shield parts and plays
 * it, then stops and reverts it on Reset. Both methods do nothing when no sequence is assigned.
 */
using BelmeZa;
using UnityEngine;

public class FxKnightSwitch : MonoBehaviour {
	public FxSequence m_FXSequence;

    public void Init(KnightVisualReference aVisualReference) {
        if (m_FXSequence != null)
        {
            // Cleared first so that calling Init again does not keep renderers from an earlier
            // knight.
            m_FXSequence.fxRendererIndexes.Clear();
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_HelmetPart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.ChestPart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_BasePart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.WeaponPart, 0));
            m_FXSequence.fxRendererIndexes.Add(new FxRendererIndex(aVisualReference.m_ShieldPart, 0));
            m_FXSequence.Play();
        }
    }

    public void Reset() {
        if (m_FXSequence != null) {        
            // Stop Effect
            m_FXSequence.Stop();

            // Recover material
            m_FXSequence.Revert();
            // Emptied after the revert, so the sequence holds no renderers until the next Init.
            m_FXSequence.fxRendererIndexes.Clear();
        }
    }
}
