/*
 * Makes a component's color follow the selection state of an ISelectable found on m_Link. Awake
 * finds that component, applies the normal color at once and subscribes to its StateUpdated event.
 * Each state reported by the event picks one color from either the link's ColorBlock or the local
 * m_Colors and then calls ColorUpdated. TextColorLink applies the result to a Text by cross-fading
 * it.
 */
using BelmeZa.Extension.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
	public abstract class AbstractColorLink<T> : UnityBehaviour
	{
		//////////////////////////////
		// LOG
		private static readonly Logging.TaggedLogger m_Logger = Logging.TaggedLogger.Get (typeof(AbstractColorLink<T>).ToString ());
	
		//////////////////////////////
		// TYPE
		[SerializeField]
		protected ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		/// <summary>
		/// The color picked for the latest state, before the multiplier is applied.
		/// </summary>
		protected Color m_CurrentColor;
		protected T Target { get; set; }
		protected ISelectable Link { get; set; }

		//////////////////////////////
		// MEMBER

		public GameObject m_Link;
		/// <summary>
		/// When true, state colors come from the linked selectable; otherwise from m_Colors.
		/// </summary>
		public bool m_UseLinkColors;

		//////////////////////////////
		// METHOD
		protected void Awake()
		{
  			if (m_Link == null)
  			{
  				m_Logger.LogError(typeof(AbstractColorLink<T>) + " :: Link needs a ISelectable component", gameObject);
  				enabled = false;
				return;
  			}
  			
  			// Looks the component up by interface type, since ISelectable cannot be used as a
  			// generic component type.
  			Link = m_Link.GetComponent(typeof (ISelectable)) as ISelectable;
  			if (Link == null)
  			{
  				m_Logger.LogError(typeof(AbstractColorLink<T>) + " :: Link needs a ISelectable component", gameObject);
  				enabled = false;
				return;
  			}

  			// Applies the normal color instantly before subscribing, so the first event starts
  			// from a known color.
  			m_CurrentColor = CurrenColorBlock.normalColor;
  			ColorUpdated(true);
  			
  			Link.StateUpdated += LinkOnStateUpdated;
		}

		private void LinkOnStateUpdated(int aState, bool aInstant)
		{
			// A state not listed keeps the previous color, but ColorUpdated still runs.
			switch ((UGUISelectionState) aState)
			{
				case UGUISelectionState.Normal:
					Normal( CurrenColorBlock.normalColor, aInstant);
					break;
				case UGUISelectionState.Highlighted:
					Highlighted( CurrenColorBlock.highlightedColor, aInstant);
					break;
				case UGUISelectionState.Pressed:
					Pressed( CurrenColorBlock.pressedColor, aInstant);
					break;
				case UGUISelectionState.Disabled:
					Disabled( CurrenColorBlock.disabledColor, aInstant);
					break;
			}
			ColorUpdated(aInstant);
		}
		
		protected virtual void Normal(Color aColor, bool aInstant)
		{
			m_CurrentColor = aColor;
		}

		protected virtual void Highlighted(Color aColor, bool aInstant)
		{
			m_CurrentColor = aColor;
		}

		protected virtual void Pressed(Color aColor, bool aInstant)
		{
			m_CurrentColor = aColor;
		}

		protected virtual void Disabled(Color aColor, bool aInstant)
		{
			m_CurrentColor = aColor;
		}

		/// <summary>
		/// Hook for subclasses to push m_CurrentColor to their target.
		/// </summary>
		protected virtual void ColorUpdated(bool aInstant)
		{
		}

		protected ColorBlock CurrenColorBlock
		{
			get
			{
				return m_UseLinkColors
					? Link.colors
					: m_Colors;
			}
		}
	}

	public class TextColorLink : AbstractColorLink<Text>
	{
		//////////////////////////////
		// LOG
		private static readonly Logging.TaggedLogger m_Logger = Logging.TaggedLogger.Get (typeof(TextColorLink).ToString ());
	
		protected void Awake()
		{
  			// Target must be set before base.Awake, because base.Awake already calls ColorUpdated,
  			// which tweens Target.
  			Target = GetComponent<Text>();
			if (Target == null)
			{
				m_Logger.LogError(typeof(TextColorLink) + " :: A Text component is required", gameObject);
				enabled = false;
  				return;
			}

			base.Awake();
		}

		protected override void ColorUpdated(bool aInstant)
		{
			base.ColorUpdated(aInstant);
			// Multiplier and fade duration always come from m_Colors, even when the link's colors
			// are used; e.g. a multiplier of 2 doubles every channel.
			StartColorTween(m_CurrentColor * m_Colors.colorMultiplier, aInstant, m_Colors.fadeDuration);
		}
		
		protected void StartColorTween(Color aTargetColor, bool aInstant, float aFadeDuration)
		{
			// An inactive Text is skipped and only changes color on a later state update.
			if (Target.IsActive())
			{			
				// An instant change uses a duration of 0; the fade ignores time scale and also
				// blends alpha.
				Target.CrossFadeColor(aTargetColor, aInstant ? 0f : aFadeDuration, true, true);
			}		
		}
	}
}
