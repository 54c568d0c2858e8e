/*
 * Runs the piranha bite. UnleashPower spawns a water puddle effect, places it m_SpawningDistance
 * ahead of the caster inside the arena, and sets it at ground height from a downward raycast. It
 * then hands the puddle its position, the caster's position and the caster. From there the puddle
 * drives the piranhas.
 */
using BelmeZa;
using UnityEngine;

public class PiranhaBitePower : Power
{
	private PiranhaBiteData mTypedPowerData;
	private PlayingFX m_WaterPuddle;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as PiranhaBiteData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		// The spawn position is replaced when WaterPuddle.Spawn runs below.
		m_WaterPuddle = PlayPowerFX(EFX.WATER_PUDDLE, new Vector3(0f, 0.1f, 0f), Vector3.zero, GetDuration()+mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

		CombatEnemyUtil.GetClosestTargetDirection(mCaster);

		// The caster's spot becomes the puddle's root, while the computed point is where its
		// moving part goes.
		Vector3 targetPos = mCaster.transform.position;
		Vector3 position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_WaterPuddle.GetComponent<Collider>(), mCaster.transform.position + (mCaster.transform.forward * mTypedPowerData.m_SpawningDistance));

		Ray checkRay = new Ray(position + Vector3.up, -Vector3.up);
		RaycastHit hit;
		// Looks down from one unit above, over m_RaycastDistance, on the ground layer; a miss
		// leaves hit.point at zero height.
		Physics.Raycast(checkRay, out hit, mTypedPowerData.m_RaycastDistance, (int)LayerMaskConstants.GROUND);
		// Both points share the ground height plus 0.1; with ground at 0, both end up at 0.1.
		position.y = hit.point.y + 0.1f;
		targetPos.y = hit.point.y + 0.1f;
		m_WaterPuddle.GetComponent<WaterPuddle>().Spawn(position, targetPos, mCaster);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Only this power's coroutines stop here; the puddle follows the power's end through its
		// own handler.
		StopAllCoroutines();
	}

}
