/*
 * A boulder projectile that a Moldron drops: Init makes its body non-kinematic and its collider a
 * trigger, SetData arms it and starts a straight drop, and OnHit reacts according to the layer it
 * touches. The first ground contact of a fall shakes the camera, returns the target marker to its
 * pool, plays the impact effect and, through WaitAndStopFall, freezes the boulder into a solid
 * collider. While still falling it breaks breakable rocks and hits and knocks back the knight, and
 * at any point it reports contact with a Moldron. BreakRock notifies the caster, plays the shatter
 * effect and hands the object back through its PlayingFX.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class MoldronBoulder : Projectile, IBreakableRock 
{
	public GameObject m_RockGlow;
	public GameObject m_Dust;
	public Rigidbody m_Body;
	
	private RData m_ImpactRData;
	private RData m_ShatterRData;
	public GameObject m_CollisionsGO;
	private Collider m_Collider;
	private int m_RockFallDamage;
	
	private Moldron m_Caster;
	
	private bool m_IsFalling;
	
	private PlayingFX m_TargetFX;
	
	/// <summary>
	/// Run this before SetData, because WaitAndStopFall uses the collider cached here.
	/// </summary>
	public void Init(Moldron aCaster, RData aShatter)
	{
		m_Collider = m_Body.GetComponent<Collider>();
		m_Collider.isTrigger = true;
		m_Caster = aCaster;
		m_ShatterRData = aShatter;
		m_Body.isKinematic = false;
	}
	
	public void SetData(RData aImpact, int aRockFallDamage, GameObject aTargetFX)
	{
		m_ImpactRData = aImpact;
		m_RockFallDamage = aRockFallDamage;
		m_TargetFX = aTargetFX.GetComponent<PlayingFX>();
		m_IsFalling = true;
		// Starts the drop at 20 units per second straight down, and physics carries the motion on
		// from there because Init left the body non-kinematic.
		GetComponent<Rigidbody>().velocity = new Vector3(0, -20, 0);
	}
	
	protected override void OnHit(Collider aOther) 
	{
		if(aOther.gameObject.layer == LayerConstants.GROUND)
		{
			// The flag makes the landing sequence run once per drop, so later ground contacts do
			// nothing until SetData sets it again.
			if(m_IsFalling)
			{
				m_IsFalling = false;
				m_CollisionsGO.SetActive(false);
				m_Caster.BigCamShake();
				AudioManager.Instance.PlaySound("Moldron_RockLand_SFX");
				if(m_TargetFX != null)
				{
					m_TargetFX.AddToPool();
					m_TargetFX = null;
				}
				// Stopping any pending timer first means only one stop coroutine is ever waiting.
				StopCoroutine("WaitAndStopFall");
				StartCoroutine("WaitAndStopFall");
				FXManager.Instance.PlayFX(m_ImpactRData, transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
			}
		}
		else if(aOther.gameObject.layer == LayerConstants.ENEMY)
		{
			Moldron m = aOther.gameObject.GetComponent<Moldron>();
			if(m)
			{			
				m.OnRockHit(gameObject);
			}
		}
		else if (aOther.gameObject.layer == LayerConstants.ROCK)
		{
			IBreakableRock rock = aOther.GetComponent<IBreakableRock>();
			if(rock != null && m_IsFalling)
			{
				rock.BreakRock();
			}
		}
		else if (aOther.gameObject.layer == LayerConstants.KNIGHT && m_IsFalling)
		{
			KnightController knight = aOther.GetComponent<KnightController>();
			if(knight != null)
			{
				knight.ReceiveHit(new HitData(m_RockFallDamage,m_Caster,null));
				// The knockback is horizontal and points from the knight toward the centre of the
				// current combat zone.
				Vector3 knockBackDir = EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.transform.position - knight.transform.position;
				knockBackDir.y = 0;
				knight.KnockBack(knockBackDir, 30f);
			}
		}	
	}
	
	IEnumerator WaitAndStopFall()
	{
		// Waits about one and a half of the current frame's duration before freezing, for example
		// 0.025 s at 60 fps.
		yield return new WaitForSeconds(Time.deltaTime * 1.5f);
		m_Body.velocity = Vector3.zero;
		m_Body.angularVelocity = Vector3.zero;
		// Once it is kinematic and no longer a trigger, the landed boulder acts as a solid
		// obstacle.
		m_Body.isKinematic = true;
		m_Collider.isTrigger = false;
	}
	
	/// <summary>
	/// Both overrides are empty, so the base projectile bounce and kill behaviour never applies to
	/// the boulder.
	/// </summary>
	public override void Bounce(Vector3 aDirection) 
	{
	}
	
	public override void Kill() 
	{
	}
	
	public void BreakRock(int aDamageAmount = 0, float aRadius = 0)
	{
		if(m_Caster != null)
		{
			m_Caster.RockKilled(gameObject);
		}
		// OnExitPool does not reset the glow, so it is switched off here before the object is
		// reused.
		m_RockGlow.SetActive(false);
		FXManager.Instance.PlayFX(m_ShatterRData, transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		var playingFX = GetComponent<PlayingFX>();
		if(playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
	
	public void Glow()
	{
		m_RockGlow.SetActive(true);
	}
	
	public override void OnExitPool()
	{
		// Clears the falling flag and re-enables the collision object that landing disabled, so a
		// reused boulder waits for SetData in a known state.
		m_IsFalling = false;	
		m_CollisionsGO.SetActive(true);
		base.OnExitPool();
	}
	
	public void ActivateCollisionSampler()
	{
		m_CollisionsGO.SetActive(true);
	}
	
	/// <summary>
	/// Returns true as soon as any ENEMY-layer collision reported by the sampler carries a Moldron,
	/// and returns false when the list is empty.
	/// </summary>
	public bool CheckForMoldron()
	{
		var listCol = m_CollisionSampler.GetCollisions(LayerConstants.ENEMY);
		for(int i = 0; i < listCol.Count; ++i)
		{
			Moldron moldron = listCol[i].GetComponent<Moldron>();
			if(moldron)
			{
				return true;
			}
		}
		return false;
	}	
}
