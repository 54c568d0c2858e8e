using System.Collections.Generic;

/// <summary>
/// Spearmaster data plus the colours used to tint the lancer's spear effects.
/// </summary>
public class PebblerLancerData : ScurrierSpearmasterData
{
	// Hit FXColor
	public List<FXColor> m_HitFXColors;
}
