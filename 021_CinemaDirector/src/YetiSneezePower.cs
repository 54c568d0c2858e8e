/*
 * Summons a yeti head that follows the caster and repeatedly sneezes slowing projectiles at a
 * target. UnleashPower builds the shared hit and slow data, spawns the head, hooks its animation
 * event and then enables Update. Update tracks or turns toward the target and, once the cooldown
 * expires, triggers the sneeze animation. The animation event fires the shot and picks the next
 * target.
 */
using UnityEngine;
using BelmeZa;

public class YetiSneezePower : Power
{
	const string APPEAR_SFX = "YetiSneeze_Appear" ;
	const string SNEEZE_SFX = "YetiSneeze_Sneeze" ;
	const string LOOP_SFX = "YetiSneeze_Loop" ;

	const float SPAWN_OFFSET = 0.5f ;
	const float RANDOM_MIN_RANGE = 3.0f ;
	const float Y_OFFSET = 4.5f ;
	const float PROJECTILE_LIFETIME = 5.0f ;
	const float SPIT_LIFETIME = 2.0f ;

	const float ARRIVAL_TRESHOLD = 0.5f ;
	const float PADDING = 1.0f ;


	YetiSneezeData m_PowerData ;
	PlayingFX m_YetiHead ;
	GameObject m_RotateRoot ;
	CharacterController m_Target ;
	Vector3 m_TargetPos ;
	HitData m_HitData ;
	ChangeMoveSpeedEffectData m_SlowData ;
	Animator m_Animator ;
	EventProxy m_Proxy ;
	AudioObject m_LoopSFX ;

	float m_ShootCD ;
	bool m_Arrived = false ;
	bool m_IsFollowingTarget = false ;

	/// <summary>
	/// Keeps Update idle until UnleashPower has set up the head, the animator and the target.
	/// </summary>
	bool m_CanUpdate = false ;

