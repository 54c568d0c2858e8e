/*
 * Spawns a shadow marker on the closest enemy, or a set distance in front of the caster if there
 * is none. After 1.5 seconds it drops a big dynamite from Y_OFFSET above that spot. The target is
 * looked up again after the wait, so the drop follows an enemy that moved.
 */
using UnityEngine;
using System.Collections;

public class DynamightyPower : Power
{
	private const float Y_OFFSET = 10.0f;

	DynamightyData m_TypedPowerData;

	public override void Cast()
	{
		// Cached before CastPower, because UnleashPower and the coroutine read it later.
		m_TypedPowerData = mPowerData.SpecificData as DynamightyData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound("Dynamighty_Fuse", mCaster.transform.position, 0f, 500f);
		StartCoroutine(SpawnDynamite());
	}
	
	private IEnumerator SpawnDynamite()
	{
		Vector3 spawnPos = GetSpawnPosition();
		// Cancels the offset added by GetSpawnPosition, so the shadow sits at the target's own
		// height.
		spawnPos.y -= Y_OFFSET;
		PlayPowerFX(m_TypedPowerData.m_Shadow, spawnPos, Vector3.zero, 2f, -1f);
		yield return new WaitForSeconds(1.5f);

		PlayingFX dynamite = PlayPowerFX(m_TypedPowerData.m_BigDynamite, GetSpawnPosition(), new Vector3(45.0f, 45.0f, 45.0f), 0);
		// Hands over the caster so the dynamite's explosion damage is credited to it.
		dynamite.GetComponent<DynamightyDynamite>().Init(mCaster);
	}

	private Vector3 GetFrontalSpawnPosition()
	{
		Vector3 dir = mCaster.transform.forward;
		Vector3 spawnPos = dir * m_TypedPowerData.m_DistanceSpawnPosition + mCaster.transform.position;
		return spawnPos;
	}

	private Vector3 GetSpawnPosition()
	{
		Vector3 spawnPos = GetFrontalSpawnPosition();
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
		if (closestEnemy != null)
		{
			spawnPos = closestEnemy.transform.position;
		}
		spawnPos.y+=Y_OFFSET;
		return spawnPos;
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
	}
}
