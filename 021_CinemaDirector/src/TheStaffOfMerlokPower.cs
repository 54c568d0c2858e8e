/*
 * Runs one long staged power around the combat zone center, made of up to five optional phases: a
 * damaging stronghold zone, charging unicorns that knock enemies up, a battle cry that stuns and
 * heals, a time breach that paralyzes every targetable enemy, and a sun flare that blinds and
 * burns. m_AvailablePowers picks which phases run. DetermineFullPowerDuration adds up the same
 * waits that FullPowerCast yields on, so the two must be changed together. After the stronghold
 * phase, a staff laser coroutine runs alongside the remaining phases and follows the nearest
 * enemy. ManagePowerDone stops the looping sounds and drops the unicorn subscriptions, with no
 * fade when the power is canceled.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class TheStaffOfMerlokPower : MerlokPower
{
	/// <summary>
	/// Assigned in Cast with an "as" cast, so it is null if the specific data is of another type.
	/// Every phase reads it, so any read after that would throw.
	/// </summary>
	private TheStaffOfMerlokData m_TypedPowerData = null;
	/// <summary>
	/// Staff visual spawned at the start of FullPowerCast. DissolveStaff reads it without a null
	/// check, so it must be set before that call.
	/// </summary>
	private PlayingFX m_StaffFX = null;
	/// <summary>
	/// Read once in Init. The staff, stronghold, battle cry and laser target search all stay
	/// anchored here for the whole cast.
	/// </summary>
	private Vector3 m_CenterPosition = default(Vector3);
	/// <summary>
	/// Kept so DeactivatePassiveEffect can end the heal early. Null means no passive heal is
	/// active.
	/// </summary>
	private HealEffect m_PassiveHealing = null;

	//Staff data
	private CharacterController m_CurrentTarget = null;
	/// <summary>
	/// Aim point the beam keeps when no living enemy is in range, so the beam holds its last
	/// direction. Until a target is first found it is world point (0,0,1).
	/// </summary>
	private Vector3 m_LastTargetPosition = Vector3.forward;

	//Stronghold data
	private AudioObject m_StrongholdLoopSfx = null;
	/// <summary>
	/// Yaw in degrees applied to unicorns that spawn on the side that travels along Vector3.left,
	/// which turns them to face the other way.
	/// </summary>
	private const float BACKWARD_ANGLE = 180.0f;

	//Unicorn data
	private HitData m_UnicornHitData = null;
	/// <summary>
	/// The three unicorn lists are created in CastUniorn and cleared and set to null in
	/// StopUnicorns. Outside the unicorn phase they are null, which the null checks in StopUnicorns
	/// rely on.
	/// </summary>
	private List<PlayingFX> m_UnicornHitterFXList = null;
	private List<UnicornMightHitter> m_UnicornHitterList = null;
	private List<CharacterController> m_UnicornHitEnemyList = null;
	/// <summary>
	/// MIN_SCREEN and MAX_SCREEN set the vertical screen ratios used to spread the unicorn spawn
	/// rows; the formula is traced in CastUniorn.
	/// </summary>
	private const float MIN_SCREEN = 0.2f;
	private const float MAX_SCREEN = 0.8f;
	/// <summary>
	/// One id both applies the knock-up and recognizes its end in OnLanded. Other crowd controls
	/// ending on the same enemy are ignored because their id differs.
	/// </summary>
	private const string KNOCKED_ID = "MerlokUnicornKnockUp";

	//TimeBreach data
	private AudioObject m_TimeAppearSfx = null;

	//SunFlare data
	private PlayingFX m_BeamFx = null;
	private PlayingFX m_GroundBeamFx = null;

	/// <summary>
	/// False when there is no target or the target has died, which makes SeekTarget look for a new
	/// one.
	/// </summary>
	private bool m_TargetExists { get { return m_CurrentTarget != null && ! m_CurrentTarget.IsDead(); } }

	public override void Cast()
	{
		// Init, DetermineFullPowerDuration and every phase dereference this field, so it is
		// assigned before base.Cast.
		m_TypedPowerData = mPowerData.SpecificData as TheStaffOfMerlokData;
		base.Cast();
	}

	protected override void Init()
	{
		// The center is taken from the combat zone that is current at init. It is not refreshed if
		// the zone changes mid-cast.
		m_CenterPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
		DetermineAvailablePowers(m_TypedPowerData);
		DetermineFullPowerDuration();
	}

	protected override void DetermineFullPowerDuration()
	{
		// Reset to zero so a second cast starts from scratch instead of adding to the old total.
		// Example: intro 2, pause 0.5, stronghold 4, unicorn 3, battle cry 2, time 3, sun 5, fade
		// 1 gives 1 + 2 + 4 + 3 + 2 + 3 + 5 + 1 = 21 seconds.
		m_TypedPowerData.Duration = 0f;

		m_TypedPowerData.Duration += m_TypedPowerData.m_PowerIntroDuration / 2f;
		m_TypedPowerData.Duration += m_TypedPowerData.m_PauseBetweenPowers * 4f;

		// The index order is the order of the phases: 0 stronghold, 1 unicorn, 2 battle cry, 3
		// time breach, 4 sun flare. A missing stronghold is replaced by the second half of the
		// intro, just as FullPowerCast waits.
		if (m_AvailablePowers[0])
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_StrongholdDuration;
		}
		else
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_PowerIntroDuration / 2f;
		}

		if (m_AvailablePowers[1])
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_UnicornDuration;
		}

		if (m_AvailablePowers[2])
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_BattleCryDuration;
		}

		if (m_AvailablePowers[3])
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_TimeDuration;
		}

		// With no sun flare, FullPowerCast waits one extra pause instead, so that pause is counted
		// here.
		if (m_AvailablePowers[4])
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_SunDuration;
		}
		else
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_PauseBetweenPowers;
		}

		// The fade wait is added only when positive, matching the final conditional wait in
		// FullPowerCast.
		if (m_TypedPowerData.m_WaitingTimeFadeParticules > 0f)
		{
			m_TypedPowerData.Duration += m_TypedPowerData.m_WaitingTimeFadeParticules;
		}
	}

	public override void UnleashPower ()
	{
		base.UnleashPower();

		StartCoroutine(FullPowerCast());
	}

	private IEnumerator FullPowerCast()
	{
		// Intro effect at the center. Its fifth argument is its lifetime minus the fade time,
		// which is the same pattern most effect calls in this class use.
		PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero,
		            m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		            false);

		// The aura lasts the whole Duration and is parented to the caster so it follows them. Its
		// sound stops early by the fade time.
		PlayingFX auraParticles = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero,
		                                      m_TypedPowerData.Duration, m_TypedPowerData.Duration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		                                      false);
		auraParticles.transform.SetParent(mCaster.transform);
		m_AuraSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform, 1f, m_TypedPowerData.Duration - m_TypedPowerData.m_WaitingTimeFadeParticules);

		// The staff effect gets -1 as its fifth argument. It is ended through the Dissolve trigger
		// in DissolveStaff instead.
		m_StaffFX = PlayPowerFX(m_TypedPowerData.m_StaffFx, m_CenterPosition, Vector3.zero,
		                        m_TypedPowerData.Duration, -1f,
		                        false);

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ActivationSfx, m_CenterPosition);
		// The staff-appear sound runs on its own delay so this sequence is not held up.
		StartCoroutine(PlayDelayedActivateSound());

		// The first half of the intro always elapses. The second half is skipped only when the
		// stronghold phase takes its place.
		yield return new WaitForSeconds (m_TypedPowerData.m_PowerIntroDuration / 2f);

		if(m_AvailablePowers[0])
		{
			CastStronghold();
			yield return new WaitForSeconds (m_TypedPowerData.m_StrongholdDuration);
			StopStronghold();
		}
		else
		{
			yield return new WaitForSeconds (m_TypedPowerData.m_PowerIntroDuration / 2f);
		}

		// The laser runs in parallel. This coroutine does not wait for it, so the later phases
		// overlap the beam.
		StartCoroutine(FireStaffLaser(GetLaserDuration()));

		yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

		if(m_AvailablePowers[1])
		{
			CastUniorn();
			yield return new WaitForSeconds (m_TypedPowerData.m_UnicornDuration);
			StopUnicorns();
		}

		yield return new WaitForSeconds (m_TypedPowerData.m_PauseBetweenPowers);

		if(m_AvailablePowers[2])
		{
			CastBattleCry();
			yield return new WaitForSeconds (m_TypedPowerData.m_BattleCryDuration);
		}

		yield return new WaitForSeconds (m_TypedPowerData.m_PauseBetweenPowers);

		if(m_AvailablePowers[3])
		{
			CastTimeBreach();
			yield return new WaitForSeconds(m_TypedPowerData.m_TimeDuration);
			StopTimeBreach();
		}

		yield return new WaitForSeconds (m_TypedPowerData.m_PauseBetweenPowers);

		// The staff dissolves before the sun flare whether or not the sun phase is available.
		DissolveStaff();

		if(m_AvailablePowers[4])
		{
			CastSunFlare();
			yield return new WaitForSeconds(m_TypedPowerData.m_SunDuration);
		}
		else
		{
			yield return new WaitForSeconds (m_TypedPowerData.m_PauseBetweenPowers);
		}

		if(m_TypedPowerData.m_WaitingTimeFadeParticules > 0f)
		{
			yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);
		}
	}

	/// <summary>
	/// Each Stop method checks for null or resets its own state, so it is harmless when its phase
	/// never ran or has already stopped. A cancel makes the sounds stop with no fade.
	/// </summary>
	protected override void ManagePowerDone(bool aIsPowerCanceled)
	{
		StopStronghold(aIsPowerCanceled);
		StopUnicorns(aIsPowerCanceled);
		StopTimeBreach(aIsPowerCanceled);

		base.ManagePowerDone(aIsPowerCanceled);
	}

	protected override void ActivatePassiveEffect()
	{
		// The heal status is added before it is configured. Init then gives it a duration equal to
		// the whole power Duration.
		m_PassiveHealing = mCaster.AddStatusEffect<HealEffect>(m_TypedPowerData.GenericData.PowerColor ,false);
		HealEffectData healData = new HealEffectData( m_TypedPowerData.m_PassiveHealValue , m_TypedPowerData.m_PassiveHealFrequency, 0 )
		{
			m_Duration = m_TypedPowerData.Duration,
			m_Caster = mCaster,
			m_StatusClass = typeof(HealEffect),
			m_PowerColor = m_TypedPowerData.GenericData.PowerColor,
			m_PowerElement = m_TypedPowerData.GenericData.m_PowerElement
		};
		m_PassiveHealing.Init(healData);
	}

	protected override void DeactivatePassiveEffect()
	{
		// The field is nulled after EndEffect so a second deactivation does nothing.
		if(m_PassiveHealing != null)
		{
			m_PassiveHealing.EndEffect();
			m_PassiveHealing = null;
		}
	}

	private IEnumerator PlayDelayedActivateSound()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_StaffDelayBeforeAppear);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_StaffAppearSfx, m_CenterPosition);
	}

	//Active
	private IEnumerator FireStaffLaser(float aLaserDuration)
	{
		// One HitData is built once and reused for every laser tick on every enemy.
		HitData laserHit = new HitData(m_TypedPowerData.m_StaffBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement )
		                                                                   {
			AttackPowerPercent = m_TypedPowerData.m_StaffAPRatio,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			HitFXColors = m_TypedPowerData.m_ImpactColor,
			FxPoolName = "Power",
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

		float elapsedTime = 0f;
		// Starting at zero makes the first tick of the loop deal damage right away, unlike the
		// stronghold, whose first hit waits one full period.
		float laserDamageCooldown = 0f;

		m_BeamFx = PlayPowerFX(m_TypedPowerData.m_StaffBeamFX, m_CenterPosition + m_TypedPowerData.m_StaffBeamOriginOffset, Vector3.forward + Vector3.down,
		                       aLaserDuration, aLaserDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		                       false);

		yield return new WaitForSeconds(m_TypedPowerData.m_StaffBeamActivationDuration);

		m_GroundBeamFx = PlayPowerFX(m_TypedPowerData.m_StaffBeamGroundImpactFX, m_CenterPosition, Vector3.zero,
		                             aLaserDuration - m_TypedPowerData.m_StaffBeamActivationDuration,
		                             aLaserDuration - m_TypedPowerData.m_StaffBeamActivationDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		                             false);

		// Beam lifetime minus its warm-up and the fade, so damage stops before the visuals fade
		// out. Example: 14 - 1 - 1 leaves 12 seconds of damage.
		float remainingLaserDuration = aLaserDuration - m_TypedPowerData.m_StaffBeamActivationDuration - m_TypedPowerData.m_WaitingTimeFadeParticules;
		while(elapsedTime < remainingLaserDuration)
		{
			elapsedTime += Time.deltaTime;
			// SeekTarget uses m_BeamFx without a null check. It is only called inside this loop,
			// where m_BeamFx is set.
			SeekTarget();
			MoveGroundFX();

			laserDamageCooldown -= Time.deltaTime;
			if(laserDamageCooldown <= 0f)
			{
				laserDamageCooldown = m_TypedPowerData.m_StaffDamageFrequency;

				// Damage is centered on the ground-impact effect, which MoveGroundFX keeps under
				// the beam.
				List<CharacterController> ennemies = CombatEnemyUtil.GetEnemiesInRange(m_GroundBeamFx.transform.position, m_TypedPowerData.m_StaffDamageRadius);
				foreach(CharacterController enemy in ennemies)
				{
					enemy.ReceiveHit(laserHit);
					// The caster heals once for every enemy that is dead right after this hit, so
					// one tick can heal several times.
					if(enemy.IsDead())
					{
						mCaster.Heal(m_TypedPowerData.m_StaffHealPercentOnKill, m_TypedPowerData.GenericData.m_PowerElement, m_TypedPowerData.GenericData.PowerColor);
					}
				}
			}

			yield return null;
		}

		// Clearing these makes MoveGroundFX return early once the loop is over.
		m_BeamFx = null;
		m_GroundBeamFx = null;
	}

	private void MoveGroundFX()
	{
		if(m_BeamFx == null || m_GroundBeamFx == null) return;

		RaycastHit hitInfos;
		// Casts along the beam's forward direction against the ground layer only. If nothing is
		// hit, the impact effect stays where it was.
		bool objectTouched = Physics.Raycast(m_BeamFx.transform.position, m_BeamFx.transform.forward, out hitInfos, Mathf.Infinity, (int)LayerMaskConstants.GROUND);

		if(objectTouched)
		{
			m_GroundBeamFx.transform.position = hitInfos.point;
		}
	}

	private void SeekTarget()
	{
		if(! m_TargetExists)
		{
			AcquireNewTarget();
		}

		// When no living target is found, the aim stays on the last known position.
		Vector3 targetPos = m_TargetExists ? m_CurrentTarget.transform.position : m_LastTargetPosition;
		m_LastTargetPosition = targetPos;
		Vector3 lookDir = (targetPos - m_BeamFx.transform.position).normalized;

		Quaternion targetRot = Quaternion.LookRotation(lookDir);
		// The interpolation factor depends on the frame time. Example: at 60 fps with speed 6, t =
		// 0.1, so each frame closes about 10 percent of the remaining angle.
		m_BeamFx.transform.rotation = Quaternion.Slerp(m_BeamFx.transform.rotation, targetRot, Time.deltaTime * m_TypedPowerData.m_StaffBeamRotationSpeed);
	}

	private void AcquireNewTarget()
	{
		// The search is centered on the zone center, not on the beam. It may return null, and
		// m_TargetExists handles that.
		m_CurrentTarget = CombatEnemyUtil.GetClosestEnemyInRange(m_CenterPosition, m_TypedPowerData.m_StaffRange);
	}

	private float GetLaserDuration()
	{
		// Takes away the tail that follows the staff's dissolve in FullPowerCast: the fade wait
		// plus the sun duration, or the pause that replaces it. Example: RemainingTime 20, fade 1,
		// sun 5 gives 14.
		float availableLaserDuration = RemainingTime - m_TypedPowerData.m_WaitingTimeFadeParticules;
		availableLaserDuration -= m_AvailablePowers[4] ? m_TypedPowerData.m_SunDuration: m_TypedPowerData.m_PauseBetweenPowers;
		return availableLaserDuration;
	}

	private void DissolveStaff()
	{
		// Only the first Animator found among the staff's children gets the trigger. Without one,
		// the staff ends only when its effect lifetime runs out.
		Animator visualsAnimators = m_StaffFX.GetComponentInChildren<Animator>();

		if(visualsAnimators != null)
		{
			visualsAnimators.SetTrigger("Dissolve");
		}
	}

	//Stronghold
	private void CastStronghold()
	{
		// The zone visual fades over its own stronghold fade time, while the icon uses the shared
		// fade wait.
		PlayPowerFX(m_TypedPowerData.m_StrongholdFX, m_CenterPosition, Vector3.zero,
		            m_TypedPowerData.m_StrongholdDuration, m_TypedPowerData.m_StrongholdDuration - m_TypedPowerData.m_StrongholdParticlesFadeTime,
		            false);

		PlayPowerFX(m_TypedPowerData.m_StrongholdIconFX, m_CenterPosition + m_TypedPowerData.m_StrongholdIconOffset, Vector3.zero,
		            m_TypedPowerData.m_StrongholdDuration, m_TypedPowerData.m_StrongholdDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		            false);

		// The loop sound is stored so StopStronghold can stop it at the end of the phase or on
		// cancel.
		m_StrongholdLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_StrongholdLoopSfx, m_CenterPosition);

		StartCoroutine(HandleStrongholdDamage());
	}

	private IEnumerator HandleStrongholdDamage()
	{
		float elapsedTime = 0f;
		// Starting at the full period delays the first hit. Example: duration 5, fade 1, frequency
		// 0.5 gives hits at about 0.5, 1.0, up to 4.0, so about 8 pulses.
		float attackCooldown = m_TypedPowerData.m_StrongholdHitFrequency;
		
		HitData cryHit = new HitData(m_TypedPowerData.m_StrongholdBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
		{
			AttackPowerPercent = m_TypedPowerData.m_StrongholdAPRatio,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_StrongholdHitFX,
			HitFXColors = m_TypedPowerData.m_ImpactColor,
			FxPoolName = "Power",
			HitSoundName = m_TypedPowerData.m_StrongholdHitSfx,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

		while(elapsedTime < m_TypedPowerData.m_StrongholdDuration - m_TypedPowerData.m_WaitingTimeFadeParticules)
		{
			elapsedTime += Time.deltaTime;
			attackCooldown -= Time.deltaTime;

			if(attackCooldown <= 0f)
			{
				attackCooldown = m_TypedPowerData.m_StrongholdHitFrequency;
				List<CharacterController> ennemies = CombatEnemyUtil.GetEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_StrongholdRadius);
				foreach(CharacterController enemy in ennemies)
				{
					enemy.ReceiveHit(cryHit);
				}
			}

			yield return null;
		}
	}

	private void StopStronghold(bool aIsCancelled = false)
	{
		if(m_StrongholdLoopSfx)
		{
			// The loop sound fades over the shared fade time, or stops at once when canceled.
			m_StrongholdLoopSfx.Stop(aIsCancelled ? 0.0f: m_TypedPowerData.m_WaitingTimeFadeParticules);
			m_StrongholdLoopSfx = null;
		}
	}

	//Unicorn
	private void CastUniorn()
	{
		// The hit is stored in a field because it is dealt later, in OnLanded, when a knocked-up
		// enemy comes back down.
		m_UnicornHitData = new HitData(m_TypedPowerData.m_UnicornBaseDamage, mCaster, mPowerData.m_PowerElement )
		{
			AttackPowerPercent = m_TypedPowerData.m_UnicornAPRatio,
			PowerColor = mPowerData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			HitFXColors = m_TypedPowerData.m_ImpactColor,
			FxPoolName = "Power",
			MerlokPowerWeakness = mPowerData.PowerID
		};

		m_UnicornHitterFXList = new List<PlayingFX>();
		m_UnicornHitterList = new List<UnicornMightHitter>();
		m_UnicornHitEnemyList = new List<CharacterController>();

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_UnicornAppearSfx, 1f, 0f);

		Camera combatCamera = MonoSingleton<CombatManager>.Instance.GetCamera;
		bool useRightSide = true;
		for(int i = 0; i < m_TypedPowerData.m_UnicornCount; ++i)
		{
			useRightSide = Random.Range(0, 2) == 1;
			// Example with 4 unicorns: the row ratios are 0.2, 0.4, 0.6, 0.8. The x ratio is 0 for
			// the side that then moves along Vector3.left and 1 for the other side. Each side is
			// picked at random for every unicorn.
			Vector3 initialPosition = CombatEnemyUtil.GetWorldPositionByRatio(combatCamera, new Vector2(useRightSide ? 0 : 1, MIN_SCREEN + i * ( MAX_SCREEN / m_TypedPowerData.m_UnicornCount)), 100.0f);

			PlayingFX unicornFX = PlayPowerFX(m_TypedPowerData.m_UnicornFX, initialPosition, Vector3.zero, m_TypedPowerData.m_UnicornDuration, -1f, false);
			UnicornMightHitter hitter = unicornFX.GetComponent<UnicornMightHitter>();
			hitter.Init(useRightSide ? Vector3.left : Vector3.right, m_TypedPowerData.m_UnicornMoveSpeed);
			// StopUnicorns removes this handler, so hits after the phase ends are ignored.
			hitter.OnEnemyHit += OnUnicornHit;

			if(useRightSide)
			{
				unicornFX.transform.Rotate(0, BACKWARD_ANGLE, 0);
			}

			m_UnicornHitterList.Add(hitter);
			m_UnicornHitterFXList.Add(unicornFX);
		}
	}

	private void OnUnicornHit(CharacterController aKnockedUpEnemy)
	{
		// The list keeps each enemy from being handled twice within one unicorn cast, even if
		// several unicorns pass through it.
		if(! m_UnicornHitEnemyList.Contains(aKnockedUpEnemy))
		{
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_UnicornEnnemyHitSfx, aKnockedUpEnemy.Position);
			PlayPowerFX(m_TypedPowerData.m_ImpactFX, aKnockedUpEnemy.Position + Vector3.up, Vector3.zero,
			            1f, -1f, false);

			m_UnicornHitEnemyList.Add(aKnockedUpEnemy);
			// Dead enemies leave the list through this handler, and StopUnicorns unsubscribes the
			// enemies that remain.
			aKnockedUpEnemy.DeathReached += OnDeathReached;
			if(aKnockedUpEnemy.IsImmuneToCrowdControl)
			{
				// Enemies immune to crowd control skip the knock-up but still get the landing
				// damage and drops straight away.
				OnLanded(aKnockedUpEnemy, KNOCKED_ID);
			}
			else
			{
				StartCoroutine(UnicornHitEnemiesUp(aKnockedUpEnemy));
			}
		}
	}

	private IEnumerator UnicornHitEnemiesUp(CharacterController aHitEnemy)
	{
		aHitEnemy.KnockBack(Vector3.up, m_TypedPowerData.m_UnicornKnockupStrength);
		aHitEnemy.GetCrowdControlled(new CrowdControlledInfo(KNOCKED_ID, typeof(KnockedInAirBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, mPowerData.PowerColor));
		// OnLanded unsubscribes itself when the knock-up with this id ends.
		aHitEnemy.CrowdControlledBehaviorDone += OnLanded;

		yield return new WaitForSeconds(0.5f);

		// After half a second a downward push of the same strength pulls the enemy back toward the
		// ground.
		aHitEnemy.KnockBack(Vector3.down, m_TypedPowerData.m_UnicornKnockupStrength);
	}

	private void OnDeathReached(CharacterController aEnemy)
	{
		aEnemy.DeathReached -= OnDeathReached;
		m_UnicornHitEnemyList.Remove(aEnemy);
	}

	private void OnLanded(CharacterController aFaller, string aCCID)
	{
		if(aCCID == KNOCKED_ID)
		{
			// Removing the handler also runs on the immune path, where it was never added.
			// Removing an event handler that was never added does nothing.
			aFaller.CrowdControlledBehaviorDone -= OnLanded;
			UnicornSpawnMemoryBits(aFaller);

			MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_UnicornEnnemyLandedSfx, aFaller.Position);
			aFaller.ReceiveHit(m_UnicornHitData);
		}
	}

	private void UnicornSpawnMemoryBits(CharacterController aEnemy)
	{
		EnemyData data = aEnemy.GetEnemyData();
		// Drops half of the enemy's maximum memory bit drop at its position when it lands.
		MonoSingleton<LootManager>.Instance.SpawnMemoryBit(data.MemoryBitDropMax / 2, aEnemy.Position, null, false, false, true, "CombatGeneric");
	}

	private void StopUnicorns(bool aIsCancelled = false)
	{
		if(m_UnicornHitEnemyList != null)
		{
			// Only DeathReached is removed here. Each OnLanded subscription is removed by OnLanded
			// itself.
			foreach(CharacterController enemy in m_UnicornHitEnemyList)
			{
				enemy.DeathReached -= OnDeathReached;
			}

			m_UnicornHitEnemyList.Clear();
			m_UnicornHitEnemyList = null;
		}

		if(m_UnicornHitterList != null)
		{
			foreach(UnicornMightHitter hitter in m_UnicornHitterList)
			{
				hitter.OnEnemyHit -= OnUnicornHit;
			}
			m_UnicornHitterList.Clear();
			m_UnicornHitterList = null;
		}

		if(m_UnicornHitterFXList != null)
		{
			foreach(PlayingFX unicornFX in m_UnicornHitterFXList)
			{
				// The unicorn effects go back to the pool even if their own lifetime has not run
				// out.
				unicornFX.AddToPool();
			}

			m_UnicornHitterFXList.Clear();
			m_UnicornHitterFXList = null;
		}
	}

	//BattleCry
	private void CastBattleCry()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_BattleCryActivateSfx, m_CenterPosition);

		PlayPowerFX(m_TypedPowerData.m_BattleCryFX, m_CenterPosition, Vector3.zero,
		            m_TypedPowerData.m_BattleCryDuration, m_TypedPowerData.m_BattleCryDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		            false);

		// The stun and the heal each wait on their own delay, so their order depends on the data.
		StartCoroutine(DelayedBattleCryStun());
		StartCoroutine(DelayedBattleCryHeal());
	}

	private IEnumerator DelayedBattleCryHeal()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_BattleCryHealDelay);

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_BattleCryHealSfx, mCaster.transform, 1f, 0f);
		mCaster.Heal(m_TypedPowerData.m_BattleCryHealPercent, mPowerData.m_PowerElement, mPowerData.PowerColor);
	}

	private IEnumerator DelayedBattleCryStun()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_BattleCryStunDelay);

		StunnedEffectData stunData = new StunnedEffectData()
		{
			m_Icon = EFX.STUNNED_FX,
			m_PoolName = "Power",
			m_Duration = PowerUtil.GetEffect(m_TypedPowerData.m_BattleCryStunDuration, mPowerData.PowerColor),
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement
		};

		List<CharacterController> ennemies = CombatEnemyUtil.GetEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_BattleCryStunRadius);
		foreach(CharacterController enemy in ennemies)
		{
			StunnedEffect effect = enemy.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor ,false);
			if(effect != null)
			{
				effect.Init(stunData);
			}
		}
	}

	//Time
	private void CastTimeBreach()
	{
		PlayPowerFX(m_TypedPowerData.m_TimeFX, m_CenterPosition, Vector3.zero,
		            m_TypedPowerData.m_TimeDuration, m_TypedPowerData.m_TimeDuration - m_TypedPowerData.m_WaitingTimeFadeParticules,
		            false);

		m_TimeAppearSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TimeAppearSfx, 1f, 0f);

		if(m_TimeAppearSfx != null)
		{
			// The completion callback clears the field so StopTimeBreach does not stop a sound
			// that has already finished.
			m_TimeAppearSfx.SetPlayingCompleteCallback(delegate {
				m_TimeAppearSfx = null;
			});
		}

		StartCoroutine(DelayedTimeStop());
	}

	private IEnumerator DelayedTimeStop()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_TimeDelayBeforeStop);

		// Paralysis covers the rest of the phase after the delay. Example: duration 4 and delay 1
		// give 3 seconds before PowerUtil adjusts it for the power color. It reaches every
		// targetable enemy, with no range limit.
		float stunDuration = PowerUtil.GetDuration( m_TypedPowerData.m_TimeDuration - m_TypedPowerData.m_TimeDelayBeforeStop, mPowerData.PowerColor);
		List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
		foreach (CharacterController enemy in enemies)
		{
			ParalyzedEffect effect = enemy.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor ,false);
			if(effect != null)
			{
				ParalyzedEffectData paralysisData = new ParalyzedEffectData
				{
					m_Duration = stunDuration,
					m_StatusClass = typeof(ParalyzedEffect),
					m_CCBehaviorVisual = EFX.STUNNED_FX,
					m_PowerColor = mPowerData.PowerColor,
					m_PowerElement = mPowerData.m_PowerElement
				};
				effect.Init(paralysisData);
			}
		}
	}

	private void StopTimeBreach(bool aIsCancelled = false)
	{
		if(m_TimeAppearSfx != null)
		{
			m_TimeAppearSfx.Stop(aIsCancelled ? 0.0f: m_TypedPowerData.m_WaitingTimeFadeParticules);
			m_TimeAppearSfx = null;
		}
	}

	//Sun
	private void CastSunFlare()
	{
		StartCoroutine(SunFlareSequence());
	}

	private IEnumerator SunFlareSequence()
	{
		float beamActivationDuration = m_TypedPowerData.m_SunWhiteFlareDelay;

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_SunAppearSfx, 1f, 0f);

		// The glare lasts the flare delay plus the fade time, and begins fading at the delay, just
		// as the flash fires.
		PlayPowerFX(m_TypedPowerData.m_SunGlareFX, m_CenterPosition + m_TypedPowerData.m_StaffBeamOriginOffset, Vector3.zero,
		            beamActivationDuration + m_TypedPowerData.m_WaitingTimeFadeParticules, beamActivationDuration,
		            false);

		yield return new WaitForSeconds(m_TypedPowerData.m_SunWhiteFlareDelay);

		AddWhiteFlash();
		SunBlindAllEnemies();
		// The blind and the burn start after the flare delay but each lasts the full sun duration,
		// so they run past the sun phase's wait by that delay.
		SunBurnAllEnemies();
	}

	private void SunBurnAllEnemies()
	{
		BurnStatusData burnData = new BurnStatusData
		{
			m_Caster = mCaster,
			m_HitData = new HitData(m_TypedPowerData.m_SunBurnDamage, mCaster, mPowerData.m_PowerElement)
			{
				AttackPowerPercent = m_TypedPowerData.m_SunBurnAPRatio,
				PowerColor = mPowerData.PowerColor
			},
			HitFrequency = m_TypedPowerData.m_SunBurnDamageFrequency,
			m_Duration = m_TypedPowerData.m_SunDuration,
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(BurnEffect)
		};

		List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
		foreach(CharacterController enemy in enemies)
		{
			BurnEffect effect = enemy.AddStatusEffect<BurnEffect>(mPowerData.PowerColor, false);
			if(effect != null)
			{
				effect.Init(burnData);
			}
		}
	}

	private void SunBlindAllEnemies()
	{
		BlindEffectData blindData = new BlindEffectData
		{
			m_Caster = mCaster,
			mMissChance = m_TypedPowerData.m_SunBlindMissChance,
			m_Duration = m_TypedPowerData.m_SunDuration,
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(BlindEffect)
		};

		List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
		foreach(CharacterController enemy in enemies)
		{
			BlindEffect effect = enemy.AddStatusEffect<BlindEffect>(mPowerData.PowerColor, false);
			if(effect != null)
			{
				effect.Init(blindData);
			}
		}
	}

	private void AddWhiteFlash()
	{
		// The flash length is set on the controller before WhiteFlash is called. If the camera has
		// no controller, the flash is skipped.
		CameraFlashController flashController = MonoSingleton<CombatManager>.Instance.GetCamera.GetComponent<CameraFlashController>();
		if(flashController)
		{
			flashController.m_FlashDuration = m_TypedPowerData.m_SunWhiteFlareDuration;
			flashController.WhiteFlash();
		}
	}
}
