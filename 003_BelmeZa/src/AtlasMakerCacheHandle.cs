/*
 * Two sprite cache handles that build a Sprite from SpriteData and an atlas texture inside a
 * coroutine and keep it as the cached object; the first varies by flip flags, the second by a
 * pivot override. Load sets the state to Loading, waits a frame, creates the sprite and stores it
 * as Loaded. Release and SetSprite both ask ShouldUnload, which adds a persistency check on the
 * texture name and sprite name to the base test. Unloading destroys the sprite only if it is
 * Loaded, then resets the load count and sets the state to Null.
 */
using System.Collections;
using BelmeZa.Extension.Unity;
using UnityEngine.UI;

namespace BelmeZa
{
	internal class AtlasMakerCacheSpriteHandle : AbstractAtlasMakerCacheHandle<UnityEngine.Sprite>
	{
		public UnityEngine.Texture2D Texture { get; set; }

		private readonly SpriteData m_SpriteData;
		internal readonly float m_PixelPerUnit;
		internal readonly bool m_HorizontalFlip;
		internal readonly bool m_VerticalFlip;

		public AtlasMakerCacheSpriteHandle(SpriteData aSpriteData, UnityEngine.Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip = false, bool aVerticalFlip = false)
		{
			m_SpriteData = aSpriteData;
			Texture = aTexture;
			m_PixelPerUnit = aPixelPerUnit;
			m_HorizontalFlip = aHorizontalFlip;
			m_VerticalFlip = aVerticalFlip;
		}

		public override void Release()
		{
			base.Release();

			// The sprite stays cached after release while it is marked persistent for this texture
			// name and sprite name.
			if (ShouldUnload())
			{
				UnloadSprite();
			}
		}

		private void SetSprite(UnityEngine.Sprite aSprite)
		{
			CachedObject = aSprite;
			SetState(AtlasMakerCacheState.Loaded);

			// Checked again after creation because the handle may have been released while the
			// coroutine waited; the new sprite is then dropped at once.
			if (ShouldUnload())
			{
				UnloadSprite();
			}
		}

		private void UnloadSprite()
		{
			// While Loading there is no sprite to destroy, but the count and state are still
			// reset.
			if (State == AtlasMakerCacheState.Loaded)
			{
				CachedObject.Destroy();
				CachedObject = null;
			}

			m_LoadCount = 0;
			SetState(AtlasMakerCacheState.Null);
		}

		protected override bool ShouldUnload()
		{
			// A missing persistency controller, texture or sprite data counts as not persistent,
			// so the base test alone decides.
			return base.ShouldUnload() &&
				   (CachePersistency == null ||
					Texture == null ||
					m_SpriteData == null ||
					!CachePersistency.IsPersistent(Texture.name, m_SpriteData.m_Name));
		}

		public override IEnumerator Load()
		{
			// pause coroutine until loading is over
			SetState(AtlasMakerCacheState.Loading);
			yield return null;

			// Texture is read here, not at construction, so a texture assigned through the setter
			// in the meantime is the one used.
			SetSprite(ImageIglooUtils.CreateSprite(m_SpriteData, Texture, m_PixelPerUnit, m_HorizontalFlip, m_VerticalFlip));

			SafeInvokeLoadComplete();
		}
	}

	internal class SpriteRendererCacheSpriteHandle : AbstractAtlasMakerCacheHandle<UnityEngine.Sprite>
	{
		public UnityEngine.Texture2D Texture { get; set; }

		internal readonly SpriteData m_SpriteData;
		internal readonly float m_PixelPerUnit;
		internal UnityEngine.Vector2 m_PivotOverride;

		public SpriteRendererCacheSpriteHandle(SpriteData aSpriteData, UnityEngine.Texture2D aTexture, float aPixelPerUnit, UnityEngine.Vector2 aPivotOverride)
		{
			m_SpriteData = aSpriteData;
			Texture = aTexture;
			m_PixelPerUnit = aPixelPerUnit;
			m_PivotOverride = aPivotOverride;
		}

		public override void Release()
		{
			base.Release();

			if (ShouldUnload())
			{
				UnloadSprite();
			}
		}

		protected override bool ShouldUnload()
		{
			return base.ShouldUnload() &&
				   (CachePersistency == null ||
					Texture == null ||
					m_SpriteData == null ||
					!CachePersistency.IsPersistent(Texture.name, m_SpriteData.m_Name));
		}

		private void SetSprite(UnityEngine.Sprite aSprite)
		{
			CachedObject = aSprite;
			SetState(AtlasMakerCacheState.Loaded);

			if (ShouldUnload())
			{
				UnloadSprite();
			}
		}

		private void UnloadSprite()
		{
			if (State == AtlasMakerCacheState.Loaded)
			{
				CachedObject.Destroy();
				CachedObject = null;
			}

			m_LoadCount = 0;
			SetState(AtlasMakerCacheState.Null);
		}

		public override IEnumerator Load()
		{
			// pause coroutine until loading is over
			SetState(AtlasMakerCacheState.Loading);
			yield return null;

			// The pivot override replaces the flip flags; PivotOverrideSpriteStorage looks handles
			// up by this value.
			SetSprite(ImageIglooUtils.CreateSprite(m_SpriteData, Texture, m_PixelPerUnit, m_PivotOverride));

			SafeInvokeLoadComplete();
		}
	}
}
