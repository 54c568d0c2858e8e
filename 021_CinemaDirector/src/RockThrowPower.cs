/*
 * Casts Rock Throw. UnleashPower spawns a boulder m_FallingHeight above a target point,
 * initializes its FallingRock, and subscribes to the caster's hits. When a hit leaves an enemy
 * dead and the rock's stun list becomes empty, the power is forced done. ManagePowerDone removes
 * that subscription.
 */
using BelmeZa;
using UnityEngine;

public class RockThrowPower : Power
{
	RockThrowData 				mTypedPowerData;
	PlayingFX 					m_FallingRock;

	public RockThrowPower()
	{
		
	}

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as RockThrowData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_FallingRock = PlayPowerFX(mTypedPowerData.m_Boulder, GetFallingPosition(), Vector3.forward, 0f, -1f);
		m_FallingRock.GetComponent<FallingRock>().Init(m_FallingRock, mTypedPowerData, mCaster);

		mCaster.OnHitEnemy += OnHitEnemy;

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_FallingSFX, m_FallingRock.transform, 1f);
	}

	private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
	{
		EnemyController enemy = aEnemy.GetComponent<EnemyController>();

		// Only dead enemies reach UpdateStunedList. It returns -1 for an enemy the rock never
		// stunned, so only the death of the last stunned enemy ends the power.
		if(enemy.IsDead() && m_FallingRock.GetComponent<FallingRock>().UpdateStunedList(enemy) == 0)
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}
	}
		
	private Vector3 GetFallingPosition()
	{
		Vector3 		fallingPosition;
		// This is the fallback spot around the caster, computed with m_Diameter + 2, which is 6
		// with the default diameter of 4.
		Vector3			wantedPosition = CombatEnemyUtil.GetRandomPositionAround(
			mCaster.transform, mTypedPowerData.m_Diameter + 2f, aYOffset:0.7f);
		
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemyInRange(mCaster.transform.position, mTypedPowerData.m_Diameter, null);
	
		if(closestEnemy != null)
		{
			fallingPosition = closestEnemy.transform.position;
		}
		else
		{
			fallingPosition = wantedPosition;
		}

		// With an enemy at y 0 and the default height of 5, the boulder spawns at y 5 directly
		// above it.
		return new Vector3(fallingPosition.x, fallingPosition.y + mTypedPowerData.m_FallingHeight, fallingPosition.z);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if(mCaster != null)
		{
			mCaster.OnHitEnemy -= OnHitEnemy;
		}
	}
}
