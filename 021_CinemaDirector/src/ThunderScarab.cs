/*
 * Lava beetle variant whose KO runs a coroutine on the shared CoroutineManager. After the rock
 * death time it returns to the pool; two seconds later it re-initialises the lava trail, enables
 * the death FX collider and ends all statuses.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class ThunderScarab : LavaBeetle
{
	protected override void OnEnterKO()
	{
		base.OnEnterKO();
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ActivateCollider());
	}

	private IEnumerator ActivateCollider()
	{
		yield return new WaitForSeconds(GetEnemyData().m_RockDeathAnimationTime);

		ReturnToPool(true);

		yield return new WaitForSeconds(2f);

		mLavaTrail.Init(mData, Damage, "CombatSpecific", this);

		mDeathFXGO.GetComponent<Collider>().enabled = true;

		EndAllStatusEffect();
	}
}
