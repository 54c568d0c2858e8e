/*
 * Holds the resolution tiers as a ScriptableObject asset, loaded through a lazy static Instance
 * and repaired by ValidateResolutions before first use. The static helpers all read from that
 * single loaded instance, while ClearResolutions and IsDataValid act on whichever object they are
 * called on. Entries are looked up by their m_ResolutionIndex field rather than by their position
 * in the list.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// 
    /// Is used to create a file which IglooSuite reads 
    /// to find out which resolutions to use for different screen heights
    /// 
    ///
    /// </summary>
    public class ResolutionIglooConfig : ScriptableObject
    {
        private static ResolutionIglooConfig s_Instance;
        
        public static ResolutionIglooConfig Instance
        {
            get
            {
                // If loading returns null, nothing is cached, so every later read retries the load
                // and returns null until the asset exists.
                if (null == s_Instance)
                {
                    s_Instance = IglooPath.LoadResource<ResolutionIglooConfig>(IglooPath.SCREEN_RESOLUTION_CONFIG);

                    if (null != s_Instance)
                    {
                        // Runs only on the first successful load, so the loaded list starts out
                        // non-null and non-empty.
                        s_Instance.ValidateResolutions();
                    }
                }

                return s_Instance;
            }
        }
        
        
        /// <summary>
        /// The tier indexes of the game's resolutions (index 0 is the main reference).
        /// </summary>
        public static class Resolution
        {
            public const int HD = 0;
            public const int SD = 1;
        }

        /// <summary>
        /// Tier used in editor play mode; reset to 0 on load when no entry carries this index.
        /// </summary>
        public int m_CurrentResolution = 0;

        public List<ResolutionData> m_ResolutionData = null;

        [HideInInspector]
        public string m_EnumName;

        public static List<ResolutionData> ResolutionData
        {
            get { return Instance.m_ResolutionData; }
        }


        public static ResolutionData GetResolutionData(int aResIndex)
        {
            // List.Find returns null when no entry has the requested index.
            return Instance.m_ResolutionData.Find(delegate(ResolutionData aData)
            {
                return aData.m_ResolutionIndex == aResIndex;
            });
        }

        /// <summary>
        /// Copies each entry field by field so callers can edit the result without changing the
        /// asset's data.
        /// </summary>
        public static List<ResolutionData> GetResolutionDataClone()
        {
            List<ResolutionData> data = new List<ResolutionData>();
            foreach (ResolutionData iResData in Instance.m_ResolutionData)
            {
                data.Add(new ResolutionData
                {
                    m_MaxHeight = iResData.m_MaxHeight,
                    m_MinHeight = iResData.m_MinHeight,
                    m_ReferenceHeight = iResData.m_ReferenceHeight,
                    m_ResolutionIndex = iResData.m_ResolutionIndex,
                    m_ResolutionNameInEnum = iResData.m_ResolutionNameInEnum
                });
            }
            return data;
        }

        public void ClearResolutions()
        {
            if (null != m_ResolutionData)
            {
                m_ResolutionData.Clear();
            }
        }

        public bool IsDataValid()
        {
            if ((null == m_ResolutionData) || m_ResolutionData.Count == 0)
                return false;

            // An entry with a reference height of 0 fails the check, including the placeholder
            // that ValidateResolutions adds to an empty list.
            foreach (ResolutionData iResData in m_ResolutionData)
            {
                if (iResData.m_ReferenceHeight == 0)
                    return false;
            }
            return true;
        }

        private void ValidateResolutions()
        {
            m_ResolutionData = m_ResolutionData ?? new List<ResolutionData>();
            if (m_ResolutionData.Count == 0)
            {
                // The placeholder has index -1 and all heights set to 0.
                m_ResolutionData.Add(new ResolutionData());
            }

            bool hasCurrentResEntry = m_ResolutionData.Exists(delegate(ResolutionData aData)
            {
                return aData.m_ResolutionIndex == m_CurrentResolution;
            });

            if (!hasCurrentResEntry)
            {
                m_CurrentResolution = 0;
            }
        }
    }
}
