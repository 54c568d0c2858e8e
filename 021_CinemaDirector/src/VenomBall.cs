/*
 * Drives one falling venom ball. Init stores the damage data and caster, resets the rigidbody and
 * plays the falling sound. The ball then descends under physics gravity or, when gravity is off,
 * through Update. OnHit works out the opposing layer from the hitter. On a target of that layer it
 * applies poison, knockback, the explosion hit and, for knights, a slow, then returns itself to
 * the pool. On the ground it leaves a splash and a puddle instead. The power color taken from the
 * explosion damage tags every status effect it adds.
 */
using UnityEngine;
using BelmeZa;


[System.Serializable]
public class VenomBallData
{
	public RData m_VenomBallSplash;
	public RData m_VenomBallPuddle;

	public ChangeMoveSpeedEffectData m_ChangeMoveSpeedEffectData;

	public float m_VenomBallSplashDuration = 8.0f;
	public float m_VenomBallPuddleDuration = 8.0f;
	public float m_VenomBallPuddleElavation = 0.25f;

	public float m_VenomBallHeight = 10.0f;
	public float m_VenomBallDuration = 25.0f;
	public float m_PushBackMultiplier = 30.0f;

	public float m_PoisonDuration = 3.0f;
	public float m_PoisonHitFrequency = 0.5f;

	public bool m_UseGravity = true;
	public float m_VenomBallSpeed = 10.0f;

	public string m_HitSfxLinkage = "VenomBite_Hit_SFX";
	public string m_FallingSfxLinkage = "VenomBite_SFX";
}

public class VenomBall : Projectile
{
	public Rigidbody m_RigidBody;

	private VenomBallData m_VenomBallData;
	private HitData m_VenomBallExplosionDamage;
	private HitData m_VenomBallPoisonDamage;
	private int m_TargetLayer;
	private CharacterController m_Caster;
	private EPowerColor m_PowerColor;

	public void Init(VenomBallData aVenomBiteData, HitData aVenomBallExplosionDamage, HitData aVenomBallPoisonDamage, CharacterController aCaster, string aDangerZonePoolOverride = "")
	{
		// Only a caller that passes a pool name reinitialises the attached TrajectoryPrediction
		// with it. With the default argument the component keeps its current setup.
		if (aDangerZonePoolOverride != string.Empty)
		{
			GetComponent<TrajectoryPrediction>().Init(aDangerZonePoolOverride, true);
		}

		m_VenomBallData = aVenomBiteData;
		m_VenomBallExplosionDamage = aVenomBallExplosionDamage;
		m_VenomBallPoisonDamage = aVenomBallPoisonDamage;
		m_Caster = aCaster;

		// Zeroing the velocity clears any motion left on the rigidbody before gravity is taken
		// from the data. The random torque spins the ball only about its vertical axis, by between
		// 0 and 100.
		m_RigidBody.velocity = Vector3.zero;
		m_RigidBody.useGravity = m_VenomBallData.m_UseGravity;
		m_RigidBody.AddTorque(new Vector3(0, UnityEngine.Random.Range(0f, 100f), 0));
		m_PowerColor = aVenomBallExplosionDamage.PowerColor;

		MonoSingleton<AudioManager>.Instance.PlaySound(m_VenomBallData.m_FallingSfxLinkage, transform.position);
	}

	private void Update()
	{
		// If the venom bite doesn't use gravity, it has to move "by code".
		if (!m_VenomBallData.m_UseGravity)
		{
			// Example: at the default speed of 10 and a 0.02 second frame, the ball drops 0.2
			// units per frame, straight down.
			transform.position += Vector3.down * m_VenomBallData.m_VenomBallSpeed * Time.deltaTime;
		}
	}

	protected override void OnHit(Collider aOther)
	{
		// The target is whichever side the hitter is not on. A hitter on the KNIGHT layer aims at
		// ENEMY, and any other hitter aims at KNIGHT. The layer name chosen on the next line is
		// passed to every effect spawned below.
		m_TargetLayer = m_VenomBallExplosionDamage.Hitter.gameObject.layer == LayerConstants.KNIGHT ? LayerConstants.ENEMY : LayerConstants.KNIGHT;
		string layerString = m_TargetLayer == LayerConstants.KNIGHT ? "CombatSpecific" : "Power";
		bool hitTargetIsCorrect = m_TargetLayer == aOther.gameObject.layer;

		// If the venom bite hits something that isn't a ground, it applies poison damage, deals damage, instantiate fx, and gets removed.
		if (aOther.gameObject.layer != LayerConstants.GROUND && hitTargetIsCorrect)
		{
			ApplyPoison(aOther.gameObject);
		} 

		// These checks are independent. A collider that is on neither the target layer nor the
		// ground matches none of them, so the ball ignores it and keeps falling.
		if (aOther.gameObject.layer == m_TargetLayer)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(m_VenomBallData.m_HitSfxLinkage, transform.position);

			PushBack(m_VenomBallData.m_PushBackMultiplier, aOther.GetComponent<Rigidbody>(), transform.forward);
			aOther.gameObject.GetComponent<CharacterController>().ReceiveHit(m_VenomBallExplosionDamage);

			if (m_TargetLayer == LayerConstants.KNIGHT)
			{
				ApplySlow(aOther.gameObject);
			}

			// The splash plays at the point on the target's bounds closest to the ball, and only
			// when the splash reference is set and has a target.
			if (!RData.IsNullOrEmpty(m_VenomBallData.m_VenomBallSplash) && m_VenomBallData.m_VenomBallSplash.target != null)
			{
				MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallSplash, aOther.ClosestPointOnBounds(transform.position), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallSplashDuration, layerString, -1, false, false);
			}

