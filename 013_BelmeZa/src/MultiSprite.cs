using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// Sprite assembled from atlas cells; an AnimationController tells it which frame of its
	/// AnimInfo to show.
	/// </summary>
	public class MultiSprite : MonoBehaviour
	{
		private const string CONFIG_PATH = "MultiSpriteConfig";
		private static MultiSpriteConfig s_Config;

		public ushort m_CurrentFrame;

		/// <summary>
		/// Read once from Resources; without that asset the defaults apply.
		/// </summary>
		public static MultiSpriteConfig GetConfig()
		{
			if (s_Config == null)
			{
				s_Config = Resources.Load<MultiSpriteConfig>(CONFIG_PATH) ?? ScriptableObject.CreateInstance<MultiSpriteConfig>();
			}
			return s_Config;
		}

		public static bool UseMultiSpriteResolution()
		{
			return GetConfig().m_UseMultiSpriteResolution;
		}

		public static Shader GetDefaultShader()
		{
			return Shader.Find(GetConfig().m_DefaultShader);
		}

		public void SetFrame(ushort aFrameIndex)
		{
			m_CurrentFrame = aFrameIndex;
		}
	}
}
