/*
 * Contract a pool group drives: it calls one Init overload right after adding the pool component,
 * yields on Load inside its loading coroutine, then hands out and takes back instances.
 */
using UnityEngine;

namespace BelmeZa
{
    public interface IPool
    {
        bool IsLoaded
        {
            get;
        }

        void Init(RData aPrefabRData, int aStartQuantity, IPoolOption aPoolOption);
        void Init(GameObject aOriginal, int aStartQuantity, IPoolOption aPoolOption);

        Coroutine Load();

        GameObject GetInstance(Transform aParent = null);
        GameObject GetInstance(bool aResetScaleAndRotation, Transform aParent = null);
        GameObject GetInstance(Vector3 aPosition, Quaternion aRotation, Transform aParent = null);
        GameObject GetInstance(Vector3 aPosition, Quaternion aRotation, Vector3 aScale, Transform aParent = null);

        void ReleaseInstance(GameObject aInstance);
        bool IsOwner(GameObject aInstance);

        void Clear();
        /// <summary>
        /// Used when an id is added twice: differing options make the group throw, matching ones
        /// only log a warning.
        /// </summary>
        bool HasSameOption(IPoolOption aPoolOption);

        void RetreiveAllInstances();
    }
}
