/*
 * A pooled fire cyclone that waits m_CycloneDelay seconds after Init, then catches knights with a
 * magnet effect and damages them once per second. StopCyclone stops the particles, waits a short
 * delay, stuns the caught knights that are near enough to the magnet, and then calls Kill. Init
 * must run first because it creates the knight list and starts the delay. Knights can be caught
 * either through the sampler's start event or through a scan of what already overlaps at
 * activation. m_Knights is the state that the damage loop, the stun check and Kill all share.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaUltimateFireCyclone : MonoBehaviour, IPoolableObject
{
    public float m_CycloneDelay = 2f;
    public CollisionSampler m_CollisionSampler;
    public GameObject m_Magnet;
    public float m_MagnetForce = 4f;
    public float m_MinKnightDistToBeHit = .75f;
    private CharacterController m_Thrower;
    private int m_Damage;
    private float m_StunDuration;
    private float m_DelayStunAttack;
    private bool m_Active;
    
    /// <summary>
    /// A knight is added once, and only after a MagnetEffect was attached. Kill clears the list.
    /// </summary>
    private List<KnightController> m_Knights;

    public void Init(CharacterController aThrower, int aDamage, float aStunDuration)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_StunDuration = aStunDuration;
        m_Active = false;
        m_Knights = new List<KnightController>();
        StartCoroutine(WaitCyclone());
    }

    /// <summary>
    /// The particles stop at once, but the stun check waits aDelayStunAttack seconds (0.5 by
    /// default). The magnet still pulls during that wait.
    /// </summary>
    public void StopCyclone(float aDelayStunAttack = .5f)
    {
        m_DelayStunAttack = aDelayStunAttack;
        StartCoroutine(StunAttack());
        ParticleSystem[] pSystems = this.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < pSystems.Length; ++i)
        {
            pSystems[i].Stop();
        }
    }

    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        // This matches the += in WaitCyclone. Without it, a pooled instance that is reused would
        // stack OnHit handlers.
        m_CollisionSampler.OnCollisionStart -= OnHit;
    }


    public void OnExitPool()
    {
    }

    private IEnumerator WaitCyclone()
    {
        yield return new WaitForSeconds(m_CycloneDelay);
        m_Active = true;
        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnHit;
        // Unity runs a newly started coroutine up to its first yield at once. So the first damage
        // tick fires before the scan below adds knights, and those knights take their first hit
        // one second later.
        StartCoroutine(ConstantHit());
        // The scan catches objects that were already inside when the sampler turned on. OnHit's
        // IndexOf check keeps a knight reported both here and by the event from being added twice.
        List<GameObject> collisionList = m_CollisionSampler.GetCollisions((int)m_CollisionSampler.m_LayerMask);
        foreach (GameObject go in collisionList)
        {
            OnHit(go);
        }
    }

    private void OnHit(GameObject aOther)
    {
        KnightController knight = aOther.GetComponent<KnightController>();
        if (knight != null && m_Knights.IndexOf(knight) < 0)
        {
            MagnetEffect magnetEffect = knight.AddStatusEffect<MagnetEffect>(EPowerColor.NONE);
            if (magnetEffect != null)
            {
                MagnetEffectData effectData = new MagnetEffectData();
                effectData.m_Force = m_MagnetForce;
                effectData.m_Magnet = m_Magnet.transform;
                // Kill ends each caught knight's MagnetEffect through EndEffect.
                effectData.m_Duration = -1f;
                effectData.m_StatusClass = typeof(MagnetEffect);
                magnetEffect.Init(effectData);
                m_Knights.Add(knight);
            }
        }
    }

    private IEnumerator StunAttack()
    {
        yield return new WaitForSeconds(m_DelayStunAttack);
        for (int i = 0; i < m_Knights.Count; ++i)
        {
            float dist = (m_Knights[i].transform.position - m_Magnet.transform.position).magnitude;
            // Only knights within m_MinKnightDistToBeHit of the magnet (0.75 by default) are
            // stunned. For example, a knight 1 unit away gets no stun.
            if (dist <= m_MinKnightDistToBeHit)
            {
                StunnedEffect stunEffect = m_Knights[i].AddStatusEffect<StunnedEffect>(EPowerColor.NONE);
                if (stunEffect != null)
                {
                    StatusEffectData effectData = new StatusEffectData();
                    effectData.m_Duration = m_StunDuration;
                    effectData.m_StatusClass = typeof(StunnedEffect);
                    stunEffect.Init(effectData);
                }
            }
        }
        Kill();
    }

    private IEnumerator ConstantHit()
    {
        while(m_Active)
        {
            for (int i = 0; i < m_Knights.Count; ++i)
            {
                HitableObject hitable = m_Knights[i].GetComponent<HitableObject>();
                hitable.ReceiveHit(new HitData(m_Damage, m_Thrower, null));
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void Kill()
    {
        // Clearing m_Active ends ConstantHit the next time it wakes, within one second.
        m_Active = false;
        for (int i = 0; i < m_Knights.Count; ++i)
        {
            MagnetEffect magnet = m_Knights[i].GetComponent<MagnetEffect>();
            if (magnet != null)
            {
                magnet.EndEffect();
            }
        }
        m_Knights.Clear();
        PlayingFX myFx = GetComponent<PlayingFX>();
        if (myFx != null)
        {
            myFx.AddToPool();
            myFx = null;
        }
    }

}
