/*
 * Drops a burning pepper above every targetable enemy and ends the power once all of them have
 * died. UnleashPower builds one burn data object, plays the casting FX and calls
 * SpawnBoltsOnAllEnemies, which counts the enemies and hooks their deaths. EnemyDied counts down
 * and forces the power done at zero. ManagePowerDone unhooks the listed enemies and ends their
 * burns.
 */
using System.Collections.Generic;

using BelmeZa;

using UnityEngine;

public class PaprikaBoltPower : Power
{
    const float HEIGHT_OFFSET = 10f;
    const string m_FallSFX = "PaprikaBoltFall_SFX";
    const string m_BurnSFX = "PaprikaBoltBurn_SFX";

	int m_NumOfBurningEnemies = 0;

	List<CharacterController> mEnemies;

	PaprikaBoltData mData;
	BurnStatusData mDoTData;

	public override void Cast()
	{
		mData = mPowerData.SpecificData as PaprikaBoltData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_NumOfBurningEnemies = 0;
		mEnemies = new List<CharacterController>();
		mDoTData = new BurnStatusData
        {
			HitFrequency = mData.m_BurnHitFrequency,
            m_AudioName = m_BurnSFX,
			m_Caster = mCaster,
			m_Duration = mData.m_BurnDuration,
			m_StatusClass = typeof(DamageOverTimeEffect),
			m_PowerElement = mPowerData.m_PowerElement,
			m_PowerColor = mPowerData.PowerColor,
			m_Color = Color.red,
			m_PoolName = FXManager.POWER_POOL_GROUP_NAME,
			PoolName = FXManager.POWER_POOL_GROUP_NAME,
			m_HitData = new HitData(mData.m_BurnDamage, mCaster, mPowerData.m_PowerElement)
	        {
		        AttackPowerPercent = mData.m_BurnAPPercent,
		        PowerColor = mPowerData.PowerColor
	        },
		};

		PlayingFX castingFX = PlayPowerFX(mData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration());
		castingFX.SetFxColor(mData.m_CastingColours);
		castingFX.transform.SetParent(mCaster.transform);

		SpawnBoltsOnAllEnemies();
	}

	void SpawnBoltsOnAllEnemies()
	{
		mEnemies = CombatEnemyUtil.GetTargetableEnemyList();
		float lLifetime = GetDuration();

		m_NumOfBurningEnemies = mEnemies.Count;

		for (int i = 0; i < mEnemies.Count; i++)
		{
			var lEnemy = mEnemies[i];
			// Peppers start HEIGHT_OFFSET above the enemy, so an enemy at (3, 0, 5) gets one at
			// (3, 10, 5).
			var lSpawnPos = new Vector3
			{
				x = lEnemy.Position.x,
				y = lEnemy.Position.y + HEIGHT_OFFSET,
				z = lEnemy.Position.z
			};

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_FallSFX, lSpawnPos);
			PlayingFX lBolt = PlayPowerFX(mData.m_BoltFX, lSpawnPos, Vector3.zero, lLifetime + mData.m_WaitingTimeFadeParticules, lLifetime);
			// Every pepper receives the same mDoTData instance.
			lBolt.GetComponent<PaprikaBoltPepper>().Init(mData, mDoTData);

			lEnemy.DeathReached += EnemyDied;
		}
	}

	void EnemyDied(CharacterController enemy)
	{
		enemy.DeathReached -= EnemyDied;
		--m_NumOfBurningEnemies;

		// With three enemies, deaths take the count to 2, 1 and 0, and the third death forces the
		// power done; a death counts whether or not its pepper hit, and an empty list never
		// reaches this point.
		if (m_NumOfBurningEnemies <= 0)
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mData.GenericData.PowerID);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Null if UnleashPower never ran or after an earlier cleanup.
		if (mEnemies != null)
		{
			for (int i = 0; i < mEnemies.Count; i++)
			{
				var lEnemy = mEnemies[i];
				lEnemy.DeathReached -= EnemyDied;

				// Ends any BurnEffect found on a listed enemy.
				var lBurn = lEnemy.GetComponent<BurnEffect>();
				if (lBurn)
				{
					lBurn.EndEffect();
				}
			}

			mEnemies.Clear();
			mEnemies = null;
		}
	}
}
