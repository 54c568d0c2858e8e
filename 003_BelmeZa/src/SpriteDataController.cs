/*
 * Each constructor sets one result callback and leaves the other null. The Sprite callback serves
 * LoadSprite; the SpriteState callback serves LoadSpriteState. The single handle and the three
 * state handles are kept separately. ReleaseSprite releases both, and Release releases them before
 * the base releases the texture. Completion callbacks first check the stored handle or array by
 * reference, so a load that was replaced or released reports nothing.
 */
using System;
using BelmeZa.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
	/// <summary>
	/// Loads an atlas texture for the current resolution tier (the AtlasDataController half), then
	/// the sprites cut from it through the cache: one sprite, or a control's three state sprites.
	/// A new load takes its handles before releasing the previous ones, so reloading keeps them.
	/// </summary>
	public class SpriteDataController : AtlasDataController
	{
		private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(SpriteDataController).ToString());

		private readonly Action<Sprite> m_SpriteLoadedCallback;
		private readonly Action<SpriteState> m_SpriteStateLoadedCallback;
		private readonly UnityEngine.Object m_Owner;
		private IAtlasMakerCacheHandle<Sprite> m_SpriteHandle;
		private IAtlasMakerCacheHandle<Sprite>[] m_StateHandles;

		public SpriteDataController(Action aTextureLoadedCallback, Action<Sprite> aSpriteLoadedCallback, UnityEngine.Object aOwner)
			: base(aTextureLoadedCallback)
		{
			m_SpriteLoadedCallback = aSpriteLoadedCallback;
			m_Owner = aOwner;
		}

		public SpriteDataController(Action aTextureLoadedCallback, Action<SpriteState> aSpriteStateLoadedCallback, UnityEngine.Object aOwner)
			: base(aTextureLoadedCallback)
		{
			m_SpriteStateLoadedCallback = aSpriteStateLoadedCallback;
			m_Owner = aOwner;
		}

		/// <summary>
		/// Loads the atlas entry of the best resolution tier; false when the atlas has none.
		/// </summary>
		public bool LoadTexture(IAtlasIgloo aAtlas)
		{
			// The tier index comes from ResolutionManager, so the same atlas can give different
			// entries on different devices.
			RData lEntry = aAtlas.GetEntry(ResolutionManager.BestResolutionIndex);

			if (RData.IsNullOrEmpty(lEntry))
			{
				m_Logger.LogError(string.Format("Atlas {0} has no entry for resolution {1}.", aAtlas.name, ResolutionManager.BestResolutionIndex), m_Owner);
				return false;
			}

			// Hands over to the base's RData overload, which reports through the texture callback.
			LoadTexture(lEntry);
			return true;
		}

		public void LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivot)
		{
			// SetSpriteHandle releases any previous single handle once this one is stored.
			SetSpriteHandle(AtlasMakerCache.LoadSprite(aSpriteData, aTexture, aPixelPerUnit, aPivot));
		}

		public void LoadSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
		{
			SetSpriteHandle(AtlasMakerCache.LoadSprite(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip));
		}

		/// <summary>
		/// Unnamed or missing states get no sprite; the callback runs once all the others are loaded.
		/// </summary>
		public void LoadSpriteState(SpriteStateData aSpriteStateData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
		{
			IAtlasMakerCacheHandle<Sprite>[] lOld = m_StateHandles;
			IAtlasMakerCacheHandle<Sprite>[] lHandles = new[]
			{
				LoadStateSprite(aSpriteStateData.HighlightedSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip),
				LoadStateSprite(aSpriteStateData.PressedSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip),
				LoadStateSprite(aSpriteStateData.DisabledSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip)
			};
			m_StateHandles = lHandles;
			ReleaseHandles(lOld);

			// Captures this array. Once m_StateHandles holds another array, StateSpriteLoaded
			// ignores calls for this one.
			Action lDone = () => StateSpriteLoaded(lHandles);
			// Each still-loading handle calls lDone when it completes. Every call checks all three
			// handles, so only a call made when none is still loading reports.
			foreach (var lHandle in lHandles)
			{
				if (lHandle != null && !lHandle.IsLoaded)
				{
					WhenLoaded(lHandle, lDone);
				}
			}
			// Covers the case where every handle is already loaded or null. Example: highlighted
			// loaded, pressed loading, disabled null; this call returns, and the pressed
			// completion reports.
			lDone();
		}

		public void ReleaseSprite()
		{
			// Nulling both fields makes a second release do nothing.
			if (m_SpriteHandle != null)
			{
				m_SpriteHandle.Release();
				m_SpriteHandle = null;
			}

			ReleaseHandles(m_StateHandles);
			m_StateHandles = null;
		}

		public void ReleaseAtlasTexture()
		{
			Release();
		}

		public override void Release()
		{
			// Sprites are cut from the atlas texture, so their handles go before the texture's.
			ReleaseSprite();
			base.Release();
		}

		private IAtlasMakerCacheHandle<Sprite> LoadStateSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
		{
			// A null entry gives a null handle, which the loaded checks and releases skip.
			return aSpriteData == null ? null : AtlasMakerCache.LoadSprite(aSpriteData, aTexture, aPixelPerUnit, aHorizontalFlip, aVerticalFlip);
		}

		private void SetSpriteHandle(IAtlasMakerCacheHandle<Sprite> aHandle)
		{
			if (m_SpriteHandle != null)
			{
				m_SpriteHandle.Release();
			}
			m_SpriteHandle = aHandle;

			Action lDone = () =>
			{
				// Completions of a replaced handle, or one released by ReleaseSprite (which nulls
				// the field), report nothing.
				if (m_SpriteHandle == aHandle && aHandle.IsLoaded)
				{
					m_SpriteLoadedCallback(aHandle.CachedObject);
				}
			};

			if (aHandle.IsLoaded)
			{
				lDone();
			}
			else
			{
				WhenLoaded(aHandle, lDone);
			}
		}

		private void StateSpriteLoaded(IAtlasMakerCacheHandle<Sprite>[] aHandles)
		{
			// Compared by reference: a newer LoadSpriteState or a release makes this array stale.
			if (aHandles != m_StateHandles)
			{
				return;
			}

			foreach (var lHandle in aHandles)
			{
				if (lHandle != null && !lHandle.IsLoaded)
				{
					return;
				}
			}

			// Index order is highlighted, pressed, disabled, as built in LoadSpriteState.
			m_SpriteStateLoadedCallback(new SpriteState
			{
				highlightedSprite = aHandles[0] != null ? aHandles[0].CachedObject : null,
				pressedSprite = aHandles[1] != null ? aHandles[1].CachedObject : null,
				disabledSprite = aHandles[2] != null ? aHandles[2].CachedObject : null
			});
		}

		private static void WhenLoaded(IAtlasMakerCacheHandle<Sprite> aHandle, Action aDone)
		{
			// Declared as null first so the lambda can name itself to unsubscribe, making the
			// subscription one-shot.
			Action lOnLoaded = null;
			lOnLoaded = () =>
			{
				aHandle.LoadComplete -= lOnLoaded;
				aDone();
			};
			aHandle.LoadComplete += lOnLoaded;
		}

		private static void ReleaseHandles(IAtlasMakerCacheHandle<Sprite>[] aHandles)
		{
			// Accepts null, so it is called without a check when no state sprites were loaded.
			if (aHandles == null)
			{
				return;
			}

			foreach (var lHandle in aHandles)
			{
				if (lHandle != null)
				{
					lHandle.Release();
				}
			}
		}
	}
}
