// Engine stand-in: Graphic, the base of the uGUI visuals; keeps colour and material, and the cross-fade tint on its CanvasRenderer (finished at once).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The cross-fades set the CanvasRenderer colour or alpha at once and ignore duration and
	/// ignoreTimeScale, where Unity tweens over the duration.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		[SerializeField] private bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform => transform as RectTransform;

		public CanvasRenderer canvasRenderer
		{
			get { var lRenderer = GetComponent<CanvasRenderer>(); return lRenderer != null ? lRenderer : gameObject.AddComponent<CanvasRenderer>(); }
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			canvasRenderer.SetColor(new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : canvasRenderer.GetAlpha()));
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}
	}
}
