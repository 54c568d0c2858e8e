/*
 * Inspector settings for LuckBehavior's spinner: effect resources and colours, sound names, the
 * hit colour, and the radius and knockback force. It also holds the three timings (falling, wait,
 * spinning) that the spinner sequence runs through in that order.
 */
using UnityEngine;
using BelmeZa;

public class LuckBehaviorData : BehaviorPhaseData
{
    public RData m_CastingFx;
    public FXColor[] m_CastingFxColorArray;
    public string m_AppearSfx = "LuckBehaviorAppear";
    public RData m_SpinnerFx;
    public string m_SpinSfx = "LuckBehaviorSpin";
    public string m_HitSfx = "LuckBehaviorHit";
    public Color m_AttackColor = Color.yellow;
    public float m_SpinnerFxRadius = 3f;
    public float m_SpinnerFxFallingDuration = 0.75f;
    public float m_SpinnerFxWaitAfterFalling = 0.3f;
    public float m_SpinnerFxSpinningDuration = 3f;
    public float m_SpinnerFxKnockBackForce = 3f;
}
