/*
 * Drives a power that spawns two effects at the caster, swings a fist effect on a circle around
 * the caster each frame, and plays a looping sound attached to the caster. Cast stores the typed
 * data and hands UnleashPower to the caster as a callback. UnleashPower calls SpawnFist, which
 * creates both effects, hands the fist component its data and seeds the orbit angle, and then
 * starts the sound. Update reads that state every frame to move and turn the fist and to hold the
 * spawn effect at a fixed offset from the caster. ManagePowerDone relays the end to the fist
 * component and stops the sound.
 */
using UnityEngine;

public class CyclonicStrikePower : Power
{
	private PlayingFX m_SpawnFistFX;
	private PlayingFX m_FistFX;
	private CyclonicStrikeFist m_CyclonicStrikeFist;
	private Vector3 m_DesiredPos;
	private CyclonicStrikeData mTypedPowerData;
	private AudioObject m_LoopingSFX;
	private float m_angle;

	public CyclonicStrikePower()
		: base()
	{ }

	public override void Cast()
	{
		// Stored before the callback runs, since SpawnFist and Update both read it.
		mTypedPowerData = mPowerData.SpecificData as CyclonicStrikeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		SpawnFist();

		m_LoopingSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("CyclonicStrike_FistLoop_SFX", mCaster.transform);
		if(m_LoopingSFX != null)
		{
			// Clears the field once the sound finishes, so ManagePowerDone does not stop a
			// finished sound.
			m_LoopingSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopingSFX = null; });
		}
	}

	private void Update()
	{
		// Nothing moves until SpawnFist has set the fist effect.
		if (m_FistFX)
		{
			Vector3 vCasterAugmentedPos = new Vector3(mCaster.transform.position.x, mCaster.transform.position.y + mTypedPowerData.m_FistHeight, mCaster.transform.position.z);

			// Mathf.Cos and Mathf.Sin take radians, so m_FistSpeed is in radians per second; at a
			// speed of 6.28 the fist makes about one turn each second.
			m_angle -= mTypedPowerData.m_FistSpeed * Time.deltaTime;
			// Example: with radius 2 and angle 0 the fist sits 2 units along +x from the caster,
			// at the caster's height plus m_FistHeight.
			m_DesiredPos.x = vCasterAugmentedPos.x + mTypedPowerData.m_RotationRadius * Mathf.Cos(m_angle);
			m_DesiredPos.y = vCasterAugmentedPos.y;
			m_DesiredPos.z = vCasterAugmentedPos.z + mTypedPowerData.m_RotationRadius * Mathf.Sin(m_angle);

			Vector3 targetDir = mCaster.transform.position - m_FistFX.transform.position;
			Quaternion lookAtRotation = Quaternion.LookRotation(targetDir);
			lookAtRotation *= Quaternion.Euler(0f, mTypedPowerData.m_RotationOffset, 0f);
			// Slerp moves only the fraction m_FistRotationSpeed * deltaTime toward the target
			// facing, so the fist lags; a fraction of 1 or more snaps to it.
			m_FistFX.transform.rotation = Quaternion.Slerp(m_FistFX.transform.rotation, lookAtRotation, mTypedPowerData.m_FistRotationSpeed * Time.deltaTime);

			// Set after the rotation, so the look direction uses last frame's fist position.
			m_FistFX.transform.position = m_DesiredPos;
		}

		if (m_SpawnFistFX)
		{
			// The offset is along world forward, not the caster's facing: half of m_SpawnDistance,
			// so 4 gives 2 units.
			m_SpawnFistFX.transform.position = mCaster.transform.position + Vector3.forward * mTypedPowerData.m_SpawnDistance/2;
		}
	}

	private void SpawnFist()
	{
		Vector3 vFistAngle = new Vector3(0f, 0f, 270f);
		Vector3 vSpawnFxPosition = mCaster.transform.position;
		Vector3 vFistPosition = mCaster.transform.position;
		vFistPosition.y += 1;

		//Play FXs
		m_SpawnFistFX = PlayPowerFX(mTypedPowerData.m_SpawnFX, vSpawnFxPosition, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), true);
		// Timing values: with duration 5 and fade 1, the spawn effect gets 6 and 5 and the fist
		// gets 5 and 4.
		m_SpawnFistFX.transform.eulerAngles = vFistAngle;
		m_SpawnFistFX.transform.position = mCaster.transform.position + Vector3.forward * mTypedPowerData.m_SpawnDistance/2;

		m_FistFX = PlayPowerFX(mTypedPowerData.m_FistFX, vFistPosition, Vector3.zero, GetDuration(), GetDuration() - mTypedPowerData.m_WaitingTimeFadeParticules, false);
		m_FistFX.transform.eulerAngles = vFistAngle;
		// The fist component is assumed present on the fist effect; ManagePowerDone later relays
		// the end to it.
		m_CyclonicStrikeFist = m_FistFX.GetComponent<CyclonicStrikeFist>();
		m_CyclonicStrikeFist.Init(mCaster, mTypedPowerData);

		m_angle = mCaster.transform.eulerAngles.y;
	}

	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		StopAllCoroutines();

		if(m_CyclonicStrikeFist != null)
			m_CyclonicStrikeFist.ManagePowerDoneFist(aIsPowerCanceled);

		if(m_LoopingSFX != null)
			m_LoopingSFX.Stop(aIsPowerCanceled ? 0f : 1f);
	}
}
