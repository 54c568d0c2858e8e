using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Serialization = System.Runtime.Serialization;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using System.Collections.Generic;
using System;

namespace BelmeZa
{
	/// <summary>
	/// A Button that shows atlas sprites for highlighted, pressed and disabled states. It adds a
	/// combined tint-and-swap transition through its own transition field.
	/// </summary>
	public abstract class AbstractButtonIgloo<T> : Button, ISpriteSelectableOverride, ISpriteSwapOverride, ISelectable, ISerializationCallbackReceiver where T : UnityEngine.Object, IAtlasIgloo
	{
		[SerializeField]
		protected UGUITransitionState m_TransitionOverride = UGUITransitionState.ColorTint;

		public string m_HighlightSpriteName; // Reference to sprite used when hilighted
		public string m_PressedSpriteName; // Reference to sprite used when pressed
		public string m_DisabledSpriteName; // Reference to sprite used when disabled


		private SpriteDataController m_SpriteController;

		[SerializeField]
		protected bool m_TransitionOverridden; // should we use this new transition override

		protected AllalorEvent<int, bool> m_StateUpdated;

		protected AtlasData AtlasData => m_SpriteController.IsNotNull() ? m_SpriteController.AtlasData : null;

		protected UnityEngine.Texture2D Texture => m_SpriteController.IsNotNull() ? m_SpriteController.Texture : null;

		void ISpriteSelectableOverride.ClearStateUpdate()
		{
			m_StateUpdated.Clear();
		}

		public abstract T Atlas { get; protected set; }

		public void SetAtlas(IAtlasIgloo aAtlas)
		{
			// The cast throws when the atlas is not of type T. Setting the same atlas again skips
			// reloading.
			if ((T)aAtlas == Atlas) return;
			Atlas = (T)aAtlas;
			OnAtlasChanged();
		}

		public new UGUITransitionState transition
		{
			get { return m_TransitionOverride; }
			set
			{
				if (m_TransitionOverride == value)
					return;
				m_TransitionOverride = value;
				// Once a value has been set in code, the override field is the source of truth
				// during deserialization.
				m_TransitionOverridden = true; // Manual custom value tells us to start using the new system transition system
				DoStateTransition(currentSelectionState, true);
			}
		}

		public IAtlasIgloo GetAtlas => Atlas;

		public string HighlightSpriteName
		{
			get { return m_HighlightSpriteName; }
			set
			{
				if (m_HighlightSpriteName == value) return;
				m_HighlightSpriteName = value;
				UpdateSelectionStateSprite();
			}
		}

		public string PressedSpriteName
		{
			get { return m_PressedSpriteName; }
			set
			{
				if (m_PressedSpriteName == value) return;
				m_PressedSpriteName = value;
				UpdateSelectionStateSprite();
			}
		}

		public string DisabledSpriteName
		{
			get { return m_DisabledSpriteName; }
			set
			{
				if (m_DisabledSpriteName == value) return;
				m_DisabledSpriteName = value;
				UpdateSelectionStateSprite();
			}
		}

		/// <summary>
		/// Returns current selection state index. This will take interactable state into consideration.
		/// </summary>
		public int CurrentSelectionState => IsInteractable() ? (int)currentSelectionState : (int)SelectionState.Disabled;

		/// <summary>
		/// Triggered when selection state is updated.
		/// </summary>
		public event System.Action<int, bool> StateUpdated
		{
			add
			{
				m_StateUpdated += value;
			}

			remove
			{
				m_StateUpdated -= value;
			}
		}

		/// <summary>
		/// Enable
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			// The texture is reloaded on every enable, and listeners get a non-instant update.
			OnAtlasChanged();
			m_StateUpdated.Invoke(CurrentSelectionState, false);
		}

