/*
 * Shares loaded AnimInfo objects between users through reference counting, keyed by the resource
 * descriptor after it has been adjusted to the current resolution. GetAnimInfo resolves the
 * descriptor, then returns a cached instance and bumps its count, or loads a new instance with a
 * count of one. ReleaseAnimInfo lowers the count and unloads and removes the entry when the count
 * reaches zero. Resolution rewriting turns an animation path into one under the best resolution's
 * folder and caches the result outside the editor.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

namespace BelmeZa
{

internal class AnimInfoManager
{
    /// <summary>
    /// Pairs a loaded instance with the number of outstanding GetAnimInfo calls for it; it starts
    /// at 1 for the call that loaded it.
    /// </summary>
    private class AnimInfoCount
    {
        public AnimInfo m_AnimInfo;
        public int m_Count = 1;

        public AnimInfoCount(AnimInfo animInfo)
        {
            m_AnimInfo = animInfo;
        }
    }

    /// <summary>
    /// Created lazily on first access and kept for the life of the program.
    /// </summary>
    public static AnimInfoManager Instance
    {
		get
        {
			if (m_Instance == null)
			{
				m_Instance = new AnimInfoManager();
			}
				return m_Instance;
        }
    }

    private static AnimInfoManager m_Instance;
    private Dictionary<string, RData> m_RDataResolutionMap = new Dictionary<string, RData>();
    private Dictionary<RData, AnimInfoCount> m_AnimInfos = new Dictionary<RData, AnimInfoCount>();

    /// <summary>
    /// Unloads every cached instance whatever its count, so instances already handed out lose their
    /// data.
    /// </summary>
    public void Reset()
    {
        foreach (var _entry in m_AnimInfos)
        {
            _entry.Value.m_AnimInfo.Unload();
        }

        m_AnimInfos.Clear();
    }

    /// <summary>
    /// Returns the resolved descriptor through the out parameter; entries are keyed by it, so that
    /// value, not the one passed in, is what ReleaseAnimInfo(RData) must receive.
    /// </summary>
    public AnimInfo GetAnimInfo(RData aAnimRData, out RData aRDataWithCorrectResoluton)
    {
        var rData = MultiSprite.UseMultiSpriteResolution() ? GetRDataWithCurrentResolution(aAnimRData.path, aAnimRData.name, aAnimRData.type) : aAnimRData;

        AnimInfoCount _count;
        if (m_AnimInfos.TryGetValue(rData, out _count))
        {
            _count.m_Count++;
            aRDataWithCorrectResoluton = rData;
            return _count.m_AnimInfo;
        }

        var _ai = new AnimInfo();
        _ai.Load(rData);
        m_AnimInfos.Add(rData, new AnimInfoCount(_ai));
        aRDataWithCorrectResoluton = rData;
        return _ai;
    }

    /// <summary>
    /// Maps "path/name" to a descriptor rebuilt for the current resolution; outside the editor the
    /// first result is cached and reused, while in the editor a fresh one is built on every call.
    /// </summary>
    private RData GetRDataWithCurrentResolution(string aPath, string aName, Type aType)
    {
        var _mapKey = string.Format("{0}/{1}", aPath, aName);

        RData _cachedRData;
        if (!Application.isEditor && m_RDataResolutionMap.TryGetValue(_mapKey, out _cachedRData))
        {
            return m_RDataResolutionMap[_mapKey];
        }

        var _RDataResolution = new RData(GetPathWithCurrentResolution(aPath), aName, aType);

        if (!Application.isEditor)
        {
            m_RDataResolutionMap.Add(_mapKey, _RDataResolution);
        }

        return _RDataResolution;
    }

    /// <summary>
    /// Path rewrite with best resolution R2: "X/R2/Anims" is returned unchanged, "X/R1/Anims" (R1
    /// being a known resolution) becomes "X/R2/Anims", and any other path, e.g. "X", gets
    /// "/R2/Anims" appended.
    /// </summary>
    private string GetPathWithCurrentResolution(string aPath)
    {
        var _resolution = ResolutionManager.BestResolution.m_ResolutionNameInEnum;

        if (aPath.EndsWith(string.Format("/{0}/Anims", _resolution)))
        {
            return aPath;
        }

        if (EndsWithExistingResolution(aPath))
        {
            var _pathWithoutExistingResolution = aPath.Substring(0, aPath.LastIndexOf("/", StringComparison.Ordinal));
            return string.Format("{0}/{1}/Anims", _pathWithoutExistingResolution.Substring(0, _pathWithoutExistingResolution.LastIndexOf("/", StringComparison.Ordinal)), _resolution);
        }

        return string.Format("{0}/{1}/Anims", aPath, _resolution);
    }

    /// <summary>
    /// True only if the path ends in "/&lt;name&gt;/Anims" for a resolution listed in the
    /// configuration.
    /// </summary>
    private bool EndsWithExistingResolution(string aPath)
    {
        if (!aPath.EndsWith("/Anims"))
            return false;

        foreach (var _resolutionData in ResolutionIglooConfig.ResolutionData)
        {
            if (aPath.EndsWith(string.Format("/{0}/Anims", _resolutionData.m_ResolutionNameInEnum)))
                return true;
        }

        return false;
    }
		
    /// <summary>
    /// Unknown descriptors are ignored; the instance is unloaded only when the count drops to zero
    /// or below.
    /// </summary>
    public void ReleaseAnimInfo(RData aAnimRData)
    {
        if (m_AnimInfos.ContainsKey(aAnimRData))
        {
            var _count = --m_AnimInfos[aAnimRData].m_Count;

            if (_count <= 0)
            {
                m_AnimInfos[aAnimRData].m_AnimInfo.Unload();
                m_AnimInfos.Remove(aAnimRData);
            }
        }
    }

    public void ReleaseAnimInfo(AnimInfo aAnimInfo)
    {
        // Returns right after the release because the release can remove the entry, and continuing
        // to enumerate a dictionary that has been changed would throw.
        foreach (var _entry in m_AnimInfos)
        {
            if (_entry.Value.m_AnimInfo == aAnimInfo)
            {
                ReleaseAnimInfo(_entry.Key);
                return;
            }
        }
    }
}

}
