/*
 * Loads and reference-counts one atlas texture for the cache. Load first loads the AtlasData
 * asset, then its texture resource, and moves the state from Loading to Loaded or Error, raising
 * LoadComplete either way. Release and a finished load both unload the texture once no holder is
 * left, unless the persistency controller marks the atlas as persistent.
 */
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;
using System.Collections;
using UnityEngine;

namespace BelmeZa
{
	internal class AtlasMakerCacheTextureHandle : AbstractAtlasMakerCacheHandle<Texture2D>, ITextureCacheHandle
	{
		private readonly IRData m_RData;

		public AtlasData AtlasData
		{
			get;
			private set;
		}

		public AtlasMakerCacheTextureHandle(IRData aAtlasData)
		{
			m_RData = aAtlasData;
		}

		public override void Release()
		{
			base.Release();

			// Unload texture, if there was no handle of this texture referenced anymore
			if (ShouldUnload())
			{
				UnloadTexture();
			}
		}

		private void SetTexture(Texture2D aTexture)
		{
			CachedObject = aTexture;
			SetState(AtlasMakerCacheState.Loaded);

			// If every holder released while loading, the texture is unloaded right after it
			// arrives.
			if (ShouldUnload())
			{
				UnloadTexture();
			}
		}

		private void UnloadTexture()
		{
			if (State == AtlasMakerCacheState.Loaded)
			{
				Resources.UnloadAsset(CachedObject);
			}

			if (AtlasData != null)
			{
				AtlasData.m_Texture.Dispose();
			}

			if (!RData.IsNullOrEmpty(m_RData))
			{
				m_RData.Dispose();
			}

			// Resetting count and state lets the next LoadAtlas call treat this handle as new and
			// reload it.
			m_LoadCount = 0;
			SetState(AtlasMakerCacheState.Null);
		}

		protected override bool ShouldUnload()
		{
			// Persistence is only checked when a controller and loaded AtlasData both exist;
			// otherwise a zero count alone allows unloading.
			return base.ShouldUnload() && (CachePersistency == null || AtlasData == null || !CachePersistency.IsPersistent(AtlasData.name));
		}

		public override IEnumerator Load()
		{
			if (RData.IsNullOrEmpty(m_RData))
			{
				SetState(AtlasMakerCacheState.Error);
				SafeInvokeLoadComplete();
				yield break;
			}

			SetState(AtlasMakerCacheState.Loading);

			// Load Atlas data first, because we need Texture Import Settings
			yield return RuntimeBridge.Self.External.LoadAsset(m_RData);

			AtlasData = RuntimeBridge.Self.External.GetAsset<AtlasData>(m_RData, false);

			if (AtlasData == null)
			{
				SetState(AtlasMakerCacheState.Error);
				SafeInvokeLoadComplete();
				yield break;
			}

			yield return RuntimeBridge.Self.External.LoadAsset(AtlasData.m_Texture);

			SetTexture(RuntimeBridge.Self.External.GetAsset<Texture2D>(AtlasData.m_Texture, false));
			SafeInvokeLoadComplete();
		}
	}
}
