// Engine stand-in: sprite pivot alignments.
namespace UnityEngine
{
	public enum SpriteAlignment { Center, LeftTop, Top, RightTop, Left, Right, LeftBottom, Bottom, RightBottom, Custom }
}
