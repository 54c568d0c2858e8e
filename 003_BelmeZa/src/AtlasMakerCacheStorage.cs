/*
 * Three per-sprite storages for cache handles, each answering Find by the variation it keys on.
 * NoBorderSpriteStorage keeps one handle and ignores all Find arguments. WithBorderSpriteStorage
 * keeps one slot per flip combination, and PivotOverrideSpriteStorage keeps a list searched by
 * pivot. ReleaseAll releases each stored handle and empties the storage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelmeZa.Extension.Dotnet;
using UnityEngine;

namespace BelmeZa
{
	internal class NoBorderSpriteStorage : ICacheSpriteHandleStorage
	{
		private AtlasMakerCacheSpriteHandle m_Handle;

		public void Add(AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle)
		{
			// The as cast gives null for any other handle type, which leaves the storage empty.
			m_Handle = aHandle as AtlasMakerCacheSpriteHandle;
		}

		public AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find(bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride)
		{
			return m_Handle;
		}

		public void ReleaseAll()
		{
			if (m_Handle.IsNotNull())
			{
				m_Handle.Release();
				m_Handle = null;
			}
		}

		public void DebugPrintInfos(StringBuilder aStringBuilder)
		{
			aStringBuilder.AppendFormat("\t{0} {1} - Usages: {2} (CachedObject: {3})\n", m_Handle.m_HorizontalFlip, m_Handle.m_VerticalFlip,
				m_Handle.m_LoadCount, m_Handle.CachedObject);
		}
	}

	internal class WithBorderSpriteStorage : ICacheSpriteHandleStorage
	{
		/// <summary>
		/// Slots: 0 no flip, 1 horizontal only, 2 vertical only, 3 both.
		/// </summary>
		private readonly AtlasMakerCacheSpriteHandle[] m_SpriteVariations = new AtlasMakerCacheSpriteHandle[HANDLE_COUNT];

		private const ushort HANDLE_COUNT = 4;

		public void Add(AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle)
		{
			// A direct cast, so a handle of another type throws InvalidCastException.
			AtlasMakerCacheSpriteHandle handle = (AtlasMakerCacheSpriteHandle)aHandle;

			// Example: horizontal true and vertical false fail the first test and pass the second,
			// giving slot 1; horizontal false and vertical true reach slot 2.
			if (!handle.m_HorizontalFlip && !handle.m_VerticalFlip) m_SpriteVariations[0] = handle;
			else if (handle.m_VerticalFlip == false) m_SpriteVariations[1] = handle;
			else if (handle.m_HorizontalFlip == false) m_SpriteVariations[2] = handle;
			else m_SpriteVariations[3] = handle;
		}

		public AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find(bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride)
		{
			// Same branch order as Add, so each flag pair maps to the same slot; an empty slot
			// returns null.
			if (!aHorizontalFlip && !aVerticalFlip) return m_SpriteVariations[0];
			else if (aVerticalFlip == false) return m_SpriteVariations[1];
			else if (aHorizontalFlip == false) return m_SpriteVariations[2];
			return m_SpriteVariations[3];
		}

		public void ReleaseAll()
		{
			for (int i = 0; i < HANDLE_COUNT; ++i)
			{
				AtlasMakerCacheSpriteHandle handle = m_SpriteVariations[i];

				if (handle != null)
				{
					handle.Release();
				}
			}

			// Cleared after releasing so Find returns null rather than released handles.
			Array.Clear(m_SpriteVariations, 0, HANDLE_COUNT);
		}

		public void DebugPrintInfos(StringBuilder aStringBuilder)
		{
			for (int i = 0; i < HANDLE_COUNT; ++i)
			{
				AtlasMakerCacheSpriteHandle handle = m_SpriteVariations[i];

				if (handle != null)
				{
					aStringBuilder.AppendFormat("\t{0}: {1} {2} - Usages: {3}\n", i, handle.m_HorizontalFlip,
						handle.m_VerticalFlip, handle.m_LoadCount);
				}
			}
		}
	}

	internal class PivotOverrideSpriteStorage : ICacheSpriteHandleStorage
	{
		private readonly List<AbstractAtlasMakerCacheHandle<UnityEngine.Sprite>> m_SpriteVariations = new List<AbstractAtlasMakerCacheHandle<UnityEngine.Sprite>>();

		public void Add(AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> aHandle)
		{
			// Duplicates are kept; Find returns the first handle whose pivot matches.
			m_SpriteVariations.Add(aHandle);
		}

		public AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> Find(bool aHorizontalFlip, bool aVerticalFlip, UnityEngine.Vector2 aPivotOverride)
		{
			for (int i = 0, imax = m_SpriteVariations.Count; i < imax; ++i)
			{
				// Every stored handle must be a SpriteRendererCacheSpriteHandle, or this cast
				// throws.
				SpriteRendererCacheSpriteHandle handle = (SpriteRendererCacheSpriteHandle)m_SpriteVariations[i];
				// Vector2.Equals compares exact components, so (0.5, 0.5) and (0.5000001, 0.5) are
				// separate variations.
				if (handle.m_PivotOverride.Equals(aPivotOverride))
				{
					return handle;
				}
			}

			return null;
		}

		public void ReleaseAll()
		{
			foreach (AbstractAtlasMakerCacheHandle<UnityEngine.Sprite> handle in m_SpriteVariations)
			{
				handle.Release();
			}

			// Emptied after the loop so released handles can no longer be found.
			m_SpriteVariations.Clear();
		}

		public void DebugPrintInfos(StringBuilder aStringBuilder)
		{
			for (int i = 0, imax = m_SpriteVariations.Count; i < imax; ++i)
			{
				SpriteRendererCacheSpriteHandle handle = (SpriteRendererCacheSpriteHandle)m_SpriteVariations[i];
				aStringBuilder.AppendFormat("\t{0} - Usages: {1}\n", handle.m_PivotOverride, handle.m_LoadCount);
			}
		}
	}
}
