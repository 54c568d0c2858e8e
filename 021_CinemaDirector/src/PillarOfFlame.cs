/*
 * Damages every character on the KNIGHT layer that its collision sampler touches, at a fixed
 * interval, while the pillar is active. Init resets the timer, stores the damage, interval and
 * hitter, and subscribes to the fight-done event; that handler unsubscribes itself. Entering the
 * pool disables the sampler, and leaving the pool enables it again.
 */
using UnityEngine;

using BelmeZa;

public class PillarOfFlame : MonoBehaviour, IPoolableObject
{
	protected int mLayerMask;
	public CollisionSampler m_CollisionSampler;

	int m_Damage;
	float m_CurrentDelay;
	float m_DamageDelay;

	CharacterController m_Hitter;

	public virtual void OnEnterPool()
	{
		mLayerMask = 0;
		m_CollisionSampler.enabled = false;
	}

	public virtual void OnExitPool()
	{
		m_CollisionSampler.enabled = true;
	}

	/// <summary>
	/// Example: with an interval of 0.5, Update hits on the first frame where the accumulated time
	/// passes 0.5. It then restarts from zero and drops any leftover time.
	/// </summary>
	public void Init(CharacterController aHitter, float aHitFrequancy, int aDamage, string aPoolGroupName)
	{
        m_CurrentDelay = 0.0f;
		m_Damage = aDamage;
        m_DamageDelay = aHitFrequancy;
        m_Hitter = aHitter;

        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
	}

    protected void Update()
    {
        m_CurrentDelay += Time.deltaTime;

        if(m_CurrentDelay > m_DamageDelay)
        {
            m_CurrentDelay = 0.0f;

            // Touched objects without a CharacterController are skipped.
            System.Collections.Generic.List<GameObject> targets = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
			foreach(GameObject target in targets)
			{
				CharacterController character = target.GetComponent<CharacterController>();
				if(character)
				{
					HitData hit = new HitData(m_Damage, m_Hitter);
					character.ReceiveHit(hit);
				}
			}
        }
    }

    void OnDisbale()
    {
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
    }

    void OnFightDone()
    {
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
    }
}
