// Engine stand-in: AnimationClip, a clip asset; only its length (from the asset file) is kept.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		public float length { get { return m_Length; } }
	}
}
