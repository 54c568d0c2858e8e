/*
 * Handles the giant banana's impact. When its trigger meets a collider on the ground or enemy
 * layer, it stops the body, deals area damage, plays an explosion at ground level and throws five
 * small bananas out from it, then returns the giant banana FX to the pool. Init must be called
 * first, because the impact reads its data, owner and FX. The explosion FX spawned on impact is
 * kept until OnPowerDone releases it.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BananaBomb : UnityBehaviour, IPoolableObject
{
    public Collider m_Collider;
    public Rigidbody m_Rigidbody;

    const string HEAL_SOUND_NAME = "BananaBomb_Heal";
    const int WALKABLE_LAYER = 1 << LayerConstants.GROUND;
    const int ENEMY_LAYER_MASK = GameConstants.ENEMY_LAYER_MASK;
    const string EXPLOSION_SOUND_NAME = "BananaBomb_Explosion";

    KnightController m_Owner;
    BananaBombData m_BananaData;
    PlayingFX m_GiantBananaObj;
    PlayingFX m_GiantExplosion;

    List<PlayingFX> m_SmallBananas = new List<PlayingFX>();

    public void Init(BananaBombData aBananaData, KnightController aOwner, float aLifeTime, PlayingFX aGiantBanana)
    {
        m_BananaData = aBananaData;
        m_Owner = aOwner;
        m_GiantBananaObj = aGiantBanana;
    }

    void Explode()
    {
        StartCoroutine(PlayBananaExplosionSound());

        // The explosion is placed at the banana's x and z with y forced to 0; SpawnSmallBananas
        // reads its transform, so Explode must run first.
        m_GiantExplosion = MonoSingleton<FXManager>.Instance.PlayFX(m_BananaData.m_GiantExplosion, new Vector3(m_GiantBananaObj.transform.position.x, 0, m_GiantBananaObj.transform.position.z), Vector3.forward, 0f, "Power");

        // The damage sphere is centred on this object, with the radius from the data, and checks
        // only the enemy mask.
        var enemies = Physics.OverlapSphere(transform.position, m_BananaData.m_ExplosionRadius, ENEMY_LAYER_MASK);

        var hit = new HitData(m_BananaData.m_BananaBombFlatBaseDamage, m_Owner, m_BananaData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_BananaData.m_BananaBombAttackPowerPercent,
            PowerColor = m_BananaData.GenericData.PowerColor,
        };
        for (var i = 0; i < enemies.Length; i++)
        {
            var enemy = enemies[i].GetComponent<HitableObject>();
            if (enemy != null)
            {
                enemy.ReceiveHit(hit);
            }
        }
    }

    IEnumerator PlayBananaExplosionSound()
    {
        // The first sound is attached to the owner's transform; the second plays one second later.
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLOSION_SOUND_NAME, m_Owner.transform, 1f, 0f);
        yield return new WaitForSeconds(1f);
        MonoSingleton<AudioManager>.Instance.PlaySound("PuddingBanana");
    }

    void SpawnSmallBananas()
    {
        for (var i = 0; i < 5; i++)
        {
            var banana = MonoSingleton<FXManager>.Instance.PlayFX(m_BananaData.m_BananaObj, m_GiantExplosion.transform.position + Vector3.up * 5, Vector3.up, 2f, "Power");

            var relativVelocity = new Vector3(5, 5, 0);
            // The integer yaw i*360/6 gives 0, 60, 120, 180 and 240 degrees, and SmallBanana.Init
            // turns the local velocity (5,5,0) by each yaw.
            var eulerAngle = new Vector3(0, i*360 / 6, 0);

            banana.GetComponent<SmallBanana>().Init(banana, m_BananaData, eulerAngle, relativVelocity, m_GiantExplosion.transform, m_Owner);

            m_SmallBananas.Add(banana);
        }
    }

    void OnTriggerEnter(Collider aCol)
    {
        // Shifts the layer index into a bit and tests it against each mask; for example, layer 16
        // gives 65536.
        if ((1 << aCol.gameObject.layer & WALKABLE_LAYER) != 0 ||
            (1 << aCol.gameObject.layer & ENEMY_LAYER_MASK) != 0)
        {
            SetRigidBody(true);
            Explode();
            SpawnSmallBananas();
            // Disabling the collider keeps a second contact from exploding and spawning bananas
            // again.
            m_Collider.enabled = false;
            if (m_GiantBananaObj != null)
            {
                m_GiantBananaObj.AddToPool();
                // Nulled so this FX is pooled only once.
                m_GiantBananaObj = null;
            }
        }
    }

    public void OnPowerDone()
    {
        if (m_GiantExplosion != null)
        {
            m_GiantExplosion.AddToPool();
            m_GiantExplosion = null;
        }
    }

    void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }

    /// <summary>
    /// Both pool hooks turn the collider and gravity back on, so a reused banana falls and can
    /// trigger again.
    /// </summary>
    public void OnExitPool()
    {
        m_Collider.enabled = true;
        SetRigidBody(false);
    }

    public void OnEnterPool()
    {
        m_Collider.enabled = true;
        SetRigidBody(false);
    }
}
