// Engine stand-in: ScrollRect, moves its content inside the viewport by drag, wheel or its scrollbars (no inertia).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity, drags move the content by the raw pointer delta instead of tracking the
	/// pointer's position, velocity only records the last drag, and scrollbar sizes are never
	/// updated.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }

		[SerializeField] private Scrollbar m_HorizontalScrollbar;
		[SerializeField] private Scrollbar m_VerticalScrollbar;

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public ScrollbarVisibility horizontalScrollbarVisibility;
		public ScrollbarVisibility verticalScrollbarVisibility;

		/// The last drag speed.
		public Vector2 velocity { get; set; }

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set { Hook(m_HorizontalScrollbar, value, v => SetNormalized(0, v)); m_HorizontalScrollbar = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set { Hook(m_VerticalScrollbar, value, v => SetNormalized(1, v)); m_VerticalScrollbar = value; }
		}

		private static void Hook(Scrollbar aOld, Scrollbar aNew, UnityAction<float> aCall)
		{
			// Clears every listener on the old scrollbar, including ones added elsewhere, whereas
			// Unity removes only its own.
			if (aOld != null) aOld.onValueChanged.RemoveAllListeners();
			if (aNew != null) aNew.onValueChanged.AddListener(aCall);
		}

		private RectTransform ViewRect => viewport != null ? viewport : (RectTransform)transform;

		/// 0 when the content's low edge meets the view's low edge, 1 at the other end.
		private float GetNormalized(int aAxis)
		{
			float lContentMin = content.localPosition[aAxis] + content.rect.min[aAxis];
			float lViewMin = ViewRect.rect.min[aAxis];
			float lHidden = content.rect.size[aAxis] - ViewRect.rect.size[aAxis];
			if (lHidden <= 0f) return lViewMin > lContentMin ? 1f : 0f;
			return (lViewMin - lContentMin) / lHidden;
		}

		private void SetNormalized(int aAxis, float aValue)
		{
			if (content == null) return;
			float lHidden = content.rect.size[aAxis] - ViewRect.rect.size[aAxis];
			float lOffset = ViewRect.rect.min[aAxis] - aValue * lHidden - content.localPosition[aAxis] - content.rect.min[aAxis];
			if (Mathf.Abs(lOffset) < 0.01f) return;
			var lPosition = content.localPosition;
			lPosition[aAxis] += lOffset;
			content.localPosition = lPosition;
			UpdateScrollbars();
		}

		private void UpdateScrollbars()
		{
			if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = GetNormalized(0);
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = GetNormalized(1);
		}

		private void MoveBy(Vector2 aDelta)
		{
			if (content == null || !IsActive()) return;
			if (!horizontal) aDelta.x = 0f;
			if (!vertical) aDelta.y = 0f;
			content.anchoredPosition += aDelta;
			// Elastic is handled like Clamped: the content is clamped at once, with no spring back
			// as in Unity.
			if (movementType != MovementType.Unrestricted)
			{
				if (horizontal) SetNormalized(0, Mathf.Clamp01(GetNormalized(0)));
				if (vertical) SetNormalized(1, Mathf.Clamp01(GetNormalized(1)));
			}
			UpdateScrollbars();
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }

		public virtual void OnDrag(PointerEventData eventData)
		{
			MoveBy(eventData.delta);
			velocity = eventData.delta / Time.unscaledDeltaTime;
		}

		/// The wheel turned up shows what lies above.
		public virtual void OnScroll(PointerEventData data)
		{
			// Unity also turns a horizontal wheel movement into vertical scrolling when only
			// vertical scrolling is on; this stub does not.
			MoveBy(new Vector2(data.scrollDelta.x, -data.scrollDelta.y) * scrollSensitivity);
		}
	}
}
