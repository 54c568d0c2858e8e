using UnityEngine;
using BelmeZa;

/// <summary>
/// Keeps this object on its target's position; going back to the pool drops the target.
/// </summary>
public class SimpleFollow : MonoBehaviour, IPoolableObject
{
    public Transform m_Target;

    private void LateUpdate()
    {
        if (m_Target != null)
        {
            transform.position = m_Target.position;
        }
    }

    public void OnEnterPool()
    {
        m_Target = null;
    }

    public void OnExitPool()
    {
    }
}
