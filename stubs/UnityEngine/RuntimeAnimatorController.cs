// Engine stand-in: RuntimeAnimatorController, an animator's state machine asset; lists its clips.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[SerializeField] AnimationClip[] m_AnimationClips = new AnimationClip[0];
		public AnimationClip[] animationClips { get { return m_AnimationClips; } }
	}
}
