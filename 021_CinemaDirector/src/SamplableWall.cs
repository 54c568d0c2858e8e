/*
 * Notifies OnDisabled subscribers with this GameObject whenever Unity disables the component.
 */
using System;
using UnityEngine;

public class SamplableWall : MonoBehaviour, ICollisionSamplable 
{
    public event Action<GameObject> OnDisabled;

    void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(gameObject);
    }
}
