/*
 * A fire zone that follows a target transform. Init starts the fire loop sound, adds a
 * damage-over-time status to the zone with hits credited to the controlled knight, and records the
 * starting position. Each physics step moves the zone to the target plus an offset and spins the
 * mesh by how far it moved. OnDisable stops the sound and drops the target.
 */
using BelmeZa;
using UnityEngine;

public class RollingFireball : EffectZone
{
	public Transform		mFireballMesh;

	Transform 				mTarget;
	Vector3 				mLastFramePos;
	Vector3					m_OffsetBall;

	public void Init(RollingFireballData aData, Transform aTarget)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("RollingFireball_FireLoop_SFX", transform, 1f);

		mTarget = aTarget;

		DamageOverTimeData dotData = new DamageOverTimeData();
		dotData.HitFrequency = aData.DamageFrequency;
		dotData.m_StatusClass = typeof(DamageOverTimeEffect);

		HitData aoeData = new HitData(aData.m_ExplosionFlatBaseDamage, MonoSingleton<CombatManager>.Instance.GetControlledKnight(),
            aData.GenericData.m_PowerElement)
		{
			AttackPowerPercent = aData.ExplosionAttackPowerPercent,
			PowerColor = aData.GenericData.PowerColor,
            HitSoundName = "RollingFireball_HitEnemy_SFX"
        };
		dotData.m_HitData = aoeData;
		dotData.m_PowerColor = aData.GenericData.PowerColor;

		AddStatus(dotData);
		
		mLastFramePos = transform.position;
		m_OffsetBall = aData.m_OffsetBall;
	}

	private void FixedUpdate()
	{
		transform.position = mTarget.position + m_OffsetBall;
		Vector3 currentFrame = transform.position;

		Vector3 deltaFrame = currentFrame - mLastFramePos;

		mLastFramePos = currentFrame;
		// Moving 0.1 along z turns the mesh 2.5 degrees about world x, and x motion turns it about
		// world z, so the ball seems to roll along its path.
		mFireballMesh.Rotate(new Vector3(deltaFrame.z * 25, 0, -deltaFrame.x * 25), Space.World);
	}

	public override void OnDisable()
	{
		MonoSingleton<AudioManager>.Instance.StopSound("RollingFireball_FireLoop_SFX");
		mTarget = null;

		base.OnDisable();
	}
}