	public override void Cast()
	{
		m_PowerData = mPowerData.SpecificData as YetiSneezeData ;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower ) ;
	}

	public override void UnleashPower()
	{
		base.UnleashPower() ;

		// The first shot waits an extra 0.5 s beyond the regular cooldown.
		m_ShootCD = m_PowerData.m_ShotCD + SPAWN_OFFSET ;
		m_Arrived = false ;
		m_IsFollowingTarget = false ;

		// Built once and handed to every projectile this cast fires.
		m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement) ;
		m_HitData.PowerColor = mPowerData.PowerColor ;
		m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower ;

		m_SlowData = new ChangeMoveSpeedEffectData() ;
		m_SlowData.m_Duration = m_PowerData.m_SlowDuration ;
		m_SlowData.SpeedMultiplier = GetNegatifEffect(m_PowerData.m_SlowAmout) ;
		m_SlowData.m_Icon = EFX.SLOW_ICON ;
		m_SlowData.m_PoolName = "Power" ;
		m_SlowData.m_PowerColor = mPowerData.PowerColor ;
		m_SlowData.m_PowerElement = mPowerData.m_PowerElement ;
		m_SlowData.m_Color = Color.blue ;
		m_SlowData.m_StatusClass = typeof(ChangeMoveSpeedEffect) ;

		GameAudioManager.Instance.Play2DSound(APPEAR_SFX) ;
		m_LoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform) ;
		if(m_LoopSFX != null)
		{
			// Clears the field when the loop ends, so ManagePowerDone does not stop a sound that
			// has already finished.
			m_LoopSFX.SetPlayingCompleteCallback( (BelmeZa.IAudioObject aAudioObject) =>
			{
				m_LoopSFX = null ;
			}) ;
		}

		m_YetiHead = PlayPowerFX(m_PowerData.m_YetiHeadFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration()) ;
		m_YetiHead.GetComponent<SimpleFollow>().m_Target = mCaster.transform ;

		FXReference YetiHeadReference = m_YetiHead.GetComponent<FXReference>() ;
		// Parts are fetched by fixed indices on the head's FXReference. Index 0 is the rotating
		// part, 1 carries the Animator and 2 is the event proxy.
		m_RotateRoot = YetiHeadReference.GetSpecificChild(0) ;
		m_Animator = YetiHeadReference.GetSpecificChild(1).GetComponent<Animator>() ;
		m_Proxy = YetiHeadReference.GetSpecificScript(2) as EventProxy ; 
		// The sneeze animation's event is what actually fires each shot.
		m_Proxy.OnAnimationEvent += OnShootDone ;

		m_TargetPos = Vector3.zero ;

		PlayingFX castingFX = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration()) ;
		castingFX.transform.SetParent(mCaster.transform) ;
		castingFX.SetFxColor(m_PowerData.m_FXColors) ;

		GetTarget() ;
		m_CanUpdate = true ;
	}

	void Update()
	{
		if(!m_CanUpdate)
			return ;

		ValidateTarget() ;
		OrientYeti() ;

		m_ShootCD -= Time.deltaTime ;
		if(m_ShootCD <= 0.0f && !m_Arrived)
		{
			GoToTarget() ;
		}
	}

	void GetTarget()
	{
		// A living current target is kept; otherwise the closest enemy is taken.
		if(m_Target == null || (m_Target != null && m_Target.IsDead()))
		{
			m_Target = CombatEnemyUtil.GetClosestEnemy(mCaster.Position) ;
		}

		if(m_Target == null)
		{
			// With no enemy, a random point around the caster is picked from m_RandomRange and a
			// minimum of 3. It is then pulled inside the arena with 1 unit of padding, and the
			// head turns toward it gradually.
			m_TargetPos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, m_PowerData.m_RandomRange, RANDOM_MIN_RANGE, 0.7f) ;
			m_TargetPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, m_TargetPos, PADDING) ;
			m_IsFollowingTarget = false ;
		}
		else
		{
			m_TargetPos = m_Target.Position ;
		}

		// Flattened to ground level, so shots aim at the floor.
		m_TargetPos.y = 0.0f ;
	}

	void Shoot()
	{
		GameAudioManager.Instance.Play3DSound(SNEEZE_SFX, m_RotateRoot.transform.position) ;

		// The spawn point is one unit along the head's forward and 4.5 units up, so the direction
		// to the flattened target points downward.
		Vector3 projectilePos = m_RotateRoot.transform.forward + m_RotateRoot.transform.position ;
		projectilePos.y += Y_OFFSET ;

		Vector3 Direction = m_TargetPos - projectilePos ;

		PlayingFX projectile = PlayPowerFX(m_PowerData.m_YetiGooBallFX, projectilePos, Direction, PROJECTILE_LIFETIME, -1) ;
		projectile.GetComponent<YetiSneezeProjectile>().Init(Direction, m_PowerData, m_HitData, m_SlowData) ;

        PlayingFX spitFX = PlayPowerFX(m_PowerData.m_YetiSneezeFX, projectilePos, m_RotateRoot.transform.forward, SPIT_LIFETIME, -1) ;
	}
		
	void OnShootDone(string aName)
	{
		Shoot() ;
		GetTarget() ;
		m_Arrived = false ;
	}

	void AnimateAndShoot()
	{
		// Resets the cooldown. The shot itself waits for the animation event.
		m_ShootCD = m_PowerData.m_ShotCD ;
		m_Animator.SetTrigger("to_sneeze") ;
	}

	void GoToTarget()
	{
		Vector3 Direction = m_TargetPos - m_RotateRoot.transform.position ;

		// With a target, OrientYeti already faces the head toward it. The head therefore sneezes
		// as soon as the cooldown allows, with no angle check.
		if(m_Target != null)
		{
			m_IsFollowingTarget = true ;
			AnimateAndShoot() ;
			return ;
		}

		// Vector3.Angle is in degrees, so the head counts as aimed within half a degree. m_Arrived
		// then blocks further calls until OnShootDone clears it.
		if(Vector3.Angle(m_RotateRoot.transform.forward, Direction) < ARRIVAL_TRESHOLD)
		{
			m_Arrived = true ;
			AnimateAndShoot() ;
		}
		else if(!m_IsFollowingTarget)
		{
			// Turns at most m_RotateSpeed radians per second toward the point.
			Vector3 newDirection = Vector3.RotateTowards(m_RotateRoot.transform.forward, Direction, m_PowerData.m_RotateSpeed * Time.deltaTime, 0.0f) ;
			m_RotateRoot.transform.rotation = Quaternion.LookRotation(newDirection) ;
		}
	}

	void ValidateTarget()
	{
		if(m_Target != null && !m_Target.IsTargetable())
		{
			m_Arrived = false ;
			m_IsFollowingTarget = false ;
		}
	}

	void OrientYeti()
	{
		if(m_Target != null)
		{
			m_TargetPos = m_Target.Position ;
			m_TargetPos.y = 0.0f ;
			m_RotateRoot.transform.LookAt(m_TargetPos) ;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines() ;

		if(m_Proxy)
		{
			m_Proxy.OnAnimationEvent -= OnShootDone ;
		}

		if(m_LoopSFX != null)
		{
			// A canceled power cuts the loop at once; a normal end fades it over 1 s.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f) ;
		}

		if(!a_IsPowerCanceled && m_Animator != null)
		{
			m_Animator.SetTrigger("to_out") ;
		}

		if(m_RotateRoot != null)
		{
			m_RotateRoot.transform.rotation = Quaternion.identity ;
		}
	}
}
