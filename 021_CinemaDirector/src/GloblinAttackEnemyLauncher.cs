/*
 * A launched projectile: on colliding with an object on the Ground layer, it invokes OnEnemySpawn
 * with its own position, then returns its PlayingFX to the pool.
 */
using UnityEngine;
using BelmeZa;
using System;
public class GloblinAttackEnemyLauncher : MonoBehaviour, IPoolableObject
{
	public CollisionSampler m_CollisionSampler;
	
    public System.Action<GloblinAttackEnemyLauncher, Vector3> OnEnemySpawn;
    
	public GameObject m_EnemyTrail;
    
	void Start()
	{
		m_EnemyTrail.SetActive(true);
	}
    
	void Update()
    {}
    
	void OnCollisionEnter(Collision collision)
    {
        // if we collided with the ground
		if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            // trigger the enemy spawn
			if (OnEnemySpawn != null)
            {
                // It passes itself so the subscriber can unsubscribe before the object is pooled.
                OnEnemySpawn(this, transform.position);
            }

			Kill();				
        }
    }

	public void Kill()
	{
		var tPlayingFx = GetComponent<PlayingFX>();
			
		if( tPlayingFx != null )
		{
			tPlayingFx.AddToPool();
		}				
	}
	
	#region IPoolableObject Implementation

	/// <summary>
	/// Hides the trail while pooled; Start turns it on.
	/// </summary>
	public void OnEnterPool()
	{
		m_EnemyTrail.SetActive(false);
	}
	
	public void OnExitPool()
	{}
	#endregion
}
