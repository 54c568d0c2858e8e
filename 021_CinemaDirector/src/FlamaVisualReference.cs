/*
 * Provides scene transforms, extending EnemyVisualReference, that mark where Flama's projectiles,
 * shield, portal, charge and flying fire effects are placed.
 */
using UnityEngine;

public class FlamaVisualReference : EnemyVisualReference
{
	public Transform m_FlamaRef;
	
	public Transform m_ProjectileLauchPosition;
	
	public Transform m_ShieldPosition;
	
	public Transform m_FireTrapPortalLauchPosition;
	
	public Transform m_LaserBeamChargeLauchPosition;
	
	public Transform m_FlyingFireHeadPosition;
	
	public Transform m_FlyingFireTrailPosition;
}
