/*
 * Egg dropped by a chicken power; it is pooled and reused, so Init must run on each use. Init
 * stores the power data, builds the hit data once and subscribes to the collision sampler. The
 * first collision unsubscribes and plays the hit sound. A ground hit freezes the egg and lifts it
 * slightly. An enemy hit freezes it and, if the enemy is targetable, damages it once after a short
 * delay. OnEnterPool resets the physics and cancels any pending delayed hit.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ChickenBehaviorFallingEgg : UnityBehaviour, IPoolableObject
{
    private const float EGG_VERTICAL_OFFSET = 0.2f;
    public Rigidbody m_Body;
    public CollisionSampler m_Sampler;
    private ChickenBehaviorData m_Data;
    private HitData m_EggImpactData;
    private EPowerColor m_Color;
    private List<EElement> m_Element;
    private const float m_EggHitTime = 0.5f;
    private bool m_HasHit;

    public void Init(ChickenBehaviorData aData, EPowerColor aColor, List<EElement> aElement)
    {
        m_Data = aData;
        m_Color = aColor;
        m_Element = aElement;
        SetEggDamageData();
        m_Sampler.OnCollisionStart += OnSmash;
        m_HasHit = false;
    }

    private void OnSmash(GameObject aCrashSurface)
    {
        // Unsubscribing first means only the first contact is handled, even when that contact is
        // on a layer that returns below; the egg then ignores later collisions and keeps falling.
        m_Sampler.OnCollisionStart -= OnSmash;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_HitSFX, transform, 1f, 0.0f);
        if (aCrashSurface.layer == LayerConstants.GROUND)
        {
            m_Body.isKinematic = true;
            // Raises the frozen egg 0.2 units above where it stopped.
            transform.position = new Vector3(transform.position.x, transform.position.y + EGG_VERTICAL_OFFSET, transform.position.z);
        }
        else
        {
            if (aCrashSurface.layer != LayerConstants.ENEMY)
            {
                return;
            }
            EnemyController enemy = aCrashSurface.GetComponent<EnemyController>();
            m_Body.isKinematic = true;
            if (enemy != null && enemy.IsTargetable())
            {
                StartCoroutine(WaitUntilEnemyIsHit(enemy));
            }
        }
    }

    /// <summary>
    /// Accumulates frame time until 0.5 s has passed (about 30 frames at 60 fps), then applies
    /// damage once; the outer loop exits on its first pass because of yield break.
    /// </summary>
    private IEnumerator WaitUntilEnemyIsHit(EnemyController enemy)
    {
        while (true)
        {
            float waitTime = m_EggHitTime;
            while (waitTime > 0f)
            {
                waitTime -= Time.deltaTime;
                yield return null;
            }
            // m_HasHit keeps a single egg from damaging twice; it is cleared in Init and
            // OnEnterPool.
            if (!m_HasHit)
            {
                m_HasHit = true;
                ApplyDamage(enemy);
            }
            yield break;
        }
    }

    private void ApplyDamage(EnemyController aHitEnemy)
    {
        aHitEnemy.ReceiveHit(m_EggImpactData);
    }

    private void SetEggDamageData()
    {
        // The attacker is whichever mech is controlled when Init runs, and every egg hit is
        // flagged as a crit.
        m_EggImpactData = new HitData(m_Data.m_FlatDamage, MonoSingleton<CombatManager>.Instance.GetControlledMech(), m_Element)
        {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
            PowerColor = m_Color,
            IsCrit = true,
            DamageColor = Color.yellow
        };
    }

    public void OnEnterPool()
    {
        transform.position = Vector3.zero;
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
        m_Body.isKinematic = false;
        m_HasHit = false;
        // Stops a pending WaitUntilEnemyIsHit so that an egg already back in the pool cannot
        // damage an enemy later.
        StopAllCoroutines();
    }

    public void OnExitPool()
    {
    }
}
