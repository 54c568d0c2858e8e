/*
 * A pooled stone spike for the Moldron's burst attack. Leaving the pool shows the crack and the
 * explosion marker and subscribes to the collision sampler, and entering the pool hides the
 * visuals and unsubscribes. Init stores the caster and the effect, and then Spawn_Spikes raises
 * the spikes and damages and knocks back every knight within a radius. Contact with a Moldron is
 * reported through OnRockHit, and BreakRock notifies the caster, plays the effect and hands the
 * object back through its PlayingFX.
 */
using UnityEngine;
using BelmeZa;

public class StoneBurstSpike : MonoBehaviour, IPoolableObject, IBreakableRock 
{
	public GameObject m_Crack;
	public GameObject m_Spikes;
	public GameObject m_Apparition;
	public GameObject m_RockGlow;
	public GameObject m_CollisionsGO;
	public GameObject m_ExplosionFeedback;
	
	private Moldron m_Caster;
	private RData m_ExplosionRData;
	
	public CollisionSampler m_CollisionSampler;
	
	public virtual void OnEnterPool()
	{
		m_Crack.SetActive(false);
		m_Spikes.SetActive(false);
		m_Apparition.SetActive(false);
		// This removal pairs with the subscription in OnExitPool, so handlers do not pile up as
		// the object is reused.
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		m_CollisionsGO.SetActive(false);
	}
	
	public virtual void OnExitPool()
	{
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;
		m_Crack.SetActive(true);
		m_ExplosionFeedback.SetActive(true);
	}
	
	/// <summary>
	/// The caster must be set here before Spawn_Spikes, because each hit credits it as the source.
	/// </summary>
	public void Init(Moldron aMoldron, RData aExplosionFX)
	{
		m_Caster = aMoldron;
		m_ExplosionRData = aExplosionFX;
	}
	
	private void OnCollisionStart(GameObject aOther)
	{
		Collider col = aOther.GetComponent<Collider>();
		if(col.gameObject.layer == LayerConstants.ENEMY)
		{		
			Moldron m = aOther.gameObject.GetComponent<Moldron>();
			if(m)
			{			
				m.OnRockHit(gameObject);
			}
		}
	}
	
	public void Spawn_Spikes(int aDamage, float aRadius)
	{
		m_Spikes.SetActive(true);
		m_Apparition.SetActive(true);
		m_ExplosionFeedback.SetActive(false);
		// Only colliders matching the KNIGHT layer mask within aRadius world units of the spike
		// are considered.
		Collider[] colliders = Physics.OverlapSphere(transform.position, aRadius, (int)LayerMaskConstants.KNIGHT);
		for(int i = 0; i < colliders.Length; ++i)
		{	
			KnightController knight = colliders[i].GetComponent<KnightController>();
			if(knight != null)
			{
				knight.ReceiveHit(new HitData(aDamage,m_Caster,null));
				// Each knight is pushed straight away from the spike's centre with strength 25. A
				// knight exactly at the centre gives a zero direction.
				Vector3 knockBackDir = knight.transform.position - transform.position;
				knight.KnockBack(knockBackDir.normalized, 25f);
			}
		}
	}
	
	public void BreakRock(int aDamageAmount = 0, float aRadius = 0)
	{
		if(m_Caster != null)
		{
			m_Caster.RockKilled(gameObject);
		}
		AudioManager.Instance.PlaySound("Moldron_Shatter_SFX");
		// The glow is cleared because pool exit does not reset it.
		m_RockGlow.SetActive(false);
		FXManager.Instance.PlayFX(m_ExplosionRData, transform.position, Quaternion.identity.eulerAngles, 0f, "CombatSpecific");
		var playingFX = GetComponent<PlayingFX>();
		if(playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
	
	public void ActivateCollisionSampler()
	{
		m_CollisionsGO.SetActive(true);
	}
	
	public void Glow()
	{
		m_RockGlow.SetActive(true);
	}
	
	/// <summary>
	/// Returns true on the first ENEMY-layer collision carrying a Moldron, and returns false if the
	/// sampler reports none.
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
