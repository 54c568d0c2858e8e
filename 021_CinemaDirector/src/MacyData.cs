/// <summary>
/// Macy settings: stun value given to GoStun for charge attack targets, default 1.
/// </summary>
public class MacyData : KnightData
{
    public float m_ChargeAttackStun = 1.0f;
}
