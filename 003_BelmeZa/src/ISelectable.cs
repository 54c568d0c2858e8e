using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
	/// <summary>
	/// A control whose selection state others can follow (see AbstractColorLink).
	/// </summary>
	public interface ISelectable
	{
		/// <summary>
		/// Raised with the state (a UGUISelectionState as int) and whether the change is instant.
		/// </summary>
		event Action<int, bool> StateUpdated;
		ColorBlock colors { get; }
		GameObject gameObject { get; }
	}

	public interface ISpriteSelectableOverride
	{
		bool interactable { get; }
		void ClearStateUpdate();
	}

	public interface ISpriteSwapOverride
	{
		SpriteState spriteState { get; set; }
		AnimationTriggers animationTriggers { get; set; }
	}

	/// <summary>
	/// Selectable.Transition with a combined tint-and-swap mode; shared values match the engine's.
	/// </summary>
	public enum UGUITransitionState
	{
		None,
		ColorTint,
		SpriteSwap,
		Animation,
		ColorSpriteSwap
	}

	/// <summary>
	/// Selectable.SelectionState values as ints.
	/// </summary>
	public enum UGUISelectionState
	{
		Normal,
		Highlighted,
		Pressed,
		Disabled
	}
}
