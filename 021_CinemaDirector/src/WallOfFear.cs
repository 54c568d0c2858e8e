/*
 * Drives a falling bolt that, on reaching the ground, raises a timed wall which damages, slows and
 * shows impact effects on one target. Init stores the target and hit data, hides the wall
 * colliders and parks the bolt seven units above the target with gravity off until DropBolt
 * launches it. OnHit reacts only until the bolt first touches ground: a ground contact freezes the
 * body and starts the wall, while a knight contact pushes the target and deals bolt damage once.
 * The Walls coroutine arms colliders after 1.7 s, ends them at 7 s and calls Kill at 8 s, which
 * returns every pooled effect.
 */
using BelmeZa;
using UnityEngine;

public class WallOfFear : Projectile
{
	public Rigidbody m_RigidBody;

	public TrajectoryPrediction m_TrajectoryPrediction;

	public GameObject m_WallColliders;

	public EffectZone m_DamageZone;

	public RData m_Bolt;

	public RData m_BoltImpact;

	public RData m_Wall;

	public RData m_WallImpact;

	private PlayingFX m_BoltFX;

	private PlayingFX m_BoltImpactFX;

	private PlayingFX m_WallFX;

	private PlayingFX m_WallImpactFX;

	private HitableObject m_Target;

	private WallOfFearData m_Data;

	private HitData m_BoltHitData;

	private HitData m_WallHitData;

	private EPowerColor m_PowerColor;

	private bool m_BoltHitGround;

	private bool m_DamageGiven;

	private Coroutine m_ApplyWallCollidersRoutine;

	private const string WALL_OF_FEAR_BOLT_IMPACT_GROUND_SFX = "Whiparella_WallOfFear_BoltImpact_Ground_SFX";

	private const string WALL_OF_FEAR_BOLT_IMPACT_KNIGHT_SFX = "Whiparella_WallOfFear_BoltImpact_Knight_SFX";

	private const string WALL_OF_FEAR_BURNING_LOOP_SFX = "Whiparella_WallOfFear_Burning_Loop_SFX";

	private const string WALL_OF_FEAR_CRACKS_SFX = "Whiparella_WallOfFear_Cracks_SFX";

	private const string WALL_OF_FEAR_DAMAGE_SFX = "Whiparella_WallOfFear_Damage_SFX";

	private bool m_DisplayWallImpact = true;

	/// <summary>
	/// Must run before DropBolt, because it resets the per-use flags that OnHit and the damage
	/// logic rely on.
	/// </summary>
	public void Init(HitableObject aTarget, WallOfFearData aData, HitData aBoltHitData, HitData aWallHitData)
	{
		m_Target = aTarget;
		m_Data = aData;
		m_BoltHitData = aBoltHitData;
		m_WallHitData = aWallHitData;
		m_PowerColor = m_BoltHitData.PowerColor;
		m_BoltHitGround = false;
		m_DamageGiven = false;
		m_WallColliders.SetActive(false);
		PlaceBolt();
	}

	private void PlaceBolt()
	{
		m_TrajectoryPrediction.enabled = true;
		// Gravity stays on briefly so the body initialises normally, then DelayGravity turns it
		// off after 0.01 s, so the bolt hovers until DropBolt.
		m_TrajectoryPrediction.Init(string.Empty, true);
		base.transform.position = m_Target.transform.position + Vector3.up * 7f;
		m_BoltFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Bolt, base.transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		m_BoltFX.transform.SetParent(base.transform);
		StartCoroutine(DelayGravity());
	}

	private System.Collections.IEnumerator DelayGravity()
	{
		yield return new WaitForSeconds(0.01f);
		m_RigidBody.useGravity = false;
	}

	public void DropBolt()
	{
		m_RigidBody.useGravity = true;
		// VelocityChange applies m_BoltSpeed directly as added velocity, ignoring the body's mass.
		m_RigidBody.AddForce(m_Data.m_BoltSpeed, ForceMode.VelocityChange);
	}

