/// <summary>
/// Recharge bonus amount added and later removed by RechargeBonusEffect.
/// </summary>
public class RechargeBonusEffectData : StatusEffectData
{
    public float m_RechargeModifier;
}
