// Engine stand-in: Shader; Find gives one shader per name, PropertyToID one id per name; global values are not kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader lShader;
			if (!s_Shaders.TryGetValue(name, out lShader) || lShader == null)
			{
				s_Shaders[name] = lShader = new Shader { name = name };
			}
			return lShader;
		}

		public static int PropertyToID(string name)
		{
			int lId;
			if (!s_Ids.TryGetValue(name, out lId))
			{
				s_Ids[name] = lId = s_Ids.Count + 1;
			}
			return lId;
		}

		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalColor(string name, Color value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
	}
}
