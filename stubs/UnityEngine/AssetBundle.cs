// Engine stand-in: AssetBundle in the stand-in's plain format, a JSON file {"assets": {"path/Name": asset, ...}}
// where each asset is written as in Assets/Resources (a prefab or ScriptableObject object) or is a string (a text
// asset). An asset is found by its full name or its last name part, without regard to case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		JObject m_Assets;
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		/// Null (with an error logged) when the bytes are not a bundle.
		internal static AssetBundle FromBytes(byte[] bytes)
		{
			try
			{
				return new AssetBundle { m_Assets = (JObject)JObject.Parse(Encoding.UTF8.GetString(bytes))["assets"] };
			}
			catch (Exception e)
			{
				Debug.LogError("The asset bundle can't be read: " + e.Message);
				return null;
			}
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest lRequest = new AssetBundleCreateRequest();
			if (File.Exists(path)) lRequest.m_AssetBundle = FromBytes(File.ReadAllBytes(path));
			lRequest.Begin();
			return lRequest;
		}

		public Object LoadAsset(string name, Type type)
		{
			JProperty lEntry = m_Assets == null ? null : m_Assets.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
				?? m_Assets.Properties().FirstOrDefault(p => string.Equals(p.Name.Substring(p.Name.LastIndexOf('/') + 1), name, StringComparison.OrdinalIgnoreCase));
			if (lEntry == null) return null;
			Object lAsset;
			if (!m_Loaded.TryGetValue(lEntry.Name, out lAsset))
			{
				string lName = lEntry.Name.Substring(lEntry.Name.LastIndexOf('/') + 1);
				lAsset = lEntry.Value.Type == JTokenType.String ? new TextAsset((string)lEntry.Value) { name = lName }
					: AssetFileLoader.Load((JObject)lEntry.Value, lName, "bundle:" + GetInstanceID() + ":" + lEntry.Name);
				if (lAsset != null) lAsset.m_IsAsset = true;
				m_Loaded[lEntry.Name] = lAsset;
			}
			return Resources.AsType(lAsset, type);
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			AssetBundleRequest lRequest = new AssetBundleRequest();
			lRequest.m_Asset = LoadAsset(name, typeof(T));
			lRequest.Begin();
			return lRequest;
		}

		/// Forgets the assets; with unloadAllLoadedObjects the ones loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object lAsset in m_Loaded.Values) DestroyImmediate(lAsset, true);
			m_Loaded.Clear();
			m_Assets = null;
		}
	}
}
