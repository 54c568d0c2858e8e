/// <summary>
/// Tuning for the piranha bite: spawn and raycast distances, piranha count, seconds between
/// piranhas, and stun length.
/// </summary>
public class PiranhaBiteData : PowerData
{
	public int m_PiranhaFlatBaseDamage = 10;
	public float PiranhaAttackPowerPercent;
	public float ParalyzeDuration = 7f;
	public float m_SpawningDistance = 4f;
	public float m_RaycastDistance = 2f;
	public int PiranhaCount;
	public float PiranhaFrequency;
	public float m_StunDuration = 2f;
}
