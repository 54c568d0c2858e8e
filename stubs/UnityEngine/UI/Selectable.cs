// Engine stand-in: Selectable, the pointer/selection state machine of the uGUI controls with colour-tint and sprite-swap transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity, there is no navigation and no separate Selected state: having the selection
	/// shows Highlighted.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

		protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }

		[SerializeField] private Transition m_Transition = Transition.ColorTint;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private SpriteState m_SpriteState;
		[SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		private SelectionState m_CurrentSelectionState;
		private bool m_PointerInside;
		private bool m_PointerDown;
		private bool m_HasSelection;

		public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; OnSetProperty(); } }
		public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; OnSetProperty(); } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public Animator animator => GetComponent<Animator>();

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		/// Pressed, Highlighted or Normal; Disabled is only shown, never stored.
		protected SelectionState currentSelectionState => m_CurrentSelectionState;

		/// False when this or an enclosing CanvasGroup forbids interaction.
		public virtual bool IsInteractable()
		{
			// Every enclosing group is checked on each call. Unity instead stops at a group with
			// ignoreParentGroups set.
			foreach (var lGroup in GetComponentsInParent<CanvasGroup>())
				if (lGroup.enabled && !lGroup.interactable) return false;
			return m_Interactable;
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_PointerDown = false;
			m_HasSelection = EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
			EvaluateAndTransition(true);
		}

		protected override void OnDisable()
		{
			m_PointerInside = m_PointerDown = m_HasSelection = false;
			m_CurrentSelectionState = SelectionState.Normal;
			DoStateTransition(SelectionState.Normal, true);
			base.OnDisable();
		}

		private void OnSetProperty() { EvaluateAndTransition(false); }

		private void EvaluateAndTransition(bool aInstant)
		{
			if (!IsActive()) return;
			m_CurrentSelectionState = IsPressed() ? SelectionState.Pressed : IsHighlighted(null) ? SelectionState.Highlighted : SelectionState.Normal;
			DoStateTransition(IsInteractable() ? m_CurrentSelectionState : SelectionState.Disabled, aInstant);
		}

		protected bool IsPressed() { return IsActive() && m_PointerInside && m_PointerDown; }

		protected bool IsHighlighted(BaseEventData eventData) { return IsActive() && !IsPressed() && (m_HasSelection || m_PointerInside); }

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			Color lTint = m_Colors.normalColor;
			Sprite lSprite = null;
			switch (state)
			{
				case SelectionState.Highlighted: lTint = m_Colors.highlightedColor; lSprite = m_SpriteState.highlightedSprite; break;
				case SelectionState.Pressed: lTint = m_Colors.pressedColor; lSprite = m_SpriteState.pressedSprite; break;
				case SelectionState.Disabled: lTint = m_Colors.disabledColor; lSprite = m_SpriteState.disabledSprite; break;
			}
			if (!gameObject.activeInHierarchy) return;
			// The Animation transition does nothing here, whereas Unity sets the animator
			// triggers.
			if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
				m_TargetGraphic.CrossFadeColor(lTint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
			else if (m_Transition == Transition.SpriteSwap && image != null)
				image.overrideSprite = lSprite;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable()) Select();
			m_PointerDown = true;
			EvaluateAndTransition(false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_PointerDown = false;
			EvaluateAndTransition(false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { m_PointerInside = true; EvaluateAndTransition(false); }
		public virtual void OnPointerExit(PointerEventData eventData) { m_PointerInside = false; EvaluateAndTransition(false); }
		public virtual void OnSelect(BaseEventData eventData) { m_HasSelection = true; EvaluateAndTransition(false); }
		public virtual void OnDeselect(BaseEventData eventData) { m_HasSelection = false; EvaluateAndTransition(false); }
	}
}
