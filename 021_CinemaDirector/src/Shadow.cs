/*
 * Pooled particle shadow: Init sets scale and particle start lifetime for one use and records the
 * previous lifetime, and OnEnterPool restores unit scale and that recorded lifetime.
 */
using UnityEngine;
using BelmeZa;


public class Shadow : MonoBehaviour, IPoolableObject
{
    public ParticleSystem m_System = null;
    /// <summary>
    /// Stays 0 until Init has run once.
    /// </summary>
    private float m_BaseLifetime = 0;

    public void Init(Vector3 aScale, float aDuration)
    {
        transform.localScale = aScale;
        ParticleSystem.MainModule main = m_System.main;
        m_BaseLifetime = main.startLifetime.constant;
        main.startLifetime = aDuration;
    }

    public void OnEnterPool()
    {
        transform.localScale = new Vector3(1, 1, 1);
        ParticleSystem.MainModule main = m_System.main;
        main.startLifetime = m_BaseLifetime;
    }

    public void OnExitPool()
    {
    }

}
