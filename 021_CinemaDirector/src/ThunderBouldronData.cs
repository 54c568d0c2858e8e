/// <summary>
/// Volcano bloblin data plus the electric aura FX shown after spawning.
/// </summary>
public class ThunderBouldronData : VolcanoBloblinData
{
	public BelmeZa.RData m_ElectricAuraFX;
}
