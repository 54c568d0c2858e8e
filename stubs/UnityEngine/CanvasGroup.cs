// Engine stand-in: CanvasGroup, alpha and interaction flags for a UI hierarchy (read by Selectable and GraphicRaycaster).
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}
