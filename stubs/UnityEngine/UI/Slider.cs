// Engine stand-in: Slider, a value kept between min and max; onValueChanged when it changes (no handle is moved).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float lValue = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == lValue) return;
				m_Value = lValue;
				m_OnValueChanged.Invoke(lValue);
			}
		}
	}
}
