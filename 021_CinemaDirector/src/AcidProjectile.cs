/*
 * Controls a lobbed acid ball. Init stores the thrower, damage and pool settings and starts a
 * fall-out watchdog. Shoot gives the rigidbody a launch velocity aimed to land on a point. The
 * first hit deals direct damage, then leaves either a lasting acid puddle or a brief splash on the
 * ground below, and then Kill returns the object to the FX pool and stops the watchdog.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class AcidProjectile : Projectile 
{
    private float mDuration;
    private float mHitFrequency;

    private CharacterController mThrower;

    private float mProjectileDamage;
    private float mPoolDamage;
    /// <summary>
    /// True leaves a damaging puddle on landing; false only leaves a splash.
    /// </summary>
    private bool mIsLeavingPool;
    /// <summary>
    /// These two flags are passed unchanged to AcidPuddle.Init and are not read here.
    /// </summary>
    private bool mIsDamagePercent;
    private bool mIsForbidden;

    public void Init(CharacterController aThrower, float aDuration, float aFrequency, float aProjectileDamage, float aPoolDamage, bool aIsLeavingPool, bool aIsDamagePercent = false, bool aIsForbidden = false)
    {
        base.GetComponent<TrajectoryPrediction>().Init(string.Empty, true);

        mThrower = aThrower;
        mDuration = aDuration;
        mHitFrequency = aFrequency;
        mProjectileDamage = aProjectileDamage;
        mPoolDamage = aPoolDamage;
        mIsLeavingPool = aIsLeavingPool;
        mIsDamagePercent = aIsDamagePercent;
        mIsForbidden = aIsForbidden;

        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }

        // The coroutine is started by name so that Kill can stop it with the same string, so the
        // two names must stay the same.
        base.StartCoroutine("FailSafeKill");
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
    {
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
    }

    /// <summary>
    /// Solves the range equation v = sqrt(R·g / sin 2a) for a fixed 75° launch. Example: the target
    /// is 10 units away on level ground and g is 9.81. Since tan 75° ≈ 3.73, dir is about (10
    /// horizontal, 37.3 up) before normalizing. Since sin 150° = 0.5, vel = sqrt(10 × 9.81 / 0.5) ≈
    /// 14.0.
    /// </summary>
    private Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom)
    {
        Vector3 dir = aTarget - aFrom;  // get Target Direction
        float h = dir.y;        // get height difference
        dir.y = 0;              // retain only the horizontal difference
        float dist = dir.magnitude; // get horizontal distance
        float a = 75.0f * Mathf.Deg2Rad;  // Angle in radiant
        dir.y = dist * Mathf.Tan(a);                         // set dir to the elevation angle.
        // A target 3.73 units higher adds 1 to dist (3.73 / tan 75°), and a lower target shortens
        // dist the same way.
        dist += h / Mathf.Tan(a);                           // Correction for small height differences 
        Vector3 gravityForce = Physics.gravity;
        FakeGravity fakeGravity = GetComponent<FakeGravity>();
        if(fakeGravity != null)
        {
            // The speed is computed from the combined gravity: with Physics.gravity.y at -9.81 and
            // a Strength of 4, the magnitude used is 5.81.
            gravityForce.y += fakeGravity.Strength;
        }
        // Calculate the velocity magnitude
        float vel = Mathf.Sqrt(dist * gravityForce.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject hit = aOther.gameObject.GetComponent<HitableObject>();
        // Direct damage needs both a HitableObject and a nonzero damage value. The float is
        // truncated, so 12.9 deals 12.
        if (hit != null && mProjectileDamage != 0.0f)
        {
            HitData hitData = new HitData((int)mProjectileDamage, mThrower);
            hit.ReceiveHit(hitData);
        }

        if(mIsLeavingPool)
        {
            CreateAcidPuddle();
        }
        else
        {
            CreateSplash();
        }

        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGoblin_Puddle_Damage_SFX", transform.position);
        Kill();
    }

    private IEnumerator FailSafeKill()
    {
        // Checks once per frame; a ball that falls below y = -100 without hitting anything is
        // killed instead of falling forever.
        while(transform.position.y > -100.0f)
        {
            yield return null;
        }

        Kill();
    }

    private void CreateAcidPuddle()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGoblin_SpecialAttack_SFX", transform.position);

        // Casts from one unit above the ball straight down onto the ground layer. If no ground is
        // found, no puddle is made, but the sound has already played.
        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 pos = hit.point;

            GameObject puddle = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_PUDDLE, pos, Vector3.forward, mDuration).gameObject;
            AcidPuddle acidPuddle = puddle.GetComponent<AcidPuddle>();

            acidPuddle.Init(mThrower, mHitFrequency, mPoolDamage, "CombatSpecific", EPowerColor.NONE, mIsDamagePercent, mIsForbidden);
        }
    }

    private void CreateSplash()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGoblin_SpecialAttack_SFX", transform.position);
        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 pos = hit.point;
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_SPIDER_SPLASH, pos, Vector3.forward, 5.0f);
        }
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        // Only objects that carry PlayingFX are returned to the pool; the watchdog coroutine is
        // stopped in either case.
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            base.gameObject.GetComponent<CollisionSampler>().m_LayerMask = 33792;
            fx.AddToPool();
            fx = null;
        }
        base.StopCoroutine("FailSafeKill");
    }
}
