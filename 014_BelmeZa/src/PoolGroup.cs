using BelmeZa.Extension.Unity;
using BelmeZa.Logging;
using LogType = UnityEngine.LogType;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Pool group.
    /// </summary>
    [AddComponentMenu("")]
    public class PoolGroup : MonoBehaviour
    {
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(PoolGroup).ToString());

        #region Fields
        /// <summary>
        /// Callback when the pool group is loaded.
        /// </summary>
        private Action<PoolGroup> m_Callback;
        /// <summary>
        /// Pools dictionary.
        /// </summary>
        private Dictionary<object, IPool> m_ObjectPools;
        /// <summary>
        /// Flag if the pool group is loading.
        /// </summary>
        private bool m_LoadIsRunning;
        /// <summary>
        /// Name of the pool group.
        /// </summary>
        private string m_Name;
        #endregion



        #region Properties
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Is the PoolGroup loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                // An empty group counts as not loaded, so Load on a group with no pools still
                // starts the coroutine.
                if (m_ObjectPools.Count == 0)
                {
                    return false;
                }
                // Loaded only when every pool reports loaded; one pool still loading makes the
                // whole group unloaded.
                foreach (var lIPool in m_ObjectPools.Values)
                {
                    if (!lIPool.IsLoaded)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Must run before any other member is used, since the pool dictionary only exists after
        /// this call.
        /// </summary>
        internal void Init(string aName)
        {
            m_Name = aName;
            m_Callback = null;
            m_ObjectPools = new Dictionary<object, IPool>();
        }

        protected void OnDestroy()
        {
            m_Name = null;
            // OnDestroy does not clear or destroy the pools; their child objects go away with this
            // object's hierarchy.
            m_ObjectPools.Clear();
            m_ObjectPools = null;
            m_Callback = null;
        }
        #endregion

        #region Pool methods
        /// <summary>
        /// Adds the pool.
        /// </summary>
        /// <param name='aOriginal'>
        /// Original.
        /// </param>
        /// <param name='aPoolId'>
        /// Pool identifier.
        /// </param>
        /// <param name='aStartQuantity'>
        /// Start quantity.
        /// </param>
        /// <param name='aPoolOption'>
        /// A pool option.
        /// </param>
        public IPool AddPool(GameObject aOriginal, object aPoolId, int aStartQuantity = 10, IPoolOption aPoolOption = null)
        {
            if (aOriginal == null)
            {
                throw new ArgumentNullException("aOriginal");
            }

            // Returns null when a pool with the same id and same option already exists; the
            // existing pool is then left untouched and null is returned to the caller.
            var lPool = InternalCreateAndAddPool(aPoolId, aStartQuantity, ref aPoolOption);
            if (lPool != null)
            {
                lPool.Init(aOriginal, aStartQuantity, aPoolOption);
            }
            return lPool;
        }

        /// <summary>
        /// Adds the pool.
        /// </summary>
        /// <param name='aPrefab'>
        /// Prefab.
        /// </param>
        /// <param name='aStartQuantity'>
        /// Start quantity.
        /// </param>
        /// <param name='aPoolOption'>
        /// A pool option.
        /// </param>
        public IPool AddPool(RData aPrefab, int aStartQuantity = 10, IPoolOption aPoolOption = null)
        {
            if (RData.IsNullOrEmpty(aPrefab))
            {
                throw new ArgumentNullException("aPrefab");
            }

            // The prefab data itself is the pool id, so callers later look the pool up by the same
            // value.
            var lPool = InternalCreateAndAddPool(aPrefab, aStartQuantity, ref aPoolOption);
            if (lPool != null)
            {
                lPool.Init(aPrefab, aStartQuantity, aPoolOption);
            }
            return lPool;
        }

        /// <summary>
        /// Removes the pool.
        /// </summary>
        /// <param name='aPoolId'>
        /// Pool identifier.
        /// </param>
        public void RemovePool(object aPoolId)
        {
            if (aPoolId == null)
            {
                throw new ArgumentNullException("aPoolId");
            }

            IPool lIPool;
            if (!GetPool(aPoolId, out lIPool))
            {
                throw new ArgumentException(string.Format("The PoolGroup doesn't contain a pool with id: {0}", aPoolId));
            }

            // Removed from the dictionary before clearing, so the id is free even if Clear or
            // Destroy throws.
            m_ObjectPools.Remove(aPoolId);
            lIPool.Clear();
            // Every pool is a MonoBehaviour on its own child object (enforced at creation), so
            // this cast holds and the whole object goes.
            Destroy(((Component)lIPool).gameObject);
        }

        /// <summary>
        /// Question if the PoolGroup has one pool.
        /// </summary>
        /// <returns><c>true</c>, if pool exists, <c>false</c> otherwise.</returns>
        /// <param name="aPoolId">A pool id.</param>
        public bool HasPool(object aPoolId)
        {
            return m_ObjectPools.ContainsKey(aPoolId);
        }

        /// <summary>
        /// Gets the pool by its id.
        /// </summary>
        /// <returns><c>true</c>, if the pool was found, <c>false</c> otherwise.</returns>
        /// <param name="aPoolId">A pool id.</param>
        /// <param name="aPool">A retrieved pool.</param>
        public bool GetPool(object aPoolId, out IPool aPool)
        {
            return m_ObjectPools.TryGetValue(aPoolId, out aPool);
        }

        /// <summary>
        /// Load the cache into a Coroutine.
        /// </summary>
        /// <param name="aCallback">Call back.</param>
        /// <returns>Coroutine to track.</returns>
        public Coroutine Load(Action<PoolGroup> aCallback = null)
        {
            // A second Load while one is running throws instead of queuing; the first call's
            // callback is the only one kept.
            if (m_LoadIsRunning)
            {
                throw new Exception("Load() is already running. You do not call Load() while it is running.");
            }
            // Already loaded groups call back at once, synchronously, and return null rather than
            // a coroutine.
            if (IsLoaded)
            {
                if (aCallback != null)
                {
                    aCallback(this);
                }
                return null;
            }
            m_Callback = aCallback;
            m_LoadIsRunning = true;
            return StartCoroutine(LoadPools());
        }

        /// <summary>
        /// Load the pools.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        private IEnumerator LoadPools()
        {
            // Pools load one after another; each pool's Load coroutine finishes before the next
            // starts. Adding or removing pools during this loop would break the enumeration.
            foreach (var lPoolKeyValue in m_ObjectPools)
            {
                yield return lPoolKeyValue.Value.Load();
            }
            // The flag is cleared before the callback, so the callback may call Load again.
            m_LoadIsRunning = false;
            if (m_Callback != null)
            {
                m_Callback(this);
            }
        }

        #region GetInstance
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="aPoolId">Pool identifier.</param>
        public GameObject GetInstance(object aPoolId, Transform aParent = null)
        {
            // Scale passed as Vector3.zero; how a zero scale is treated is up to the pool's own
            // GetInstance.
            return GetInstance(aPoolId, Vector3.zero, Quaternion.identity, Vector3.zero, aParent);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="aPoolId">Pool identifier.</param>
        public GameObject GetInstance(object aPoolId, bool aResetTransformValues, Transform aParent = null)
        {
            IPool lIPool;
            if (!GetPool(aPoolId, out lIPool))
            {
                throw new ArgumentException(string.Format("The PoolGroup doesn't contain a pool with id: {0}", aPoolId));
            }
            return lIPool.GetInstance(aResetTransformValues, aParent);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="aPoolId">Pool identifier.</param>
        /// <param name="aPosition">A position.</param>
        /// <param name="aRotation">A rotation.</param>
        public GameObject GetInstance(object aPoolId, Vector3 aPosition, Quaternion aRotation, Transform aParent = null)
        {
            return GetInstance(aPoolId, aPosition, aRotation, Vector3.zero, aParent);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="aPoolId">Pool identifier.</param>
        /// <param name="aPosition">A position.</param>
        /// <param name="aRotation">A rotation.</param>
        /// <param name="aScale">A scale.</param>
        public GameObject GetInstance(object aPoolId, Vector3 aPosition, Quaternion aRotation, Vector3 aScale, Transform aParent = null)
        {
            IPool lIPool;
            if (!GetPool(aPoolId, out lIPool))
            {
                throw new ArgumentException(string.Format("The PoolGroup doesn't contain a pool with id: {0}", aPoolId));
            }
            return lIPool.GetInstance(aPosition, aRotation, aScale, aParent);
        }

        /// <summary>
        /// Releases the instance.
        /// </summary>
        /// <param name="aInstance">A instance.</param>
        public void ReleaseInstance(GameObject aInstance)
        {
            // Asks each pool in turn and gives the instance to the first owner; an instance owned
            // by no pool is ignored silently.
            foreach (var lPool in m_ObjectPools.Values)
            {
                if (lPool.IsOwner(aInstance))
                {
                    lPool.ReleaseInstance(aInstance);
                    break;
                }
            }
        }

        /// <summary>
        /// Releases the instance.
        /// </summary>
        /// <param name="aPoolId">Pool identifier.</param>
        /// <param name="aInstance">A instance.</param>
        public void ReleaseInstance(object aPoolId, GameObject aInstance)
        {
            IPool lIPool = null;
            if (!GetPool(aPoolId, out lIPool))
            {
                throw new ArgumentException(string.Format("The PoolGroup doesn't contain a pool with id: {0}", aPoolId));
            }
            lIPool.ReleaseInstance(aInstance);
        }
        #endregion

        /// <summary>
        /// Clear this instance.
        /// </summary>
        public void Clear()
        {
            if (m_ObjectPools != null)
            {
                foreach (var lPool in m_ObjectPools.Values)
                {
                    lPool.Clear();
                }
            }
        }

        /// <summary>
        /// Retreives all instances.
        /// </summary>
        public void RetreiveAllInstances(object aPoolId)
        {
            IPool lIPool = null;
            if (!GetPool(aPoolId, out lIPool))
            {
                throw new ArgumentException(string.Format("The PoolGroup doesn't contain a pool with id: {0}", aPoolId));
            }
            lIPool.RetreiveAllInstances();
        }

        /// <summary>
        /// Retreives all instances.
        /// </summary>
        public void RetreiveAllInstances()
        {
            if (m_ObjectPools != null)
            {
                foreach (var lPool in m_ObjectPools.Values)
                {
                    lPool.RetreiveAllInstances();
                }
            }
        }

        /// <summary>
        /// Removes all pools.
        /// </summary>
        public void RemoveAllPools()
        {
            // Each pool is cleared before its object is destroyed, and the dictionary is emptied
            // only after the loop so enumeration stays valid.
            foreach (var lPool in m_ObjectPools.Values)
            {
                lPool.Clear();
                Destroy(((Component)lPool).gameObject);
            }
            m_ObjectPools.Clear();
        }
        #endregion

        #region Private
        /// <summary>
        /// Adds the pool.
        /// </summary>
        /// <param name='aPoolId'>
        /// Pool identifier.
        /// </param>
        /// <param name='aStartQuantity'>
        /// Start quantity.
        /// </param>
        /// <param name='aPoolOption'>
        /// A pool option.
        /// </param>
        protected IPool InternalCreateAndAddPool(object aPoolId, int aStartQuantity, ref IPoolOption aPoolOption)
        {
            if (aPoolId == null)
            {
                throw new ArgumentNullException("aPoolId");
            }
            // The caller's option variable is replaced through ref, so the pool is initialised
            // with the same default that was used to create it.
            if (aPoolOption == null)
            {
                aPoolOption = EPoolType.DefaultPool.PoolOption;
            }

            var lPool = InternalCreatePool(aPoolId, aStartQuantity, aPoolOption);
            if (lPool != null)
            {
                m_ObjectPools.Add(aPoolId, lPool);
            }
            return lPool;
        }

        /// <summary>
        /// Internals the create pool.
        /// </summary>
        /// <returns>A pool</returns>
        /// <param name="aPoolId">Pool identifier.</param>
        /// <param name="aStartQuantity">Start quantity.</param>
        /// <param name="aPoolOption">A pool option.</param>
        protected IPool InternalCreatePool(object aPoolId, int aStartQuantity, IPoolOption aPoolOption)
        {
            if (HasPool(aPoolId))
            {
                // A duplicate id with an equal option is only a warning and yields null; with a
                // different option it throws.
                if (!m_ObjectPools[aPoolId].HasSameOption(aPoolOption))
                {
                    throw new ArgumentException(string.Format("The PoolGroup already contains a pool with id: {0} with different options.", aPoolId));
                }

                m_Logger.LogFormat(LogType.Warning, this, "The PoolGroup already contains a pool with id: {0} with the same options.", aPoolId);
                return null;
            }

            // The pool type must be a MonoBehaviour because it is added as a component below.
            if (!typeof(MonoBehaviour).IsAssignableFrom(aPoolOption.GetImplementationType()))
            {
                throw new InvalidOperationException(string.Format("Pool type must extends MonoBehaviour. Type: {0}", aPoolOption.GetImplementationType()));
            }

            // The child object is named from the id's ToString, so ids with equal text give
            // objects of the same name.
            var lGo = new GameObject(aPoolId.ToString());
            lGo.transform.ChangeParent(transform, true);
            return (IPool)lGo.AddComponent(aPoolOption.GetImplementationType());
        }
        #endregion
    }
}
