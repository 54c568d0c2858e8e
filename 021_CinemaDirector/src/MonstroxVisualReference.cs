/*
 * Scene transforms that Monstrox code reads positions from. The fog clone uses m_TornadoHandle as
 * its tornado spawn point.
 */
using UnityEngine;

public class MonstroxVisualReference : ForbiddenEnemyVisualReference {
	public Transform m_ProjectileHandle;
	
	public Transform m_TornadoHandle;
	
	public Transform m_MonstroxCenter;

	public Transform m_MonstroxOverhead;
}
