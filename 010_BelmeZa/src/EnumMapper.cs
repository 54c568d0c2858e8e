using System;
using System.Collections.Generic;

namespace BelmeZa
{
    using UnityEngine;
    /// <summary>
    /// Maps each value of enum T to a U, stored by Unity as two parallel lists and looked up
    /// through a dictionary rebuilt after load; T must be an enum type.
    /// </summary>
    [System.Serializable]
    public abstract class EnumMapper<T, U> : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField]
        protected List<T> m_SerializedT = new List<T>();
        [SerializeField]
        protected List<U> m_SerializedU = new List<U>();

        /// <summary>
        /// Not serialized; rebuilt from the two lists in OnAfterDeserialize.
        /// </summary>
        private Dictionary<T, U> m_Mapping = new Dictionary<T, U>();

        public U this[T aKey]
        {
            get
            {
                // An absent key throws KeyNotFoundException.
                return m_Mapping[aKey];
            }
        }

        public void OnAfterDeserialize()
        {
            // Syncing first makes both lists the same length, so the loop below can index
            // m_SerializedU safely.
            UpdateFromEnum();
            m_Mapping = new Dictionary<T, U>(m_SerializedT.Count);
            for (int i = 0; i < m_SerializedT.Count; ++i) m_Mapping.Add(m_SerializedT[i], m_SerializedU[i]);


        }

        private void UpdateFromEnum()
        {
            var eTypes = Enum.GetValues(typeof(T));
            // Iterate a copy, since entries are removed from m_SerializedT inside the loop.
            List<T> oldTypes = new List<T>(m_SerializedT);

            // Remove removed events
            foreach (T i_type in oldTypes)
            {
                bool exists = false;
                foreach (T e_type in eTypes)
                    if (e_type.Equals(i_type)) { exists = true; break; }
                if (!exists)
                {
                    // Remove at the same index in both lists so each key stays paired with its
                    // value.
                    int removeIndex = m_SerializedT.IndexOf(i_type);
                    m_SerializedT.RemoveAt(removeIndex);
                    m_SerializedU.RemoveAt(removeIndex);
                }
            }

            // Add new events
            int iteratedIndex = 0;
            foreach (T e_type in eTypes)
            {
                if (!m_SerializedT.Contains(e_type))
                {
                    // Inserts at the enum's position: for enum A,B,C and stored [A,C], B goes to
                    // index 1, giving [A,B,C], with default(U) at index 1.
                    m_SerializedT.Insert(iteratedIndex, e_type);
                    if (m_SerializedU.Count <= iteratedIndex)
                        m_SerializedU.Add(default(U));
                    else
                        m_SerializedU.Insert(iteratedIndex, default(U));
                }
                iteratedIndex++;
            }

            // If we have extra U's, trim them; if we are missing U's, add some
            if (m_SerializedU.Count > m_SerializedT.Count)
            {
                m_SerializedU.RemoveRange(m_SerializedT.Count, m_SerializedU.Count - m_SerializedT.Count);
            }
            else
            {
                // Pad with default(U) so every key has a value.
                int missing = m_SerializedT.Count - m_SerializedU.Count;
                for (int i = 0; i < missing; ++i)
                    m_SerializedU.Add(default(U));
            }
        }

        /// <summary>
        /// Nothing to prepare, because Unity saves the two lists directly.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }
    }
}
