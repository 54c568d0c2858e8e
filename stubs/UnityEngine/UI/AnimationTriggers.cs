// Engine stand-in: AnimationTriggers, the animator trigger names of a Selectable's states.
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public class AnimationTriggers
	{
		public string normalTrigger = "Normal";
		public string highlightedTrigger = "Highlighted";
		public string pressedTrigger = "Pressed";
		public string disabledTrigger = "Disabled";
	}
}
