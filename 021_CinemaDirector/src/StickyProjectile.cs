/*
 * A pooled projectile is thrown on an arc toward a target. On its first hit it freezes and
 * attaches to a knight or enemy character. It is removed after a countdown, or as soon as that
 * character becomes invalid. Shoot resets the per-shot state and starts the countdown coroutine.
 * OnHit chooses between sticking and killing, Update watches the stuck character, and Kill plays
 * optional sound and FX and returns the PlayingFX component to its pool. The flag passed to Shoot
 * decides whether ApplyDamage runs at impact or inside Kill.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StickyProjectile : Projectile
{
    public float m_BalisticHeight = 1.0f;
    public float m_SpearSpeed = 25.0f;

    private CharacterController m_StickedCharacter;
    private bool m_HasHitSomething;
    private bool m_IsReceivingDamageOnKill;

    private float mDisapearTimeLeft;
    private RData m_ImpactFX;
    private RData m_DeathFX;

    private HitData m_HitData;
    private List<FXColor> m_HitFXColors;

    private Action<CharacterController> m_ProjectileStickedCallback;

    private string m_SoundOnKill;

    /// <summary>
    /// Instances are reused from a pool, so every per-shot field is reset here. OnHit leaves the
    /// body kinematic and OnEnterPool disables the collider, so both are restored before launch.
    /// Passing null for the colors or death FX means none are played.
    /// </summary>
    public void Shoot(Vector3 aTarget, HitData aHitData, RData aImpactFX, List<FXColor> aHitFXColors = null, RData aDeathFX = null, bool aIsReceivingDamageOnKill = false, float aTimeToDisapear = 5.0f, string aSoundOnKill = "")
    {
        m_HasHitSomething = false;
        m_IsReceivingDamageOnKill = aIsReceivingDamageOnKill;
        m_HitData = aHitData;
        transform.GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        mDisapearTimeLeft = aTimeToDisapear;
        m_ImpactFX = aImpactFX;
        m_HitFXColors = aHitFXColors;
        m_DeathFX = aDeathFX;
        m_SoundOnKill = aSoundOnKill;
        transform.localScale = Vector3.one;
        m_StickedCharacter = null;
        GetComponent<Rigidbody>().velocity = BallisticVelocity(aTarget, transform.position, m_BalisticHeight);
        GetComponent<Collider>().enabled = true;
        InitLayerMask(aHitData.Hitter.IsAlly());
        StartCoroutine("WaitAndDisappear");
    }

    public void SetStickedCallback(Action<CharacterController> aCallback)
    {
        m_ProjectileStickedCallback = aCallback;
    }

    /// <summary>
    /// Builds a launch velocity: a horizontal part from the aim direction at m_SpearSpeed, and a
    /// vertical part from the arc height, adjusted by the height difference between start and
    /// target.
    /// </summary>
    private Vector3 BallisticVelocity(Vector3 aTarget, Vector3 aFrom, float aMaxHeight)
    {
        Vector3 direction = aTarget - aFrom;        // get target direction
        Vector3 g = Physics.gravity;                // get gravity
        // A FakeGravity Strength is added to the y of gravity before its magnitude is taken, so it
        // changes the upward speed.
        FakeGravity fakeGravity = GetComponent<FakeGravity>();
        if (fakeGravity != null)
        {
            g.y += fakeGravity.Strength;
        }

        // The direction still holds its vertical part when normalized, so the horizontal speed
        // falls below m_SpearSpeed when the target is higher or lower; y is overwritten below.
        Vector3 vxz = direction.normalized * m_SpearSpeed;
        // With gravity magnitude 9.81 and height 1, sqrt(19.62) gives about 4.43; starting 2 units
        // above the target gives vy of about 2.43.
        float vy = Mathf.Sqrt(2 * g.magnitude * aMaxHeight);
        float sy = aFrom.y - aTarget.y;
        vy -= sy;

        Vector3 result = vxz;
        result.y = vy;
        return result;
    }

    private void Update()
    {
        if (m_HasHitSomething == false)
        {
            // In flight the projectile spins around its own forward axis at 200 degrees per
            // second.
            transform.RotateAround(transform.position, transform.forward, Time.deltaTime * 200.0f);
        }
        else
        {
            // Once stuck, the projectile ends if the character or its visual is lost or the
            // character turns invincible.
            if (m_StickedCharacter == null || m_StickedCharacter.VisualReference == null || m_StickedCharacter.IsInvincible)
            {
                Kill();
            }
        }
    }

    public override void OnEnterPool()
    {
        // Disable collision
        GetComponent<Collider>().enabled = false;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        if (m_IsReceivingDamageOnKill)
        {
            ApplyDamage();
        }

        if (!string.IsNullOrEmpty(m_SoundOnKill))
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_SoundOnKill, transform.position, 0f, 500f);
        }

        if (m_DeathFX != null)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_DeathFX, transform.position, Vector3.zero, 2.0f, "CombatSpecific", -1f, false, false);
        }

        PlayingFX playFX = GetComponent<PlayingFX>();
        if (playFX != null)
        {
            playFX.AddToPool();
            playFX = null;
        }
    }

    protected override void OnHit(Collider aOther)
    {
        // Only the first contact is handled; later contacts return here.
        if (m_HasHitSomething == true)
        {
            return;
        }

        m_HasHitSomething = true;

        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        // The body is made kinematic so that, once parented below, it follows the character
        // instead of simulating.
        transform.GetComponent<Rigidbody>().isKinematic = true;

        if (aOther.gameObject.layer == LayerConstants.KNIGHT || aOther.gameObject.layer == LayerConstants.ENEMY)
        {
            m_StickedCharacter = aOther.GetComponent<CharacterController>();
            // This uses Unity's implicit bool check, so destroyed objects count as missing.
            bool isStickedCharacterValid = m_StickedCharacter && !m_StickedCharacter.IsInvincible && m_StickedCharacter.VisualReference;
            if (isStickedCharacterValid)
            {
                // Update timeout because it was maybe invalid and stopped
                StopCoroutine("WaitAndDisappear");
                StartCoroutine("WaitAndDisappear");

                if (m_StickedCharacter.IsKnight())
                {
                    // The cast relies on IsKnight meaning the controller is a KnightController;
                    // knights carry the projectile on the chest bone.
                    KnightController knight = m_StickedCharacter as KnightController;
                    gameObject.transform.parent = knight.KnightVisualRef.ChestBone;
                }
                else
                {
                    gameObject.transform.parent = m_StickedCharacter.VisualReference.transform;
                }

                if (m_ProjectileStickedCallback != null)
                {
                    m_ProjectileStickedCallback(m_StickedCharacter);
                }
            }
            else
            {
                Kill();
            }

            // A non-null character that failed the validity check still reaches ReceiveHit, either
            // through Kill above or here.
            if (!m_IsReceivingDamageOnKill)
            {
                ApplyDamage();
            }
        }
        else
        {
            Kill();
        }
    }

    private void ApplyDamage()
    {
        if (m_StickedCharacter != null)
        {
            if (m_ImpactFX != null)
            {
                // The impact FX is played one unit above the character's position for 5 seconds;
                // colors are applied only when given.
                PlayingFX playFX = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFX, m_StickedCharacter.transform.position + Vector3.up, Quaternion.identity.eulerAngles, 5.0f, "CombatSpecific", -1f, false, false);
                if (m_HitFXColors != null)
                {
                    playFX.SetFxColor(m_HitFXColors);
                }
            }

            m_StickedCharacter.ReceiveHit(m_HitData);
        }
    }

    override public void Bounce(Vector3 aDirection)
    {
        // The prediction component is fetched before bouncing and disabled afterwards. A random
        // torque of up to 100 per axis makes the projectile tumble.
        TrajectoryPrediction tp = GetComponent<TrajectoryPrediction>();
        base.Bounce(aDirection);
        GetComponent<Rigidbody>().AddTorque(new Vector3(UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f)));
        if (tp != null)
        {
            tp.enabled = false;
        }
    }


    /// <summary>
    /// The countdown is shared with Shoot; when OnHit restarts it, it resumes from the remaining
    /// time rather than the full duration.
    /// </summary>
    IEnumerator WaitAndDisappear()
    {
        while (mDisapearTimeLeft > 0.0f)
        {
            mDisapearTimeLeft -= Time.deltaTime;
            yield return null;
        }

        // The projectile is detached first so it no longer stays on the character's bone or
        // visual.
        gameObject.transform.parent = null;
        Kill();
    }
}
