/*
 * Base pooled sparrow behaviour: ending the power stops all coroutines, and the pool hooks are
 * empty until overridden.
 */
using UnityEngine;


    public class AbstractSparrow : MonoBehaviour, BelmeZa.IPoolableObject
    {
        public virtual void OnPowerDone()
        {
            StopAllCoroutines();
        }

        public virtual void OnEnterPool()
        {
        }

        public virtual void OnExitPool()
        {
        }
    }
