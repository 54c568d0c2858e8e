/*
 * Casts Rock Ripper. Cast takes the typed data and hands UnleashPower to the caster as the cast
 * callback. UnleashPower starts the buzz loop, attaches the gear spawn FX to the caster, and
 * starts SpawnBlades, which turns the caster toward the nearest enemy and fires three blades in a
 * fan. The gear and every blade begin fading after m_FadeOutDelay. ManagePowerDone stops the loop
 * sound and all coroutines of this power.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RockRipperPower : Power
{
	private const int 					BLADE_MAX			= 3;	
	private RockRipperData				mTypedPowerData		= null;
	PlayingFX							m_Spawn;
	List<PlayingFX>						m_Blades;
	CharacterController 				m_NearestEnemy;

	public RockRipperPower()
	{
		
	}

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as RockRipperData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		MonoSingleton<AudioManager>.Instance.PlaySound("RockRipper_BuzzsawLoop_SFX");
		m_Spawn = PlayPowerFX(mTypedPowerData.m_RockRipper_SpawnFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_Spawn.SetParent(mCaster.transform);
		// After reparenting, zeroing the local position and rotation pins the gear to the caster's
		// origin and facing.
		m_Spawn.transform.localPosition = Vector3.zero;
		m_Spawn.transform.localRotation = Quaternion.identity;
		StartCoroutine(SpawnBlades());
		StartCoroutine(m_Spawn.GetComponent<RockRipperSpawn>().OnFadeOut(mTypedPowerData.m_FadeOutDelay));
	}

	private IEnumerator SpawnBlades()
	{
		m_NearestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
		if(m_NearestEnemy != null)
		{
			mCaster.transform.LookAt(m_NearestEnemy.transform);
		}
		yield return null;
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("RockRipper_Appear_SFX", mCaster.transform, 1f);
		
		// Dropping y makes the blades aim horizontally even when the caster looked up or down at
		// an enemy.
		Vector3		forwardWithoutY	= mCaster.transform.forward;
		forwardWithoutY.y			= 0.0f;
		
		m_Blades = new List<PlayingFX>();
		
		for(int i = 0; i < BLADE_MAX; ++i)
		{
			m_Blades.Add(PlayPowerFX(mTypedPowerData.m_BaldeFX, mCaster.transform.position, Vector3.zero, GetDuration()));
			// Each blade looks at a point 10 units ahead along the flattened forward, so all three
			// start out pointing straight ahead.
			m_Blades[i].transform.LookAt(mCaster.transform.position + (forwardWithoutY * 10.0f));
			m_Blades[i].GetComponentInChildren<RockRipper>().Init(mTypedPowerData, mCaster);
			
			StartCoroutine(m_Blades[i].GetComponentInChildren<RockRipper>().OnFadeOut(mTypedPowerData.m_FadeOutDelay));
		}
		
		// Only the outer blades are rotated around the caster's up axis. With the default 15
		// degrees, the fan points at -15, 0 and +15 degrees, and blade 1 keeps the centre.
		m_Blades[0].transform.RotateAround(mCaster.transform.position, mCaster.transform.up, -mTypedPowerData.m_AngleBetweenBlades);
		m_Blades[2].transform.RotateAround(mCaster.transform.position, mCaster.transform.up, mTypedPowerData.m_AngleBetweenBlades);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		MonoSingleton<AudioManager>.Instance.StopSound("RockRipper_BuzzsawLoop_SFX", 2f);
		base.StopAllCoroutines();
	}

}
