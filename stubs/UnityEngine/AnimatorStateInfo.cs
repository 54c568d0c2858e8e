// Engine stand-in: AnimatorStateInfo, the state an Animator layer plays and how far it is through it.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }
		public bool IsName(string name) { return m_Name != null && m_Name == name; }
		// State tags live in the controller, which the stand-in does not hold: no state has a tag.
		public bool IsTag(string tag) { return false; }
	}
}
