/*
 * Scene anchors for FirebreatherBloblin: the fireball spawn point, three breath objects that each
 * need a FireBreathAttack, and the glow anchor.
 */
using UnityEngine;

public class FirebreatherBloblinVisualReference : EnemyVisualReference
{
	public Transform m_FireBallMouth;
	public GameObject m_FireBreathMouth1;
	public GameObject m_FireBreathMouth2;
	public GameObject m_FireBreathMouth3;
	public Transform m_GlowPos;
	public GameObject m_WalkTrail;
}
