/*
 * After a loop sound and the casting FX, waits 0.2 s plus m_DelayToSendFly, then launches up to
 * FLIES_NUMBER fireflies. They go out one every MOVE_DURATION seconds, each aimed at the enemy
 * closest to the caster at launch. Each fly's FireflyObject moves it and deals the hit.
 * m_LittleFlies keeps every fly and impact FX so that FirefliesFrocePowerDone can pool them, wait
 * out the particle fade and force the power done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FirefliesPower : Power 
{
	private const int FLIES_NUMBER = 5;
	private const float MOVE_DURATION = 1.0f;
	
	private FirefliesData mTypedPowerData;
	private PlayingFX m_BeamJump_CastingFX;
	private PlayingFX m_GenericCasting_FX;
	private PlayingFX m_AuraFX;
	private AudioObject m_Loop;

	private List<LittleFireFly> m_LittleFlies;

	public override void Cast ()
	{
		mTypedPowerData = mPowerData.SpecificData as FirefliesData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
		m_LittleFlies = new List<LittleFireFly>();
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		// The loop runs for the activation manager's remaining time.
		m_Loop = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_Fireflies_Loop", 1, MonoSingleton<PowerActivationManager>.Instance.RemainingTime);
		if(m_Loop != null)
		{
			m_Loop.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_Loop = null; } );
		}


		m_BeamJump_CastingFX = PlayPowerFX(mTypedPowerData.m_BeamJump_Casting,
		                       mCaster.transform.position, Vector3.zero, 0, -1, false);

		m_BeamJump_CastingFX.transform.SetParent(mCaster.transform);
	
		m_GenericCasting_FX = PlayPowerFX(mTypedPowerData.m_GenericCasting_FX,
		                                           mCaster.transform.position, Vector3.zero, 0, -1, false);

		m_GenericCasting_FX.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_GenericCasting_Color);

		m_GenericCasting_FX.SetParent(mCaster.transform);
		
		StartCoroutine(SpawnBigFireFly());
	}
	
	IEnumerator SpawnBigFireFly()
	{
		yield return new WaitForSeconds(0.2f) ;

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("FirefliesPower_Fire", mCaster.transform);

		m_AuraFX = PlayPowerFX(mTypedPowerData.m_Fireflies_AuraFX,
		                       mCaster.transform.position, Vector3.zero, 0, -1, false);

		m_AuraFX.SetParent(mCaster.transform);
		
		yield return new WaitForSeconds(mTypedPowerData.m_DelayToSendFly);
		
		StartCoroutine(SpawnLittleFirefly());
	}
	
	IEnumerator SpawnLittleFirefly()
	{
		for(int i = 0; i < FLIES_NUMBER ; i++)
		{
			CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true) ;

			if (enemy != null)
			{
				PlayingFX firefly;

				// An enemy left of the caster (smaller x) gets the R variant; otherwise the L
				// variant is used.
				if(enemy.transform.position.x < mCaster.transform.position.x)
				{
					firefly = PlayPowerFX(mTypedPowerData.m_Fireflies_Firefly_RFX, 
					                       mCaster.transform.position, Vector3.zero, 0, -1, false);
				}
				else
				{
					firefly = PlayPowerFX(mTypedPowerData.m_Fireflies_Firefly_LFX, 
					                       mCaster.transform.position, Vector3.zero, 0, -1, false);
				}
				// Fly number i uses m_AttackPercentDamages[i]; with the default table the third
				// fly deals 3.
				m_LittleFlies.Add(new LittleFireFly(firefly, null, mTypedPowerData.m_AttackPercentDamages[i]));
				firefly.GetComponent<FireflyObject>().Init(mTypedPowerData, mCaster, enemy, m_LittleFlies[i]);
				
				yield return new WaitForSeconds(MOVE_DURATION);
			}
			else
			{
				// With no enemy found, the power is forced done on CoroutineManager rather than on
				// this component; the loop still runs its remaining passes.
				MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FirefliesFrocePowerDone());
			}
		}

		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FirefliesFrocePowerDone());
	}

	private IEnumerator ApplyDamage(LittleFireFly aFirefly, CharacterController aCharacter)
	{
		yield return new WaitForSeconds(0.2f) ;

		HitData hitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
		hitData.AttackPowerPercent = aFirefly.m_Damage;
		hitData.PowerColor = mPowerData.PowerColor;
		
		aCharacter.ReceiveHit(hitData);
	}
	
	/// <summary>
	/// Pools every fly and any impact FX and empties the list. Then it waits
	/// m_WaitingTimeFadeParticules when data is set, before asking PowerActivationManager to end
	/// the power.
	/// </summary>
	IEnumerator FirefliesFrocePowerDone()
	{
		if(m_LittleFlies != null)
		{
			for (int i = 0; i < m_LittleFlies.Count; i++)
			{
				if(m_LittleFlies[i] != null)
				{
					m_LittleFlies[i].m_LitteFly.AddToPool();

					if (m_LittleFlies[i].m_Impact != null)
					{
						m_LittleFlies[i].m_Impact.AddToPool();
					}
				}
			}
			m_LittleFlies.Clear();
		}

		if(mTypedPowerData)
		{
			yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);
		}

		if (mPowerData)
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}

	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		MonoSingleton<CoroutineManager>.Instance.StopCoroutine(FirefliesFrocePowerDone());
		if(m_Loop != null)
		{
			m_Loop.Stop();
			m_Loop = null;
		}
	}

	/// <summary>
	/// Record for each fly, shared with FireflyObject: the fly FX, the impact FX filled in on
	/// arrival and the fly's attack power percent.
	/// </summary>
	public class LittleFireFly
	{
		public PlayingFX m_LitteFly;
		public PlayingFX m_Impact;
		public float m_Damage;

		public LittleFireFly(PlayingFX aLittleFly, PlayingFX aImpact, float aDamage)
		{
			m_LitteFly = aLittleFly;
			m_Impact = aImpact;
			m_Damage = aDamage;
		}
	}
}
