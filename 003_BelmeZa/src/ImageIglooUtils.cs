using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// Cuts sprites out of atlas textures.
	/// </summary>
	public static class ImageIglooUtils
	{
		/// <summary>
		/// A fully transparent sprite of the given size, centered.
		/// </summary>
		public static Sprite CreateInvisibleSprite(int aWidth, int aHeight)
		{
			Texture2D lTexture = new Texture2D(aWidth, aHeight, TextureFormat.RGBA32, false);
			// A new Color is (0, 0, 0, 0), Color.clear.
			lTexture.SetPixels(new Color[aWidth * aHeight]);
			lTexture.Apply();
			Sprite lSprite = Sprite.Create(lTexture, new Rect(0, 0, aWidth, aHeight), new Vector2(0.5f, 0.5f));
			lSprite.name = "Invisible";
			return lSprite;
		}

		/// <summary>
		/// The sprite's own pivot; a flip mirrors the borders (a sprite without borders is the same
		/// whatever the flip).
		/// </summary>
		public static Sprite CreateSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, bool aHorizontalFlip, bool aVerticalFlip)
		{
			Vector4 lBorder = aSpriteData.Border;
			if (aHorizontalFlip)
			{
				lBorder = new Vector4(lBorder.z, lBorder.y, lBorder.x, lBorder.w);
			}
			if (aVerticalFlip)
			{
				lBorder = new Vector4(lBorder.x, lBorder.w, lBorder.z, lBorder.y);
			}
			return Create(aSpriteData, aTexture, aPixelPerUnit, GetPivot(aSpriteData), lBorder);
		}

		/// <summary>
		/// aPivotOverride is normalized, (0, 0) the bottom-left corner.
		/// </summary>
		public static Sprite CreateSprite(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivotOverride)
		{
			return Create(aSpriteData, aTexture, aPixelPerUnit, aPivotOverride, aSpriteData.Border);
		}

		/// <summary>
		/// m_PivotX/Y are pixels inside the sprite rect.
		/// </summary>
		private static Vector2 GetPivot(SpriteData aSpriteData)
		{
			return new Vector2(aSpriteData.m_UVWidth == 0 ? 0.5f : (float)aSpriteData.m_PivotX / aSpriteData.m_UVWidth,
				aSpriteData.m_UVHeight == 0 ? 0.5f : (float)aSpriteData.m_PivotY / aSpriteData.m_UVHeight);
		}

		private static Sprite Create(SpriteData aSpriteData, Texture2D aTexture, float aPixelPerUnit, Vector2 aPivot, Vector4 aBorder)
		{
			Sprite lSprite = Sprite.Create(aTexture, aSpriteData.UVRect, aPivot, aPixelPerUnit, 0, SpriteMeshType.FullRect, aBorder);
			lSprite.name = aSpriteData.m_Name;
			return lSprite;
		}
	}
}
