// Engine stand-in: ScrollRect, moves its content inside the viewport by drag, wheel or normalized position (no inertia).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private Scrollbar m_HorizontalScrollbar;
		[SerializeField] private Scrollbar m_VerticalScrollbar;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public ScrollbarVisibility horizontalScrollbarVisibility;
		public ScrollbarVisibility verticalScrollbarVisibility;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get; set; }

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set { Hook(m_HorizontalScrollbar, value, SetHorizontal); m_HorizontalScrollbar = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set { Hook(m_VerticalScrollbar, value, SetVertical); m_VerticalScrollbar = value; }
		}

		private static void Hook(Scrollbar aOld, Scrollbar aNew, UnityAction<float> aCall)
		{
			if (aOld != null) aOld.onValueChanged.RemoveListener(aCall);
			if (aNew != null) aNew.onValueChanged.AddListener(aCall);
		}

		private void SetHorizontal(float aValue) { SetNormalized(0, aValue); }
		private void SetVertical(float aValue) { SetNormalized(1, aValue); }

		private RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
			set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
		}

		/// 0 when the content's low edge meets the view's low edge, 1 at the other end.
		private float GetNormalized(int aAxis)
		{
			if (m_Content == null) return 0f;
			float lContentMin = m_Content.localPosition[aAxis] + m_Content.rect.min[aAxis];
			float lViewMin = ViewRect.rect.min[aAxis];
			float lHidden = m_Content.rect.size[aAxis] - ViewRect.rect.size[aAxis];
			if (lHidden <= 0f) return lViewMin > lContentMin ? 1f : 0f;
			return (lViewMin - lContentMin) / lHidden;
		}

		private void SetNormalized(int aAxis, float aValue)
		{
			if (m_Content == null) return;
			float lHidden = m_Content.rect.size[aAxis] - ViewRect.rect.size[aAxis];
			float lContentMin = m_Content.localPosition[aAxis] + m_Content.rect.min[aAxis];
			float lOffset = ViewRect.rect.min[aAxis] - aValue * lHidden - lContentMin;
			if (Mathf.Abs(lOffset) < 0.01f) return;
			var lPosition = m_Content.localPosition;
			lPosition[aAxis] += lOffset;
			m_Content.localPosition = lPosition;
			Changed();
		}

		private void Changed()
		{
			if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = GetNormalized(0);
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = GetNormalized(1);
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		private void MoveBy(Vector2 aDelta)
		{
			if (m_Content == null) return;
			if (!horizontal) aDelta.x = 0f;
			if (!vertical) aDelta.y = 0f;
			m_Content.anchoredPosition += aDelta;
			if (movementType != MovementType.Unrestricted)
			{
				if (horizontal) SetNormalized(0, Mathf.Clamp01(GetNormalized(0)));
				if (vertical) SetNormalized(1, Mathf.Clamp01(GetNormalized(1)));
			}
			Changed();
		}

		public void StopMovement() { velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnDrag(PointerEventData eventData) { if (IsActive()) MoveBy(eventData.delta); }
		public virtual void OnEndDrag(PointerEventData eventData) { }

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive()) return;
			var lDelta = data.scrollDelta;
			lDelta.y *= -1f;
			MoveBy(lDelta * scrollSensitivity);
		}
	}
}
