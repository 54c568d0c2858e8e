/*
 * Damage-received modifier, speed change and overhead slow FX for RustEffect.
 */
using BelmeZa;

public class RustEffectData : StatusEffectData
{
    public float m_DmgReceivedModifier;
    public float m_SlowPercentage;
    public RData m_SlowFX;
}
