using System.Collections;
using UnityEngine;
using BelmeZa;


/// <summary>
/// Tuning for one orb of fear, set in the inspector and shared by reference with the orb.
/// </summary>
[System.Serializable]
public class OrbOfFearData
{
	public FearEffectData m_FearEffectData;
	/// <summary>
	/// Apex height passed to the ballistic solver; the arc peaks at this height whatever the
	/// landing distance.
	/// </summary>
	public float m_OrbOfFearMaxHeight = 10;
	public float m_OrbOfFearExplosionForceMultiplier = 50;
	/// <summary>
	/// Radius of the ring around the target where the orb may land; the offset is a unit vector
	/// times this.
	/// </summary>
	public float m_OrbOfFearMaxDistance = 5;
}


/// <summary>
/// Boss projectile: arcs to a spot near the target, rests 0.5 s, sticks to the target on contact
/// and explodes 5 s after resting.
/// </summary>
public class OrbOfFear : Projectile
{ 
	public TrajectoryPrediction m_TrajectoryPrediction;
	public ParticleSystem m_ProjectileOrb;
	public RData m_ActiveOrb;
	public RData m_Explosion;
	public RData m_FearOverHead;


	private PlayingFX m_ActiveOrbGO;
	private PlayingFX m_ExplosionGO;
	private PlayingFX m_FearOverHeadGO;
	private HitableObject m_Target;
	private Vector3 m_TargetPosition;
	private HitData m_HitData;
	private OrbOfFearData m_Data;
	private EPowerColor m_PowerColor;

	private const string ORB_OF_FEAR_EXPLOSION_SFX = "Whiparella_OrbOfFear_Explosion_SFX";
	
	/// <summary>
	/// Order matters: the target's position is cached before CalculateRandomPositions overwrites it
	/// with the landing spot, and Shoot reads that spot.
	/// </summary>
	public void Init(HitableObject aTarget, OrbOfFearData aData, HitData aHitData)
	{
		m_PowerColor = aHitData.PowerColor;
		m_Target = aTarget;
		m_TargetPosition = m_Target.transform.position;
		m_Data = aData;
		m_HitData = aHitData;

		CalculateRandomPositions();
		Shoot();
	}

	/// <summary>
	/// Adds a random offset to the target position.
	/// </summary>
	private void CalculateRandomPositions()
	{
		// Up to six tries are made (0 to 5) before the orb is removed.
		int tryCount = 0;

		bool hasToAdjustPosition = true;
		while (hasToAdjustPosition)
		{
			// Failsafe, if max 5 positions haven't been found, kill the orb.
			if (tryCount > 5)
			{
				Kill();
				return;
			}	

			Vector3 randomStartPos;
			// The y part is drawn too and then replaced, so the horizontal offset is shorter than
			// the max distance when y is large, and zero when x and z are both zero.
			Vector3 randomPos = new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100));
			randomPos.Normalize();
			// E.g. target at (4,0,0), unit offset (0.6,0,0.8), distance 5 gives (7,2,4) after y is
			// set to 2.
			randomStartPos = (randomPos * m_Data.m_OrbOfFearMaxDistance) + m_TargetPosition;
			randomStartPos.y = 2.0f;

			Ray ray = new Ray(randomStartPos, Vector3.down);
			RaycastHit hit;

