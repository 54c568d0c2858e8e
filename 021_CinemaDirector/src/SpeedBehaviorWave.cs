/*
 * A pooled wave FX whose collider grows along X from m_DefaultScale to the wave radius, following
 * a curve. Its CollisionSampler reports contacts, which are filtered to living, targetable
 * characters and forwarded with the wave's index. OnExitPool disables collision and Tween enables
 * it. OnEnterPool notifies the owner first, then detaches from the sampler.
 */
using UnityEngine;

public class SpeedBehaviorWave : BelmeZa.UnityBehaviour, BelmeZa.IPoolableObject
{
    public System.Action<SpeedBehaviorWave> OnEnterPoolCallback = null;
    public System.Action<int, CharacterController> OnCollisionStarted = null;

    public FXReference m_FXReference = null;
    public CollisionScaler m_CollisionScaler = null;
    public CollisionSampler m_CollisionSampler = null;
    public Collider m_Collider = null;
    public Vector3 m_DefaultScale = new Vector3(0.1f, 1.0f, 1.0f);

    int m_Index = 0;

    #region Methods
    public void Init(int a_Index, float a_WaveRadius, float a_StartSize, float a_StartSpeed, AnimationCurve a_AnimationCurve)
    {
        m_Index = a_Index;
        // Only X grows to the radius; Y and Z stay at 1.
        m_CollisionScaler.Init(m_DefaultScale, new Vector3(a_WaveRadius, 1.0f, 1.0f), a_AnimationCurve);
        // This is subscribed on every Init and removed in OnEnterPool, so reusing the object does
        // not add duplicate handlers.
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        // FXReference children 0 and 1 must each hold a ParticleSystem; setting MainModule
        // properties writes through to that system.
        ParticleSystem.MainModule particleMainModule = m_FXReference.GetSpecificChild(0).GetComponent<ParticleSystem>().main;
        particleMainModule.startSize = a_StartSize;

        particleMainModule = m_FXReference.GetSpecificChild(1).GetComponent<ParticleSystem>().main;
        particleMainModule.startSpeed = a_StartSpeed;
    }

    void OnCollisionStart(GameObject a_GameObject)
    {
        CharacterController target = a_GameObject.GetComponent<CharacterController>();

        // Dead or untargetable characters, or a wave with no listener, produce no callback.
        if(target != null && !target.IsDead() && target.IsTargetable() && OnCollisionStarted != null)
        {
            OnCollisionStarted(m_Index, target);
        }
    }

    public void ColliderEnabled(bool a_IsEnabled)
    {
        m_Collider.enabled = a_IsEnabled;
        m_CollisionSampler.enabled = a_IsEnabled;
    }

    public void Tween(float a_TweenTime, float a_WaitBeforeReset)
    {
        ColliderEnabled(true);
        m_CollisionScaler.StartTween(a_TweenTime, a_WaitBeforeReset, -1.0f);
    }

    public void OnExitPool()
    {
        // The collider stays off while idle until Tween turns it on.
        ColliderEnabled(false);
    }

    public void OnEnterPool()
    {
        if(OnEnterPoolCallback != null)
        {
            OnEnterPoolCallback(this);
        }

        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        ColliderEnabled(false);
    }
    #endregion
}
