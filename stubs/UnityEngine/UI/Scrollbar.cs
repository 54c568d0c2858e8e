// Engine stand-in: Scrollbar, a 0..1 value and handle size that place the handle's anchors; a drag moves the value.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The handle is placed by its anchors, but there is no numberOfSteps. A drag shifts the value
	/// by a delta instead of placing it from the pointer's position against the handle, as Unity
	/// does.
	/// </summary>
	public class Scrollbar : Selectable, IDragHandler
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float value { get { return m_Value; } set { Set(value); } }

		private int Axis => (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? 0 : 1;
		private bool Reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

		/// onValueChanged is raised only when the value changes.
		private void Set(float input)
		{
			float lValue = Mathf.Clamp01(input);
			if (m_Value == lValue) return;
			m_Value = lValue;
			UpdateVisuals();
			m_OnValueChanged.Invoke(lValue);
		}

		private void UpdateVisuals()
		{
			if (m_HandleRect == null) return;
			float lMove = value * (1f - m_Size);
			Vector2 lMin = Vector2.zero, lMax = Vector2.one;
			lMin[Axis] = Reverse ? 1f - lMove - m_Size : lMove;
			lMax[Axis] = Reverse ? 1f - lMove : lMove + m_Size;
			m_HandleRect.anchorMin = lMin;
			m_HandleRect.anchorMax = lMax;
		}

		/// The pointer delta along the bar, over the free length the handle may travel.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left) return;
			var lArea = m_HandleRect != null && m_HandleRect.parent is RectTransform ? (RectTransform)m_HandleRect.parent : (RectTransform)transform;
			float lFree = lArea.rect.size[Axis] * (1f - m_Size);
			if (lFree <= 0f) return;
			float lDelta = eventData.delta[Axis] / lFree;
			value = m_Value + (Reverse ? -lDelta : lDelta);
		}
	}
}
