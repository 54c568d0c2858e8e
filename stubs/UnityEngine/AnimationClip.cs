// Engine stand-in: AnimationClip, a clip asset; its length and frame rate (from the asset file) are kept, sampling poses nothing.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		[SerializeField] float m_SampleRate = 60f;
		public float length { get { return m_Length; } }
		public float frameRate { get { return m_SampleRate; } }
		public void SampleAnimation(GameObject go, float time) { }
	}
}
