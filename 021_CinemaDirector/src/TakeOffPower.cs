/*
 * Launches the caster upward with wings, then drops them onto a chosen enemy or back to the launch
 * spot, hitting and knocking back enemies near the landing and healing the caster. UnleashPower
 * spawns the wings and starts WaitAndTakeOff. That coroutine grants invincibility, applies the
 * launch impulse after m_LaunchDelay, waits m_LandDelay, picks a target, then runs Fall and
 * CheckForGround side by side. Once grounded, CheckForGround calls OnWingsCompleted. Takeoff
 * changes the caster's layer and Rigidbody settings, and ResetCasterRigidbody or ManagePowerDone
 * restore them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TakeOffData : PowerData
{
	public int			m_FlatBaseDamage = 10;
	public float		m_HealingPercentage = .7f;
	public float		m_TickDuration = 1.0f;
	public float		m_LaunchDelay;
	public float		m_LandDelay;
	public float		m_BringBackCamDelay;

	public float		m_LaunchForce;
	public float		m_LandExplosionRadius;

	public float		m_AttackPowerPercent;
	public float		m_KnockBackForce;

	public BelmeZa.RData	m_ReceiveHitRData;
}

public class TakeOffPower : Power
{
	/// <summary>
	/// Fall moves the caster to its landing point over this many seconds, in a straight line that
	/// includes height.
	/// </summary>
	private const float FALLING_DURATION = 0.5f;
	
	private TakeOffData	mTypedPowerData;

	private PlayingFX			m_WingsTrans;
	private PlayingFX			m_TrailRise;
	private PlayingFX			m_TrailFall;

	private Rigidbody			m_Rb;
	private EnemyController		m_Target;
	private InvincibilityEffect	m_InvincibleEffect = null;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as TakeOffData;
		mCaster.CastPower(mPowerData.PowerID, () => UnleashPower());
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// The caster stays on this layer until ResetCasterRigidbody or ManagePowerDone puts it
		// back on KNIGHT.
		mCaster.gameObject.layer = LayerConstants.CROWD_CONTROLLED_CHARACTER;

		// Spawn Wings
		Transform spineBone = mCaster.GetSpineBone();
		// ToPreload is read by fixed index: 0 wings, 2 wind, 4 rising trail, 3 falling trail and 1
		// landing effect. Reordering that list changes which effect plays at each step.
		m_WingsTrans		= PlayPowerFX(mTypedPowerData.ToPreload[0].Object, spineBone.position, spineBone.forward, 0f, -1f);
		m_WingsTrans.transform.SetParent(spineBone, true);

		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Power_TakeOff");

		StartCoroutine("WaitAndTakeOff");
	}

	private IEnumerator WaitAndTakeOff()
	{
		// Give some invincibility to the KnightController
		m_InvincibleEffect = mCaster.AddStatusEffect<InvincibilityEffect>(mPowerData.PowerColor, false);
		if (m_InvincibleEffect != null)
		{
			StatusEffectData data	= new HasteEffectData();
			data.m_StatusClass		= typeof(InvincibilityEffect);
			data.m_PowerColor		= mPowerData.PowerColor;
			data.m_PowerElement		= mPowerData.m_PowerElement;
			// The invincibility effect is initialised with data built here, carrying the power's
			// color and element.
			m_InvincibleEffect.Init(data);
		}

		yield return new WaitForSeconds(mTypedPowerData.m_LaunchDelay);

		// Add Wind FX
		PlayPowerFX(mTypedPowerData.ToPreload[2].Object, mCaster.transform.position, mCaster.transform.forward, 1f, -1f);

		// Spawn Trail Rise
		m_TrailRise = PlayPowerFX(mTypedPowerData.ToPreload[4].Object, mCaster.transform.position, mCaster.transform.forward, 0f, -1f);
		m_TrailRise.transform.parent = mCaster.transform;

		// Trigger Takeoff
		Vector3 startingPosition = mCaster.transform.position;

		m_Rb = mCaster.GetComponent<Rigidbody>();
		m_Rb.AddForce(new Vector3(0, mTypedPowerData.m_LaunchForce, 0), ForceMode.Impulse);
		// With gravity and collisions off, the impulse carries the caster up without being pulled
		// back or blocked. ResetCasterRigidbody turns both back on.
		m_Rb.useGravity = false;
		m_Rb.detectCollisions = false;

		mCaster.SetPaused(true);

		yield return new WaitForSeconds(mTypedPowerData.m_LandDelay);

		// Clears the caster's flag at the start of the descent. The invincibility status effect
		// itself ends in OnWingsCompleted.
		mCaster.IsInvincible = false;
		m_TrailRise.AddToPool();
		// The wings are flipped and moved up the spine for the descent pose.
		m_WingsTrans.transform.Rotate(0f, 0f, 180f);
		m_WingsTrans.transform.localPosition = new Vector3(0, 2.4f, 0);

		// Trail Fall
		m_TrailFall = PlayPowerFX(mTypedPowerData.ToPreload[3].Object, mCaster.transform.position, mCaster.transform.forward, 0f, -1f);
		m_TrailFall.transform.SetParent(mCaster.transform, true);

		// Target selection can span several frames while it re-rolls away from bosses, so the fall
		// waits for it to finish.
		yield return StartCoroutine(CheckForTarget());
		// A boss target, or no target at all, sends the caster back to the launch position
		// instead.
		StartCoroutine(Fall(m_Target != null && !m_Target.IsBoss ? m_Target.transform.position : startingPosition));
		
		// Fall and CheckForGround run together. Landing effects fire when the caster is grounded,
		// not when the 0.5 s lerp ends.
		StartCoroutine(CheckForGround());
		m_TrailFall.AddToPool();
	}

	private IEnumerator CheckForTarget()
	{
		m_Target = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position) as EnemyController;
		int nbEnemies = CombatEnemyUtil.GetEnemyCount();
		// With one enemy or none, the closest enemy is kept even if it is a boss, and the fall
		// then uses the start position.
		if (nbEnemies > 1)
		{
			m_Target = CombatEnemyUtil.GetRandomEnemy() as EnemyController;

			if (m_Target == null)
			{
				yield break;
			}

			// If Boss We find another target...
			while (m_Target.IsBoss)
			{
				nbEnemies = CombatEnemyUtil.GetEnemyCount();
				if (nbEnemies <= 1)
				{
					yield break;
				}
				m_Target = CombatEnemyUtil.GetRandomEnemy() as EnemyController;

				yield return null;
			}
		}
	}

	private IEnumerator CheckForGround()
	{
		while (!mCaster.IsGrounded())
		{
			yield return null;
		}

		OnWingsCompleted();
		mCaster.SetPaused(false);

		// Reset Velocity caused by Knockback else Character will stay blocked
		m_Rb.isKinematic = true;
		yield return null;
		m_Rb.isKinematic = false;
	}

	private IEnumerator Fall(Vector3 a_EndingPosition)
	{
		Vector3 currentPosition = mCaster.transform.position;
		float time = 0f;
		float ratio = 0f;

		while (time <= FALLING_DURATION)
		{
			// Yielding before moving means the first step already uses one frame's delta. With 16
			// ms frames, the caster arrives after about 32 frames, when the ratio clamps to 1.
			yield return 0;

			time += Time.deltaTime;
			ratio = time / FALLING_DURATION;
			ratio = ratio <= 1f ? ratio : 1f;		// clamp
			mCaster.transform.position = Vector3.Lerp(currentPosition, a_EndingPosition, ratio);
		}
	}

	private void OnWingsCompleted()
	{
		PlayPowerFX(mTypedPowerData.ToPreload[1].Object, mCaster.transform.position, mCaster.transform.forward, 2f, -1f);
		// The Rigidbody is restored before damage is dealt. HealCaster runs after HitEnemies.
		ResetCasterRigidbody();

		if (m_InvincibleEffect != null)
		{
			m_InvincibleEffect.EndEffect();
		}
		HitEnemies();
		HealCaster();
		
		m_WingsTrans.AddToPool();
	}
	
	private void HitEnemies()
	{
		List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, mTypedPowerData.m_LandExplosionRadius, null);
		// One HitData is built and shared by every enemy in the radius.
		HitData hit = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
		{
			AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent,
			PowerColor = mPowerData.PowerColor,
			HitFX = mTypedPowerData.m_ReceiveHitRData,
			FxPoolName = "Power"
		};
		for (int i = 0; i < enemiesInRange.Count; ++i)
		{
			EnemyController enemy = enemiesInRange[i].GetComponent<EnemyController>();
			if (enemy == null)
			{
				continue;
			}
			enemy.ReceiveHit(hit);
			// The knockback direction is not flattened, so any height difference between enemy and
			// caster also tilts the push.
			Vector3 direction = enemy.transform.position - mCaster.transform.position;
			enemy.KnockBack(direction, mTypedPowerData.m_KnockBackForce);
		}
	}
	
	private void HealCaster()
	{
		HealEffectData healingEffect = new HealEffectData(PowerUtil.GetEffect(mTypedPowerData.m_HealingPercentage, mPowerData.PowerColor), mTypedPowerData.m_TickDuration, 0f);
		// The heal lasts for the time the activation manager has left, not for a fixed duration.
		healingEffect.m_Duration = BelmeZa.MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
		healingEffect.m_PowerElement = mPowerData.m_PowerElement;
		healingEffect.m_PowerColor = mPowerData.PowerColor;
		mCaster.Heal(healingEffect);
	}
	
	private void ResetCasterRigidbody()
	{
		mCaster.gameObject.layer = LayerConstants.KNIGHT;
		m_Rb.detectCollisions = true;
		m_Rb.useGravity = true;

		// Velocity is zeroed first so the downward impulse, equal in size to the launch impulse,
		// is the only motion left.
		m_Rb.velocity = Vector3.zero;
		m_Rb.AddForce(new Vector3(0f, -mTypedPowerData.m_LaunchForce, 0f), ForceMode.Impulse);

		m_Rb.rotation = Quaternion.identity;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();

		if (m_Rb != null)
		{
			m_Rb.isKinematic = false;
		}

		// The layer is restored whether or not the power was canceled.
		if (mCaster != null)
		{
			mCaster.gameObject.layer = LayerConstants.KNIGHT;
		}

		// Only on cancel are the Rigidbody reset and the unpause done here. On a normal landing,
		// OnWingsCompleted and CheckForGround have already done them.
		if (a_IsPowerCanceled && mCaster != null)
		{
			if (m_Rb != null)
			{
				ResetCasterRigidbody();
			}
			if (mCaster.IsPaused)
			{
				mCaster.SetPaused(false);
			}
		}
	}
}
