// Engine stand-in: Toggle, an on/off control with its group, checkmark graphic and onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// There is no public group property and no SetIsOnWithoutNotify. Set consults the group
	/// without checking that the group itself is active, as Unity does.
	/// </summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		public enum ToggleTransition { None = 0, Fade = 1 }

		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private bool m_IsOn;

		public bool isOn { get { return m_IsOn; } set { Set(value); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
			PlayEffect(true);
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			PlayEffect(true);
		}

		private void Set(bool aValue)
		{
			if (m_IsOn == aValue) return;
			m_IsOn = aValue;
			// A group that may not be all off keeps this one on.
			if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			PlayEffect(toggleTransition == ToggleTransition.None);
			onValueChanged.Invoke(m_IsOn);
		}

		private void PlayEffect(bool aInstant)
		{
			if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, aInstant ? 0f : 0.1f, true);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
		}
	}
}
