// Engine stand-in: Texture, the base of every texture; keeps the size it is given.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
}
