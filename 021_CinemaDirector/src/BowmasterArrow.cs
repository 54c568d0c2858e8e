/*
 * A pooled arrow that moves straight along its forward axis each physics step while its speed is
 * positive. It reports the first CharacterController it touches through OnProjectileCollision.
 * Init sets the speed and the effect, enables collision and subscribes to the collision sampler.
 * Stop and pool entry unsubscribe, set the speed to -1 and disable collision.
 */
using UnityEngine;
using BelmeZa;

public class BowmasterArrow : UnityBehaviour, IPoolableObject
{
    public System.Action<BowmasterArrow, CharacterController> OnProjectileCollision;

    public CollisionSampler m_CollisionSampler;
    public Collider m_Collider;

    PlayingFX m_Fx;

    float m_Speed;

    public PlayingFX Fx
    {
        get { return m_Fx; }
    }

    public void Init(float a_Speed, PlayingFX a_Fx)
    {
        m_Speed = a_Speed;
        m_Fx = a_Fx;

        CollisionEnabled(true);
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    public void Stop()
    {
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        // A speed of -1 halts movement, because FixedUpdate only moves for positive speeds.
        m_Speed = -1;
        CollisionEnabled(false);
    }

    void FixedUpdate()
    {
        if (m_Speed > 0)
        {
            // At speed 80 with a 0.02 fixed step, the arrow moves 1.6 units per step.
            transform.position += transform.forward * m_Speed * Time.fixedDeltaTime;
        }
    }

    void CollisionEnabled(bool a_IsEnabled)
    {
        m_CollisionSampler.enabled = a_IsEnabled;
        m_Collider.enabled = a_IsEnabled;
    }

    void OnCollisionStart(GameObject a_EnemyGO)
    {
        CharacterController enemy = a_EnemyGO.GetComponent<CharacterController>();

        if (enemy != null)
        {
            // Unsubscribing before raising the event lets each Init report at most one enemy.
            m_CollisionSampler.OnCollisionStart -= OnCollisionStart;

            if (OnProjectileCollision != null)
            {
                OnProjectileCollision(this, enemy);
            }
        }
    }

    public void OnEnterPool()
    {
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        m_Speed = -1;
        CollisionEnabled(false);
    }

    public void OnExitPool()
    {
        // Pool exit leaves the arrow inert until Init is called.
        m_Speed = -1;
        CollisionEnabled(false);
    }
}
