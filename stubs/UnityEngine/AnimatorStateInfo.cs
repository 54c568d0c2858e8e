// Engine stand-in: AnimatorStateInfo, the state an Animator layer plays (its name, tag) and how far it is through it.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name, m_Path, m_Tag;
		internal float m_NormalizedTime;

		public float normalizedTime { get { return m_NormalizedTime; } }
		/// The state's name, or its full path "Layer.State".
		public bool IsName(string name) { return m_Name != null && (m_Name == name || m_Path == name); }
		public bool IsTag(string tag) { return m_Tag != null && m_Tag == tag; }
	}
}
