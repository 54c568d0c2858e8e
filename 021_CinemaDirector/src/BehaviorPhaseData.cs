/// <summary>
/// Behaviour phase data; ComboPowerBehavior copies m_Duration (5 s by default) into its countdown.
/// </summary>
public class BehaviorPhaseData : ComboPowerPhaseData
{
	public int m_FlatDamage = 0;
	public float m_AttackPowerPercent = 0;
	public float m_Duration = 5f;
}
