/*
 * Serializable group of tuning values for a beetle bomb attack, edited in the Unity inspector of
 * whatever object holds it. The Header attributes only split the fields into labelled sections in
 * the inspector and change neither their values nor their serialization.
 */
using UnityEngine;

[System.Serializable]
public class BeetleBombAttackData {
	[Header("Attack Lavaria")]
	public int m_BeetleQuantity = 3;
	public int m_BeetleAttackLeap = 3;
	public float m_WaitingTimeForFirstBeetleCreation = 0.5f;
	public float m_BeetlesCreationSpeed = 2f;
	public float m_BeetleAttackStunDuration = 3f;
	public float m_BeetleBombAttackRange = 8f;
	public float m_BeetleBallHeight = 20f;

	[Header("Attack Beetle")]
	public float m_BeetleBombWaitGoAttackTimer = .5f;
	public float m_BeetleFallSpeed = 15f;
	public float m_BeetleBombExplosionTimer = 2f;
	public float m_BeetleBlinkTimer = 1f;
	public float m_BeetleBombTargetScaleSpeed = 0.5f;
	public float m_BeetleScale = 0.5f;
	public float m_BeetleMoveSpeed = 8f;
	
	/// <summary>
	/// The literal text m_Pound is shown as this section's label. The fields after it up to the end
	/// belong to that section.
	/// </summary>
	[Header("m_Pound")]
	public float m_UpHeight = 15f;
	public float m_UpSpeed = 50f;
	public float m_DownSpeed = 80f;
	public float m_SpeedInAir = 5f;
	public float m_TrackingTime = 5f;
	public float m_LavariaTargetScaleSpeed = 0.25f;

	public float m_PoundDuration = 2f;
	public float m_CameraShakeDuration = 2f;
	public float m_CameraShakeIntensity = 60f;
	public float m_CameraShakeDamping = 0.75f;
}
