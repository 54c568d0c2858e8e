/*
 * Spawns an elastic band ahead of the caster that damages and knocks back enemies it touches, and
 * slows the caster as it pulls away from the band. UnleashPower builds the shared hit data and
 * records the caster's starting speed before AddRubber spawns the band. Update then runs each
 * frame while m_Element is set. When the band effect returns to its pool, OnElementAddedToPool
 * restores the starting speed and clears m_Element, which stops the Update work.
 */
using UnityEngine;
using System;
using ObreVik;
using BelmeZa;

public class RubberBandOfMischiefPower : Power {
	/// <summary>
	/// Slack added to the distance cap. Because m_LastDistance is capped at the plain maximum, a
	/// fully stretched band still reads as moving away, so the slowdown stays at full.
	/// </summary>
	private const float MAX_DISTANCE = 0.1f;
	private const float REVOLUTION = 360.0f;

	private RubberBandOfMischiefData m_TypedPowerData;
	private RubberBandOfMischiefElement m_Element;
	private HitData m_HitData;

	private float m_InitialSpeed;
	private float m_LastDistance;
	private float m_RubberMaxDistance;

	// Public methods
	public RubberBandOfMischiefPower() : base() {}

	public override void Cast() {
		m_TypedPowerData = mPowerData.SpecificData as RubberBandOfMischiefData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();

		m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_AttackPower;
		m_HitData.PowerColor = mPowerData.PowerColor;
		m_HitData.HitSoundName = m_TypedPowerData.m_HitSfx;

		m_LastDistance = 0.0f;
		// Baseline speed that every Update scales and that the pool return restores.
		m_InitialSpeed = mCaster.GetMoveSpeed();
		m_RubberMaxDistance = m_TypedPowerData.m_RubberMaxDistance;

		AddRubber();
	}

	private void Update() {
		if(m_Element != null) {
			m_Element.SetTipTransformPosition(mCaster.Position);

			float speedMultiplier = 0.0f;

			Vector3 rubberPos = m_Element.transform.position;

			// Both the caster and its move destination are measured to the band, each capped at
			// the maximum plus the slack.
			float distance = Mathf.Min(Vector3.Distance(mCaster.Position, rubberPos), m_RubberMaxDistance + MAX_DISTANCE);
			float distanceDest = Mathf.Min(Vector3.Distance(mCaster.MoveDestination, rubberPos), m_RubberMaxDistance + MAX_DISTANCE);

			// The slowdown only applies when both the caster and its destination are farther away
			// than last frame. Moving back toward the band leaves the multiplier at 0, which
			// restores full speed. Example with a maximum of 5: a distance of 4 gives 0.8, so
			// speed is 20% of the initial value; 5.1 gives 1.02, clamped to 1, so speed drops to
			// 0.
			if(m_LastDistance < distance && m_LastDistance < distanceDest) {
				speedMultiplier = distance / (m_TypedPowerData.m_RubberMaxDistance);
				speedMultiplier = (speedMultiplier <= 1.0f)? speedMultiplier : 1.0f;
			}	
		
			mCaster.SetGlobalSpeed(m_InitialSpeed - (m_InitialSpeed * speedMultiplier));

			m_LastDistance = Mathf.Min(distance, m_RubberMaxDistance);
		}
	}

	private void AddRubber() {
		// The spawn point lies m_SpawningDistance along the caster's facing.
		Vector3 spawningPos = mCaster.Position + mCaster.transform.forward * m_TypedPowerData.m_SpawningDistance;

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSfx, spawningPos);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_RubberAppearSfx, spawningPos);

		PlayingFX rubberFx = PlayPowerFX(m_TypedPowerData.m_RubberFx, spawningPos, 
		                                  Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime,
		                                  false);
		rubberFx.transform.LookAt (mCaster.VisualTransform);
		// Subscribing here lets the pooled effect's return clean up this power's state.
		rubberFx.OnAddedToPool += OnElementAddedToPool;

		m_Element = rubberFx.gameObject.GetComponent<RubberBandOfMischiefElement>();

		PlayingFX auraFx = PlayPowerFX(m_TypedPowerData.m_AuraFx, spawningPos, 
		                                 Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime,
		                                 false);

		PlayingFX initialImpactFx = PlayPowerFX(m_TypedPowerData.m_InitialImpactFx, spawningPos, 
		                                        Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, 
		                                        RemainingTime, false);
		// Gives the initial impact effect a random yaw.
		initialImpactFx.transform.eulerAngles = new Vector3(0.0f, UnityEngine.Random.value * REVOLUTION, 0.0f);

		m_Element.EnableCollider(true);
		m_Element.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
	}

	private void OnCollisionStart(GameObject a_EnemyGO) {
		EnemyController ec = a_EnemyGO.GetComponent<EnemyController>();
		if(ec != null) {
			ec.ReceiveHit(m_HitData);

			Vector3 impactPos = ec.Position;
			// Places the impact effect at a fixed height of 1.
			impactPos.y = 1.0f;

			PlayPowerFX(m_TypedPowerData.m_ImpactFx, impactPos, Vector3.zero, 2.0f, -1.0f, false);

			// Only enemies that survive the hit are knocked back, away from the band collider's
			// position.
			if(ec.HP > 0) {
				Vector3 knockBackVector = m_Element.m_BoxCollider.transform.position;
				ec.KnockBack(m_TypedPowerData.m_KnockBackExplosionForce, knockBackVector, m_TypedPowerData.m_KnockBackExplosionRadius);
			}
		}
	}

	private void OnElementAddedToPool(PlayingFX a_Fx) {
		a_Fx.OnAddedToPool -= OnElementAddedToPool;

		mCaster.SetGlobalSpeed(m_InitialSpeed);

		m_Element.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		m_Element = null;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		if(m_Element != null) {
			// Unhooks the collision handler, while the speed and m_Element are left for the pool
			// callback.
			m_Element.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		}
	}
}
