/*
 * Moves a pooled projectile in a straight line. Shoot stores a normalized direction, a speed and a
 * lifetime. Each Update writes direction times speed into the Rigidbody velocity and counts down
 * the remaining life, calling Kill when it runs out. Entering the pool zeroes the speed, which
 * stops the velocity writes until the next Shoot.
 */
using BelmeZa;
using UnityEngine;

public abstract class DirectProjectile : Projectile
{
    protected Vector3 m_Direction;
    protected float m_Speed;
    public Rigidbody m_RigidBody;
    private bool m_HasBeenShot;
    
    protected float m_LifeTime = 5;
    protected float m_LifeTimeLeft = 5;

    public bool HasBeenShot
    {
        get { return m_HasBeenShot; }
    }

    public virtual void Shoot(Vector3 aDirection, float aSpeed)
    {
        Shoot(aDirection, aSpeed, 5f);
    }

    public virtual void Shoot(Vector3 aDirection, float aSpeed, float aLifetime)
    {
        m_HasBeenShot = true;
        m_Direction = aDirection.normalized;
        m_LifeTime = aLifetime;
        m_Speed = aSpeed;
        if (m_RigidBody == null)
        {
            m_RigidBody = GetComponent<Rigidbody>();
        }
    }

    protected virtual void Update()
    {
        if (m_Speed > 0)
        {
            // This only runs after Shoot, which is also where a missing Rigidbody reference is
            // fetched, so the body is set by the time the speed is positive.
            m_RigidBody.velocity = m_Direction * m_Speed;
        }

        CheckLifeTime();
    }

    protected virtual void CheckLifeTime()
    {
        m_LifeTimeLeft -= Time.deltaTime;
        if (m_LifeTimeLeft <= 0)
        {
            Kill();
        }
    }

    public override void OnEnterPool()
    {
        m_LifeTimeLeft = m_LifeTime;
        m_Speed = 0;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        m_HasBeenShot = false;
        
        base.OnExitPool();
    }
    
    public override void Bounce(Vector3 aDirection)
    {
        m_Direction = aDirection;
        // The new direction is kept as given, not normalized, and the speed doubles, e.g. 10
        // becomes 20.
        m_Speed *= 2;
    }

    public override Vector3 GetGravity()
    {
        return Vector3.zero;
    }
}
