// Engine stand-in: Mask, clips its children to its graphic (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		[SerializeField] private bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
		public RectTransform rectTransform => transform as RectTransform;
		public Graphic graphic => GetComponent<Graphic>();

		public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
	}
}
