/*
 * Setup for TransformationEffect: FX scale, an optional Animator child id with its hit trigger,
 * and FX to pool when the effect ends.
 */
using UnityEngine;
public class TransformationEffectData : StatusEffectData
{
    public float            m_TransformationFxFadeOut;

    public Vector3          m_TransformationFxScale = Vector3.one;

    /// <summary>
    /// Defaults to no Animator, so hit triggers stay off unless an id is set.
    /// </summary>
    public int              m_AnimatorChildId = TransformationEffect.NO_ANIMATOR_ID;

    public string           m_HitAnimatorTrigger = string.Empty;

    public PlayingFX[]      m_AttachedFxArray;

    public TransformationEffectData() { }

}