		/// <summary>
		/// Disable
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			m_StateUpdated.Invoke(CurrentSelectionState, false);
		}

		/// <summary>
		/// Atlas changed.
		/// </summary>
		private void OnAtlasChanged()
		{
			// Clearing the atlas releases the texture but keeps the controller for later reuse.
			if (Atlas.IsNull())
			{
				// release old controller if any and return
				if (m_SpriteController.IsNotNull())
				{
					m_SpriteController.ReleaseAtlasTexture();
				}
			}
			else
			{
				// load atlas texture
				LoadAtlasTexture();
			}
		}

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public void Refresh()
		{
			// invoke event
			m_StateUpdated.Invoke(CurrentSelectionState, true);

			// is atlas loaded
			if (!Texture) return;

			// update sprites
			UpdateSelectionStateSprite();
		}

		/// <summary>
		/// On Destroy.
		/// </summary>
		protected override void OnDestroy()
		{
			// Coroutines stop first, so none can touch the controller after it is released.
			StopAllCoroutines();
			ReleaseControllers();
			base.OnDestroy();
		}

		/// <summary>
		/// Releases the controllers.
		/// </summary>
		protected void ReleaseControllers()
		{
			// Controllers are released only in play mode. In the editor the reference is kept.
			if (Application.isPlaying && m_SpriteController.IsNotNull())
			{
				m_SpriteController.Release();
				m_SpriteController = null;
			}
		}

		/// <summary>
		/// Updates the selection state sprite.
		/// </summary>
		protected void UpdateSelectionStateSprite()
		{
			// check atlas data & texture
			if (this.AtlasData.IsNull() || !Texture) return;

            // Names not found in the atlas yield whatever FindSpriteData returns for them.
            SpriteStateData spriteStateData = new SpriteStateData()
            {
                HighlightedSpriteData = AtlasData.FindSpriteData(m_HighlightSpriteName),
                PressedSpriteData = AtlasData.FindSpriteData(m_PressedSpriteName),
                DisabledSpriteData = AtlasData.FindSpriteData(m_DisabledSpriteName)
            };

			// Pixel units are scaled by the resolution ratio. For example, 100 units at a ratio of
			// 0.5 gives 50.
			GetSpriteController().LoadSpriteState(spriteStateData, Texture, AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio, aHorizontalFlip: false, aVerticalFlip: false);
		}

		private SpriteDataController GetSpriteController()
		{
			if (m_SpriteController.IsNull())
			{
				// The controller calls back into Refresh and RefreshSpriteState once loading
				// finishes.
				m_SpriteController = new SpriteDataController(Refresh, RefreshSpriteState, this);
			}

			return m_SpriteController;
		}

		/// <summary>
		/// Loads the atlas texture.
		/// </summary>
		protected void LoadAtlasTexture()
		{
			if (!GetSpriteController().LoadTexture(Atlas))
			{
				m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
			}
		}

		private void RefreshSpriteState(SpriteState aSpriteState)
		{
			// The load callback can arrive after this button has been destroyed.
			if (IsDestroyed()) return;
			spriteState = aSpriteState;
		}

		public override void OnPointerUp(PointerEventData aEventData)
		{
			base.OnPointerUp(aEventData);
			// Deselecting on release keeps the button from staying highlighted after a click.
			OnDeselect(aEventData);
		}

		protected override void DoStateTransition(SelectionState aState, bool aInstant)
		{
			// Inactive or destroyed buttons skip visual changes but still notify listeners, so
			// listener state stays in sync.
			if (IsDestroyed() || !IsActive())
			{
				m_StateUpdated.Invoke(CurrentSelectionState, aInstant);
				return;
			}

			// determine target color, sprite, and trigger value
			Color targetColor;
			Sprite targetSprite;
			string triggerValue;
			switch (aState)
			{
			case SelectionState.Normal:
				targetColor = colors.normalColor;
				// A null override shows the Image's own sprite in the Normal state.
				targetSprite = null;
				triggerValue = animationTriggers.normalTrigger;
				break;
			case SelectionState.Highlighted:
				targetColor = colors.highlightedColor;
				targetSprite = spriteState.highlightedSprite;
				triggerValue = animationTriggers.highlightedTrigger;
				break;
			case SelectionState.Pressed:
				targetColor = colors.pressedColor;
				targetSprite = spriteState.pressedSprite;
				triggerValue = animationTriggers.pressedTrigger;
				break;
			case SelectionState.Disabled:
				targetColor = colors.disabledColor;
				targetSprite = spriteState.disabledSprite;
				triggerValue = animationTriggers.disabledTrigger;
				break;
			default:
				targetColor = Color.black;
				targetSprite = null;
				triggerValue = string.Empty;
				break;
			}

			// start transition
			switch (m_TransitionOverride)
			{
			case UGUITransitionState.ColorTint:
				StartColorTween(targetColor * colors.colorMultiplier, aInstant);
				break;
			case UGUITransitionState.SpriteSwap:
				DoSpriteSwap(targetSprite);
				break;
			case UGUITransitionState.Animation:
				TriggerAnimation(triggerValue);
				break;
			// The combined mode both tints and swaps the sprite.
			case UGUITransitionState.ColorSpriteSwap:
				StartColorTween(targetColor * colors.colorMultiplier, aInstant);
				DoSpriteSwap(targetSprite);
				break;
			}

			// selection state updated
			m_StateUpdated.Invoke(CurrentSelectionState, aInstant);
		}

		/// <summary>
		/// Launch color tween.
		/// </summary>
		/// <param name="aTargetColor">Target color of the tween.</param>
		/// <param name="aInstant">Instant color change.</param>
		private void StartColorTween(Color aTargetColor, bool aInstant)
		{
			if (!targetGraphic) return;
			targetGraphic.CrossFadeColor(aTargetColor, aInstant ? 0f : colors.fadeDuration, true, true);
		}

		/// <summary>
		/// Sprite swap.
		/// </summary>
		/// <param name="aNewSprite">New sprite.</param>
		private void DoSpriteSwap(Sprite aNewSprite)
		{
			if (!image) return;

			image.overrideSprite = aNewSprite;
		}

		/// <summary>
		/// Trigger state animation.
		/// </summary>
		/// <param name="aTriggername">Trigger name.</param>
		private void TriggerAnimation(string aTriggername)
		{
			if (string.IsNullOrEmpty(aTriggername) || !animator || !animator.isActiveAndEnabled ||
				!animator.runtimeAnimatorController) return;

			// All state triggers are reset, so only the new trigger is pending.
			animator.ResetTrigger(animationTriggers.normalTrigger);
			animator.ResetTrigger(animationTriggers.pressedTrigger);
			animator.ResetTrigger(animationTriggers.highlightedTrigger);
			animator.ResetTrigger(animationTriggers.disabledTrigger);
			animator.SetTrigger(aTriggername);
		}

		void UnityEngine.ISerializationCallbackReceiver.OnBeforeSerialize()
		{
			// this sets the transition with our new custom value (crazy serialization stuff but I don't know anyother ways... like omg dumb... what?)
			if (m_TransitionOverride != UGUITransitionState.ColorSpriteSwap)
				base.transition = (UnityEngine.UI.Selectable.Transition)m_TransitionOverride;

			// After any save, only the override field is read back.
			m_TransitionOverridden = true; // new serialize MUST use the new system
		}

		void UnityEngine.ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			// if the default base system has been modified (the serialize m_TransitionOverride is default value), but the new transition system is not used (m_TransitionOverridden == false)
			if (base.transition != UnityEngine.UI.Selectable.Transition.ColorTint && !m_TransitionOverridden)
			{
				m_TransitionOverride = (UGUITransitionState)base.transition; // backward compability
			}
		}

		#region Interface Implementations

		bool ISpriteSelectableOverride.interactable { get { return base.interactable; } }

		SpriteState ISpriteSwapOverride.spriteState
		{
			get { return base.spriteState; }
			set { base.spriteState = value; }
		}

		AnimationTriggers ISpriteSwapOverride.animationTriggers
		{
			get { return base.animationTriggers; }
			set { base.animationTriggers = value; }
		}

		UnityEngine.UI.ColorBlock ISelectable.colors
		{
			get { return base.colors; }
		}

		GameObject ISelectable.gameObject
		{
			get { return base.gameObject; }
		}

		#endregion

		private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractButtonIgloo<T>).ToString());

		public abstract List<IImageOverride> ChildrenImages { get; }
	}
}
