/*
 * Runs a timed, multi-phase power around the centre of the current combat zone. Cast stores that
 * centre and the typed settings, and UnleashPower starts the FullPowerCast coroutine. That
 * coroutine strikes a hammer wave five times and, between waves, fires each sub-power whose
 * m_AvailablePowers flag is set: index 0 rocket delivery, 1 falling rocks, 2 bull stampede, 3
 * vines, 4 spirit fox. Sub-powers run their own coroutines and share data through fields such as
 * m_SpecialDeliveryPosition, m_BullHitData and m_ForceVinePuddle. While the power is active, the
 * caster's defense is raised and later written back from a saved value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class TheHammerOfMerlokPower : MerlokPower
{
	/// <summary>
	/// Identifier attached to the knock-up crowd control that OnRammedInto applies to each rammed
	/// enemy.
	/// </summary>
	private const string KNOCKED_ID = "BullRaceKnockUp";
	/// <summary>
	/// Typed settings for every phase; the as cast in Cast leaves this null if the specific data is
	/// another type.
	/// </summary>
	private TheHammerOfMerlokData m_TypedPowerData;
	
	/// <summary>
	/// Total computed by DetermineFullPowerDuration; it sets the lifetime of the activation FX, the
	/// aura sound and the hammer FX.
	/// </summary>
	protected float m_FullPowerDuration;
	/// <summary>
	/// Sampled once in Cast; hammer waves, bulls, vines, the fox and the fallback rocket and rock
	/// positions all use it.
	/// </summary>
	private Vector3 m_CenterPosition;
	/// <summary>
	/// Landing point of the current rocket, read by PerformSpecialDeliveryHit for both of its
	/// blasts.
	/// </summary>
	private Vector3 m_SpecialDeliveryPosition;
	private PlayingFX m_HammerFX;
	private PlayingFX m_SpecialDeliveryRocketFX;
	/// <summary>
	/// Component on the FX spawned at the rocket's landing point; its lifetime is tied to the
	/// power's remaining time.
	/// </summary>
	private Poulet m_Chicken;
	/// <summary>
	/// Built in CastBullRace and reused for every collision that OnRammedInto handles.
	/// </summary>
	private HitData m_BullHitData;
	/// <summary>
	/// Kept so ManagePowerDone can reset the vines when the power finishes or is cancelled.
	/// </summary>
	private VinePuddle m_ForceVinePuddle;
	/// <summary>
	/// Defense value before the passive bonus; DeactivatePassiveEffect writes it back.
	/// </summary>
	private int m_OriginalDefense;
	private MerlokSpiritFoxKitsune m_FoxRef;
	
	//**********************************************************
	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as TheHammerOfMerlokData;

		// Because the centre is read only here, every phase stays on this point for the whole
		// power.
		m_CenterPosition = EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.position;
		
		base.Cast();
	}
	
	//**********************************************************
	public override void UnleashPower() 
	{
		base.UnleashPower();

		// The whole phase sequence runs as a coroutine on this component, started after the base
		// unleash logic.
		StartCoroutine( FullPowerCast() );
	}
	
	//**********************************************************
	private IEnumerator FullPowerCast()
	{
		GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_CastSFX, m_CenterPosition);
		// The activation FX is parented to the caster so it follows them for the full duration.
		PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, m_FullPowerDuration, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules, false).transform.SetParent(mCaster.transform);
		m_AuraSfx = GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform, 1f, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
		PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,false);
		// The hammer spawn runs in parallel. The first wave waits for the intro plus the hammer
		// delay; for example, 2 s + 0.5 s puts it at 2.5 s.
		StartCoroutine(PlayDelayedHammerSpawnAnimation() );
		yield return new WaitForSeconds( m_TypedPowerData.m_PowerIntroDuration + m_TypedPowerData.m_HammerDelayBeforeHitAfterIntro );

		CastHammerWave();

		yield return new WaitForSeconds( m_TypedPowerData.m_HammerPulseFXDuration );

		// Each phase is a wave, a wait for the pulse FX, an optional sub-power with its own wait,
		// and then a pause. A disabled sub-power only skips its own wait.
		if( m_AvailablePowers[0] )
		{
			CastSpecialDelivery();
			yield return new WaitForSeconds( m_TypedPowerData.m_SpecialDeliveryDuration );
		}

		yield return new WaitForSeconds( m_TypedPowerData.m_PauseBetweenPowers );

		CastHammerWave();
		yield return new WaitForSeconds( m_TypedPowerData.m_HammerPulseFXDuration );

		if( m_AvailablePowers[1] )
		{
			CastRockNRumble();
			yield return new WaitForSeconds( m_TypedPowerData.m_RumbleDuration );
		}

		yield return new WaitForSeconds( m_TypedPowerData.m_PauseBetweenPowers );

		CastHammerWave();
		yield return new WaitForSeconds( m_TypedPowerData.m_HammerPulseFXDuration );

		if( m_AvailablePowers[2] )
		{
			CastBullRace();
			yield return new WaitForSeconds( m_TypedPowerData.m_BullDuration );
		}

		yield return new WaitForSeconds( m_TypedPowerData.m_PauseBetweenPowers );

		CastHammerWave();
		yield return new WaitForSeconds( m_TypedPowerData.m_HammerPulseFXDuration );

		if( m_AvailablePowers[3] )
		{
			CastForceOfNature();
			yield return new WaitForSeconds( m_TypedPowerData.m_ForceDuration );
		}

		yield return new WaitForSeconds( m_TypedPowerData.m_PauseBetweenPowers );

		CastHammerWave();
		yield return new WaitForSeconds( m_TypedPowerData.m_HammerPulseFXDuration );
		
		// The hammer dissolves after the fifth wave, before either the fox phase or the closing
		// pause.
		DissolveHammer();
		if( m_AvailablePowers[4] )
		{
			CastSpiritFox();
			yield return new WaitForSeconds( m_TypedPowerData.m_SpiritFoxDuration );
			EndSpiritWolf();
		}
		else
		{
			yield return new WaitForSeconds( m_TypedPowerData.m_PauseBetweenPowers );
		}
		
		// Reports completion by power ID once the last wait has ended.
		PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
	}

	//**********************************************************
	protected override void DetermineFullPowerDuration()
	{
		// Sums the intro, five pauses, five pulses, the hammer delay, each enabled sub-power's
		// duration, and then either the fox duration or one extra pause. Example: intro 2, pause
		// 1, pulse 0.5, delay 1, only index 0 enabled with delivery 4, and no fox gives
		// 2+5+2.5+1+4+1 = 15.5 s.
		m_FullPowerDuration = 0f;

		m_FullPowerDuration += m_TypedPowerData.m_PowerIntroDuration;

		m_FullPowerDuration += m_TypedPowerData.m_PauseBetweenPowers * 5f;
		m_FullPowerDuration += m_TypedPowerData.m_HammerPulseFXDuration * 5f;

		m_FullPowerDuration += m_TypedPowerData.m_HammerDelayBeforeHitAfterIntro;

		if( m_AvailablePowers[0] )
		{
			m_FullPowerDuration += m_TypedPowerData.m_SpecialDeliveryDuration;
		}
		if( m_AvailablePowers[1] )
		{
			m_FullPowerDuration += m_TypedPowerData.m_RumbleDuration;
		}
		if( m_AvailablePowers[2] )
		{
			m_FullPowerDuration += m_TypedPowerData.m_BullDuration;
		}
		if( m_AvailablePowers[3] )
		{
			m_FullPowerDuration += m_TypedPowerData.m_ForceDuration;
		}
		if( m_AvailablePowers[4] )
		{
			m_FullPowerDuration += m_TypedPowerData.m_SpiritFoxDuration;
		}
		else
		{
			m_FullPowerDuration += m_TypedPowerData.m_PauseBetweenPowers;
		}

		// The total is also written back to the shared power data's Duration.
		m_TypedPowerData.Duration = m_FullPowerDuration;
	}

	//**********************************************************
	protected override void Init()
	{
		// The flags must be filled first, because the duration sum reads them.
		DetermineAvailablePowers( m_TypedPowerData );
		DetermineFullPowerDuration();
	}

	//**********************************************************
	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		// Resets the vines only if Force of Nature ran, before the base handles completion or
		// cancellation.
		if( m_ForceVinePuddle != null )
		{
			m_ForceVinePuddle.ResetVineData();
		}
		base.ManagePowerDone(aIsPowerCanceled);
	}

	//**********************************************************
	protected override void ActivatePassiveEffect()
	{
		// Snapshot taken before the bonus so it can be undone exactly.
		m_OriginalDefense = mCaster.Stats.Defense;
		// The int cast truncates the bonus: defense 10 with 0.25 gives +2 (2.5 floored), so the
		// result is 12.
		mCaster.Stats.Defense += (int)(mCaster.Stats.Defense * m_TypedPowerData.m_DefenseIncreasePercent);
	}

	//**********************************************************
	protected override void DeactivatePassiveEffect()
	{
		// Restoring the snapshot also discards any other defense change made while the power was
		// active.
		mCaster.Stats.Defense = m_OriginalDefense;
	}

	//**********************************************************
	private IEnumerator PlayDelayedHammerSpawnAnimation()
	{
		yield return new WaitForSeconds( m_TypedPowerData.m_DelayBeforeHammerSpawnStart );

		// The hammer's lifetime is the full duration, counted from its own delayed spawn.
		m_HammerFX = PlayPowerFX( m_TypedPowerData.m_HammerFx, m_CenterPosition, Vector3.zero, m_FullPowerDuration );
		
		GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_HammerAppearSfx, m_CenterPosition, 0f, 500f);
	}

	//**********************************************************
	private void CastHammerWave()
	{
		// Each wave hits every enemy within m_HammerAttackRadius of the centre once, all with the
		// same HitData instance.
		PlayPowerFX( m_TypedPowerData.m_PulseWaveFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_HammerPulseFXDuration);
		
		GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_HammerDischargeSfx, m_CenterPosition, 0f, 500f);

		HitData lHitData = new HitData( m_TypedPowerData.m_HammerFlatDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement )
		{
			AttackPowerPercent = m_TypedPowerData.m_HammerAPRatio,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			FxPoolName = "Power",
			HitFXColors = m_TypedPowerData.m_ImpactFXColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

		List<CharacterController> lEnemiesInAttackRange = CombatEnemyUtil.GetEnemiesInRange( m_CenterPosition, m_TypedPowerData.m_HammerAttackRadius );
		foreach( CharacterController lCharacterController in lEnemiesInAttackRange )
		{
			lCharacterController.ReceiveHit( lHitData );
		}
	}
	
	//**********************************************************
	private void DissolveHammer()
	{
		// The hammer FX is unset if the delayed spawn has not run yet; in that case, or with no
		// Animator, nothing is triggered.
		if( m_HammerFX != null )
		{
			Animator lAnimator = m_HammerFX.GetComponentInChildren<Animator>();
			if( lAnimator != null )
				lAnimator.SetTrigger("Dissolve");
		}
	}

	//**********************************************************
	private void CastSpecialDelivery()
	{
		// The rocket targets the nearest enemy within the max spawn distance. With no enemy in
		// range, it picks a random point within that distance of the centre.
		CharacterController lClosestEnemy = CombatEnemyUtil.GetClosestEnemyInRange(m_CenterPosition, m_TypedPowerData.m_SpecialDeliveryMaxSpawnDistance);
		Vector3 lSpawnPosition = lClosestEnemy != null ? lClosestEnemy.transform.position : CombatEnemyUtil.GetRandomPositionAroundPosition( m_CenterPosition, m_TypedPowerData.m_SpecialDeliveryMaxSpawnDistance );

		m_SpecialDeliveryPosition = lSpawnPosition;
		float lRandom = UnityEngine.Random.Range(0f, 1f);
		
		// Right or left with even odds, passed where the other PlayPowerFX calls pass
		// Vector3.zero.
		Vector3 lXScale = lRandom >= 0.5f ? Vector3.right : Vector3.left;

		m_SpecialDeliveryRocketFX = PlayPowerFX( 
			m_TypedPowerData.m_SpecialDeliveryFX, 
			lSpawnPosition, 
			lXScale, 
			m_TypedPowerData.m_SpecialDeliveryDuration, 
			m_TypedPowerData.m_SpecialDeliveryDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        // Hook so the colour modifier is finished when this rocket FX returns to its pool.
        m_SpecialDeliveryRocketFX.OnAddedToPool += OnSpecialDeliveryAddedToPool;
        
        GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SpecialDeliveryActivateSfx, m_SpecialDeliveryRocketFX.transform, 1.0f, 0f);

		// The crash blast and the item spawn run on separate timers from the same spawn point.
		StartCoroutine( SpecialDeliveryDelayedLanding( lSpawnPosition) );
		StartCoroutine( SpecialDeliveryDelayedSpawnObjects( lSpawnPosition) );
	}

    //**********************************************************    	
    private void OnSpecialDeliveryAddedToPool(PlayingFX aFX)
    {
        // Unsubscribing first makes the handler run once for this rocket. The ColorModifier exists
        // only if the landing coroutine has already added it.
        m_SpecialDeliveryRocketFX.OnAddedToPool -= OnSpecialDeliveryAddedToPool;
        
        ColorModifier mod = m_SpecialDeliveryRocketFX.GetComponent<ColorModifier>();
        if (mod != null)
        {
			mod.EffectDone();
        }
    }

	//**********************************************************
	private void PerformSpecialDeliveryHit()
	{
		HitData lHitData = new HitData( m_TypedPowerData.m_SpecialDeliveryBaseDamage, mCaster, mPowerData.m_PowerElement )
		{
			PowerColor = mPowerData.PowerColor,
			AttackPowerPercent = m_TypedPowerData.m_SpecialDeliveryAPRatio,
			HitFX = m_TypedPowerData.m_ImpactFX,
			FxPoolName = "Power",
			HitFXColors = m_TypedPowerData.m_ImpactFXColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID

		};
		
		// The blast is centred on the landing point, and runs once at the crash
		// and once when the items spawn.
		List<CharacterController> lEnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(m_SpecialDeliveryPosition, m_TypedPowerData.m_SpecialDeliveryExplosionRadius);
		// Null and untargetable entries are skipped; each remaining enemy takes one hit per blast.
		for( int i = 0; i < lEnemiesInRange.Count; i++)
		{
			if( lEnemiesInRange[i] != null && lEnemiesInRange[i].IsTargetable() )
			{
				lEnemiesInRange[i].ReceiveHit( lHitData );
			}
		}
	}

	//**********************************************************
	private IEnumerator SpecialDeliveryDelayedLanding( Vector3 aSpawnPosition )
	{
		// After the crash delay come the first blast, the explosion FX and a red ColorModifier
		// added to the rocket.
		yield return new WaitForSeconds( m_TypedPowerData.m_SpecialDeliveryCrashDelay );

		PerformSpecialDeliveryHit();

		PlayPowerFX( m_TypedPowerData.m_SpecialDeliveryExplosionFX, aSpawnPosition, Vector3.zero, m_TypedPowerData.m_SpecialDeliveryDuration, m_TypedPowerData.m_SpecialDeliveryDuration - m_TypedPowerData.m_WaitingTimeFadeParticules );

		m_SpecialDeliveryRocketFX.gameObject.AddComponent<ColorModifier>().Init( Color.red, false );
	}

	//**********************************************************
	private IEnumerator SpecialDeliveryDelayedSpawnObjects( Vector3 aSpawnPosition )
	{
		yield return new WaitForSeconds( m_TypedPowerData.m_SpecialDeliveryItemsSpawnDelay );

		// After the item delay come the explosion sound, the "Idle" trigger, the second blast, the
		// memory bit drop and the pickup.
		GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SpecialDeliveryExplosionSfx, m_SpecialDeliveryRocketFX.transform, 1f, 0f);

		Animator rocketAnim = m_SpecialDeliveryRocketFX.GetComponentInChildren<Animator>();
		if( rocketAnim != null )
		{
			rocketAnim.SetTrigger("Idle");
		}
		
		PerformSpecialDeliveryHit();

		MemoryBitData lMemoryBitData = new MemoryBitData();
		// CeilToInt rounds up, so 3.2 bits becomes 4, while exactly 3.0 stays 3.
		lMemoryBitData.m_Value = Mathf.CeilToInt(GetMemoryBitsToDrop());
		MonoSingleton<LootManager>.Instance.SpawnMegaMemoryBit( aSpawnPosition, m_TypedPowerData.m_SpecialDeliveryMemoryBitScaling, lMemoryBitData );

		// This explosion lasts only what remains of the delivery after the item delay; for
		// example, 4 - 1.5 = 2.5 s.
		PlayPowerFX( m_TypedPowerData.m_SpecialDeliveryExplosionFX, aSpawnPosition, Vector3.zero, m_TypedPowerData.m_SpecialDeliveryDuration - m_TypedPowerData.m_SpecialDeliveryItemsSpawnDelay );

		m_Chicken = MonoSingleton<FXManager>.Instance.PlayFX( EFX.POULET, aSpawnPosition, Vector3.zero, 0.0f, "CombatGeneric", -1.0f, false, false).GetComponent<Poulet>();
		m_Chicken.Init( GetEffect( m_TypedPowerData.m_SpecialDeliveryHealAmountPercent ),  "Power", aSpawnPosition );

		// The pickup lives for the power's remaining time at the moment it spawns.
		m_Chicken.m_LifeTime = PowerActivationManager.Instance.RemainingTime;
	}

	//**********************************************************
	private void CastRockNRumble()
	{
		// One HitData and one attack-data object are built per cast and shared by every rock in
		// every wave.
		HitData lRockNRumbleData = new HitData( m_TypedPowerData.m_RumbleBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement ) 
		{
			AttackPowerPercent = m_TypedPowerData.m_RumbleAPRatio,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			FxPoolName = "Power",
			HitFXColors = m_TypedPowerData.m_ImpactFXColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};
		
		RockNRumbleAttackData lAttackData = new RockNRumbleAttackData( m_TypedPowerData.m_RumbleRadius, m_TypedPowerData.m_ImpactFX, m_TypedPowerData.m_RumbleExplosionFX, m_TypedPowerData.m_RumbleHitSfx);

		StartCoroutine( CastWavesOfRocks( lRockNRumbleData, lAttackData ) );
	}

	//**********************************************************
	private IEnumerator CastWavesOfRocks( HitData aHitData, RockNRumbleAttackData aAttackData )
	{
		// The first wave falls at once, then one wave per interval while time remains. Duration 5
		// with interval 1.5 steps through 5, 3.5, 2 and 0.5, giving 4 waves.
		float lRemainingTime = m_TypedPowerData.m_RumbleDuration;
		while( lRemainingTime > 0f )
		{
			PerformRockAndRumbleAttack( aHitData, aAttackData );

			yield return new WaitForSeconds( m_TypedPowerData.m_RumbleTimeBetweenWaves );

			lRemainingTime -= m_TypedPowerData.m_RumbleTimeBetweenWaves;
		}
	}

	//**********************************************************
	private void PerformRockAndRumbleAttack( HitData aHitData, RockNRumbleAttackData aAttackData  )
	{
		Vector3 lRockSpawnPosition;

		// A random enemy is targeted if one exists; otherwise a random point within 10 units of
		// the centre is used.
		CharacterController lRandomEnemy = CombatEnemyUtil.GetRandomEnemy();

		// Check if we have a random enemy, if not generate from center
		lRockSpawnPosition = lRandomEnemy != null ? lRandomEnemy.transform.position : CombatEnemyUtil.GetRandomPositionAroundPosition( m_CenterPosition, 10f );
		// Raised by the fall height so the rock starts above its target and drops onto it.
		lRockSpawnPosition += Vector3.up * m_TypedPowerData.m_RumbleFallHeight;

		PlayingFX lRockMeteorFX = PlayPowerFX( m_TypedPowerData.m_RumbleFX, lRockSpawnPosition, Vector3.zero, m_TypedPowerData.m_RumbleFallingTime );

		GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_RumbleFallSfx, lRockMeteorFX.transform, 1f, 0f);

		RockNRumbleRocks lRockScript = lRockMeteorFX.GetComponentInChildren<RockNRumbleRocks>();
		// Each rock script receives the shared hit and attack data.
		lRockScript.Init( aAttackData, aHitData );

		StartCoroutine( RumbleRockFall( lRockMeteorFX, m_TypedPowerData.m_RumbleFallingSpeed, m_TypedPowerData.m_RumbleFallingTime ) );
	}

	//**********************************************************
	private IEnumerator RumbleRockFall( PlayingFX aFx, float aSpeed, float aTime )
	{
		// The FX moves down by aSpeed * deltaTime each frame, about aSpeed * aTime in total. Speed
		// 10 for 1 s covers 10 units, which matches the target height only if m_RumbleFallHeight
		// is also 10.
		float lFallingTimer = aTime;
		while( lFallingTimer > 0f )
		{
			aFx.transform.Translate( Vector3.down * aSpeed * Time.deltaTime );
			lFallingTimer -= Time.deltaTime;
			yield return null;
		}
	}

	//**********************************************************
	private void CastBullRace()
	{
		// Stored in a field because the collision callback OnRammedInto takes only the rammed
		// object.
		m_BullHitData = new HitData( m_TypedPowerData.m_BullBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement ) 
		{
			AttackPowerPercent = m_TypedPowerData.m_BullAPRatio,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			FxPoolName = "Power",
			HitFXColors = m_TypedPowerData.m_ImpactFXColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

		StartCoroutine(DelayedBullPass());
	}

	//**********************************************************
	private IEnumerator DelayedBullPass()
	{
		// The stampede starts m_BullTimeBeforeWave after the bull phase begins.
		yield return new WaitForSeconds(m_TypedPowerData.m_BullTimeBeforeWave);
		SendTheBulls();
	}

	//**********************************************************
	private void SendTheBulls()
	{
		PlayingFX lPowerFX = PlayPowerFX( m_TypedPowerData.m_BullStampedeFx, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_BullDuration );
		FXReference lFXRef = lPowerFX.GetComponentInChildren<FXReference>();
		// FXReference slot 0 must hold the CollisionSampler and slot 1 the TweenPosition;
		// otherwise the as casts yield null.
		CollisionSampler lSampler = lFXRef.GetSpecificScript( 0 ) as CollisionSampler;

		TweenPosition lBullTween = lFXRef.GetSpecificScript(1) as TweenPosition;

		lSampler.OnCollisionStart += OnRammedInto;

		// The bulls cross in m_BullCrossingTime. Unsubscribing on finish stops hits after the
		// crossing, even though the FX lives for m_BullDuration.
		lBullTween.duration = m_TypedPowerData.m_BullCrossingTime;
		lBullTween.SetOnFinished( delegate() {	lSampler.OnCollisionStart -= OnRammedInto;	});

		GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_BullStampedeSfx, lPowerFX.transform, 1f, 0f);
	}

	//**********************************************************
	private void OnRammedInto( GameObject aRammedObject )
	{
		// Only enemy-layer objects with a CharacterController are hit; each new collision start
		// hits again.
		if( aRammedObject.layer == LayerConstants.ENEMY )
		{
			CharacterController lEnemy = aRammedObject.GetComponent<CharacterController>();
			if( lEnemy )
			{
				lEnemy.ReceiveHit( m_BullHitData );
				// The upward knock-back plus the in-air crowd control launch the enemy.
				lEnemy.KnockBack( Vector3.up, m_TypedPowerData.m_BullKnockUpStrength );
				lEnemy.GetCrowdControlled( new CrowdControlledInfo( KNOCKED_ID, typeof( KnockedInAirBehavior ), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor ) );
			}
		}
	}

	//**********************************************************
	private void CastForceOfNature()
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(m_TypedPowerData.m_ForceAppearSfx);
		// The vine FX lasts m_ForceDuration at the centre.
		PlayingFX lVineFX = PlayPowerFX( m_TypedPowerData.m_ForceActivateFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_ForceDuration );

		// All vine settings are copied into one VineAttackData, which the VinePuddle receives in
		// Spawn.
		VineAttackData lVineData = new VineAttackData() 
		{ 	
			GenericData = m_TypedPowerData.GenericData, 
			m_AttackPowerPercent = m_TypedPowerData.m_ForceAPRatio, 
			m_Caster = mCaster, 
			m_FlatBaseDamage = m_TypedPowerData.m_ForceBaseDamage, 
			m_FX_Impact = m_TypedPowerData.m_ImpactFX, 
			m_FX_Vines = m_TypedPowerData.m_ForceVinesFX,
			m_HitFrequency = m_TypedPowerData.m_ForceHitFrequency,
			m_PreRootDuration = m_TypedPowerData.m_ForcePreRootDuration,
			m_RecessRootDuration = m_TypedPowerData.m_ForceRecessRootDuration,
			m_RootAmount = m_TypedPowerData.m_ForceRootAmount,
			m_RootColliderRadius = m_TypedPowerData.m_ForceRootColliderRadius,
			m_RootDuration = m_TypedPowerData.m_ForceRootDuration,
			m_RootSpawningDistance = m_TypedPowerData.m_ForceRootSpawningDistance,
			m_RootStartAngle = m_TypedPowerData.m_ForceRootStartAngle,
			m_SpawnRootDuration = m_TypedPowerData.m_ForceSpawnRootDuration,
			m_RootSfx = m_TypedPowerData.m_ForceRootSfx
		};

		// Stored even when null; ManagePowerDone checks before resetting.
		m_ForceVinePuddle = lVineFX.GetComponentInChildren<VinePuddle>();
		if( m_ForceVinePuddle != null )
		{
			m_ForceVinePuddle.Spawn( m_CenterPosition, lVineData );
		}
	}

	//**********************************************************
	private void CastSpiritFox()
	{
		GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_SpiritFoxAppearSfx, mCaster.Position);
		// The fox appears at the caster, while Init receives the combat centre.
		PlayingFX lPowerFX = PlayPowerFX( m_TypedPowerData.m_SpiritFoxFX, mCaster.Position, Vector3.zero, m_TypedPowerData.m_SpiritFoxDuration);
		m_FoxRef = lPowerFX.GetComponentInChildren<MerlokSpiritFoxKitsune>();

		SpiritFoxAttackData lFoxAttackData = new SpiritFoxAttackData() 
		{ 
			GenericData 				= m_TypedPowerData.GenericData,
			mCaster 					= mCaster,
			m_FlatDamage 				= m_TypedPowerData.m_SpiritFoxBaseDamage,
			m_APPercent 				= m_TypedPowerData.m_SpiritFoxAPRatio,
			m_FoxOrbitDistance 			= m_TypedPowerData.m_SpiritFoxOrbitDistance,
			m_DistanceToStartOrbiting 	= m_TypedPowerData.m_SpiritFoxDistanceToStartOrbiting,
			m_HitStrength 				= m_TypedPowerData.m_SpiritFoxHitStrength,
			m_FoxOrbitSpeed				= m_TypedPowerData.m_SpiritFoxOrbitSpeed,
			m_FoxRunAttackSpeed 		= m_TypedPowerData.m_SpiritFoxRunAttackSpeed,
			m_FoxAttackCoolDown 		= m_TypedPowerData.m_SpiritFoxAttackCooldown,
			m_HitFX					 	= m_TypedPowerData.m_ImpactFX,
			m_LaunchFX				 	= m_TypedPowerData.m_SpiritFoxAttackFX,
			m_PoofFX					= m_TypedPowerData.m_SpiritFoxDisappearFX,
			m_FXColours 				= m_TypedPowerData.m_ImpactFXColor,
			m_HitSfx 					= m_TypedPowerData.m_SpiritFoxHitSfx,
			m_AttackSfx 				= m_TypedPowerData.m_SpiritFoxAttackSfx			
		};
		m_FoxRef.Init( lFoxAttackData, m_CenterPosition );
	}
	
	//**********************************************************
	private void EndSpiritWolf()
	{
		// Called only from FullPowerCast's fox branch, once m_SpiritFoxDuration has passed.
		m_FoxRef.OnEnterDespawn();
	}
}
