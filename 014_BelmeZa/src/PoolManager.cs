/*
 * Keeps one pool group per name under a singleton manager object that survives scene loads while
 * playing. GetPoolGroup creates a group on first request: a child GameObject named after it,
 * carrying a PoolGroup component that is initialized with that name and registered in the
 * dictionary. DestroyPoolGroup clears the group's pools, destroys its GameObject and drops the
 * name. Group creation and both destroy overloads log a warning on a null, empty, duplicate or
 * unknown name instead of throwing.
 */
using BelmeZa.Extension.Unity;
using BelmeZa.Logging;
using LogType = UnityEngine.LogType;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Pool manager.
    /// </summary>
	[AllalorManager]
    public class PoolManager : MonoSingleton<PoolManager>
    {
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(PoolManager).ToString());

        /// <summary>
        /// Name-to-group map, created in Init and set to null in OnDestroy.
        /// </summary>
        private Dictionary<string, PoolGroup> m_PoolGroups;

        protected override void Init()
        {
            // Guarded because DontDestroyOnLoad applies only in play mode.
            if (Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }
            m_PoolGroups = new Dictionary<string, PoolGroup>();
        }

        /// <summary>
        /// Hides rather than overrides the base method, so it calls base.OnDestroy itself after
        /// dropping the map.
        /// </summary>
        protected new void OnDestroy()
        {
            m_PoolGroups = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Creates a new pool group.
        /// </summary>
        /// <param name="aPoolGroupName">Pool group name.</param>
        private void CreateNewPoolGroup(string aPoolGroupName)
        {
            if (string.IsNullOrEmpty(aPoolGroupName))
            {
                m_Logger.LogFormat(LogType.Warning, "{0}::CreateNewPoolGroup -- Pool group name is null or empty.", GetType());
                return;
            }
            if (m_PoolGroups.ContainsKey(aPoolGroupName))
            {
                m_Logger.LogFormat(LogType.Warning, "{0}::CreateNewPoolGroup -- Pool group name [{1}] is already used.", GetType(), aPoolGroupName);
                return;
            }

            var lGo = new GameObject(aPoolGroupName);
			// Parented with false, unlike the pools inside a group which pass true to
			// ChangeParent.
			lGo.transform.ChangeParent(transform, false);
            var lPoolGroup = lGo.AddComponent<PoolGroup>();
            // Must run before the group is used, since it creates the group's pool dictionary.
            lPoolGroup.Init(aPoolGroupName);
            m_PoolGroups.Add(aPoolGroupName, lPoolGroup);
        }

        /// <summary>
        /// Destroy a pool group.
        /// </summary>
        /// <param name="aPoolGroup">Pool group.</param>
        public void DestroyPoolGroup(PoolGroup aPoolGroup)
        {
            if (aPoolGroup == null)
            {
                m_Logger.LogFormat(LogType.Warning, "{0}::DestroyPoolGroup -- Pool group is null.", GetType());
                return;
            }
            DestroyPoolGroup(aPoolGroup.Name);
        }

        /// <summary>
        /// Destroy a pool group.
        /// </summary>
        /// <param name="aPoolGroupName">Pool group name.</param>
        public void DestroyPoolGroup(string aPoolGroupName)
        {
            if (string.IsNullOrEmpty(aPoolGroupName))
            {
                m_Logger.LogFormat(LogType.Warning, "{0}::DestroyPoolGroup -- Pool group name is null or empty.", GetType());
                return;
            }
            if (!m_PoolGroups.ContainsKey(aPoolGroupName))
            {
                m_Logger.LogFormat(LogType.Warning, "{0}::DestroyPoolGroup -- Pool group name [{1}] doesn't exist.", GetType(), aPoolGroupName);
                return;
            }

            var lPoolGroup = m_PoolGroups[aPoolGroupName];
            // Destroy takes effect at the end of the frame, but the name is removed at once, so
            // GetPoolGroup can reuse it straight away.
            lPoolGroup.Clear();
            Destroy(lPoolGroup.gameObject);
            m_PoolGroups.Remove(aPoolGroupName);
        }

        /// <summary>
        /// Gets a pool group by its name.
        /// </summary>
        /// <param name="aPoolGroupName">Pool group name.</param>
        public PoolGroup GetPoolGroup(string aPoolGroupName)
        {
            // With an empty name CreateNewPoolGroup adds nothing, so the indexer below throws
            // KeyNotFoundException; a null name makes ContainsKey throw first.
            if (!m_PoolGroups.ContainsKey(aPoolGroupName))
            {
                CreateNewPoolGroup(aPoolGroupName);
            }
            return m_PoolGroups[aPoolGroupName];
        }

        public bool HasPoolGroup(string aPoolGroupName)
        {
            return m_PoolGroups.ContainsKey(aPoolGroupName);
        }
    }
}
