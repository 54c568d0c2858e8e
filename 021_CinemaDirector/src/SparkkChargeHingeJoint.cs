/*
 * Raises OnDisabled with its own GameObject whenever disabled, if anything subscribed.
 */
using UnityEngine;

public class SparkkChargeHingeJoint : MonoBehaviour, ICollisionSamplable
{
    public event System.Action<GameObject> OnDisabled;

    void OnDisable()
    {
        if (OnDisabled != null)
        {
            OnDisabled(gameObject);
        }
    }
}
