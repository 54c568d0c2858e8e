// Engine stand-in: CanvasScaler; its Canvas keeps one unit a pixel.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
	}
}
