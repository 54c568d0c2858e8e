// Engine stand-in: AnimatorClipInfo, the blend weight of a clip an Animator plays (1: transitions are instant).
namespace UnityEngine
{
	public struct AnimatorClipInfo
	{
		internal float m_Weight;

		public float weight { get { return m_Weight; } }
	}
}
