// Engine stand-in: AnimationState, the play state of one clip of a legacy Animation.
namespace UnityEngine
{
	public class AnimationState
	{
		internal readonly AnimationClip m_Clip;
		/// The events at the start time are still to fire.
		internal bool m_Entered;
		internal AnimationState(AnimationClip clip) { m_Clip = clip; }
		public string name { get { return m_Clip.name; } }
		public float length { get { return m_Clip.length; } }
		public float speed = 1f;
		public float time;
		public bool enabled;
	}
}
