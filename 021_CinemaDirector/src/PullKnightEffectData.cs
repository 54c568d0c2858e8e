/*
 * Transform to pull toward and base strength for PullKnightEffect.
 */
using UnityEngine;

public class PullKnightEffectData : StatusEffectData
{
    public Transform m_PullPosition;
    public float m_PullStrength;
}
