using System.Collections.Generic;

/// <summary>
/// Shaman data plus the colours used to tint the druid's effects.
/// </summary>
public class PebblerDruidData : ScurrierShamanData
{
	// Hit FXColor
	public List<FXColor> m_HitFXColors;
}
