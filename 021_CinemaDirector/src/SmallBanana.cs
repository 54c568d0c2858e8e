/*
 * Drives one small banana thrown by BananaBomb. Init parents it to the giant explosion, rotates it
 * and launches it. On touching the ground or enemy layer, it freezes in place and explodes: it
 * drops to y 0, damages enemies in the same radius as the giant blast, and sends a particle that
 * carries a fifth of the power's healing to the caster. It then returns its own FX to the pool.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class SmallBanana : UnityBehaviour, IPoolableObject
{
    public Collider m_Collider;
    public Rigidbody m_Rigidbody;

    const string HEAL_SOUND_NAME = "BananaBomb_Heal";
    const int WALKABLE_LAYER = 1 << LayerConstants.GROUND;
    const int ENEMY_LAYER_MASK = GameConstants.ENEMY_LAYER_MASK;

    BananaBombData m_PowerData;
    KnightController m_Caster;

    PlayingFX m_SmallBanana;

    List<GameObject> m_HealParticle = new List<GameObject>();

    public void Init(PlayingFX smallBanana, BananaBombData aPowerData, Vector3 aEulerAngle, Vector3 aVelocity, Transform aParent, KnightController mCaster)
    {
        m_PowerData = aPowerData;
        transform.SetParent(aParent);
        // The rotation is set before the velocity, so TransformDirection turns the local launch by
        // this yaw; for example, (5,5,0) at 90 degrees moves along world -z while still rising at
        // 5.
        transform.eulerAngles = aEulerAngle;
        m_Caster = mCaster;

        m_SmallBanana = smallBanana;
        GetComponent<Rigidbody>().velocity = smallBanana.transform.TransformDirection(aVelocity);
    }

    void OnTriggerEnter(Collider aCol)
    {
        if ((1 << aCol.gameObject.layer & WALKABLE_LAYER) != 0 ||
            (1 << aCol.gameObject.layer & ENEMY_LAYER_MASK) != 0)
        {
            // The collider is turned off first so a second contact cannot explode again.
            m_Collider.enabled = false;
            SetRigidBody(true);
            Explode();
        }
    }

    void Explode()
    {
        // Drops the blast onto the ground plane.
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);

        MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SmallExplosion, transform.position, Vector3.zero, 5.0f, "Power");

        // Uses the same radius and damage as the giant explosion.
        var enemies = Physics.OverlapSphere(transform.position, m_PowerData.m_ExplosionRadius, ENEMY_LAYER_MASK);

        var hit = new HitData(m_PowerData.m_BananaBombFlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_BananaBombAttackPowerPercent,
            PowerColor = m_PowerData.GenericData.PowerColor,
        };
        for (var i = 0; i < enemies.Length; i++)
        {
            var enemy = enemies[i].GetComponent<HitableObject>();
            if (enemy != null)
            {
                enemy.ReceiveHit(hit);
            }
        }

        // 0.15 / 5 gives 0.03 per banana, so the five together heal the full percentage.
        var healEffectData = new HealEffectData(m_PowerData.m_BananaBombHealingPerc / 5.0f);
        healEffectData.m_PowerColor = m_PowerData.GenericData.PowerColor;
        healEffectData.m_PowerElement = m_PowerData.GenericData.m_PowerElement;
        healEffectData.m_WantSFX = true;
        healEffectData.m_SFX = HEAL_SOUND_NAME;
        // The particle starts at the impact and heads for the caster's visual, carrying the heal
        // data.
        var healParam = new FollowParticle.Param { m_StartingPoint = transform.position, m_TargetToHeal = m_Caster, m_Target = m_Caster.VisualTransform, m_HealData = healEffectData };
        var fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOLD_PIXEL, transform.position, Vector3.forward, 0f, "Power");
        fx.gameObject.GetComponent<FollowParticle>().Init(healParam, fx);
        m_HealParticle.Add(fx.gameObject);

        if (m_SmallBanana != null)
        {
            m_SmallBanana.AddToPool();
            // Nulled so this FX is pooled only once.
            m_SmallBanana = null;
        }
    }

    void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }

    /// <summary>
    /// Both hooks turn the collider and gravity back on for reuse.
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