	private void ActivateWallOfFear(Vector3 aWallOfFearPosition)
	{
		// Bolt particles are cleared as well as stopped, so no trail lingers once the impact and
		// wall effects take over.
		ParticleSystem[] boltParticleSystems = m_BoltFX.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in boltParticleSystems)
		{
			particleSystem.Clear();
			particleSystem.Stop();
		}
		m_BoltImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_BoltImpact, aWallOfFearPosition, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		m_BoltImpactFX.transform.SetParent(base.transform);
		m_WallFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Wall, aWallOfFearPosition, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		m_WallFX.transform.SetParent(base.transform);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(WALL_OF_FEAR_CRACKS_SFX, base.transform.position);
		StartCoroutine(Walls());
	}

	/// <summary>
	/// Timeline: colliders and damage start at 1.7 s, stop at 7 s, the burning loop is silenced,
	/// and Kill follows one second later.
	/// </summary>
	private System.Collections.IEnumerator Walls()
	{
		if (m_ApplyWallCollidersRoutine != null)
		{
			StopCoroutine(m_ApplyWallCollidersRoutine);
		}
		m_ApplyWallCollidersRoutine = StartCoroutine(ApplyWallColliders());
		yield return new WaitForSeconds(7f);
		if (m_ApplyWallCollidersRoutine != null)
		{
			StopCoroutine(m_ApplyWallCollidersRoutine);
			m_ApplyWallCollidersRoutine = null;
		}
		MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound(WALL_OF_FEAR_BURNING_LOOP_SFX);
		yield return new WaitForSeconds(1f);
		Kill();
	}

	private System.Collections.IEnumerator ApplyWallColliders()
	{
		yield return new WaitForSeconds(1.7f);
		m_WallColliders.SetActive(true);
		MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(WALL_OF_FEAR_BURNING_LOOP_SFX, base.transform);
		m_WallHitData.HitSoundName = WALL_OF_FEAR_DAMAGE_SFX;
		DamageOverTimeData data = new DamageOverTimeData();
		data.HitFrequency = m_Data.m_WallHitFrequency;
		data.m_StatusClass = typeof(DamageOverTimeEffect);
		data.m_HitData = m_WallHitData;
		data.m_Caster = m_WallHitData.Hitter;
		m_DamageZone.AddStatus(data);
		// Polled every frame until Walls or Kill stops this routine. m_DisplayWallImpact lets the
		// impact effect spawn once per entry, and RemoveWallImpact re-arms it when the target
		// leaves.
		while (true)
		{
			if (m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
			{
				if (m_DisplayWallImpact)
				{
					DisplayWallImpact();
					m_DisplayWallImpact = false;
				}
				SlowTarget();
			}
			else
			{
				RemoveWallImpact();
			}
			yield return null;
		}
	}

	private void SlowTarget()
	{
		// Skips a missing target, and skips one that already carries any ChangeMoveSpeedEffect, so
		// repeated frames inside the wall never stack slows.
		if (!(null != m_Target) || m_Target.gameObject.GetComponents<ChangeMoveSpeedEffect>().Length >= 1)
		{
			return;
		}
		ChangeMoveSpeedEffect changeMoveSpeedEffect = m_Target.gameObject.GetComponent<KnightController>().AddStatusEffect<ChangeMoveSpeedEffect>(m_PowerColor);
		if (null != changeMoveSpeedEffect)
		{
			changeMoveSpeedEffect.Init(m_Data.m_ChangeMoveSpeedEffectData);
		}
	}

	private void DisplayWallImpact()
	{
		if (!(m_WallImpact == null))
		{
			m_WallImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_WallImpact, m_Target.transform.position + Vector3.up, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
			m_WallImpactFX.transform.SetParent(m_Target.transform);
		}
	}

	private void RemoveWallImpact()
	{
		// Safe to call every frame outside the wall, since it only acts when an impact effect
		// exists.
		if (null != m_WallImpactFX)
		{
			m_WallImpactFX.AddToPool();
			m_WallImpactFX = null;
		}
		if (!m_DisplayWallImpact)
		{
			m_DisplayWallImpact = true;
		}
	}

	public override void Kill()
	{
		// Stops both Walls and ApplyWallColliders, so an early Kill cancels the remaining
		// timeline.
		StopAllCoroutines();
		// Active colliders mean ApplyWallColliders has started the burning loop, so only then is
		// it stopped here.
		if (m_WallColliders.activeSelf)
		{
			MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound(WALL_OF_FEAR_BURNING_LOOP_SFX);
		}
		if (null != m_BoltFX)
		{
			m_BoltFX.AddToPool();
			m_BoltFX = null;
		}
		if (null != m_BoltImpactFX)
		{
			m_BoltImpactFX.AddToPool();
			m_BoltImpactFX = null;
		}
		if (null != m_WallFX)
		{
			m_WallFX.AddToPool();
			m_WallFX = null;
		}
		RemoveWallImpact();
		if (base.gameObject.activeSelf)
		{
			PlayingFX playingFX = GetComponent<PlayingFX>();
			if (null != playingFX)
			{
				playingFX.AddToPool();
				playingFX = null;
			}
		}
	}

	private void PushBack()
	{
		// Integer Random.Range excludes its maximum, so components lie in -100..99. For example,
		// (30, 0, 40) normalises to (0.6, 0, 0.8) and, with a multiplier of 50, gives an impulse
		// of (30, 0, 40). A (0, 0, 0) roll normalises to zero and pushes nothing.
		Vector3 pushDirection = new Vector3(Random.Range(-100, 100), 0f, Random.Range(-100, 100));
		pushDirection.Normalize();
		m_Target.GetComponent<Rigidbody>().AddForce(pushDirection * m_Data.m_PushBackForceMultiplier, ForceMode.Impulse);
	}

	protected override void OnHit(Collider aOther)
	{
		if (!m_BoltHitGround)
		{
			// The layers are checked separately, so a single collider can only match one of them.
			// Once the ground is hit, later contacts are ignored.
			if (aOther.gameObject.layer == LayerConstants.GROUND)
			{
				MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(WALL_OF_FEAR_BOLT_IMPACT_GROUND_SFX, base.transform);
				m_BoltHitGround = true;
				m_RigidBody.velocity = Vector3.zero;
				m_RigidBody.useGravity = false;
				m_TrajectoryPrediction.enabled = false;
				ActivateWallOfFear(aOther.ClosestPointOnBounds(base.transform.position));
			}
			// Push-back repeats on every knight contact, but bolt damage and its sound happen only
			// once per Init.
			if (aOther.gameObject.layer == LayerConstants.KNIGHT)
			{
				PushBack();
				if (!m_DamageGiven)
				{
					MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound(WALL_OF_FEAR_BOLT_IMPACT_KNIGHT_SFX, base.transform);
					m_Target.ReceiveHit(m_BoltHitData);
					m_DamageGiven = true;
				}
			}
		}
	}

	/// <summary>
	/// Left empty so that bounces never redirect the bolt.
	/// </summary>
	public override void Bounce(Vector3 aDirection)
	{
	}

	private void OnDestroy()
	{
		MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound(WALL_OF_FEAR_BURNING_LOOP_SFX);
	}
}
