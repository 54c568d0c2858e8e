// Engine stand-in: Font, a named font asset (no glyphs).
namespace UnityEngine
{
	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }

		public Material material { get; set; }
		public string[] fontNames { get; set; }
		public int fontSize { get; set; }
	}
}
