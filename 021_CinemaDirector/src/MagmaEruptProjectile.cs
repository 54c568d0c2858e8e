/*
 * A ballistic magma ball from the eruption. Init stores the thrower, damage and data, sets the
 * layer mask and starts a coroutine that polls the height. Shoot shows the trail and sets a 60
 * degree launch velocity aimed to land on the target. The ball ends either on a hit, which damages
 * any HitableObject it touched, or when its y reaches 0. Both paths spawn the impact effect and
 * return the ball to the pool through Kill.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class MagmaEruptProjectile : Projectile
{
    public GameObject m_Trail;
    private MagmaClapperData mData;
    private CharacterController mThrower;
    private int mProjectileDamage;
    

    public void Init(CharacterController aThrower, int aProjectileDamage, MagmaClapperData aData)
    {
        mThrower = aThrower;
        mData = aData;
        mProjectileDamage = aProjectileDamage;
        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }
        StartCoroutine("LookForGround");
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
    {
        m_Trail.SetActive(true);
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
    }

    /// <summary>
    /// Solves the range formula R = v² sin(2θ)/g for v. The height difference is folded in by
    /// adding dy/tanθ to the horizontal distance. With a flat 10 unit throw and g = 9.81, v =
    /// sqrt(10 × 9.81 / sin120°) ≈ 10.6. The direction is the horizontal offset raised so that y =
    /// x·tan60°, which points 60 degrees up.
    /// </summary>
    private Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom)
    {
        Vector3 _diff = aTarget - aFrom;
        float _yOrigin = _diff.y;
        _diff.y = 0;
        float _xOrigin = _diff.magnitude;
        float _angle = 60.0f * Mathf.Deg2Rad;
        _diff.y = _xOrigin * Mathf.Tan(_angle);

        _xOrigin += _yOrigin / Mathf.Tan(_angle);

        Vector3 _gravity = Physics.gravity;
        FakeGravity _FakeGravity = GetComponent<FakeGravity>();
        if (_FakeGravity != null)
        {
            // The component's strength is added to the gravity y before the magnitude is taken, so
            // the speed matches the altered gravity rather than the project's default.
            _gravity.y += _FakeGravity.Strength;
        }
        float _speed = Mathf.Sqrt(_xOrigin * _gravity.magnitude / Mathf.Sin(2 * _angle));
        return _speed * _diff.normalized;
    }
    
    protected override void OnHit(Collider aOther)
    {
        HitableObject _CollidedObject = aOther.gameObject.GetComponent<HitableObject>();
        if (_CollidedObject != null)
        {
            _CollidedObject.ReceiveHit(new HitData(mProjectileDamage, mThrower));
        }
        SpawnImpact();
    }

    /// <summary>
    /// Treats y = 0 as the ground. The coroutine is started by name so that Kill can stop it by
    /// name.
    /// </summary>
    private IEnumerator LookForGround()
    {
        while (transform.position.y > 0)
        {
            yield return null;
        }
        SpawnImpact();
    }

    protected void SpawnImpact()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaEruptImpact, GetComponent<Rigidbody>().position, Vector3.zero, 1.0f);
        Kill();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void OnEnterPool()
    {
        m_Trail.SetActive(false);
        base.OnEnterPool();
    }

    /// <summary>
    /// Stopping the height poll here keeps a ball that already hit from spawning a second impact
    /// when it reaches the ground.
    /// </summary>
    public override void Kill()
    {
        PlayingFX _FX = GetComponent<PlayingFX>();
        if (_FX != null)
        {
            _FX.AddToPool();
            _FX = null;
        }
        StopCoroutine("LookForGround");
    }
}
