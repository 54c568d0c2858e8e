using BelmeZa.Logging;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Pool group behavior.
    /// </summary>
    public class PoolGroupBehavior : MonoBehaviour
    {
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(PoolGroupBehavior).ToString());

        [Serializable]
        public struct PoolInfo
        {
            [PoolTypeAttribute]
            public string PoolType;
            public RData Prefab;
            public int StartQuantity;

            /// <summary>
            /// This overload sets the string through ActualPoolType; PoolType is first set to empty
            /// because a struct constructor must assign every field before a property is used.
            /// </summary>
            public PoolInfo(RData aPrefab, int aStartQuantity = 10, EPoolType aPoolType = null)
            {
                Prefab = aPrefab;
                StartQuantity = aStartQuantity;
                PoolType = "";
                // If the type is not found among the registered types, PoolType stays empty and
                // reads back as the default pool.
                ActualPoolType = aPoolType ?? EPoolType.DefaultPool;
            }
            /// <summary>
            /// With both overloads having defaults, a call with only a prefab and quantity is
            /// ambiguous; pass the pool type explicitly.
            /// </summary>
            public PoolInfo(RData aPrefab, int aStartQuantity = 10, string aPoolType = null)
            {
                Prefab = aPrefab;
                StartQuantity = aStartQuantity;
                PoolType = aPoolType;
            }

            public EPoolType ActualPoolType
            {
                get
                {
                    // Unknown or null names fall back to the default pool, so a stale serialized
                    // name never throws.
                    if (PoolType == null || !EPoolType.m_EPoolTypes.ContainsKey(PoolType))
                    {
                        return EPoolType.DefaultPool;
                    }
                    return EPoolType.m_EPoolTypes[PoolType];
                }
                set
                {
                    // Lookup by reference value over all registered types; the first matching key
                    // wins.
                    foreach (var lPool in EPoolType.m_EPoolTypes)
                    {
                        if (value == lPool.Value)
                        {
                            PoolType = lPool.Key;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pool group name.
        /// </summary>
        public string m_PoolGroupName = string.Empty;
        /// <summary>
        /// Pool group.
        /// </summary>
        PoolGroup m_PoolGroup;
        /// <summary>
        /// Unique pool group name.
        /// </summary>
        private string m_PoolGroupUniqueName;

        public List<PoolInfo> m_PoolInfos;

        /// <summary>
        /// Is the PoolGroup loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                if (m_PoolGroup == null)
                {
                    return false;
                }
                return m_PoolGroup.IsLoaded;
            }
        }

        /// <summary>
        /// Triggered when the PoolGroup is loaded.
        /// </summary>
        public event Action<PoolGroupBehavior> OnPoolGroupLoadedEvent;

        protected void Start()
        {
            // A new GUID is appended so two components with the same group name never share a
            // PoolManager group, e.g. "Enemies (…guid…)".
            m_PoolGroupUniqueName = string.Format("{0} ({1})", m_PoolGroupName, Guid.NewGuid());

            // GetPoolGroup creates the group when the name is not yet known.
            m_PoolGroup = PoolManager.Instance.GetPoolGroup(m_PoolGroupUniqueName);
            foreach (var lPoolInfo in m_PoolInfos)
            {
                m_PoolGroup.AddPool(lPoolInfo.Prefab, lPoolInfo.StartQuantity, lPoolInfo.ActualPoolType.PoolOption);
            }
            // Load runs on the PoolGroup object, so the coroutine lives and dies with that group,
            // not with this component.
            m_PoolGroup.Load(OnPoolGroupLoaded);
        }

        protected void OnDestroy()
        {
            if (m_PoolGroup != null)
            {
                m_PoolGroup.Clear();
                // Checked so teardown does not create a new manager when the manager is already
                // gone.
                if (PoolManager.IsInstantiated)
                {
                    PoolManager.Instance.DestroyPoolGroup(m_PoolGroup);
                }
                m_PoolGroup = null;
            }
        }

        private void OnPoolGroupLoaded(PoolGroup aPoolGroup)
        {
            if (OnPoolGroupLoadedEvent != null)
            {
                OnPoolGroupLoadedEvent(this);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name='aPrefab'>
        /// A prefab.
        /// </param>
        public GameObject GetInstance(RData aPrefab, Transform aParent = null)
        {
            return GetInstance(aPrefab, Vector3.zero, Quaternion.identity, Vector3.zero, aParent);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name='aPrefab'>
        /// A prefab.
        /// </param>
        /// <param name='aPosition'>
        /// A position.
        /// </param>
        /// <param name='aRotation'>
        /// A rotation.
        /// </param>
        public GameObject GetInstance(RData aPrefab, Vector3 aPosition, Quaternion aRotation, Transform aParent = null)
        {
            return GetInstance(aPrefab, aPosition, aRotation, Vector3.zero, aParent);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name='aPrefab'>
        /// A prefab.
        /// </param>
        /// <param name='aPosition'>
        /// A position.
        /// </param>
        /// <param name='aRotation'>
        /// A rotation.
        /// </param>
        /// <param name='aScale'>
        /// A scale.
        /// </param>
        public GameObject GetInstance(RData aPrefab, Vector3 aPosition, Quaternion aRotation, Vector3 aScale, Transform aParent = null)
        {
            // Uses the prefab data as the pool id, matching the id used by AddPool(RData).
            return m_PoolGroup.GetInstance(aPrefab, aPosition, aRotation, aScale, aParent);
        }

        /// <summary>
        /// Releases the instance.
        /// </summary>
        /// <param name='aInstance'>
        /// A instance.
        /// </param>
        public void ReleaseInstance(GameObject aInstance)
        {
            m_PoolGroup.ReleaseInstance(aInstance);
        }

        /// <summary>
        /// Releases the instance.
        /// </summary>
        /// <param name='aPrefab'>
        /// A prefab.
        /// </param>
        /// <param name='aInstance'>
        /// A instance.
        /// </param>
        public void ReleaseInstance(RData aPrefab, GameObject aInstance)
        {
            m_PoolGroup.ReleaseInstance(aPrefab, aInstance);
        }

        /// <summary>
        /// Clear this instance.
        /// </summary>
        public void Clear()
        {
            m_PoolGroup.Clear();
        }

        /// <summary>
        /// DEBUG: Access EPoolTypes values.
        /// </summary>
        [ContextMenu("Access EPoolTypes")]
        public void AccessEPoolTypes()
        {
            var lPoolTypes = new string[EPoolType.m_EPoolTypes.Keys.Count];
            EPoolType.m_EPoolTypes.Keys.CopyTo(lPoolTypes, 0);
            m_Logger.Log(string.Join(", ", lPoolTypes), this);
        }
    }
}
