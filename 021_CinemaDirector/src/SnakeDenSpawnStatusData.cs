/*
 * Data for SnakeDenSpawnEffect; m_Damage is used only when m_Hitdata is null.
 */
using BelmeZa;

public class SnakeDenSpawnStatusData : StatusEffectData
{
    public HitData m_Hitdata;
    public RData m_FX_Impact;
    public int m_Damage;
}
