/*
 * Pulls knights into a cyclone and can then stun the ones held close. Init clears the caught list,
 * and after m_CycloneDelay seconds the collision sampler is switched on. Each new knight it
 * touches gets a MagnetEffect toward m_Magnet that lasts for the stun duration. StopCyclone stops
 * the particles at once. After a short delay it stuns the knights within m_MinKnightDistToBeHit of
 * the magnet and calls Kill, which ends the magnet effects, clears the list and returns the object
 * to the pool.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class GeneralMagmarVehicle_Vortex : MonoBehaviour, IPoolableObject
{
	#region Unity Editor
	public CollisionSampler m_CollisionSampler;
	public GameObject m_Magnet;
	public float m_CycloneDelay = 2f;
	public float m_MagnetForce = 4f;
    public float m_MinKnightDistToBeHit = 0.75f;
    #endregion

    private float m_StunDuration;
    private float m_DelayStunAttack;
    private bool m_Active;

    private List<KnightController> m_Knights;

    public bool IsKnightCaught()
    {
        // Requires Init to have run first, since Init creates the list.
        return m_Knights.Count > 0;
    }

	public void Init(CharacterController aThrower, int aDamage, float aStunDuration)
	{
		m_StunDuration = aStunDuration;
        // Stays false until WaitCyclone finishes its delay, so earlier contacts are ignored.
        m_Active = false;
        m_Knights = new List<KnightController>();
        StartCoroutine(WaitCyclone());
	}

    public void StopCyclone(float aDelayStunAttack = 0.5f)
    {
        m_DelayStunAttack = aDelayStunAttack;
        StartCoroutine(StunAttack());

        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Stop();
        }
    }

    public void OnEnterPool()
    {
        if (m_CollisionSampler != null)
        {
            m_CollisionSampler.enabled = false;
            // Unsubscribing here lets WaitCyclone subscribe again on the next use without doubling
            // the calls.
            m_CollisionSampler.OnCollisionStart -= OnHit;
        }
    }

    public void OnExitPool()
    { }

    private IEnumerator WaitCyclone()
    {
        yield return new WaitForSeconds(m_CycloneDelay);

        m_Active = true;
        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnHit;

        // Objects that already overlap when the sampler switches on are handled here, because
        // OnHit was not subscribed before.
        List<GameObject> collisionList = m_CollisionSampler.GetCollisions((int)m_CollisionSampler.m_LayerMask);
        foreach (GameObject collision in collisionList)
        {
            OnHit(collision);
        }
    }

    private void OnHit(GameObject aOther)
	{
        if (!m_Active)
        {
            return;
        }

        KnightController knight = aOther.GetComponent<KnightController>();
		// The IndexOf check keeps a caught knight from getting a second magnet effect.
		if(knight != null && m_Knights.IndexOf(knight) < 0)
		{
			MagnetEffect statusEffect = knight.AddStatusEffect<MagnetEffect>(EPowerColor.NONE, false);
            if (statusEffect != null)
            {
                MagnetEffectData magnetData = new MagnetEffectData();
                magnetData.m_Force = m_MagnetForce;
                magnetData.m_Magnet = m_Magnet.transform;
                magnetData.m_Duration = m_StunDuration;
                magnetData.m_StatusClass = typeof(MagnetEffect);
                statusEffect.Init(magnetData);

                // A knight is tracked only if the effect was created, and only tracked knights can
                // later be stunned or released.
                m_Knights.Add(knight);
            }

		}
    }

    private IEnumerator StunAttack()
    {
        yield return new WaitForSeconds(m_DelayStunAttack);

        for (int i = 0; i < m_Knights.Count; i++)
        {
            float dist = (m_Knights[i].transform.position - m_Magnet.transform.position).magnitude;
            // With the defaults, only knights within 0.75 units of the magnet 0.5 s after
            // StopCyclone are stunned; the rest are just released by Kill.
            if (dist <= m_MinKnightDistToBeHit)
            {
                KnightController knight = m_Knights[i];
                StunnedEffect statusEffect = knight.AddStatusEffect<StunnedEffect>(EPowerColor.NONE, false);
                if (statusEffect != null)
                {
                    StatusEffectData stunData = new StatusEffectData();
                    stunData.m_Duration = m_StunDuration;
                    stunData.m_StatusClass = typeof(StunnedEffect);

                    statusEffect.Init(stunData);
                }
            }
        }

        Kill();
    }

    public void Kill()
    {
        m_Active = false;

        for (int i = 0; i < m_Knights.Count; i++)
        {
            // Ends any MagnetEffect still on the knight so it stops pulling once the vortex goes
            // back to the pool.
            MagnetEffect magnet = m_Knights[i].GetComponent<MagnetEffect>();
            if (magnet != null)
            {
                magnet.EndEffect();
            }
        }

        m_Knights.Clear();

        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }
}
