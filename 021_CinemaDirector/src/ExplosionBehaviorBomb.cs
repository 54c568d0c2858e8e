/*
 * Pooled falling bomb that reports when it touches the ground. OnExitPool caches the rigidbody and
 * subscribes to the collision sampler. OnEnterPool unsubscribes and clears the velocities, so a
 * bomb waiting in the pool raises nothing and each reuse starts at rest.
 */
using UnityEngine;
using BelmeZa;

public class ExplosionBehaviorBomb : MonoBehaviour, IPoolableObject
{
    public CollisionSampler m_Sampler;

    Rigidbody m_RigidBody;

    const string EXPLODE_SFX = "ExplosionBehavior_Explode_SFX";
    
    void OnEnterCollision(GameObject aOther)
    {
        // Collisions with layers other than ground are ignored, so the bomb only reports when it
        // lands.
        if (aOther.layer == LayerConstants.GROUND)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLODE_SFX, transform, 1f, 0);

            if (OnGroundTouched != null)
            {
                OnGroundTouched(this);
            }
        }
    }

    public void OnEnterPool()
    {
        m_Sampler.OnCollisionStart -= OnEnterCollision;
        
        m_RigidBody.velocity = Vector3.zero;
        m_RigidBody.angularVelocity = Vector3.zero;
    }

    public void OnExitPool()
    {
        m_RigidBody = GetComponent<Rigidbody>();
        m_Sampler.OnCollisionStart += OnEnterCollision;
    }

    public event System.Action<ExplosionBehaviorBomb> OnGroundTouched;
}
