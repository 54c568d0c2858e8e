using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System.Collections;

public class ZapZapPower : Power
{
	ZapZapData mTypedPowerData ;
	PlayingFX m_traps ;

	public override void Cast()
	{
		mTypedPowerData = this.mPowerData.SpecificData as ZapZapData ;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower ) ;
	}

	public override void UnleashPower()
	{
		base.UnleashPower() ;

		// The trap set appears at the caster's position and lives for the duration plus fade time.
		MonoSingleton<AudioManager>.Instance.PlaySound("Appear_SFX", 1.0f) ;
		m_traps = PlayPowerFX(mTypedPowerData.m_ZapZap, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration()) ;
		m_traps.GetComponent<ZapZapTraps>().Init(mTypedPowerData) ;
	}

	/// <summary>
	/// Sinks the traps 0.1 units per frame until y drops below -8 or the target is reached, then returns them to the pool.
	/// </summary>
	IEnumerator SpawnOut()
	{
		// The target is 10 units below; the loop ends at the -8 check or when MoveTowards reaches the target.
		Vector3 target = new Vector3(m_traps.transform.position.x, m_traps.transform.position.y - 10.0f, m_traps.transform.position.z) ;
		while(m_traps.transform.position.y > -8.0f && m_traps.transform.position != target)
		{
			m_traps.transform.position = Vector3.MoveTowards(m_traps.transform.position, target, 0.1f) ;
			yield return null ;
		}
		m_traps.AddToPool();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if(a_IsPowerCanceled)
		{
			// A canceled power skips the sink animation.
			StopAllCoroutines() ;
		}
		else
		{
			// Runs on the CoroutineManager so the sinking goes on even if this power's object is
			// disabled.
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(SpawnOut());
		}
	}
}
