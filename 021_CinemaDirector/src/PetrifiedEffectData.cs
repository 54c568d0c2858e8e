/// <summary>
/// Enter and exit sound names, stone material FX and an explode FX for PetrifiedEffect.
/// </summary>
public class PetrifiedEffectData : StatusEffectData {
    public string m_InSfxLinkage = string.Empty;
    public string m_OutSfxLinkage = string.Empty;
    public BelmeZa.RData m_PowerMaterial;
    public BelmeZa.RData m_StoneStunSmallExplodeFX;
}
