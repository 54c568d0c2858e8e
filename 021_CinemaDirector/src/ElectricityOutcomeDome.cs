/*
 * Makes a pooled FX follow a target transform once Init has been called. Both pool callbacks clear
 * the flag, so a reused dome stays where it is until Init runs again. A destroyed target leaves
 * the dome at its last position.
 */
using UnityEngine;
using BelmeZa;

public class ElectricityOutcomeDome : MonoBehaviour, IPoolableObject
{
    bool m_IsInit;
    Transform m_Target;

    public void Init(Transform aTarget)
    {
        m_Target = aTarget;
        m_IsInit = true;
    }

    void Update()
    {
        if (!m_IsInit)
        {
            return;
        }

        if (m_Target != null)
        {
            transform.position = m_Target.position;
        }
    }

    public void OnEnterPool()
    {
        m_IsInit = false;
    }

    public void OnExitPool()
    {
        m_IsInit = false;
    }
}
