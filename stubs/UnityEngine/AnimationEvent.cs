// Engine stand-in: AnimationEvent, the parameters an animation event hands to the method it calls.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public int intParameter { get; set; }
		public string stringParameter { get; set; } = "";
		public AnimatorClipInfo animatorClipInfo { get; set; }
	}
}
