/*
 * Holds the whirlwind sphere collider and weapon bone for this visual.
 */
using UnityEngine;

public class GeneralMagmarVisualReference : EnemyVisualReference
{
	public SphereCollider m_WhirlwindCol;
	public Transform m_WeaponBone;
}
