/// <summary>
/// Data for ParalyzedEffect, adding a crowd-control visual that defaults to EFX.NONE.
/// </summary>
public class ParalyzedEffectData : StatusEffectData {
    public EFX m_CCBehaviorVisual = EFX.NONE;

    public ParalyzedEffectData() { }
}
