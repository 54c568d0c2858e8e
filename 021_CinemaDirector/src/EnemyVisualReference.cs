/*
 * Character visual references with an added transform for burn effects.
 */
using UnityEngine;
using BelmeZa;

public class EnemyVisualReference : CharacterVisualReference
{
	public Transform BurnFXParent;

	protected override void OnDestroy()
	{
		BurnFXParent = null;
		
		base.OnDestroy();
	}
}
