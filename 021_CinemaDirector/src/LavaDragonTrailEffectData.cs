/// <summary>
/// Carries lava burn and nova damage settings from the power to its trail effect.
/// </summary>
public class LavaDragonTrailEffectData : TrailEffectData {
	public HitData m_LavaDamage;
	public float m_LavaHitFrequency;
	public HitData m_NovaDamage;
	public float m_NovaRadius;
}
