// Engine stand-in: Shader; Find gives one shader per name, global values are kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		internal static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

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

		public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(int nameID, float value) { s_Globals[nameID] = value; }
		public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalColor(int nameID, Color value) { s_Globals[nameID] = value; }
		public static void SetGlobalTexture(string name, Texture value) { s_Globals[PropertyToID(name)] = value; }
		public static float GetGlobalFloat(string name) { object lValue; return s_Globals.TryGetValue(PropertyToID(name), out lValue) ? (float)lValue : 0f; }
	}
}
