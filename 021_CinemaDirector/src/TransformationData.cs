/*
 * Settings read by TransformationPower: explosion and chicken FX, chicken scales chosen by enemy
 * size, sound names, the delay before transforming, a move-speed multiplier and a heal ratio for
 * dropped chickens.
 */
using UnityEngine;

public class TransformationData : PowerData
{
    public BelmeZa.RData m_ExplosionFX;
    public BelmeZa.RData m_ChickenFX;
    public Vector3 m_SmallScale;
    public Vector3 m_MoyenScale;
    public Vector3 m_BigScale;
    public string m_TransformationAppear_SFX;
    public string m_TransformationTransform_SFX;
    public string m_TransformationChicken_SFX;
    public string m_TransformationChicken_Leg_SFX;

    public float m_TransformeWaitDelay = 0.2f;
    public float m_SpeedModifier = 1.0f;
    public float m_HealRatio = 0.5f;
}
