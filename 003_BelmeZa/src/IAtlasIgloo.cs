namespace BelmeZa
{
	/// <summary>
	/// An atlas with one entry per resolution tier.
	/// </summary>
	public interface IAtlasIgloo
	{
		string name { get; }

		/// <summary>
		/// The atlas data asset for a resolution tier, or null when the atlas has none for it.
		/// </summary>
		RData GetEntry(int aEnumIndex);
	}
}
