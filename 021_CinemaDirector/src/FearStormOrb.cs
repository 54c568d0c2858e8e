/*
 * An orb projectile that moves along its own forward axis every frame and, in spiral mode, also
 * orbits around its damage source's position. FearStormOrbData holds the tuning; Init copies the
 * angular speed, negates it when inverted, and starts the base projectile along the orb's current
 * forward. Update replaces the base movement with three steps: advance, check lifetime, then
 * orbit. Only KNIGHT-layer hits do anything; any other collider is ignored and the orb keeps
 * flying.
 */
using System;
using UnityEngine;
using BelmeZa;

[Serializable]
public class FearStormOrbData
{
    public RData m_HitFX;

    public float m_OrbSpeed = 0;
    public float m_OrbPushbackForceMultiplier = 50;
    public float m_AnglePerSecond = 35f;
    public float m_HitFXDuration = 5f;
    public float m_Lifetime = 3f;
}

public class FearStormOrb : DirectProjectile
{
    private FearStormOrbData m_FearStormOrbData;
    private HitData m_FearStormOrbDamage;
    private float m_AnglePerSecond;
    private bool m_IsSpiral;
    private const string FEAR_STORM_WAVE_HIT_SFX = "Whiparella_FearStorm_Wave_Orb_Hit_SFX";

    public void Init(HitableObject aTarget, FearStormOrbData aFearStormOrbData, HitData aFearStormOrbDamage, bool aIsSpiral = false, bool aIsInverted = false)
    {
        m_FearStormOrbData = aFearStormOrbData;
        m_FearStormOrbDamage = aFearStormOrbDamage;

        m_AnglePerSecond = m_FearStormOrbData.m_AnglePerSecond;
        invertAngle(aIsInverted);

        m_IsSpiral = aIsSpiral;

        Shoot(gameObject.transform.forward, m_FearStormOrbData.m_OrbSpeed, m_FearStormOrbData.m_Lifetime);
    }

    protected override void Update()
    {
        // Moves m_Speed units per second along forward; because Spiral rotates forward, the path
        // bends frame by frame.
        gameObject.transform.position += gameObject.transform.forward * m_Speed * Time.deltaTime;

        CheckLifeTime();

        Spiral();

    }

    private void Spiral()
    {
        if (m_IsSpiral)
        {
            // RotateAround turns both position and facing about the hitter's current position,
            // read each frame; at 35 degrees per second and 60 frames that is about 0.58 degrees
            // per frame, and together with forward motion it traces a spiral.
            gameObject.transform.RotateAround(m_FearStormOrbDamage.Hitter.transform.position, Vector3.up, m_AnglePerSecond * Time.deltaTime);

        }
    }

    private void invertAngle(bool aIsInverted)
    {
        if (aIsInverted)
        {
            // For example 35 becomes -35, so inverted orbs circle the other way around the
            // vertical axis.
            m_AnglePerSecond = -m_AnglePerSecond;
        }
    }

    public override void Kill()
    {
        PlayingFX lOrbFX = gameObject.GetComponent<PlayingFX>();
        if (lOrbFX != null)
        {
            lOrbFX.AddToPool();
            lOrbFX = null;
        }
    }

    protected override void OnHit(Collider other)
    {
        // Sound, pushback, effect, damage and Kill all happen only here, so non-knight colliders
        // leave the orb unaffected.
        if (other.gameObject.layer == LayerConstants.KNIGHT)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(FEAR_STORM_WAVE_HIT_SFX, transform);
            PushBack(m_FearStormOrbData.m_OrbPushbackForceMultiplier, other.GetComponent<Rigidbody>(), gameObject.transform.forward, false);
            MonoSingleton<FXManager>.Instance.PlayFX(m_FearStormOrbData.m_HitFX, gameObject.transform.position, Quaternion.identity.eulerAngles, m_FearStormOrbData.m_HitFXDuration, "CombatSpecific");
            other.gameObject.GetComponent<CharacterController>().ReceiveHit(m_FearStormOrbDamage);
            Kill();
        }
    }
}
