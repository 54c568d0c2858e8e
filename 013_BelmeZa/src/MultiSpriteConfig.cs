using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// Project-wide MultiSprite settings, kept as Resources/MultiSpriteConfig.
	/// </summary>
	public class MultiSpriteConfig : ScriptableObject
	{
		public float m_PixelPerUnit = 100f;
		public bool m_UseMultiSpriteResolution;
		public string m_DefaultShader = "Sprites/Default";
	}
}
