/*
 * Picks the resolution tier the running game uses and derives a scale ratio from it.
 * BestResolution matches Screen.height against each tier's height range in the loaded config, and
 * an override index takes priority over that match. The chosen tier, the index-0 main tier and the
 * ratio of their reference heights are cached in static fields. OverrideResolutionIndex clears
 * those caches so the next read recomputes them. In the editor the values come from the config's
 * current tier instead, and outside play mode they fall back to tier 0 and a ratio of 1.
 */
using System;
using BelmeZa;
using BelmeZa.Logging;
using UnityEngine;
using LogType = UnityEngine.LogType;

namespace BelmeZa
{

    public interface IResolutionManager
    {
        ResolutionData BestResolution { get; }
        int BestResolutionIndex { get; }
        float CurrentResolutionRefRatio { get; }

    }
    public class ResolutionManager
    {
        public static readonly IglooPath s_ResolutionEnumPath = IglooPath.SCRIPT.Create("Resolutio/{0}.cs");
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(ResolutionManager).ToString());
        /// <summary>
        /// -1 means no override is set.
        /// </summary>
        private static int s_OverrideResolutionIndex = -1;
        private static ResolutionData s_BestResolution;
        private static ResolutionData s_MainResolution;
        private static float? s_ResolutionRefRatio = null;
        
        
        public static ResolutionData BestResolution
        {
            get
            {
                // Computed once and cached; throws if the config asset could not be loaded.
                return s_BestResolution ?? (s_BestResolution = FindBestCurrentResolution(ResolutionIglooConfig.Instance));
            }
        }

        public static int BestResolutionIndex
        {
            get
            {
                // Checked first, so an override wins in both the editor and builds.
                if (s_OverrideResolutionIndex != -1)
                {
                    return s_OverrideResolutionIndex;
                }
                if (Application.isEditor)
                {
                    if(Application.isPlaying==false)
                    {
                        return 0;
                    }
                    return ResolutionIglooConfig.Instance.m_CurrentResolution;
                }
                return BestResolution.m_ResolutionIndex;
            }
        }
        
        public static void OverrideResolutionIndex(int aResolutionIndex)
        {
            s_OverrideResolutionIndex = aResolutionIndex;
            // Dropping the cached values forces BestResolution, the ratio and the main tier to be
            // recomputed on the next read; passing -1 removes the override.
            s_ResolutionRefRatio = null;
            s_BestResolution = null;
            s_MainResolution = null;
        }

        static ResolutionData FindBestCurrentResolution(ResolutionIglooConfig aConfig)
        {
            if (aConfig == null)
            {
                throw new Exception(string.Format("{0}::FindBestCurrentResolution - Unable to select a resolution since {1} was't found.", typeof(ResolutionManager).Name, IglooPath.SCREEN_RESOLUTION_CONFIG.FileName()));
            }
            
            int screenHeight = Screen.height;
            ResolutionData data = null;

            if (s_OverrideResolutionIndex != -1)
            {
                // With an override the screen height is ignored; the result is null if no entry
                // has that index, and nothing is logged.
                return aConfig.m_ResolutionData.Find(aData => aData.m_ResolutionIndex == s_OverrideResolutionIndex);
            }
            
            // Ranges are inclusive and the first match in list order wins, so overlapping ranges
            // resolve to the earlier entry; for example, a height of 1080 against ranges [0–899,
            // 900–2000] picks the second entry.
            foreach(ResolutionData iResData in aConfig.m_ResolutionData)
            {
                if(screenHeight >= iResData.m_MinHeight && screenHeight <= iResData.m_MaxHeight)
                {
                    data = iResData;
                    break;
                }
            }

            // Always use the first resolution if there are no values match in ResolutionIglooConfig
            if (null == data)
            {
                // Needs a non-empty list, which ValidateResolutions provides when the config is
                // first loaded.
                data = aConfig.m_ResolutionData[0];

                m_Logger.LogFormat(LogType.Warning, "{0}::FindBestCurrentResolution - Found no resolution because that fits with the current device.\nMake sure you have correctly set your Resolutions in the Atlas Maker tool.\nWill use the first resolution as a default.", typeof(ResolutionManager).Name);
            }


            m_Logger.LogFormat(LogType.Log, "{0}::FindBestCurrentResolution - Best Resolution found is {1}\nScreen.height={2}, Screen.orientation={3}", typeof(ResolutionManager).Name, data, screenHeight, Screen.orientation);
            return data;
        }


        public static float CurrentResolutionRefRatio 
        {
            get
            {
                if (Application.isEditor)
                {
                    if (!Application.isPlaying)
                        return 1;
                    if (!ResolutionIglooConfig.Instance.IsDataValid())
                        return 1;
                }

                if (Application.isEditor && Application.isPlaying)
                {
                    // Play mode in the editor is never cached, so switching the config's current tier
                    // takes effect at once. For example, a reference height of 720 over a main height
                    // of 1440 gives 0.5.
                    return (ResolutionIglooConfig.GetResolutionData(ResolutionIglooConfig.Instance.m_CurrentResolution).m_ReferenceHeight / 
                           (float)MainResolutionReference.m_ReferenceHeight);
                }
                

                // Player builds compute the ratio only once; for example, a best tier with
                // reference height 540 over a main height of 1080 caches 0.5.
                if (s_ResolutionRefRatio == null)
                {
                    if (!Application.isEditor && !ResolutionIglooConfig.Instance.IsDataValid())
                    {
                        // Invalid data (a missing list or a zero reference height) yields 1, so
                        // the division never runs against a zero height.
                        s_ResolutionRefRatio = 1.0f;
                    }
                    else
                    {
                        s_ResolutionRefRatio = BestResolution.m_ReferenceHeight / (float)MainResolutionReference.m_ReferenceHeight;
                    }
                }
                return s_ResolutionRefRatio.Value;
            }
        }

        public static ResolutionData MainResolutionReference
        {
            get
            {
                // Matches the entry whose index is 0, not the first list element; a null result is
                // not cached, so the search repeats on later reads.
                return s_MainResolution ?? (s_MainResolution = ResolutionIglooConfig.Instance.m_ResolutionData.Find(delegate(ResolutionData res)
                     {
                         return 0 == res.m_ResolutionIndex;
                     }));
            }
        }
    }
}
