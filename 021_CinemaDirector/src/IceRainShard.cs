/*
 * Clears the rigidbody's velocity when the shard enters the pool.
 */
using BelmeZa;
using UnityEngine;

public class IceRainShard : MonoBehaviour, IPoolableObject
{
    public Rigidbody m_Body;

    public void OnEnterPool()
    {
        m_Body.velocity = Vector3.zero;
    }

    public void OnExitPool()
    {
    }
}
