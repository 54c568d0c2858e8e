/*
 * A Toggle whose highlighted, pressed and disabled sprites are named entries in an atlas rather
 * than direct sprite references. Loading the atlas texture goes through a SpriteDataController
 * created on first use, which calls back Refresh and RefreshSpriteState.
 * UpdateSelectionStateSprite looks up the three names and has the controller build a SpriteState,
 * which is then assigned to the Selectable. The StateUpdated event forwards the current selection
 * state as an int together with an instant flag, and it is raised on enable, on disable, on Start
 * in the editor outside play mode, on Refresh and on every state transition. Linked components,
 * such as color links, can follow the toggle through that event.
 */
using System;
using System.Collections.Generic;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Extension.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
	public abstract class AbstractToggleIgloo<T> : Toggle, ISpriteSelectableOverride, ISpriteSwapOverride, ISelectable
		where T : UnityEngine.Object, IAtlasIgloo
	{
		//////////////////////////////
		// LOG
		private static readonly Logging.TaggedLogger m_Logger = Logging.TaggedLogger.Get (typeof(AbstractToggleIgloo<T>).ToString ());
	
		//////////////////////////////
		// TYPE
		public abstract T Atlas { get; protected set; }
		/// <summary>
		/// Left abstract for subclasses; this class never reads it.
		/// </summary>
		public abstract List<IImageOverride> ChildrenImages { get; }

		//////////////////////////////
		// MEMBER
		public string m_HighlightSpriteName;
		public string m_PressedSpriteName;
		public string m_DisabledSpriteName;
		
		private SpriteDataController m_SpriteController;
		protected AtlasData AtlasData
		{
			get
			{
				return m_SpriteController.IsNotNull() ? m_SpriteController.AtlasData : null;
			}
		}

		protected Texture2D Texture
		{
			get
			{
				return m_SpriteController.IsNotNull() ? m_SpriteController.Texture : null;
			}
		}
		
		//////////////////////////////
		// METHOD
		void ISpriteSelectableOverride.ClearStateUpdate()
		{
			// Drops every listener of the state event.
			m_StateUpdated.Clear();
		}
		
		public new UGUITransitionState transition
		{
			get
			{
				// Converts by member name, so both enums must use the same names.
				var t = Enum.Parse(typeof(UGUITransitionState), base.transition.ToString());
				return t.IsNull() ? UGUITransitionState.None : (UGUITransitionState)t;
			}
			set
			{
				// Cast by underlying value, so both enums must also share their numeric values.
				if (base.transition == (Transition)value)
					return;
				
				base.transition = (Transition) value;
				// Re-applies the current state at once so the new transition mode shows
				// immediately.
				DoStateTransition(currentSelectionState, true);
			}
		} 

		bool ISpriteSelectableOverride.interactable
		{
			get
			{
				return (base.interactable);
			}
		}
		
		public void SetAtlas(IAtlasIgloo aAtlas)
		{
			// Setting the same atlas again does nothing; a new one is stored and its texture is
			// loaded.
			if ((T)aAtlas == Atlas)
			{
				return;
			}

			Atlas = (T)aAtlas;			
			OnAtlasChanged();
		}
		
		SpriteState ISpriteSwapOverride.spriteState
		{
			get
			{
				return (base.spriteState);	
			}
			set
			{
				base.spriteState = value;	
			}
		}
		
		AnimationTriggers ISpriteSwapOverride.animationTriggers
		{
			get
			{
				return (base.animationTriggers);	
			}
			set
			{
				base.animationTriggers = value;	
			}
		}
		
		ColorBlock ISelectable.colors
		{
			get { return base.colors; }
		}
		
		GameObject ISelectable.gameObject
		{
			get { return base.gameObject; }
		}
		
		public IAtlasIgloo GetAtlas {
			get {
				return Atlas;
			}
		}

		public string HighlightSpriteName
		{
			get
			{
				return m_HighlightSpriteName;
			}
			set
			{
				// Each of the three name setters rebuilds the sprite state only when the name
				// really changes.
				if (m_HighlightSpriteName != value)
				{
					m_HighlightSpriteName = value;
					UpdateSelectionStateSprite();
				}
			}
		}

		public string PressedSpriteName
		{
			get
			{
				return m_PressedSpriteName;
			}
			set
			{
				if (m_PressedSpriteName != value)
				{
					m_PressedSpriteName = value;
					UpdateSelectionStateSprite();
				}
			}
		}

		public string DisabledSpriteName
		{
			get
			{
				return m_DisabledSpriteName;
			}
			set
			{
				if (m_DisabledSpriteName != value)
				{
					m_DisabledSpriteName = value;
					UpdateSelectionStateSprite();
				}
			}
		}
		
		public int CurrentSelectionState
		{
			get
			{
				// A non-interactable toggle always reports Disabled, whatever its base selection
				// state is.
				return IsInteractable() ? (int)currentSelectionState : (int)UGUISelectionState.Disabled;
			}
		}
		
		protected AllalorEvent<int, bool> m_StateUpdated;
		/// <summary>
		/// Listeners receive the state as an int and whether the change should apply without
		/// fading.
		/// </summary>
		public event Action<int, bool> StateUpdated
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

		//////////////////////////////
		// METHOD
		
		protected override void OnEnable ()
		{
			base.OnEnable ();
			OnAtlasChanged ();

			
			// Tells listeners the current state after the atlas load has started, as a faded
			// change.
			m_StateUpdated.Invoke(CurrentSelectionState, false);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable ();
			m_StateUpdated.Invoke(CurrentSelectionState, false);
		}

		protected override void Start()
		{
			base.Start();
			
			// Only in the editor outside play mode, so edit-time previews pick up the state
			// instantly.
			if (Application.isEditor
				&& !Application.isPlaying)
			{
				m_StateUpdated.Invoke(CurrentSelectionState, true);
			}
		}
		
		private void OnAtlasChanged ()
		{
			if ( Atlas.IsNull())
			{
			    if (m_SpriteController.IsNotNull())
				    m_SpriteController.ReleaseAtlasTexture();
				
				return;
			}
			LoadAtlasTexture();
		}
		
		public void Refresh()
		{
			// Listeners are notified even when no texture is loaded yet.
			m_StateUpdated.Invoke(CurrentSelectionState, true);
			
			if (!Texture)
			{
				return;
			}
			
			UpdateSelectionStateSprite();
		}
		
		protected override void OnDestroy()
		{
			StopAllCoroutines();
			ReleaseControllers();
			base.OnDestroy();
		}
		
		protected virtual void ReleaseControllers()
		{
			if (Application.isPlaying &&
			    m_SpriteController.IsNotNull())
			{
				m_SpriteController.Release();
				m_SpriteController = null;
			}
		}	
		
		protected void UpdateSelectionStateSprite()
		{
			// The Unity bool conversion also treats a destroyed texture as missing.
			if ( AtlasData.IsNull() || !Texture )
			{
				return;	
			}
			
			var spriteState = new SpriteStateData
			{
				HighlightedSpriteData = AtlasData.FindSpriteData(m_HighlightSpriteName),
				PressedSpriteData     = AtlasData.FindSpriteData(m_PressedSpriteName),
				DisabledSpriteData	  = AtlasData.FindSpriteData(m_DisabledSpriteName)
			};

			GetSpriteController()
				.LoadSpriteState(spriteState, Texture, (AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio), false, false);
		}
		
		private SpriteDataController GetSpriteController()
		{
			if (m_SpriteController.IsNull())
			{
				// Refresh and RefreshSpriteState are handed over as the controller's callbacks.
				m_SpriteController = new SpriteDataController(Refresh, RefreshSpriteState, this);
			}

			return m_SpriteController;
		}
		
		protected void LoadAtlasTexture()
		{
			if (!GetSpriteController().LoadTexture(Atlas) )
			{
				m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
			}
		}

		private void RefreshSpriteState(SpriteState aSpriteState)
		{
			if (this.IsDestroyed()) return;
			// Assigns the built state to the Selectable for its sprite-swap transition.
			spriteState = aSpriteState;
		}
		
		public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData aEventData)
		{
			base.OnPointerUp(aEventData);
			// Deselects after each release, so the toggle drops out of the selected state once it
			// has been clicked.
			OnDeselect(aEventData);
		}

		protected override void DoStateTransition(SelectionState aState, bool aInstant)
		{
			base.DoStateTransition(aState, aInstant);
			// Listeners follow every transition with the same instant flag the base used.
			m_StateUpdated.Invoke(CurrentSelectionState, aInstant);
		}
	}
}
