/*
 * A dropped bomb that explodes on its first ground contact, playing sound and FX and hitting every
 * targetable enemy within the configured range. Init must be called after the bomb leaves the
 * pool: it turns physics on, adds a red ColorModifier and subscribes to the collision sampler, and
 * OnEnterPool undoes all three.
 */
using UnityEngine;
using BelmeZa;
using BelmeZa.Extension.Unity;
using System.Collections.Generic;

public class TickingBaboonBomb : MonoBehaviour, IPoolableObject
{
    private const string EXPLOSION_SFX = "TickingBaboon_Explosion";
    private const float EXPLOSION_DURATION = 2.0f;

    public Rigidbody m_Body = null;
    public CollisionSampler m_Sampler = null;

    private TickingBaboonData m_Data = null;
    private HitData m_HitData = null;
    private ColorModifier m_ColorModifier = null;

    public void Init(TickingBaboonData aData, HitData aHitData)
    {
        m_Data = aData;
        m_HitData = aHitData;

        m_Body.isKinematic = false;

        m_ColorModifier = gameObject.GetComponent<FXReference>().ChildFx.AddComponent<ColorModifier>();
        m_ColorModifier.Init(Color.red, false, 30.0f);

        m_Sampler.OnCollisionStart += OnCollisionStart;
    }

    private void OnCollisionStart(GameObject aOther)
    {
        if(aOther.layer == LayerConstants.GROUND)
        {
            // Unsubscribing first means each Init gives at most one explosion, even if the bomb
            // keeps touching the ground.
            m_Sampler.OnCollisionStart -= OnCollisionStart;

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLOSION_SFX, transform.position);

            MonoSingleton<FXManager>.Instance.PlayFX(
                m_Data.m_ExplosionFX,
                transform.position,
                Vector3.zero,
                EXPLOSION_DURATION,
                "Power");

            List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_ExplosionRange);
            for(int i = 0; i < enemies.Count; i++)
            {
                // Entries can be null or untargetable, so each one is checked before it receives
                // the shared hit data.
                if(enemies[i] != null && enemies[i].IsTargetable())
                {
                    enemies[i].ReceiveHit(m_HitData);
                }
            }
        }
    }

    public void OnEnterPool()
    {
        m_Sampler.OnCollisionStart -= OnCollisionStart;

        // Init adds a new ColorModifier on every use, so destroying it here keeps only one per
        // use.
        m_ColorModifier.Destroy();

        // Kinematic with zero velocity keeps the pooled bomb still until Init turns physics back
        // on.
        m_Body.isKinematic = true;
        m_Body.velocity = Vector3.zero;
    }

    public void OnExitPool()
    {

    }
}
