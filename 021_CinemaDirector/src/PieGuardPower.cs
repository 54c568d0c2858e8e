/*
 * Summons a guard effect for one cast. Cast hands UnleashPower to the caster as the callback.
 * UnleashPower then picks a spawn point and plays the appear sound. It starts a guard effect and a
 * cast effect at the same point, colors the cast effect, and passes the power data to the guard
 * component on the guard effect. The spawn point is a random spot near the current combat zone's
 * center, or near the caster when there is no zone, moved into the arena and put at ground height.
 */
using BelmeZa;
using UnityEngine;

public class PieGuardPower : Power
{
	private const string APPEAR_SFX = "PieGuard_Appear_SFX";
	
	private PieGuardData m_PowerData;

	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as PieGuardData;
		mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// The guard's Init below receives this same data object, so the caster is stored on it
		// first.
		m_PowerData.m_Caster = mCaster;
		
		Vector3 position = GetSpawnPos();

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(APPEAR_SFX, mCaster.transform);
		
		// Both effects last the power duration plus the particle fade time, so particles can fade
		// after the power itself ends.
		PlayingFX guardPlayingFx = PlayPowerFX(m_PowerData.m_GuardFX, position, Vector3.zero, GetDuration()+m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
		PlayingFX castPlayingFx = PlayPowerFX(m_PowerData.m_CastFX, position, Vector3.zero, GetDuration()+m_PowerData.m_WaitingTimeFadeParticules, GetDuration());

		castPlayingFx.GetComponentInChildren<FXStartColor>().SetColor(m_PowerData.m_CastingColors);

		// The guard logic lives on the guard effect's own object, so it is found there and not on
		// this power.
		PieGuardGuard guard = guardPlayingFx.GetComponent<PieGuardGuard>();
		guard.Init(m_PowerData);
	}

	private Vector3 GetSpawnPos()
	{
		Vector3 position = Vector3.zero;

		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		if(combatZone!=null)
		{
			position = CombatEnemyUtil.GetRandomPositionAroundPosition(combatZone.m_Center.position, m_PowerData.m_SpawnAroundRadius, 0.0f, 0.7f);
		}
		else
		{
			position = CombatEnemyUtil.GetRandomPositionAroundPosition(mCaster.transform.position, m_PowerData.m_SpawnAroundRadius, 0.0f, 0.7f);
		}
		// The random point is moved into the arena, then flattened to y = 0.
		position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, position, 3.0f);
		position.y = 0.0f;
		
		return position;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
	}
}
