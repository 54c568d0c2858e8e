namespace BelmeZa
{
	/// <summary>
	/// A component that shows one named sprite of an atlas.
	/// </summary>
	public interface IImageOverride
	{
		IAtlasIgloo GetAtlas { get; }
		void SetAtlas(IAtlasIgloo aAtlas);
		void ChangeSprite(string aSpriteName);
	}
}
