/*
 * A ballistic spit ball from MagmaClapper. It works like the eruption ball but launches at 55
 * degrees and remembers its launch point. When it hits something or its y reaches 0, it damages
 * any HitableObject, spawns a floor trail projectile at the landing spot with y set to 0.3 and the
 * same thrower and damage, and then returns itself to the pool. The trail's speed grows with how
 * far the ball travelled horizontally.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class MagmaSpitProjectile : Projectile
{
    public GameObject m_Trail;
    private MagmaClapperData mData;
    private CharacterController mThrower;
    private int mProjectileDamage;
    private Vector3 mFromSpawnPoint;

    public void Init(CharacterController aThrower, int aProjectileDamage, MagmaClapperData aData)
    {
        GetComponent<TrajectoryPrediction>().Init(string.Empty, true);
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
        // Stored for SpawnTrail, which derives the trail's direction and speed from it.
        mFromSpawnPoint = aFrom;
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
    }

    private Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom)
    {
        Vector3 _diff = aTarget - aFrom;
        float _yOrigin = _diff.y;
        _diff.y = 0;
        float _xOrigin = _diff.magnitude;
        // Same solution as the eruption ball, only with a flatter 55 degree launch.
        float _angle = 55.0f * Mathf.Deg2Rad;
        _diff.y = _xOrigin * Mathf.Tan(_angle);

        _xOrigin += _yOrigin / Mathf.Tan(_angle);

        Vector3 _gravity = Physics.gravity;
        FakeGravity _FakeGravity = GetComponent<FakeGravity>();
        if (_FakeGravity != null)
        {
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
        SpawnTrail();
    }

    /// <summary>
    /// Polls each frame until y reaches 0, then lays the floor trail.
    /// </summary>
    private IEnumerator LookForGround()
    {
        while (transform.position.y > 0)
        {
            yield return null;
        }
        SpawnTrail();
    }

    public void SpawnTrail()
    {
        // With a landing at (10,0,0) and a launch from (0,2,0), _TargetSpit is (10,0,0) +
        // 4·(-10,2,0) = (-30,8,0), which becomes (-30,0.3,0) below. The trail's Shoot uses from
        // minus target, so it moves at (40,0,0), onward away from the launch point.
        Vector3 _TargetSpit = GetComponent<Rigidbody>().position + 4 * (mFromSpawnPoint - GetComponent<Rigidbody>().position);
        Vector3 _SpawnPos = GetComponent<Rigidbody>().position;
        // Both points share y = 0.3, so the trail's velocity is purely horizontal.
        _SpawnPos.y = _TargetSpit.y = 0.3f;
        GameObject _Trail = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaBallFloor, _SpawnPos, _TargetSpit, 1.0f).gameObject;
        MagmaSpitTrailProjectile _TrailProjectileController = _Trail.GetComponent<MagmaSpitTrailProjectile>();
        _TrailProjectileController.Init(mThrower, mProjectileDamage);
        _TrailProjectileController.Shoot(_TargetSpit, _SpawnPos, 1.0f);
        Kill();
    }

    /// <summary>
    /// Stopping the height poll keeps a ball that already hit from laying a second trail.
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

    public override void OnEnterPool()
    {
        m_Trail.SetActive(false);
        base.OnEnterPool();
    }
}
