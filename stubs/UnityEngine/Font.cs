// Engine stand-in: Font, a font asset (no glyphs).
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
