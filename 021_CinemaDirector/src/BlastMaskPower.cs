/*
 * UnleashPower starts ActivateDashSequence, which runs the whole cast step by step. It locks
 * input, grants invincibility and turns off collisions. It then throws the mask, waits for the
 * fall and the dust, and hides the knight. Next it aims, slows time for half a second of real
 * time, and dashes for one second. m_Orientation carries that dash to FixedUpdate, which
 * accelerates and then decelerates the rigidbody. During the dash, Update refreshes a TargetHelper
 * that hits, knocks up and later stuns nearby enemies. ManagePowerDone undoes every change,
 * including the global physics and time scale settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Once activated, the caster tosses its mask in his forward direction.
/// Where the mask hit's the ground, it will stick there. The caster will immediately dash in the direction of his mask (the mask's forward).
/// Once he reaches destination, the mask will disappear. On the other side, 
/// the knight will get close to every monster in its vicinity from the dash, 
/// knock them into the air then apply a stun after a delay. The knight is invulnerable while the dash is activated.
/// </summary>
public class BlastMaskPower : Power
{
	private InvincibilityEffect m_Effect;
	private BlastMaskData m_Data = null;
 	private HitData m_HitData = null;
	private Animator m_Animator;
	private Transform m_MaskTransf;
	private StatusEffectData m_StunData = null;
	private PlayingFX m_MaskFX;
	private Rigidbody m_KnightBody = null;
	private CombatCamera m_Cam;
	private TargetHelper m_TargetHelper = null;
	/// <summary>
	/// Both waits are 0.4 seconds and are cached so the coroutines can reuse them.
	/// </summary>
	private WaitForSeconds m_EnemyFallDownDelay = new WaitForSeconds(0.4f);
	private WaitForSeconds m_MicroDelay = new WaitForSeconds(0.4f);

	private Vector3 m_NewVelocity;
	/// <summary>
	/// 1 makes FixedUpdate accelerate, -1 makes it decelerate, and 0 leaves the rigidbody alone.
	/// </summary>
	private int m_Orientation = 0;
	private float m_PowerDuration;
	private float m_TimeScale;

	private const string APP 		= "Appear_SFX", 
						FALL 		= "Fall_SFX", 
						RUSH 		= "Rush_SFX", 
						OUT_TRIGGER = "to_out",
						KNOCKED_ID	= "MaskBlast";
						
	private const float MINOR_FX_DURATION = 2.5f, 
						DIST_EPSILON = 1.5f,
						MAX_DASH_DURATION = 1f,
						BASE_TIME_SCALE = 0.2f;

	public override void Cast()
	{
		m_Data = (mPowerData.SpecificData as BlastMaskData);
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_PowerDuration = GetDuration();

		InitData();
		// The rigidbody is needed by FixedUpdate, which does nothing until the sequence sets
		// m_Orientation to 1.
		m_KnightBody = mCaster.GetComponent<Rigidbody>();

		StartCoroutine("ActivateDashSequence");
	}

	private void Update()
	{
		if (m_TargetHelper != null)
			m_TargetHelper.UpdateTargets();
	}

	private void FixedUpdate()
	{
		if (m_Orientation == 1) 
		{
			Accelerate();
		}

		if (m_Orientation == -1) 
		{
			Decelerate();
		}
	}

	private void Accelerate()
	{
		m_NewVelocity = m_KnightBody.velocity;
		// Adds DashSpeed times the physics step each tick; at DashSpeed 20 and a 0.02 step, speed
		// rises 0.4 per tick and reaches 20 from rest in 50 ticks.
		m_NewVelocity += mCaster.transform.forward * m_Data.m_DashSpeed * Time.fixedDeltaTime;

		if (m_NewVelocity.magnitude >= m_Data.m_DashSpeed) 
		{
			m_Orientation = -1;
			// Clamps the velocity to exactly DashSpeed along the caster's facing before
			// deceleration begins.
			m_NewVelocity = mCaster.transform.forward * m_Data.m_DashSpeed;
		}

		m_KnightBody.velocity = m_NewVelocity;
	}

	private void Decelerate()
	{
		m_NewVelocity = m_KnightBody.velocity;
		m_NewVelocity -= mCaster.transform.forward * m_Data.m_DecelerationSpeed * Time.fixedDeltaTime;

		if (m_NewVelocity.magnitude <= 0) 
		{
			m_Orientation = 0;
			m_NewVelocity.x = 0;
			m_NewVelocity.y = 0;
			m_NewVelocity.z = 0;
		}

		m_KnightBody.velocity = m_NewVelocity;
	}

	/// <summary>
	/// Where the data is initialized.
	/// </summary>
	private void InitData()
	{
		m_Orientation = 0;

		m_NewVelocity.x = 0;
		m_NewVelocity.y = 0;
		m_NewVelocity.z = 0;

		// One HitData is built per cast and shared by every enemy the dash catches.
		m_HitData = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent = m_Data.m_APPercent,
			PowerColor = mPowerData.PowerColor,
			HitFX = m_Data.m_HitFX,
			FxPoolName = "Power"
		};
			
		m_StunData = new StatusEffectData();
		m_StunData.m_StatusClass = typeof(StunnedEffect);
		m_StunData.m_Caster = mCaster;
		m_StunData.m_Duration = m_Data.m_StunDuration;
		m_StunData.m_PowerColor = mPowerData.PowerColor;
		m_StunData.m_PowerElement = mPowerData.m_PowerElement;
	}

	/// <summary>
	/// Activates the dash, while the mask also flies in the air.
	/// </summary>
	/// <returns>
	/// Wait for animation: mask in the air and doing its job.
	/// </returns>
	private IEnumerator ActivateDashSequence()
	{
		SetupDash(true);
		InitMask();
		
		// The fall sound is parented to the mask so it follows the mask's animation.
		GameAudioManager.Instance.Play3DSoundWithParent(FALL, m_MaskTransf);

		yield return new WaitForSeconds(m_Data.m_MaskFallAnimTiming);

		PlayPowerFX(m_Data.m_DustFX, mCaster.Position, Vector3.zero, MINOR_FX_DURATION);

		m_Cam = CombatManager.Instance.GetCombatCamera;

		if (m_Cam)
			m_Cam.AddCameraShake(m_Data.m_MaskFallCamShake);

		ToggleKnightVisibility(false);
		
		yield return new WaitForSeconds(m_Data.m_DustSettleTime);

		// The dash aims at the farthest enemy, or at a random point between the minimum and
		// maximum dash distances if no enemy is found.
		Vector3 targetVec = GetDesignatedTarget();
		Vector3 dir = targetVec - mCaster.Position;
		// Pushes the aim point further along the caster-to-target line; a target 6 units away with
		// an extra distance of 2 gives an aim point 8 units away.
		targetVec += dir.normalized * m_Data.m_ExtraDashDistance;
		targetVec.y = BASE_TIME_SCALE;

		m_TimeScale = BASE_TIME_SCALE;
		mCaster.transform.LookAt(targetVec);
		m_MaskFX.transform.LookAt(targetVec);
		m_MaskFX.SetParent(mCaster.transform);

		// This is the time left after both waits; a duration of 4 with a settle time of 0.5 and a
		// fall time of 1 leaves 2.5 for the trail, rush and vortex effects.
		float durNerw = m_PowerDuration - (m_Data.m_DustSettleTime + m_Data.m_MaskFallAnimTiming);

		PlayingFX trail = PlayPowerFX(m_Data.m_TrailFX, mCaster.Position, mCaster.transform.forward, durNerw);
		trail.SetParent(mCaster.transform);

		PlayingFX rush = PlayPowerFX(m_Data.m_RushFX, mCaster.Position, mCaster.transform.forward, durNerw);

		PlayPowerFX(m_Data.m_VortexFX, mCaster.Position, mCaster.transform.forward, durNerw);

		//BEFORE THE DASH, WE CUT DOWN TIME SCALE FOR FX PURPOSES.
		float dashBackup = MAX_DASH_DURATION;
		Time.timeScale = m_TimeScale;
		float time = 0;

		// Counts unscaled time, so the slow motion lasts 0.5 real seconds whatever the time scale;
		// a pause sets the scale to 0, and the count stops.
		while(time < MAX_DASH_DURATION / 2)
		{
			if(CombatManager.Instance.IsGamePaused())
			{
				Time.timeScale = 0f;
			}
			if(Time.timeScale > 0)
				time += Time.unscaledDeltaTime;
			yield return null;
		}

		Time.timeScale = 1f;
		m_TimeScale = Time.timeScale;

		//CC HELPER: Create a helper for cc purposes
		CreateTargetHelper();

		//CASTER STARTS TO MOVE
		GameAudioManager.Instance.Play3DSoundWithParent(RUSH, mCaster.transform);
		// From here FixedUpdate moves the knight; the dash uses the facing set by LookAt, not the
		// aim point's distance.
		m_Orientation = 1;

		// The dash always lasts MAX_DASH_DURATION of scaled time.
		while (dashBackup > 0) 
		{
			dashBackup -= Time.deltaTime;
			yield return null;
		}

		// The velocity is stopped and the helper removed together, so no enemy is caught after the
		// dash ends.
		StopDash();
		DeleteTargetHelper();

		m_Animator.SetTrigger(OUT_TRIGGER);

		trail.AddToPool();
		trail = null;

		rush.AddToPool();
		rush = null;

		// The knight stays hidden for 0.4 seconds while the mask's exit animation plays.
		yield return m_MicroDelay;

		ToggleKnightVisibility(true);
		mCaster.IsListeningInput = true;
	}

	/// <summary>
	/// Setups the dash.
	/// </summary>
	/// <param name='aIsStart'>
	/// Was the power cast/activated?
	/// </param>
	private void SetupDash(bool aIsStart)
	{
		if (mCaster != null)
		{
			mCaster.IsListeningInput = !aIsStart;
			SetInvulnerable(aIsStart);
		}

		// These collision settings are global, so only SetupDash(false) in ManagePowerDone puts
		// them back.
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.ENEMY, aIsStart);
		Physics.IgnoreLayerCollision(LayerConstants.KNIGHT, LayerConstants.PROJECTILE, aIsStart);
	}

	private void SetInvulnerable(bool a_IsInvulnerable)
	{
		if (a_IsInvulnerable)
		{
			// Any earlier invincibility from this power is ended before a new one is added.
			if (m_Effect != null)
				m_Effect.EndEffect();

			m_Effect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor, true);

			if (m_Effect != null)
			{
				StatusEffectData l_EffectData = new StatusEffectData();

				// Invincibility lasts the full power duration, not only the dash.
				l_EffectData.m_Duration = GetDuration();
				l_EffectData.m_StatusClass = typeof(InvincibilityEffect);
				l_EffectData.m_PowerColor = m_Data.GenericData.PowerColor;
				l_EffectData.m_PowerElement = mPowerData.m_PowerElement;

				m_Effect.Init(l_EffectData);
			}
		}
		else
		{
			if(m_Effect != null)
				m_Effect.EndEffect();
		}
	}

	private void StopDash()
	{
		m_Orientation = 0;

		m_NewVelocity.x = 0;
		m_NewVelocity.y = 0;
		m_NewVelocity.z = 0;

		m_KnightBody.velocity = Vector3.zero;
		m_KnightBody.angularVelocity = Vector3.zero;
	}

	private void ToggleKnightVisibility(bool aSetVisible)
	{
		if (mCaster != null)
		{
			Renderer l_Renderer;
			for (int i = 0; i < mCaster.VisualReference.RendererList.Count; i++) {
				l_Renderer = mCaster.VisualReference.RendererList [i];
				l_Renderer.enabled = aSetVisible;
			}
		}
	}

	private Vector3 GetDesignatedTarget()
	{
		CharacterController l_Enemy = CombatEnemyUtil.GetFarthestEnemy(mCaster.Position);
		return l_Enemy ? l_Enemy.Position : CombatEnemyUtil.GetRandomPositionAroundPosition(mCaster.Position, m_Data.m_MaxDashDistance, m_Data.m_MinDashDistance);
	}

	private void InitMask()
	{
		m_MaskFX = PlayPowerFX(m_Data.m_MaskFX, mCaster.Position, Vector3.zero, m_PowerDuration + m_Data.m_WaitingTimeFadeParticules);

		FXReference l_FXRef = m_MaskFX.GetComponentInChildren<FXReference>();
		m_Animator = l_FXRef.GetSpecificChild(0).GetComponent<Animator>();
		m_MaskTransf = m_Animator.transform;
		GameAudioManager.Instance.Play3DSound(APP, m_MaskTransf.position, 0, 500);
	}

	//CC HELPER: This three methods will create a dynamic helper to catch enemies while the dash is being casted.

	private void CreateTargetHelper()
	{
		// While the helper exists, Update calls UpdateTargets each frame, and newly found
		// characters reach OnCharacterAdded.
		m_TargetHelper = new TargetHelper();
		m_TargetHelper.OnCharacterAdded = OnCharacterAdded;
		m_TargetHelper.RefreshTargetRule = RefreshTargetRule;
	}

	private void DeleteTargetHelper()
	{
		if (m_TargetHelper != null)
		{
			m_TargetHelper.OnCharacterAdded = null;
			m_TargetHelper.RefreshTargetRule = null;
			m_TargetHelper.ClearTargets();
			m_TargetHelper = null;
		}
	}

	private List<CharacterController> RefreshTargetRule() 
	{
		// Enemies are caught within 2.3 units of the rigidbody, not the caster's transform.
		return CombatEnemyUtil.GetEnemiesInRange(m_KnightBody.position, 2.3f);
	}

	private void OnCharacterAdded(CharacterController a_Character) 
	{
		if (a_Character.IsTargetable()) 
		{
			a_Character.ReceiveHit(m_HitData);

			// Enemies that die from the hit, or are immune to crowd control, take damage but are
			// not knocked up.
			if(a_Character.HP > 0 && !a_Character.IsImmuneToCrowdControl) 
			{
				a_Character.KnockBack(Vector3.up, m_Data.m_KnockbackStr);
				a_Character.GetCrowdControlled(new CrowdControlledInfo(KNOCKED_ID, typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor));

				// This handler is removed when the knock-up ends, or for every alive enemy in
				// ManagePowerDone.
				a_Character.CrowdControlledBehaviorDone += OnBehaviourDone;

				StartCoroutine("PushEnemyBackDown", a_Character);
			}
		}
	}

	private IEnumerator PushEnemyBackDown(CharacterController aFlyingEnemy)
	{
		// After 0.4 seconds the enemy is pushed down with the same strength that lifted it.
		yield return m_EnemyFallDownDelay;
		aFlyingEnemy.KnockBack(Vector3.down, m_Data.m_KnockbackStr);
	}

	private void OnBehaviourDone(CharacterController aEnemy, string aCCID) 
	{
		// Other crowd-control endings are ignored, and the handler stays attached for them.
		if (aCCID == KNOCKED_ID) 
		{
			aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;

			if (m_Cam)
				m_Cam.AddCameraShake(m_Data.m_EnemyFallCamShake);

			PlayPowerFX(m_Data.m_CrackFX, aEnemy.Position, Vector3.zero, MINOR_FX_DURATION);

			StunnedEffect l_StunEffect = aEnemy.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);

			if(l_StunEffect != null)
				l_StunEffect.Init(m_StunData);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stopping the coroutines first keeps the sequence and pending push-downs from acting
		// after cleanup.
		StopAllCoroutines();
		DeleteTargetHelper();
		ToggleKnightVisibility(true);

		SetupDash(false);
		StopDash();

		// This brings time back to normal if the power ends during the slow motion.
		Time.timeScale = 1f;

		m_HitData = null;

		if (mCaster != null)
			mCaster.VisualReference.enabled = false;

		List<CharacterController> a_AliveEnemies = CombatEnemyUtil.GetAliveEnemyList();
		
		CharacterController a_Enemy;
		StunnedEffect l_StunEffect;
		// This ends any StunnedEffect found on an alive enemy, whatever caused it, and releases
		// the knock-up.
		for (int i = 0; i < a_AliveEnemies.Count; ++i)
		{
			a_Enemy = a_AliveEnemies[i];
			l_StunEffect = a_Enemy.GetComponent<StunnedEffect>();

			if (l_StunEffect != null)
				l_StunEffect.EndEffect();

			a_Enemy.CrowdControlledBehaviorDone -= OnBehaviourDone;

			if(a_Enemy.IsCrowdControlled(KNOCKED_ID))
				a_Enemy.ReleaseCrowdControl(KNOCKED_ID);
		}
	}
}