			// A miss means no ground under that point, so another try is drawn.
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
			{
				// Clamps the landing point to the arena so the orb never lands outside it.
				m_TargetPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), hit.point, 0.0f);
				hasToAdjustPosition = false;
			}

			++tryCount;
		}
	}

	/// <summary>
	/// Update the trajectory and shoot the projectile.
	/// </summary>
	public void Shoot()
	{
		Rigidbody rigidBody = GetComponent<Rigidbody>();
		// Clears any velocity left from an earlier use, since the velocity change below adds to
		// it.
		rigidBody.velocity = Vector3.zero;
		rigidBody.useGravity = true;
		m_TrajectoryPrediction.enabled = true;
		m_TrajectoryPrediction.Init(string.Empty, true);
		// VelocityChange applies the solver result as a velocity, ignoring mass.
		rigidBody.AddForce(m_TrajectoryPrediction.BallisticVel(m_TargetPosition, transform.position, m_Data.m_OrbOfFearMaxHeight), ForceMode.VelocityChange);
		rigidBody.AddTorque(new Vector3(UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f)));

		// Switched after launch so collisions from here on are treated as a projectile.
		gameObject.layer = LayerConstants.PROJECTILE;
	}

	/// <summary>
	/// Add a delay between the orb hitting the ground and the orb activation.
	/// </summary>
	/// <returns>A waiting coroutine before continuing to the activation function.</returns>
	private IEnumerator ActivationDelay()
	{
		yield return new WaitForSeconds(0.5f);
		ActivateOrbOfFear();
	}

	/// <summary>
	/// Delayed by <see cref="ActivationDelay"/>.
	/// Activates the orb on the ground and attaches it to the target.
	/// </summary>
	private void ActivateOrbOfFear()
	{
		m_ActiveOrbGO = MonoSingleton<FXManager>.Instance.PlayFX(m_ActiveOrb, transform.position, Quaternion.identity.eulerAngles, 0, "CombatSpecific", -1, false, false);
		// Parented so the active effect follows the orb once it sticks to the target.
		m_ActiveOrbGO.transform.SetParent(transform);
		StartCoroutine(StickToKnight());
		StartCoroutine(ExplosionDelay());
	}

	/// <summary>
	/// If the orb is colliding with the target, it sticks to it.
	/// </summary>
	/// <returns>A coroutine looping the functionnality.</returns>
	private IEnumerator StickToKnight()
	{	
		// Runs every frame until stopped; once in contact the orb is snapped above the target and
		// follows it as a child.
		while (true)
		{
			if (m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
			{
				transform.position = m_Target.transform.position + Vector3.up;
				transform.SetParent(m_Target.transform);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Add a delay between the orb activation and the orb explosion.
	/// </summary>
	/// <returns>A waiting coroutine before continuing to the explosion function.</returns>
	private IEnumerator ExplosionDelay()
	{
		yield return new WaitForSeconds(5.0f);
		Explode();
	}

	/// <summary>
	/// Delayed by <see cref="ExplosionDelay"/>.
	/// Deals damage and fear to the target and add a delay for orb suppresion. When the orb is suppressed, its time to live is expired.
	/// </summary>
	private void Explode()
	{
		StopCoroutine(StickToKnight());
		m_ProjectileOrb.Stop();
		MonoSingleton<AudioManager>.Instance.PlaySound(ORB_OF_FEAR_EXPLOSION_SFX, transform, 1.0f, 0.0f, 0.0f);
		m_ExplosionGO = MonoSingleton<FXManager>.Instance.PlayFX(m_Explosion, transform.position, Quaternion.identity.eulerAngles, 0, "CombatSpecific", -1, false, false);
		m_ExplosionGO.transform.SetParent(transform);

		// Damage, push back and fear are applied only if the orb still touches the target at the
		// moment of explosion.
		if (m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
		{
			m_Target.ReceiveHit(m_HitData);
			PushBack(m_Data.m_OrbOfFearExplosionForceMultiplier, m_Target.GetComponent<Rigidbody>(), Vector3.forward, true);
			Fear();
		}

		// The short wait lets the explosion effect play before the orb is pooled.
		StartCoroutine(DelayOrbDeath());
	}

	/// <summary>
	/// Adds a fear effect to the target character.
	/// </summary>
	private void Fear()
	{
		m_FearOverHeadGO = MonoSingleton<FXManager>.Instance.PlayFX(m_FearOverHead, transform.position, Quaternion.identity.eulerAngles, m_Data.m_FearEffectData.m_Duration, "CombatSpecific", -1, false, false);
		// Parented to the target so the icon follows them for the fear duration.
		m_FearOverHeadGO.transform.SetParent(m_Target.transform);

		// Assumes the target carries a KnightController; the effect may be refused and come back
		// null.
		FearEffect fearStatus = m_Target.gameObject.GetComponent<KnightController>().AddStatusEffect<FearEffect>(m_PowerColor);
		if (fearStatus != null)
		{
			fearStatus.Init(m_Data.m_FearEffectData);
		}
	}

	private IEnumerator DelayOrbDeath()
	{
		yield return new WaitForSeconds(0.6f);
		Kill();
	}

	/// <summary>
	/// Defines what to do when the orb dies.
	/// </summary>
	public override void Kill()
	{
		// Stops the stick, explosion and death timers so a pooled orb never acts later.
		StopAllCoroutines();

		if (m_ActiveOrbGO != null)
		{
			m_ActiveOrbGO.AddToPool();
			m_ActiveOrbGO = null;
		}

		if (m_ExplosionGO != null)
		{
			m_ExplosionGO.AddToPool();
			m_ExplosionGO = null;
		}

		// Only pooled while active, so a second Kill does not pool it twice.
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

	protected override void OnHit(Collider aOther)
	{
		// Only ground contact matters here; the orb stops, floats in place and waits to activate.
		if (aOther.gameObject.layer == LayerConstants.GROUND)
		{
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().useGravity = false;
			m_TrajectoryPrediction.enabled = false;
			StartCoroutine(ActivationDelay());
		}
	}
}
