// Engine stand-in: AudioClip, a sound asset; sounds are not shipped, so a clip is blank, with the length its asset file
// gives (none by default).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField] float m_Length;
		public float length { get { return m_Length; } }
	}
}
