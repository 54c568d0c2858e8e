// Engine stand-in: AudioClip, a sound asset; sounds are not shipped, so a clip is blank and has no length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}
}
