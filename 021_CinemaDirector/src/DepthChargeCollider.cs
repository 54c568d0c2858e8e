/*
 * Tracks which boss or elite enemies overlap a trigger collider on the masked layers, and reports
 * through IsColliding whether any do. In the pool cycle, OnExitPool creates the list with the
 * collider off, InitCollider clears the list and enables the collider, and OnEnterPool disables
 * the collider and drops the list.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class DepthChargeCollider : UnityBehaviour, IPoolableObject
{
    public LayerMaskConstants m_Mask = LayerMaskConstants.ENEMY;
    public Collider m_ColliderObj;

    /// <summary>
    /// This list is null while the object sits in the pool.
    /// </summary>
    private List<GameObject> m_CharacterControllerList;

    public void InitCollider()
    {
        if (m_CharacterControllerList != null)
        {
            m_CharacterControllerList.Clear();
        }
        m_ColliderObj.enabled = true;
    }

    private void OnTriggerEnter(Collider a_Other)
    {
        // The bit for the object's layer is tested against the mask; for example, layer 9 gives 1
        // << 9 = 512.
        if (((1 << a_Other.gameObject.layer) & (int)m_Mask) != 0)
        {
            UpdateList(a_Other.gameObject, true);
        }
    }

    private void OnTriggerStay(Collider a_Other)
    {
        // Stay also adds, so an overlapping enemy is registered even if Enter was missed. The
        // Contains check keeps out duplicates.
        if (((1 << a_Other.gameObject.layer) & (int)m_Mask) != 0)
        {
            UpdateList(a_Other.gameObject, true);
        }
    }

    private void OnTriggerExit(Collider a_Other)
    {
        if (((1 << a_Other.gameObject.layer) & (int) m_Mask) != 0)
        {
            UpdateList(a_Other.gameObject, false);
        }
    }

    private void UpdateList(GameObject a_EnemyGo, bool a_IsAdding)
    {
        EnemyController enemy = a_EnemyGo.GetComponent<EnemyController>();

        if (enemy != null)
        {
            // Ordinary enemies are ignored, so only bosses and elites count toward IsColliding.
            if (enemy.IsBoss || enemy.IsElite)
            {
                if (a_IsAdding)
                {
                    if (!m_CharacterControllerList.Contains(a_EnemyGo))
                    {
                        m_CharacterControllerList.Add(a_EnemyGo);
                    }
                }
                else
                {
                    if (m_CharacterControllerList.Contains(a_EnemyGo))
                    {
                        m_CharacterControllerList.Remove(a_EnemyGo);
                    }
                }               
            }
        }
    }

    public bool IsColliding
    {
        get
        {
            // Returns false while pooled, when the list is null.
            return m_CharacterControllerList != null ? (m_CharacterControllerList.Count > 0) : false;
        }
    }

    #region IPoolableObject implementation
    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }


    public void OnEnterPool()
    {
        m_ColliderObj.enabled = false;
        m_CharacterControllerList = null;
    }

    public void OnExitPool()
    {
        m_ColliderObj.enabled = false;
        m_CharacterControllerList = new List<GameObject>();
    }
    #endregion
}
