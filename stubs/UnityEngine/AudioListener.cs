// Engine stand-in: AudioListener, the ear of the scene; volume is the master volume (kept, nothing is output).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
