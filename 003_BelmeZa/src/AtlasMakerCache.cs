/*
 * Keeps static registries of cached atlas textures and sprite variations so each resource is
 * loaded once and shared. LoadAtlas and LoadSprite reject requests when no cache manager has been
 * set or an argument is null, returning null handles; otherwise they find or create a handle,
 * start its Load coroutine through the manager only when the handle is in the Null or Error state,
 * and increase its count. Each successful load call therefore needs a matching Release. Sprite
 * handles are grouped per SpriteData in storage objects that tell variations apart by flip flags
 * or pivot override.
 */
using BelmeZa.CommonInterface.RData;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Diagnostics;
using System;

namespace BelmeZa
{
	internal static class AtlasMakerCache
	{
		private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AtlasMakerCache).ToString());

		/// <summary>
		/// One texture handle per atlas resource entry.
		/// </summary>
		internal static readonly Dictionary<IRData, AtlasMakerCacheTextureHandle> s_TextureHandles = new Dictionary<IRData, AtlasMakerCacheTextureHandle>();
		/// <summary>
		/// Flip variations, kept in a border or no-border storage per sprite.
		/// </summary>
		internal static readonly Dictionary<SpriteData, ICacheSpriteHandleStorage> s_SpriteVariationHandles = new Dictionary<SpriteData, ICacheSpriteHandleStorage>();
		/// <summary>
		/// Pivot-override variations, kept apart from the flip variations.
		/// </summary>
		internal static readonly Dictionary<SpriteData, ICacheSpriteHandleStorage> s_SpriteRendererVariationHandles = new Dictionary<SpriteData, ICacheSpriteHandleStorage>();
		private static ICachePersistencyController s_CachePersistency;
		private static IAtlasMakerCacheManager s_CacheManagerInstance;
		

		internal static ICachePersistencyController CachePersistency
		{
			get { return s_CachePersistency; }
		}

		/// <summary>
		/// Must be called before any load; without a manager every load returns a null handle.
		/// </summary>
		internal static void SetCacheManager(IAtlasMakerCacheManager aCacheManager)
		{
			s_CacheManagerInstance = aCacheManager;
		}

		internal static void SetCachePersistencyController(ICachePersistencyController aCachePersistencyController)
		{
			s_CachePersistency = aCachePersistencyController;
		}

		public static ITextureCacheHandle LoadAtlas(IRData aAtlasData)
		{
			if (s_CacheManagerInstance.IsNull())
			{
				m_Logger.LogError(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene. Cannot load requested atlas.", typeof(AtlasMakerCacheManager)));
				return new NullTextureCacheHandle();
			}

			if (RData.IsNullOrEmpty(aAtlasData))
			{
				m_Logger.LogError("ERROR:: Provided atlas is null.");
				return new NullTextureCacheHandle();
			}

			AtlasMakerCacheTextureHandle lHandle;

			if (!s_TextureHandles.TryGetValue(aAtlasData, out lHandle))
			{
				lHandle = new AtlasMakerCacheTextureHandle(aAtlasData);
				s_TextureHandles.Add(aAtlasData, lHandle);
			}

			// A handle already Loading or Loaded is shared as is; only Null or Error restart
			// loading, so a failed or unloaded atlas is retried on the next request.
			if (lHandle.State == AtlasMakerCacheState.Null || lHandle.State == AtlasMakerCacheState.Error)
			{
				s_CacheManagerInstance.Coroutine(lHandle.Load());
			}

			// Counts every successful request, including ones that found an existing handle.
			lHandle.IncreaseCount();
			return lHandle;
		}

		public static IAtlasMakerCacheHandle<Sprite> LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip = false, bool aVerticalFlip = false)
		{
			if (s_CacheManagerInstance.IsNull())
			{
				m_Logger.LogError(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene. Cannot load requested sprite.", typeof(AtlasMakerCacheManager)));
				return new NullAtlasMakerCacheHandle<Sprite>();
			}

			if (aSpriteData.IsNull())
			{
				m_Logger.LogError("ERROR:: Provided SpriteData is null.");
				return new NullAtlasMakerCacheHandle<Sprite>();
			}

			if (aTexture.IsNull())
			{
				m_Logger.LogError("ERROR:: Provided Texture2D is null.");
				return new NullAtlasMakerCacheHandle<Sprite>();
			}

			AtlasMakerCacheSpriteHandle lHandle = FindOrCreateSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip);

			if (lHandle.State == AtlasMakerCacheState.Null || lHandle.State == AtlasMakerCacheState.Error)
			{
				// The texture is set before each new load, so a reload after an error or unload
				// uses the texture from this call.
				lHandle.Texture = aTexture;
				s_CacheManagerInstance.Coroutine(lHandle.Load());
			}

			lHandle.IncreaseCount();
			return lHandle;
		}

		public static IAtlasMakerCacheHandle<Sprite> LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride)
		{
			if (s_CacheManagerInstance.IsNull())
			{
				m_Logger.LogError(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene. Cannot load requested sprite.", typeof(AtlasMakerCacheManager)));
				return new NullAtlasMakerCacheHandle<Sprite>();
			}

			if (aSpriteData.IsNull())
			{
				m_Logger.LogError("ERROR:: Provided SpriteData is null.");
				return new NullAtlasMakerCacheHandle<Sprite>();
			}

			if (aTexture.IsNull())
			{
				m_Logger.LogError("ERROR:: Provided Texture2D is null.");
				return new NullAtlasMakerCacheHandle<Sprite>();
			}

			// The pivot-override path always creates SpriteRendererCacheSpriteHandle, which makes
			// this cast hold for handles it stored.
			SpriteRendererCacheSpriteHandle lHandle = (SpriteRendererCacheSpriteHandle)FindOrCreateSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride);

			if (lHandle.State == AtlasMakerCacheState.Null || lHandle.State == AtlasMakerCacheState.Error)
			{
				lHandle.Texture = aTexture;
				s_CacheManagerInstance.Coroutine(lHandle.Load());
			}

			lHandle.IncreaseCount();
			return lHandle;
		}

		public static void ClearCache()
		{
			// Each texture handle is released once, whatever its count, before the registry is
			// emptied.
			foreach (var itHandle in s_TextureHandles.Values)
			{
				itHandle.Release();
			}

			s_TextureHandles.Clear();

			foreach (var itHandle in s_SpriteVariationHandles.Values)
			{
				itHandle.ReleaseAll();
			}

			s_SpriteVariationHandles.Clear();
		}

		private static AtlasMakerCacheSpriteHandle FindOrCreateSpriteHandle(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
		{
			ICacheSpriteHandleStorage lCache;
			// Sprites with any nonzero border use a different storage type than those without.
			Type lHandleStorageType = aSpriteData.HasBorder ? typeof(WithBorderSpriteStorage) : typeof(NoBorderSpriteStorage);
			// Flip variations are looked up with a zero pivot.
			AbstractAtlasMakerCacheHandle<Sprite> lHandle = TryFindSpriteHandle(lHandleStorageType, s_SpriteVariationHandles, aSpriteData, aHorizontalFlip, aVerticalFlip, Vector2.zero, out lCache);

			// A null handle means no variation matched, or that the storage was just created for
			// this sprite.
			if (lHandle == null)
			{
				lHandle = new AtlasMakerCacheSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip);
				lCache.Add(lHandle);
			}

			return (AtlasMakerCacheSpriteHandle)lHandle;
		}

		private static AbstractAtlasMakerCacheHandle<Sprite> FindOrCreateSpriteHandle(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride)
		{
			ICacheSpriteHandleStorage lCache;
			AbstractAtlasMakerCacheHandle<Sprite> lHandle = TryFindSpriteHandle<PivotOverrideSpriteStorage>(s_SpriteRendererVariationHandles, aSpriteData, false, false, aPivotOverride, out lCache);

			if (lHandle == null)
			{
				lHandle = new SpriteRendererCacheSpriteHandle(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride);
				lCache.Add(lHandle);
			}

			return lHandle;
		}

		private static AbstractAtlasMakerCacheHandle<Sprite> TryFindSpriteHandle(Type aHandleStorageType, Dictionary<SpriteData, ICacheSpriteHandleStorage> aCache, SpriteData aSpriteData, bool aHorizontalFlip, bool aVerticalFlip, Vector2 aPivotOverride, out ICacheSpriteHandleStorage aHandleStorage)
		{
			AbstractAtlasMakerCacheHandle<Sprite> lHandle = null;

			if (!aCache.TryGetValue(aSpriteData, out aHandleStorage))
			{
				// The storage type needs a parameterless constructor for Activator.CreateInstance
				// to build it.
				aHandleStorage = Activator.CreateInstance(aHandleStorageType) as ICacheSpriteHandleStorage;
				aCache.Add(aSpriteData, aHandleStorage);
			}
			else
			{
				lHandle = aHandleStorage.Find(aHorizontalFlip, aVerticalFlip, aPivotOverride);
			}

			return lHandle;
		}

		/// <summary>
		/// Generic shorthand that passes typeof(T) to the Type-based overload.
		/// </summary>
		private static AbstractAtlasMakerCacheHandle<Sprite> TryFindSpriteHandle<T>(Dictionary<SpriteData, ICacheSpriteHandleStorage> aCache, SpriteData aSpriteData, bool aHorizontalFlip, bool aVerticalFlip, Vector2 aPivotOverride, out ICacheSpriteHandleStorage aHandleStorage) where T : ICacheSpriteHandleStorage
		{
			return TryFindSpriteHandle(typeof(T), aCache, aSpriteData, aHorizontalFlip, aVerticalFlip, aPivotOverride, out aHandleStorage);
		}

		/// <summary>
		/// Calls to this method are compiled out unless the SPRITE_CACHE_LOG symbol is defined.
		/// </summary>
		[Conditional("SPRITE_CACHE_LOG")]
		private static void DebugPrintCacheContent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine();

			foreach (var spriteHandleCachePair in s_SpriteVariationHandles)
			{
				sb.AppendFormat("'{0}' ({1})\n", spriteHandleCachePair.Key.m_Name, spriteHandleCachePair.Value.GetType().Name);
				spriteHandleCachePair.Value.DebugPrintInfos(sb);
			}

			foreach (var spriteHandleCachePair in s_SpriteRendererVariationHandles)
			{
				sb.AppendFormat("'{0}' ({1})\n", spriteHandleCachePair.Key.m_Name, spriteHandleCachePair.Value.GetType().Name);
				spriteHandleCachePair.Value.DebugPrintInfos(sb);
			}

			m_Logger.Log(sb.ToString());
		}
	}
}
