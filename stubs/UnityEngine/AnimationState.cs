// Engine stand-in: AnimationState, the play state of one clip of a legacy Animation.
namespace UnityEngine
{
	public class AnimationState
	{
		readonly AnimationClip m_Clip;
		internal AnimationState(AnimationClip clip) { m_Clip = clip; }
		public string name { get { return m_Clip.name; } }
		public float length { get { return m_Clip.length; } }
		public float speed = 1f;
		public float time;
		public bool enabled;
	}
}
