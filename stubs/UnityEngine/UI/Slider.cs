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