			Kill();
		}

		// If the venom bite hits the ground for some reason, it instantiates fx, and gets removed.
		if (aOther.gameObject.layer == LayerConstants.GROUND)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(m_VenomBallData.m_HitSfxLinkage, transform.position);

			if (!RData.IsNullOrEmpty(m_VenomBallData.m_VenomBallSplash) && m_VenomBallData.m_VenomBallSplash.target != null)
			{
				MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallSplash, aOther.ClosestPointOnBounds(transform.position), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallSplashDuration, layerString, -1, false, false);
			}

			if (!RData.IsNullOrEmpty(m_VenomBallData.m_VenomBallPuddle) && m_VenomBallData.m_VenomBallPuddle.target != null)
			{
				// The puddle sits above the ground contact by m_VenomBallPuddleElavation, which is
				// 0.25 units by default.
				MonoSingleton<FXManager>.Instance.PlayFX(m_VenomBallData.m_VenomBallPuddle, aOther.ClosestPointOnBounds(transform.position) + new Vector3(0, m_VenomBallData.m_VenomBallPuddleElavation, 0), Quaternion.identity.eulerAngles, m_VenomBallData.m_VenomBallPuddleDuration, layerString, -1, false, false);
			}

			Kill();
		}
	}
	
	/// <summary>
	/// Adds a <see cref="ChangeMoveSpeedEffect"/> to the target.
	/// </summary>
	/// <param name="aTarget">The game object where the effect is to be added.</param>
	private void ApplySlow(GameObject aTarget)
	{
		// A knight that already carries any ChangeMoveSpeedEffect gets no second one, so repeated
		// hits do not stack slows.
		if (aTarget.GetComponents<ChangeMoveSpeedEffect>().Length < 1)
		{
			KnightController knightController = aTarget.GetComponent<KnightController>();
			
			ChangeMoveSpeedEffect moveSpeed = knightController.AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerColor);
			if (moveSpeed != null)
			{
				moveSpeed.Init(m_VenomBallData.m_ChangeMoveSpeedEffectData);
			}
		}
	}

	/// <summary>
	/// Adds a <see cref="PoisonEffect"/> to the target.
	/// </summary>
	/// <param name="aTarget">The game object where the effect is to be added.</param>
	private void ApplyPoison(GameObject aTarget)
	{
		// A poison damage of 0 means this ball carries no poison, so nothing is added.
		if (aTarget == null || m_VenomBallPoisonDamage.Damage == 0)
		{
			return;
		}

		PoisonStatusData poisonData = new PoisonStatusData();
		poisonData.HitFrequency = m_VenomBallData.m_PoisonHitFrequency;
		poisonData.DamagePerHit = m_VenomBallPoisonDamage.Damage;
		poisonData.m_Duration = m_VenomBallData.m_PoisonDuration;
		poisonData.m_PowerColor = m_PowerColor;
		poisonData.m_StatusClass = typeof(PoisonEffect);
		poisonData.m_Caster = m_Caster;
		poisonData.m_PowerElement = m_VenomBallExplosionDamage.DamageElement;

		PoisonEffect[] poisonStatus = aTarget.GetComponents<PoisonEffect>();
	
		// A fresh poison is added here only when the target has none and at least one targetable
		// enemy exists.
		if (poisonStatus.Length < 1 && CombatEnemyUtil.GetTargetableEnemyList().Count > 0)
		{
			CharacterController characterController = aTarget.GetComponent<CharacterController>();
			
			if (characterController != null)
			{
				PoisonEffect poison = characterController.AddStatusEffect<PoisonEffect>(m_PowerColor);
				
				if (poison != null)
				{
					poison.Init(poisonData);
				}
			}
		}
		else
		{
			// Otherwise, any poison already placed by this caster ends the call. So one caster's
			// poison never stacks on a target, while poison from another caster is added alongside
			// it.
			for (int i = 0; i < poisonStatus.Length; i++)                                                              
			{
				if (poisonStatus[i].Caster == m_Caster)
				{
					return;
				}
			}

			aTarget
				.GetComponent<CharacterController>()
				.AddStatusEffect<PoisonEffect>(m_PowerColor)
				.Init(poisonData);
		}
	}

	/// <summary>
	/// Removes the venom bite.
	/// </summary>
	public override void Kill()
	{
		// Returning the ball's PlayingFX to the pool is what removes it. An inactive ball is
		// skipped.
		if (gameObject.activeSelf)
		{
			PlayingFX playingfx = GetComponent<PlayingFX>();
			if (playingfx != null)
			{
				playingfx.AddToPool();
				playingfx = null;
			}
		}
	}
}
