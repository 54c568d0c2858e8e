/*
 * Runs the special delivery power as two timed coroutines started together on unleash. A rocket
 * effect is placed near the closest enemy, facing left or right at random. After LANDING_DELAY,
 * enemies are hit, a landing effect plays and the rocket is tinted red. After m_ExplosionDelay,
 * enemies are hit again, and a mega memory bit, an explosion effect and a healing chicken spawn at
 * the same point. ManagePowerDone stops pending steps and, only on cancel, pools the chicken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class SpecialDeliveryPower : Power
{
    SpecialDeliveryData m_PowerData;

    private Vector3 m_SpawnPos;

    private Poulet m_Chicken;
    private PlayingFX m_RocketFX;
    private HitData m_HitData;

    private Animator m_Animator;

    const string ACTVATE_SOUND = "SpecialDelivery_Activate_SFX";
    const string EXPLOSION_SOUND = "SpecialDelivery_Explosion_SFX";

    const float ROCKETFX_LIFETIME = 3.0f;
    const float LANDING_DELAY = 0.2f;
    const float LANDINGFX_LIFETIME = 3.0f;
    const float DELAY_BEFORE_DONE = 2.0f;

    public override void Cast()
	{
        m_PowerData = mPowerData.SpecificData as SpecialDeliveryData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
		
    public override void UnleashPower()
    {
        base.UnleashPower();

        m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_PowerData.m_PowerAttackPercent;

        m_SpawnPos = GetSpawnPositionForClosestEnemy(m_PowerData.m_SpawnDistance);

        // Random.Range over floats includes both ends. Values from 0.5 up pick right, so each side
        // is about equally likely.
        float rnd = Random.Range(0.0f, 1.0f);
        Vector3 direction = (rnd >= 0.5f) ? Vector3.right : Vector3.left; 

        //Spawn rocket
        m_RocketFX = PlayPowerFX(m_PowerData.m_RocketFX,
                                        m_SpawnPos,
                                        direction,
                                        ROCKETFX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules,
                                        ROCKETFX_LIFETIME);
        m_Animator = m_RocketFX.GetComponentInChildren<Animator>();
        // Subscribed so the red tint added at landing is ended when the rocket returns to the
        // pool.
        m_RocketFX.OnAddedToPool += OnAddedToPool;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTVATE_SOUND, m_RocketFX.transform);

        // Started by name; StopAllCoroutines in ManagePowerDone cancels whichever step has not yet
        // run.
        StartCoroutine("WaitForLanding");
        StartCoroutine("WaitAndSpawnObjects");
    }

    private void OnAddedToPool(PlayingFX aFX)
    {
        // Unsubscribes first so a later reuse of the pooled rocket does not call back into this
        // power. The ColorModifier is absent if the rocket was pooled before landing.
        m_RocketFX.OnAddedToPool -= OnAddedToPool;
        ColorModifier colorModifier = m_RocketFX.GetComponent<ColorModifier>();
        if(colorModifier != null)
        {
            colorModifier.EffectDone();
        }
    }

    private void HitEnemies()
    {
        // Range is measured from the caster's position using m_ExplosionRange. Null or
        // untargetable entries are skipped.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_PowerData.m_ExplosionRange);

		for (int i = 0; i < enemies.Count; ++i)
		{
			if (enemies[i] != null && enemies[i].IsTargetable())
			{
				enemies[i].ReceiveHit(m_HitData);
			}
		}
    }

    private IEnumerator WaitForLanding()
    {
        // The two coroutines run independently. With the defaults, landing at 0.2 s comes before
        // the explosion at 3 s, so every target in range at both moments is hit twice.
        yield return new WaitForSeconds(LANDING_DELAY);

        HitEnemies();

        //Landing FX
        PlayPowerFX(m_PowerData.m_LandingFX,
                                        m_SpawnPos,
                                        Vector3.zero,
                                        LANDINGFX_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules,
                                        LANDINGFX_LIFETIME);
        //Tint rocket
        m_RocketFX.gameObject.AddComponent<ColorModifier>().Init(Color.red, false);
        
    }

    private IEnumerator WaitAndSpawnObjects()
    {
        yield return new WaitForSeconds(m_PowerData.m_ExplosionDelay);

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLOSION_SOUND, m_RocketFX.transform);

        m_Animator.SetTrigger("Idle");

        HitEnemies();

        //Big bits
        MemoryBitData bigBitdata = new MemoryBitData();
        // Rounded up, so 97.2 bits drops 98.
        bigBitdata.m_Value = Mathf.CeilToInt(GetMemoryBitsToDrop());
        MonoSingleton<LootManager>.Instance.SpawnMegaMemoryBit(m_SpawnPos, m_PowerData.m_MemoryBitScaling, bigBitdata);

        //Explosion FX
        PlayPowerFX(m_PowerData.m_ExplosionFX,
                                        m_SpawnPos,
                                        Vector3.zero,
                                        DELAY_BEFORE_DONE,
                                        -1);

        //Spawn chicken
        m_Chicken = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, m_SpawnPos, Vector3.zero).GetComponent<Poulet>();
        m_Chicken.Init(GetEffect(m_PowerData.m_HealAmountPercent), "Power", m_SpawnPos, true);
        // The chicken lives for the activation manager's remaining time as read at the moment of
        // the explosion.
        m_Chicken.m_LifeTime = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
    }
    
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // On a normal finish the chicken is left to run out its own lifetime. If the power is
        // cancelled before the explosion, m_Chicken is still null and nothing happens.
        if (a_IsPowerCanceled && m_Chicken != null)
        {
            PlayingFX fx = m_Chicken.GetComponent<PlayingFX>();
            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }
        }
    }
}
