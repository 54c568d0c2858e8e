/*
 * Exposes the eye transform that StormEye uses as the origin for its charge, muzzle and fireball
 * effects.
 */
using BelmeZa;
using UnityEngine;

public class StormEyeVisualReference : EnemyVisualReference
{
	public Transform m_EyeTransform;
}
