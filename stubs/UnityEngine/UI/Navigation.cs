// Engine stand-in: Navigation, how a Selectable reaches its neighbours (kept, not used).
using System;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;

		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}
}
