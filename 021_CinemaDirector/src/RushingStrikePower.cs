/*
 * Charges in slow motion, then launches the caster with an impulse toward the nearest enemy, or
 * along a random facing when there is none, carrying a trigger that handles hits. UnleashPower
 * locks input, subscribes to pause and resume, and restarts the RushingActivated coroutine by
 * name. The coroutine makes the caster invincible and holds time scale at 0.2 for half a real
 * second. It then spawns the trigger and trail, disables knight collisions with enemies and
 * projectiles, and applies the impulse. ManagePowerDone undoes input, time scale, subscriptions,
 * collision rules, velocity and invincibility.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class RushingStrikePower : Power {
	private const string RUSHING_ACTIVATED_ID = "RushingActivated";
	private const string RUSHING_STRIKE_SFX_LINKAGE = "Power_RushingStrike";
	private RushingStrikeData mTypedPowerData;

	private CharacterController m_NearestEnemy;
	private PlayingFX m_Trail;
	private Vector3 m_StartingPos;
	private Vector3 m_toReachPos;
	private Rigidbody m_rigidBody;
	private RushingStrikeTrigger m_rushingTrigger;
	private StatusEffect m_Effect;
	/// <summary>
	/// Time scale that OnGameResumed restores: 0.2 during the charge and 1 after it.
	/// </summary>
	private float m_TimeScale;
	
	// Public methods
	public RushingStrikePower() : base() {}

	public override void Cast() {
		mTypedPowerData = mPowerData.SpecificData as RushingStrikeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower() {
		base.UnleashPower();
		
		mCaster.IsListeningInput = false;
		m_rigidBody = mCaster.GetComponent<Rigidbody>();
		m_NearestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);

		MonoSingleton<CombatManager>.Instance.GamePaused += OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;

		// String-based coroutine calls must match the method name exactly, and stopping first
		// keeps only one charge running.
		StopCoroutine(RUSHING_ACTIVATED_ID);
		StartCoroutine(RUSHING_ACTIVATED_ID);
	}

	private void OnGamePaused() {
		Time.timeScale = 0.0f;
	}

	private void OnGameResumed() {
		Time.timeScale = m_TimeScale;
	}

	/// <summary>
	/// Used as the vortex effect's lifetime.
	/// </summary>
	const float FAIL_SAFE_TIMER = 3.0f;

	public IEnumerator RushingActivated() {
		m_TimeScale = 0.2f;
		SetInvulnarableEffect();
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(RUSHING_STRIKE_SFX_LINKAGE);
		PlayPowerFX(mTypedPowerData.m_ChargeFX, mCaster.transform.position, Vector3.zero, 0.240f, 0.2f, false);

		if(m_NearestEnemy != null) {
			mCaster.transform.LookAt(m_NearestEnemy.transform.position);
		} else {
			mCaster.transform.eulerAngles = new Vector3(0.0f, (UnityEngine.Random.value * 360.0f), 0.0f);
		}

		mCaster.AddGlowEffect(true, 0.2f, Color.white, -1.0f, -1.0f);
	
		Time.timeScale = m_TimeScale;

		float time = 0.0f;
		// Counts unscaled time only while not paused, so the slow-motion charge lasts 0.5 real
		// seconds despite the 0.2 scale, and pausing extends it.
		while(time < 0.5f) {
			if(BelmeZa.MonoSingleton<CombatManager>.Instance.IsGamePaused()) {
				Time.timeScale = 0.0f;
			}

			if(Time.timeScale > 0.0f) {
				time += Time.unscaledDeltaTime;
			}
			yield return null; 
		}
		
		Time.timeScale = 1.0f;

		// m_TimeScale is also set to 1, so a resume after this point no longer brings back slow
		// motion.
		m_TimeScale = Time.timeScale;		
		PlayingFX triggerFx = PlayPowerFX(mTypedPowerData.m_RushingTrigger, Vector3.zero, Vector3.zero, 0.0f, -1.0f, false);
		m_rushingTrigger = triggerFx.GetComponent<RushingStrikeTrigger>();
		// The trigger is deactivated while it is reparented and aligned, then reactivated in
		// place.
		m_rushingTrigger.gameObject.SetActive(false);
		m_rushingTrigger.transform.parent = mCaster.transform;
		m_rushingTrigger.transform.localPosition = Vector3.zero;
		m_rushingTrigger.transform.forward = mCaster.VisualTransform.transform.forward;
		
		m_rushingTrigger.gameObject.SetActive(true);
		
		Vector3 trailPos = m_rushingTrigger.transform.forward.normalized;
		m_Trail = PlayPowerFX(mTypedPowerData.m_TrailFX, Vector3.zero, trailPos, 1.0f, -1.0f, false);
		m_Trail.transform.parent = mCaster.VisualTransform;
		m_Trail.transform.localPosition = Vector3.zero;
		
		m_StartingPos = mCaster.transform.position;
		m_toReachPos = new Vector3(m_StartingPos.x - mTypedPowerData.m_MaxRange, m_StartingPos.y, m_StartingPos.z);
		
		if(m_NearestEnemy != null) {
			m_rushingTrigger.transform.forward = mCaster.VisualTransform.transform.forward;
				
			// The direction to the enemy is normalized, so the impulse strength is m_RushSpeed
			// whatever the distance.
			m_toReachPos = m_NearestEnemy.transform.position - mCaster.transform.position;
			m_toReachPos = m_toReachPos.normalized;

			HitData hitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
			hitData.PowerColor = mPowerData.PowerColor;
			// Base damage is scaled by m_AttackPercentModifierBoss, and without an enemy the
			// trigger gets no hit data.
			hitData.AttackPowerPercent = mTypedPowerData.m_AttackPercentModifierBoss;
			m_rushingTrigger.Init(hitData, mTypedPowerData.m_ImpactFX, mTypedPowerData);
		} else {
			m_rushingTrigger.Init(null, mTypedPowerData.m_ImpactFX, mTypedPowerData);
		}
		
		PlayPowerFX(mTypedPowerData.m_VortexFX, mCaster.transform.position, mCaster.transform.forward, FAIL_SAFE_TIMER, -1.0f, false);
		
		// Each rule is only set when not already set, and ManagePowerDone clears both afterwards.
		if(!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY)) {
			Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, true);
		}
		
		if(!Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE)) {
			Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, true);
		}
		
		// Without an enemy the caster rushes along its random facing. For example, an m_RushSpeed
		// of 100 on a unit direction gives an impulse of 100.
		Rush( m_NearestEnemy != null ? m_toReachPos : mCaster.transform.forward);
	}
	
	private void Rush(Vector3 a_Direction) {
		// Zeroing velocity first makes the rush independent of earlier movement.
		ResetVelocity();
		m_rigidBody.AddForce(a_Direction * mTypedPowerData.m_RushSpeed, ForceMode.Impulse);
	}
	
	private void SetInvulnarableEffect() {
		m_Effect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor, true);
		
		if(m_Effect != null) {
			StatusEffectData effectData = new StatusEffectData();
			effectData.m_Duration = GetDuration();
			effectData.m_StatusClass = typeof(InvincibilityEffect);
			effectData.m_PowerColor = mPowerData.PowerColor;
			effectData.m_PowerElement = mPowerData.m_PowerElement;
			m_Effect.Init(effectData);
		}
	}
	
	private void ResetVelocity() {
		if(m_rigidBody != null) {
			m_rigidBody.velocity = Vector3.zero;
			m_rigidBody.angularVelocity = Vector3.zero;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		// Stops the charge coroutine if the power ends mid-charge, before the time scale is reset.
		StopAllCoroutines();
		if(mCaster != null) {
			mCaster.IsListeningInput = true;
		}

		Time.timeScale = 1.0f;
		MonoSingleton<CombatManager>.Instance.GamePaused -= OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;		

		if(Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY)) {
			Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, false);
		}
		
		if(Physics.GetIgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE)) {
			Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, false);
		}
		
		if(m_rigidBody != null) {
			ResetVelocity();
			m_rigidBody = null;
		}
		
		if(m_Effect != null) {
			m_Effect.EndEffect();
			m_Effect = null;
		}
	}
}
