/*
 * A floor projectile spawned by MagmaSpitProjectile. Init shows its trail, stores the thrower and
 * damage and sets the layer mask. Shoot gives it a constant velocity equal to aFrom minus aTarget.
 * Every HitableObject it touches takes damage, and a hit does not end it.
 */
using UnityEngine;
using BelmeZa;

public class MagmaSpitTrailProjectile : Projectile
{
    public GameObject m_Trail;
    private CharacterController mThrower;
    private int mProjectileDamage;
    
    public void Init(CharacterController aThrower, int aProjectileDamage)
    {
        m_Trail.SetActive(true);
        mThrower = aThrower;
        mProjectileDamage = aProjectileDamage;
        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
    {
        // The speed equals the distance between the two points: a 40 unit gap gives 40 units per
        // second.
        GetComponent<Rigidbody>().velocity = (aFrom - aTarget);
    }
    
    /// <summary>
    /// Kill is not called here, so a single trail can damage several objects along its path.
    /// </summary>
    protected override void OnHit(Collider aOther)
    {
        HitableObject _CollidedObject = aOther.gameObject.GetComponent<HitableObject>();
        if (_CollidedObject != null)
        {
            _CollidedObject.ReceiveHit(new HitData(mProjectileDamage, mThrower));
        }
    }

    public override void OnEnterPool()
    {
        m_Trail.SetActive(false);
        base.OnEnterPool();
    }

    public override void Kill()
    {
        PlayingFX _FX = GetComponent<PlayingFX>();
        if (_FX != null)
        {
            _FX.AddToPool();
            _FX = null;
        }
    }
}
