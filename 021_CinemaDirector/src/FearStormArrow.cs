/*
 * A straight projectile aimed once at launch. FearStormArrowData holds its tuning, and Init
 * normalizes the direction to a point one unit above the target, starts the base projectile with
 * the configured speed and lifetime, and places a danger-zone marker at the target's position at
 * that moment. On hit it pushes back and damages only KNIGHT-layer objects, but it plays its sound
 * and effect and kills itself on any collider. Kill returns the marker and the arrow's own effect
 * to their pools.
 */
using System;
using UnityEngine;
using BelmeZa;

[Serializable]
public class FearStormArrowData
{
    public RData m_HitFX;

    public float m_ArrowSpeed = 0;
    public float m_ArrowPushbackForceMultiplier = 50;
    public float m_HitFXDuration = 5f;
    public float m_Lifetime = 3f;
}

public class FearStormArrow : DirectProjectile
{
    private Vector3 m_ArrowDirection;
    private PlayingFX m_DangerZone;
    private FearStormArrowData m_FearStormArrowData;
    private HitData m_FearStormArrowDamage;
    private const string FEAR_STORM_ARROW_HIT_SFX = "Whiparella_FearStorm_Arrow_Hit_SFX";

    public void Init(HitableObject aTarget, FearStormArrowData aFearStormArrowData, HitData aFearStormArrowDamage)
    {
        m_FearStormArrowData = aFearStormArrowData;
        m_FearStormArrowDamage = aFearStormArrowDamage;

        // Subtracting the arrow's position yields a vector from the arrow toward the target;
        // normalizing it leaves speed to the m_ArrowSpeed argument.
        m_ArrowDirection = aTarget.transform.position + Vector3.up - gameObject.transform.position;
        m_ArrowDirection.Normalize();

        Shoot(m_ArrowDirection, m_FearStormArrowData.m_ArrowSpeed, m_FearStormArrowData.m_Lifetime);

        // The marker stays where the target stood at launch and is released in Kill.
        m_DangerZone = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DANGER_ZONE, aTarget.transform.position, Vector3.forward);
    }

    public override void Kill()
    {
        if (m_DangerZone != null)
        {
            m_DangerZone.AddToPool();
            m_DangerZone = null;
        }

        PlayingFX lArrowFX = gameObject.GetComponent<PlayingFX>();
        if (lArrowFX != null)
        {
            lArrowFX.AddToPool();
            lArrowFX = null;
        }
    }

    protected override void OnHit(Collider other)
    {
        // Only KNIGHT-layer colliders get the pushback and damage; the sound, the hit effect and
        // Kill below run for every collider passed to OnHit.
        if (other.gameObject.layer == LayerConstants.KNIGHT)
            {
            // The push follows the arrow's travel direction.
            PushBack(m_FearStormArrowData.m_ArrowPushbackForceMultiplier, other.GetComponent<Rigidbody>(), gameObject.transform.forward,false);
            other.gameObject.GetComponent<CharacterController>().ReceiveHit(m_FearStormArrowDamage);
        }

        MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_ARROW_HIT_SFX, transform);
        MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormArrowData.m_HitFX, gameObject.transform.position, Quaternion.identity.eulerAngles, m_FearStormArrowData.m_HitFXDuration, "CombatSpecific");
        Kill();
    }
}
