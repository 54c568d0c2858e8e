/*
 * Serialized tuning values for the bolt's launch velocity, slow, push-back force and wall damage
 * rate.
 */
using System;
using UnityEngine;

[Serializable]
public class WallOfFearData
{
	public Vector3 m_BoltSpeed;

	public ChangeMoveSpeedEffectData m_ChangeMoveSpeedEffectData;

	public float m_PushBackForceMultiplier = 50f;

	public float m_WallHitFrequency = 0.5f;
}
