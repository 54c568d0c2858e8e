/*
 * Ties a zone to its ground colliders and its additive scene asset.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

[System.Serializable]
public class StreamingZoneConfig
{
	public List<Collider> 	m_ZoneCollider;
	public EZone 			m_Zone;
	public RData 			m_Scene;
}
