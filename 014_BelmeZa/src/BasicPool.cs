/*
 * Keeps inactive clones of one prefab for reuse. Init sets the source (a GameObject, or an RData
 * to load), a start quantity and a BasicPoolOption. Load then runs a coroutine that resolves the
 * prefab if needed and creates clones up to the start quantity, capped by the option's maximum.
 * GetInstance pops a free clone, or creates one when the option allows growth; it then reparents,
 * places and activates the clone and calls OnExitPool on its IPoolableObject components.
 * ReleaseInstance reverses these steps. A clone is either in the free stack or in the in-use set,
 * never both.
 */
using BelmeZa.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A pool of clones of one prefab. Free instances wait inactive under the pool's object; an
    /// instance handed out without a parent stays under it too.
    /// </summary>
    [AddComponentMenu("")]
    public class BasicPool : MonoBehaviour, IPool
    {
        /// <summary>
        /// One logger shared by all pools, tagged with the type's full name.
        /// </summary>
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(BasicPool).ToString());

        private RData m_PrefabRData;
        private GameObject m_Original;
        private int m_StartQuantity;
        private BasicPoolOption m_Option;
        private bool m_IsLoaded;
        private readonly Stack<GameObject> m_Available = new Stack<GameObject>();
        private readonly HashSet<GameObject> m_InUse = new HashSet<GameObject>();

        public bool IsLoaded
        {
            get { return m_IsLoaded; }
        }

        public int AvailableCount
        {
            get { return m_Available.Count; }
        }

        public void Init(RData aPrefabRData, int aStartQuantity, IPoolOption aPoolOption)
        {
            m_PrefabRData = aPrefabRData;
            // The null GameObject leaves m_Original empty, so Load takes the prefab from the
            // RData.
            Init((GameObject)null, aStartQuantity, aPoolOption);
        }

        public void Init(GameObject aOriginal, int aStartQuantity, IPoolOption aPoolOption)
        {
            m_Original = aOriginal;
            m_StartQuantity = aStartQuantity;
            // Any other IPoolOption type makes this cast throw InvalidCastException.
            m_Option = (BasicPoolOption)aPoolOption;
        }

        public Coroutine Load()
        {
            // The coroutine runs on this component, so it stops if the component is destroyed or
            // its object is deactivated.
            return StartCoroutine(LoadInstances());
        }

        private IEnumerator LoadInstances()
        {
            if (m_Original == null)
            {
                yield return m_PrefabRData.Load();
                m_Original = m_PrefabRData.target as GameObject;
                if (m_Original == null)
                {
                    m_Logger.LogError(string.Format("The pool {0} has no prefab to clone.", name), this);
                    // m_IsLoaded stays false when the RData gives no GameObject.
                    yield break;
                }
            }
            // Up to the start quantity, capped by the option, counting the instances that already exist.
            for (int i = m_Available.Count + m_InUse.Count; i < Math.Min(m_StartQuantity, m_Option.m_MaxPreload); i++)
            {
                m_Available.Push(CreateInstance());
            }
            m_IsLoaded = true;
        }

        private GameObject CreateInstance()
        {
            // Local values are kept under the pool. The clone is deactivated only after
            // Instantiate, so an active prefab's Awake and OnEnable have already run.
            GameObject lInstance = (GameObject)Instantiate(m_Original, transform, false);
            lInstance.SetActive(false);
            return lInstance;
        }

        public GameObject GetInstance(Transform aParent = null)
        {
            // Places the clone at the world origin with no rotation. The zero scale means the
            // prefab's own scale.
            return GetInstance(Vector3.zero, Quaternion.identity, Vector3.zero, aParent);
        }

        public GameObject GetInstance(bool aResetScaleAndRotation, Transform aParent = null)
        {
            GameObject lInstance = Take(aParent);
            // Only rotation and scale are reset. The local position stays as it was, because Take
            // reparents without keeping world values.
            if (lInstance != null && aResetScaleAndRotation)
            {
                lInstance.transform.localRotation = m_Original.transform.localRotation;
                lInstance.transform.localScale = m_Original.transform.localScale;
            }
            return Activate(lInstance);
        }

        public GameObject GetInstance(Vector3 aPosition, Quaternion aRotation, Transform aParent = null)
        {
            return GetInstance(aPosition, aRotation, Vector3.zero, aParent);
        }

        /// <summary>
        /// A zero scale keeps the prefab's scale.
        /// </summary>
        public GameObject GetInstance(Vector3 aPosition, Quaternion aRotation, Vector3 aScale, Transform aParent = null)
        {
            GameObject lInstance = Take(aParent);
            if (lInstance != null)
            {
                lInstance.transform.position = aPosition;
                lInstance.transform.rotation = aRotation;
                // A zero scale cannot be requested, since it is read as "use the prefab's scale".
                lInstance.transform.localScale = aScale == Vector3.zero ? m_Original.transform.localScale : aScale;
            }
            return Activate(lInstance);
        }

        private GameObject Take(Transform aParent)
        {
            // Tries the free stack first, so the most recently released clone is reused. Otherwise
            // a new clone is made only when growth is allowed and the prefab is known; otherwise
            // this returns null.
            GameObject lInstance = m_Available.Count > 0 ? m_Available.Pop() : m_Option.m_CanGrow && m_Original != null ? CreateInstance() : null;
            if (lInstance == null)
            {
                m_Logger.LogWarning(string.Format("The pool {0} has no instance left.", name), this);
                return null;
            }
            m_InUse.Add(lInstance);
            // No parent means the pool's own transform.
            lInstance.transform.SetParent(aParent != null ? aParent : transform, false);
            return lInstance;
        }

        private GameObject Activate(GameObject aInstance)
        {
            if (aInstance != null)
            {
                aInstance.SetActive(true);
                // Runs after activation and includes inactive children, so every poolable
                // component is told once.
                foreach (IPoolableObject lPoolable in aInstance.GetComponentsInChildren<IPoolableObject>(true))
                {
                    lPoolable.OnExitPool();
                }
            }
            return aInstance;
        }

        public void ReleaseInstance(GameObject aInstance)
        {
            // A clone that is not in use (already released, or from another pool) is ignored, so a
            // double release never pushes it twice.
            if (!m_InUse.Remove(aInstance))
            {
                return;
            }
            foreach (IPoolableObject lPoolable in aInstance.GetComponentsInChildren<IPoolableObject>(true))
            {
                // OnEnterPool is called while the clone is still active and under its user's
                // parent, which is the reverse order of Activate.
                lPoolable.OnEnterPool();
            }
            aInstance.SetActive(false);
            aInstance.transform.SetParent(transform, false);
            m_Available.Push(aInstance);
        }

        public bool IsOwner(GameObject aInstance)
        {
            return m_InUse.Contains(aInstance) || m_Available.Contains(aInstance);
        }

        public void Clear()
        {
            foreach (GameObject lInstance in m_Available)
            {
                // Destroy happens at the end of the frame, but the collections are emptied at
                // once. A later Load builds fresh clones from the same prefab.
                Destroy(lInstance);
            }
            foreach (GameObject lInstance in m_InUse)
            {
                Destroy(lInstance);
            }
            m_Available.Clear();
            m_InUse.Clear();
            m_IsLoaded = false;
        }

        public bool HasSameOption(IPoolOption aPoolOption)
        {
            BasicPoolOption lOption = aPoolOption as BasicPoolOption;
            // A null option or one of another type gives false. Otherwise all three settings must
            // match.
            return lOption != null && lOption.GetImplementationType() == m_Option.GetImplementationType() && lOption.m_CanGrow == m_Option.m_CanGrow && lOption.m_MaxPreload == m_Option.m_MaxPreload;
        }

        public void RetreiveAllInstances()
        {
            // Iterates over a copy, because ReleaseInstance removes from m_InUse and changing a
            // HashSet while enumerating it throws.
            foreach (GameObject lInstance in new List<GameObject>(m_InUse))
            {
                ReleaseInstance(lInstance);
            }
        }
    }
}
