/*
 * An orb that circles its caster and can be sent at a target. Init resets its state and starts two
 * coroutines. SpinLocal ramps both rotation speeds toward their caps, and SpinGlobal places the
 * orb on a circle around the caster, advancing its angle by the global speed. When m_Target is set
 * from outside, Update flies the orb toward the target. Within one unit it plays the hit FX, deals
 * revenge damage, returns the orb to the pool and clears the target. Kill and StopSpinning run
 * Disappear, which winds the speeds down over several seconds before stopping the spin and pooling
 * the orb.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class BackFireOrb : MonoBehaviour
{
    /// <summary>
    /// Used as the orbit radius in SpinGlobal.
    /// </summary>
    private const float GLOBAL_SPEED = 2.5f;
    /// <summary>
    /// Acceleration in degrees per second squared, applied to both rotation speeds.
    /// </summary>
    private const float LOCAL_SPEED = 200F;
    /// <summary>
    /// The dissolve value drops from 1 to 0 over this many seconds.
    /// </summary>
    private const float DISSOLVE_SLOWNESS = 3f;

    private const float HIT_FX_LENGTH = 1.5f;

    private float m_ChaseSpeed = 10;
    private float m_MaxLocalRotationSpeed = 386;
    private float m_MaxGlobalRotationSpeed = 210;

    public CollisionSampler m_CollisionSampler;
    public CharacterController m_Target;
    /// <summary>
    /// Set from outside; RevengeHitDamage scales it by m_AttackPowerPercentReturned.
    /// </summary>
    public float m_DamageReceived;

    private Vector3 m_ChaseDirection;
    private float m_GlobalRotationSpeed;
    private float m_LocalRotationSpeed;

    private KnightController m_Caster;
    private BackFireData m_PowerData;

    private TrailRenderer m_TrailRender;
    private float m_Angle;

    /// <summary>
    /// Added after the circle position, which shifts the whole orbit.
    /// </summary>
    public Vector3 m_OffsetBackFireCenter;

    /// <summary>
    /// Both speeds start at 0 and ramp up, so a fresh orb begins its orbit slowly at aStartAngle.
    /// </summary>
    public void Init(KnightController aCaster, BackFireData aPowerData, float aStartAngle = 0f)
    {
        m_TrailRender = gameObject.GetComponentInChildren<TrailRenderer>();
        m_TrailRender.enabled = true;

        m_Angle = aStartAngle;
        transform.rotation = Quaternion.Euler(Vector3.zero);

        m_Caster = aCaster;
        m_GlobalRotationSpeed = 0f;
        m_LocalRotationSpeed  = 0f;

        m_PowerData = aPowerData;

        StartCoroutine("SpinLocal");
        StartCoroutine("SpinGlobal");

        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Orb_Rotate", gameObject.transform.position);
    }

    public void StopRotation()
    {
        StopCoroutine("SpinLocal");
        StopCoroutine("SpinGlobal");
    }

    void Update()
    {
        if (m_Target != null)
        {
            // Adding transform.up aims at a point above the target's pivot rather than at its
            // feet.
            m_ChaseDirection = (m_Target.transform.position - transform.position + transform.up).normalized;

            transform.position += m_ChaseDirection * m_ChaseSpeed * Time.deltaTime;

            MonoSingleton<BelmeZa.AudioManager>.Instance.StopSound("Orb_Rotate");

            // At the default chase speed of 10, the orb covers the last unit in about 0.1 s.
            if (Vector3.Distance(transform.position, m_Target.transform.position) < 1f)
            {
                MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_FX_Hit, m_Target.transform.position, Vector3.zero, HIT_FX_LENGTH, "Power");

                // Damage is computed at impact, so it uses m_DamageReceived as it stands at that
                // moment.
                HitData hitData = new HitData(RevengeHitDamage(), m_Caster, m_PowerData.GenericData.m_PowerElement);
                hitData.PowerColor = m_PowerData.GenericData.PowerColor;
                hitData.HitStrength = EHitStrength.STRONG;
                hitData.HitSoundName = "Backfire_Hit_SFX";
                hitData.FxPoolName = "Power";

                m_Target.ReceiveHit(hitData);

                var playingFX = GetComponent<PlayingFX>();
                if (playingFX != null)
                {
                    playingFX.AddToPool();
                    playingFX = null;
                }

                // Clearing the target makes each launch hit only once.
                m_Target = null;
            }
        }
    }

    private IEnumerator SpinGlobal()
    {
        while (true)
        {
            var pos = Vector3.zero;

            // Sin for x and cos for z, so angle 0 puts the orb 2.5 units along +z from the caster,
            // at a fixed height of 1.
            pos.x = m_Caster.transform.position.x + Mathf.Sin(m_Angle) * GLOBAL_SPEED;
            pos.y = 1;
            pos.z = m_Caster.transform.position.z + Mathf.Cos(m_Angle) * GLOBAL_SPEED;
            pos += m_OffsetBackFireCenter;

            transform.position = pos;

            // m_Angle is in radians and the speed is in degrees per second. For example, 210 deg/s
            // advances about 3.67 rad per second.
            m_Angle += m_GlobalRotationSpeed * Mathf.Deg2Rad * Time.deltaTime;

            yield return null;
        }
    }

    private IEnumerator SpinLocal()
    {
        while (true)
        {
            // Starting from 0, the global speed reaches its 210 cap after 1.05 s and the local
            // speed reaches 386 after about 1.93 s.
            m_GlobalRotationSpeed = Mathf.Min(m_MaxGlobalRotationSpeed, m_GlobalRotationSpeed + LOCAL_SPEED * Time.deltaTime);
            m_LocalRotationSpeed = Mathf.Min(m_MaxLocalRotationSpeed, m_LocalRotationSpeed + LOCAL_SPEED * Time.deltaTime);

            yield return null;
        }
    }

    public int RevengeHitDamage()
    {
        // The int cast truncates. For example, 10 + 1.5 × 33 = 59.5 becomes 59.
        return (int)(m_PowerData.m_AttackFlatBaseDamage + m_PowerData.m_AttackPowerPercentReturned * m_DamageReceived);
    }

    public void Kill()
    {
        StopSpinning();
    }

    public void StopSpinning()
    {
        StartCoroutine("Disappear");
    }

    IEnumerator Disappear()
    {
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject, false);
        m_TrailRender.enabled = false;

        var dissolve = 1f;

        // Both speeds fall linearly with the dissolve value, reaching 0 after DISSOLVE_SLOWNESS
        // seconds.
        while (dissolve > 0)
        {
            dissolve -= Time.deltaTime / DISSOLVE_SLOWNESS;

            m_GlobalRotationSpeed = m_MaxGlobalRotationSpeed * dissolve;
            m_LocalRotationSpeed = m_MaxLocalRotationSpeed * dissolve;

            yield return null;
        }

        // The spin stops only after the wind-down ends, so the orb keeps circling as it slows.
        StopCoroutine("SpinGlobal");
        StopCoroutine("SpinLocal");

        MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Orb_Kill", transform.position);

        var playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
    }
}
