/*
 * Runs a pooled bomb that is lobbed at a target and explodes on its first hit. Init gives it a
 * ballistic launch velocity and a random spin, and makes it pass through the arena wall and the
 * camera's side colliders. Explode hides the warning effect, plays the explosion effect, calls
 * Kill and tells the caster through BombExploded. It then hits every knight in range and the boss
 * vehicle if it is caught. OnEnterPool restores the impact object, collider and rigidbody so the
 * bomb can be fired again.
 */
using UnityEngine;
public class GeneralMagmarBomb : Projectile 
{
	public GameObject m_ImpactGO;
	public SphereCollider m_SamplerCollider;
	public Renderer m_Renderer;
	public GameObject m_ExplosionPrevisionFX;

	private HitData m_HitData;
	private HitData m_SelfHitHitData;
	private GeneralMagmarVehicle_SustainedFire m_Caster;
	private SustainedFireData m_Data;

	public void Init(HitData aHitData, HitData aSelfHitHitData, GeneralMagmarVehicle_SustainedFire aCaster, 
	                 SustainedFireData aData, Transform aTarget)
	{
		m_HitData = aHitData;
		m_SelfHitHitData = aSelfHitHitData;
		
		TrajectoryPrediction trajectory = GetComponent<TrajectoryPrediction>();
		trajectory.enabled = true;
		trajectory.Init (string.Empty, true);

		GetComponent<Rigidbody>().velocity = trajectory.BallisticVel(aTarget.position, transform.position, 8f);

		GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0f,100f), Random.Range(0f,100f), Random.Range(0f,100f)));

		// Collisions with every collider under the combat wall and with the camera's left and
		// right combat colliders are ignored, so those bounds never end the flight.
		Collider self = GetComponent<Collider>();
		Collider[] wallCols = BelmeZa.MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponentsInChildren<Collider>();
		for(int i = 0; i < wallCols.Length; i++)
		{
			Physics.IgnoreCollision(self, wallCols[i], true);
		}

		Physics.IgnoreCollision(BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_LeftCombatCollider.GetComponentInChildren<Collider>(), 
		                        GetComponent<Collider>(), true);
		Physics.IgnoreCollision(BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_RightCombatCollider.GetComponentInChildren<Collider>(), 
		                        GetComponent<Collider>(), true);

		m_Caster = aCaster;
		m_SamplerCollider.radius = 0.3f;
		// Explode reads m_Data for its effect and radius, so Init must run before the bomb can hit
		// anything.
		m_Data = aData;
	}

	protected override void OnHit (Collider aOther)
	{
		Explode();
	}

	public void Explode ()
	{
		m_ExplosionPrevisionFX.SetActive(false);
		BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, transform.position, Vector3.zero, 3f, "CombatSpecific", -1, false, false);
		Kill();
		m_Caster.BombExploded(this);

		// Only colliders on the KNIGHT layer are gathered, within the radius taken from the
		// sustained fire data.
		Collider[] cols = Physics.OverlapSphere(transform.position, m_Data.m_Radius, 1<<LayerConstants.KNIGHT);
		for(int i = 0; i < cols.Length; i++)
		{
			KnightController kCon = cols[i].GetComponent<KnightController>();
			if(kCon != null)
			{
				kCon.ReceiveHit(m_HitData);

				// The push points from the bomb's centre out to the knight, with a strength of 20.
				Vector3 dir = kCon.transform.position - transform.position;
				kCon.KnockBack(dir.normalized, 20f);
			}
			else 
			{
				// A collider with no KnightController is checked for the boss vehicle, which takes
				// the separate self-hit data and blinks red.
				GeneralMagmarVehicle boss = cols[i].GetComponent<GeneralMagmarVehicle>();
				if(boss != null)
				{
					boss.BlinkingRed();
					boss.ReceiveHit(m_SelfHitHitData);
				}
			}
				
		}
	}

	public override void OnEnterPool ()
	{
		// The impact object is hidden and parented back under the bomb, so it goes into the pool
		// with it.
		m_ImpactGO.SetActive(false);
		m_ImpactGO.transform.parent = transform;

		gameObject.GetComponent<Collider>().enabled = true;
		gameObject.GetComponent<Rigidbody>().isKinematic = false;
		m_ExplosionPrevisionFX.SetActive(false);

		base.OnEnterPool ();
	}

	/// <summary>
	/// Casts a ray straight down from 10 units above the bomb onto the ground layer. It returns the
	/// hit height plus 0.05, or 0.05 when no ground is found.
	/// </summary>
	float GetGroundY()
	{
		Vector3 impactPos = transform.position;
		impactPos.y += 10f;
		RaycastHit hit;
		if(Physics.Raycast(impactPos, -Vector3.up, out hit, Mathf.Infinity, 1<<LayerConstants.GROUND))
		{
			return hit.point.y + 0.05f;
		}

		return 0.05f;
	}

	public override void Kill ()
	{
		// Stopping by string ends only coroutines that were started with these names.
		StopCoroutine("ExplosionCountdown");
		StopCoroutine("Detonate");

		// Alpha is set back to 1, so a reused bomb starts fully opaque.
		Color c = m_Renderer.material.color;
		c.a = 1f;
		m_Renderer.material.color = c;

		// The PlayingFX component goes back to its pool only while this GameObject is still
		// active.
		if(gameObject.activeSelf)
		{
			PlayingFX fx = GetComponent<PlayingFX>();
			if(fx != null)
			{
				fx.AddToPool();
				fx = null;
			}
		}
	}
}
