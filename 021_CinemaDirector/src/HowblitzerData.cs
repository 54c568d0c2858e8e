/*
 * Settings for the Howblitzer power and its bot: FX references plus blind duration, cooldown,
 * radius and spawn distance.
 */
using BelmeZa;

public class HowblitzerData : MechMasterData
{
    public RData m_JournalistBotFX;
    public RData m_FlashFX;
    public RData m_SpawnFX;
    public RData m_ExplosionFX;

    public float m_BlindDuration = 2.0f;
    public float m_BlindCD = 3.0f;
    public float m_BlindRadius = 6.0f;
    public float m_SpawnDistance = 4.0f;
}
