// Engine stand-in: Resources, reading plain asset files under <BaseDirectory>/Assets/Resources (JSON prefabs and
// ScriptableObjects, text assets, blank placeholders for art); loaded assets are cached by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
		internal static string Root
		{
			get
			{
				string lRoot = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "Resources");
				return Directory.Exists(lRoot) ? lRoot : Path.Combine(Path.Combine(Environment.CurrentDirectory, "Assets"), "Resources");
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string lFile in FindFiles(path))
			{
				Object lAsset = AsType(LoadFile(lFile, systemTypeInstance), systemTypeInstance);
				if (lAsset != null) return lAsset;
			}
			return null;
		}
		/// The asset as the asked type (a prefab gives its component of that type), else null.
		internal static Object AsType(Object asset, Type type)
		{
			if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) asset = ((GameObject)asset).GetComponent(type);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
			{
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
				return;
			}
			// Only removes the asset from the cache, so the next Load reads the file again; Unity
			// instead frees the asset's memory.
			foreach (string lKey in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) s_Cache.Remove(lKey);
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing here, the operation only starts, unlike Unity, which unloads assets no
			// longer referenced.
			AsyncOperation lOp = new AsyncOperation();
			lOp.Begin();
			return lOp;
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.AllObjects(true, true).Concat(s_Cache.Values.Where(o => o)).Distinct().Where(type.IsInstanceOfType).ToArray();
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
		public static Object GetBuiltinResource(Type type, string path)
		{
			Object lAsset;
			if (!s_Cache.TryGetValue("builtin:" + path, out lAsset) || !lAsset)
			{
				// Makes a blank object of the asked type named after the path, unlike Unity, which
				// returns the engine's built-in asset.
				s_Cache["builtin:" + path] = lAsset = (Object)Activator.CreateInstance(type, true);
				lAsset.name = Path.GetFileNameWithoutExtension(path);
			}
			return lAsset;
		}

		internal static void ClearCache() { s_Cache.Clear(); }
		internal static void Cache(string key, Object asset) { s_Cache[key] = asset; }

		/// The directory under Root for a resources path, matching names without regard to case.
		static string FindDirectory(string path)
		{
			string lDir = Root;
			if (!Directory.Exists(lDir)) return null;
			foreach (string lPart in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
			{
				lDir = Directory.GetDirectories(lDir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), lPart, StringComparison.OrdinalIgnoreCase));
				if (lDir == null) return null;
			}
			return lDir;
		}
		static IEnumerable<string> FindFiles(string path)
		{
			int lSlash = path.LastIndexOf('/');
			string lDir = FindDirectory(lSlash < 0 ? "" : path.Substring(0, lSlash));
			string lName = path.Substring(lSlash + 1);
			if (lDir == null) return Enumerable.Empty<string>();
			return Directory.GetFiles(lDir).Where(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), lName, StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f, StringComparer.Ordinal);
		}

		static Object LoadFile(string file, Type type)
		{
			string lExt = Path.GetExtension(file).ToLowerInvariant();
			bool lText = typeof(TextAsset).IsAssignableFrom(type) || s_TextExtensions.Contains(lExt);
			string lKey = file + (lText ? "|text" : lExt == ".json" ? "" : "|" + type.FullName);
			Object lAsset;
			if (s_Cache.TryGetValue(lKey, out lAsset) && lAsset) return lAsset;
			if (lText) lAsset = new TextAsset(File.ReadAllBytes(file));
			else if (lExt == ".json") lAsset = AssetFileLoader.Load(file, lKey);
			else lAsset = Placeholder(lExt, type);
			if (lAsset == null) return null;
			if (lAsset.name == "") lAsset.name = Path.GetFileNameWithoutExtension(file);
			lAsset.m_IsAsset = true;
			s_Cache[lKey] = lAsset;
			return lAsset;
		}

		/// Art is not shipped: a blank object of the asked type (or of the type the extension tells).
		static Object Placeholder(string extension, Type type)
		{
			if (type == typeof(Object) || type.IsAbstract)
			{
				string lName = new[] { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" }.Contains(extension) ? "Texture2D"
					: new[] { ".wav", ".ogg", ".mp3", ".aif" }.Contains(extension) ? "AudioClip"
					: extension == ".mat" ? "Material" : extension == ".ttf" || extension == ".otf" ? "Font" : null;
				type = lName == null ? null : typeof(Object).Assembly.GetType("UnityEngine." + lName);
			}
			if (type == null || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			try { return (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return null; }
		}
	}
}
