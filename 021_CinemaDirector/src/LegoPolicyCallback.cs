/*
 * When this object is destroyed, invokes the assigned callback, if any.
 */
using UnityEngine;
using System;

public class LegoPolicyCallback : MonoBehaviour
{
    public Action OnLegoPolicyClosed;

    private void OnDestroy()
    {
        if (OnLegoPolicyClosed != null)
        {
            OnLegoPolicyClosed();
        }
    }
}
