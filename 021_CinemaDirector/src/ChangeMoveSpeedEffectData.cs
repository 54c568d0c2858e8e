/// <summary>
/// Settings of a ChangeMoveSpeedEffect: the move speed added (negative slows) and the icon shown.
/// </summary>
public class ChangeMoveSpeedEffectData : StatusEffectData
{
    public float SpeedMultiplier;
    public EFX m_Icon = EFX.NONE;
}
