/// <summary>
/// Lance settings: forward velocity change applied on a charge attack hit, default 10.
/// </summary>
public class LanceData : KnightData
{
    public float m_ChargeAttackDash = 10.0f;
}
