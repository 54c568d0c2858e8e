using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks the objects overlapping this object's trigger colliders, from the physics step's trigger
/// messages. An object is the other collider's samplable owner (ICollisionSamplable in its parents)
/// or else its own game object; it leaves the set on trigger exit or when it is disabled. Start/end
/// events fire only for objects in m_LayerMask and only while the sampler is enabled.
/// </summary>
public class CollisionSampler : MonoBehaviour
{
    public LayerMask m_LayerMask = -1;

    public event Action<GameObject> OnCollisionStart;
    public event Action<GameObject, GameObject> OnCollisionStartDetailed;
    public event Action<GameObject> OnCollisionEnd;

    private readonly List<GameObject> m_Collisions = new List<GameObject>();

    private void OnTriggerEnter(Collider aOther)
    {
        Add(aOther);
    }

    // Contacts already there when the sampler is enabled again arrive as Stay.
    private void OnTriggerStay(Collider aOther)
    {
        Add(aOther);
    }

    private void OnTriggerExit(Collider aOther)
    {
        Remove(Owner(aOther));
    }

    private void OnDisable()
    {
        for (int i = m_Collisions.Count - 1; i >= 0; --i)
        {
            Remove(m_Collisions[i]);
        }
    }

    private static GameObject Owner(Collider aOther)
    {
        Component lSamplable = aOther.GetComponentInParent(typeof(ICollisionSamplable));
        return lSamplable != null ? lSamplable.gameObject : aOther.gameObject;
    }

    private void Add(Collider aOther)
    {
        GameObject lObject = Owner(aOther);
        if (!enabled || m_Collisions.Contains(lObject))
        {
            return;
        }
        m_Collisions.Add(lObject);
        ICollisionSamplable lSamplable = lObject.GetComponent<ICollisionSamplable>();
        if (lSamplable != null)
        {
            lSamplable.OnDisabled += Remove;
        }
        if ((m_LayerMask.value & (1 << lObject.layer)) != 0)
        {
            if (OnCollisionStart != null)
            {
                OnCollisionStart(lObject);
            }
            if (OnCollisionStartDetailed != null)
            {
                OnCollisionStartDetailed(lObject, gameObject);
            }
        }
    }

    private void Remove(GameObject aObject)
    {
        if (!m_Collisions.Remove(aObject))
        {
            return;
        }
        ICollisionSamplable lSamplable = aObject != null ? aObject.GetComponent<ICollisionSamplable>() : null;
        if (lSamplable != null)
        {
            lSamplable.OnDisabled -= Remove;
        }
        if (aObject != null && OnCollisionEnd != null && (m_LayerMask.value & (1 << aObject.layer)) != 0)
        {
            OnCollisionEnd(aObject);
        }
    }

    /// <summary>
    /// The live overlapping objects whose layer is in aLayerMask.
    /// </summary>
    public List<GameObject> GetCollisions(int aLayerMask)
    {
        m_Collisions.RemoveAll(aObject => aObject == null || !aObject.activeInHierarchy);
        return m_Collisions.FindAll(aObject => (aLayerMask & (1 << aObject.layer)) != 0);
    }

    public List<GameObject> GetCollisions(LayerMaskConstants aLayerMask)
    {
        return GetCollisions((int)aLayerMask);
    }

    public bool IsCollidingWith(GameObject aObject)
    {
        return aObject != null && aObject.activeInHierarchy && m_Collisions.Contains(aObject);
    }

    /// <summary>
    /// Gives aCallback the overlapping objects in aLayerMask after the next physics step, so the
    /// answer holds for colliders just enabled or moved.
    /// </summary>
    public void SampleCollisions(Action<List<GameObject>> aCallback, LayerMaskConstants aLayerMask)
    {
        StartCoroutine(Sample(aCallback, (int)aLayerMask));
    }

    private IEnumerator Sample(Action<List<GameObject>> aCallback, int aLayerMask)
    {
        yield return new WaitForFixedUpdate();
        aCallback(GetCollisions(aLayerMask));
    }
}
