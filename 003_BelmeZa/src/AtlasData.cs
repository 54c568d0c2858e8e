/*
 * Stores one generated atlas: its texture resource, pixels per unit, generation settings and the
 * list of sprites packed into it, with a lookup of sprites by name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelmeZa
{
	public class AtlasData : ScriptableObject
	{
		public const int DEFAULT_PIXEL_PER_UNIT = 100;

		public RData m_Texture;
		public int m_PixelUnits = DEFAULT_PIXEL_PER_UNIT;
		public AtlasGenerationState m_State;
		public string m_AtlasConfig = string.Empty;
		public string m_PackerType = string.Empty;

		public List<SpriteData> m_Sprites = new List<SpriteData>();
		private Dictionary<string, SpriteData> m_SpriteMap;

		public SpriteData FindSpriteData(string aName)
		{
			if (string.IsNullOrEmpty(aName))
			{
				return null;
			}

			// In the editor the list is searched on every call, so edits to m_Sprites are seen at
			// once.
			if (Application.isEditor)
			{
				return m_Sprites.Find(aX => aX.m_Name == aName);
			}
			else
			{
				// At runtime the name map is built once and not refreshed afterwards; a repeated
				// sprite name makes Dictionary.Add throw.
				if (m_SpriteMap == null)
				{
					m_SpriteMap = new Dictionary<string, SpriteData>();

					foreach (var sprite in m_Sprites)
					{
						m_SpriteMap.Add(sprite.m_Name, sprite);
					}
				}

				SpriteData lSprite = null;
				m_SpriteMap.TryGetValue(aName, out lSprite);
				return lSprite;
			}
		}
	}
}
