using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// The game's button: highlighted, pressed and disabled sprites named in m_Atlas.
/// </summary>
public class ButtonIgloo : AbstractButtonIgloo<AtlasIgloo>
{
	public AtlasIgloo m_Atlas;

	public override AtlasIgloo Atlas
	{
		get { return m_Atlas; }
		protected set { m_Atlas = value; }
	}

	/// <summary>
	/// The atlas images under this button.
	/// </summary>
	public override List<IImageOverride> ChildrenImages
	{
		get { return new List<IImageOverride>(GetComponentsInChildren<IImageOverride>(true)); }
	}
}
