// Engine stand-in: Slider, a clamped value between min and max moving its fill and handle anchors.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private RectTransform m_FillRect;
		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; UpdateVisuals(); } }
		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); UpdateVisuals(); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float lValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) lValue = Mathf.Round(lValue);
			if (m_Value == lValue) return;
			m_Value = lValue;
			UpdateVisuals();
			if (sendCallback) m_OnValueChanged.Invoke(lValue);
		}

		private void UpdateVisuals()
		{
			int lAxis = (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? 0 : 1;
			bool lReverse = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
			float lValue = normalizedValue;
			if (m_FillRect != null)
			{
				Vector2 lMin = Vector2.zero, lMax = Vector2.one;
				if (lReverse) lMin[lAxis] = 1f - lValue; else lMax[lAxis] = lValue;
				m_FillRect.anchorMin = lMin;
				m_FillRect.anchorMax = lMax;
			}
			if (m_HandleRect != null)
			{
				Vector2 lMin = Vector2.zero, lMax = Vector2.one;
				lMin[lAxis] = lMax[lAxis] = lReverse ? 1f - lValue : lValue;
				m_HandleRect.anchorMin = lMin;
				m_HandleRect.anchorMax = lMax;
			}
		}
	}
}
