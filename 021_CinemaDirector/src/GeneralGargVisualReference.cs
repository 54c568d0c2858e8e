/*
 * Scene references for the boss visuals: dive and melee hit samplers, effect objects, and parents
 * for attached effects.
 */
using UnityEngine;

public class GeneralGargVisualReference : ForbiddenEnemyVisualReference
{
	public CollisionSampler m_DiveHitDetection;

	public CollisionSampler m_MeleeHitDetection;

	public GameObject m_LightningBladeFX;

	public Transform m_ManoamanoAuraParent;

	public GameObject[] m_GeneralAura;

	public Transform m_DiveTrailParent;
}
