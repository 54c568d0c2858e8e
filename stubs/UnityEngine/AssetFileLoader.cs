// Engine stand-in: reads the JSON asset files (prefabs and ScriptableObjects) for Resources and asset bundles.
// {"type": "Full.Type", "fields": {...}} is a ScriptableObject; {"objects": [{"name", "parent", "active", "layer",
// "tag", "components": [{"type", "fields"}]}]} is a prefab (an inactive-in-scene template GameObject).
// A reference is {"asset": "resources/path"} or {"object": "ObjName", "component": "Full.Type"} in the same prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class AssetFileLoader
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		/// Loads a JSON asset file; the asset is put in the Resources cache under cacheKey (if given) before its
		/// fields are read, so references back to it resolve.
		internal static Object Load(string file, string cacheKey)
		{
			return Load(JObject.Parse(File.ReadAllText(file)), Path.GetFileNameWithoutExtension(file), cacheKey);
		}

		/// The same for an asset already parsed (an asset of a bundle).
		internal static Object Load(JObject root, string name, string cacheKey)
		{
			return root["objects"] != null ? LoadPrefab(root, name, cacheKey) : LoadScriptableObject(root, name, cacheKey);
		}

		internal static Type ResolveType(string name)
		{
			Type lType;
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out lType) && lType != null) return lType;
				lType = Type.GetType(name);
				IEnumerable<Type> lAll = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } });
				if (lType == null) lType = lAll.FirstOrDefault(t => t.FullName == name) ?? lAll.FirstOrDefault(t => t.Name == name);
				s_Types[name] = lType;
			}
			return lType;
		}

		static Object LoadScriptableObject(JObject root, string name, string cacheKey)
		{
			Type lType = ResolveType((string)root["type"]);
			if (lType == null) { Debug.LogError("The asset type " + root["type"] + " of '" + name + "' was not found."); return null; }
			Object lSo = (Object)Activator.CreateInstance(lType, true); // also other data assets (AnimationClip...)
			lSo.m_IsAsset = true;
			lSo.name = name;
			if (cacheKey != null) Resources.Cache(cacheKey, lSo);
			if (root["fields"] is JObject) Fill(lSo, (JObject)root["fields"], null);
			CreateMissing(lSo, 0);
			ObjectCloner.AfterDeserialize(lSo);
			if (lSo is ScriptableObject) ((ScriptableObject)lSo).Wake();
			return lSo;
		}

		static Object LoadPrefab(JObject root, string name, string cacheKey)
		{
			Dictionary<string, GameObject> lObjects = new Dictionary<string, GameObject>();
			List<KeyValuePair<GameObject, JObject>> lEntries = new List<KeyValuePair<GameObject, JObject>>();
			foreach (JObject lEntry in root["objects"].OfType<JObject>())
			{
				GameObject lGo = new GameObject((string)lEntry["name"] ?? name);
				lGo.m_IsAsset = lGo.transform.m_IsAsset = true;
				lGo.m_ActiveSelf = (bool?)lEntry["active"] ?? true;
				lGo.layer = (int?)lEntry["layer"] ?? 0;
				lGo.tag = (string)lEntry["tag"] ?? "Untagged";
				if (!lObjects.ContainsKey(lGo.name)) lObjects[lGo.name] = lGo;
				lEntries.Add(new KeyValuePair<GameObject, JObject>(lGo, lEntry));
			}
			foreach (KeyValuePair<GameObject, JObject> lEntry in lEntries)
			{
				string lParent = (string)lEntry.Value["parent"];
				GameObject lParentGo;
				if (lParent == null || !lObjects.TryGetValue(lParent, out lParentGo)) continue;
				lEntry.Key.transform.m_Parent = lParentGo.transform;
				lParentGo.transform.m_Children.Add(lEntry.Key.transform);
			}
			GameObject lRoot = lEntries.Select(e => e.Key).FirstOrDefault(g => g.transform.parent == null);
			if (lRoot == null) return null;
			if (cacheKey != null) Resources.Cache(cacheKey, lRoot);
			List<KeyValuePair<Component, JObject>> lComponents = new List<KeyValuePair<Component, JObject>>();
			foreach (KeyValuePair<GameObject, JObject> lEntry in lEntries)
				foreach (JObject lComp in (lEntry.Value["components"] ?? new JArray()).OfType<JObject>())
				{
					Type lType = ResolveType((string)lComp["type"]);
					if (lType == null) { Debug.LogWarning("The referenced script (" + lComp["type"] + ") on '" + lEntry.Key.name + "' is missing!"); continue; }
					Component lComponent = lEntry.Key.AddComponentInternal(lType, false);
					if (lComponent is Behaviour && lComp["enabled"] != null) ((Behaviour)lComponent).m_Enabled = (bool)lComp["enabled"];
					lComponents.Add(new KeyValuePair<Component, JObject>(lComponent, lComp["fields"] as JObject));
				}
			foreach (KeyValuePair<Component, JObject> lComp in lComponents)
			{
				if (lComp.Value != null) Fill(lComp.Key, lComp.Value, lObjects);
				CreateMissing(lComp.Key, 0);
			}
			foreach (KeyValuePair<Component, JObject> lComp in lComponents) ObjectCloner.AfterDeserialize(lComp.Key);
			return lRoot;
		}

		/// As the engine's serializer does, a serialized field of a serializable class, array or list that the file leaves
		/// out holds an empty one rather than null (7 levels deep).
		static void CreateMissing(object target, int depth)
		{
			if (depth > 7) return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo lField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type lType = lField.FieldType;
					if (lField.IsInitOnly || !(lField.IsPublic || lField.IsDefined(typeof(SerializeField), false)) || lField.IsDefined(typeof(NonSerializedAttribute), false)
						|| !ObjectCloner.IsSerializable(lType) || typeof(Object).IsAssignableFrom(lType) || lType.IsPrimitive || lType.IsEnum) continue;
					object lValue = lField.GetValue(target);
					if (lValue == null)
					{
						lValue = lType == typeof(string) ? "" : lType.IsArray ? Array.CreateInstance(lType.GetElementType(), 0) : ObjectCloner.New(lType);
						lField.SetValue(target, lValue);
					}
					// Array and list elements are not walked. A serializable class held in one
					// keeps null for the fields its entry leaves out, whereas Unity's deserializer
					// gives those fields empty instances too.
					if (!lType.IsValueType && !lType.IsArray && !(lValue is IList) && lType != typeof(string)) CreateMissing(lValue, depth + 1);
				}
		}

		/// Sets fields (any visibility, through the class chain) or settable properties by name.
		static void Fill(object target, JObject fields, Dictionary<string, GameObject> objects)
		{
			foreach (JProperty lProp in fields.Properties())
			{
				FieldInfo lField = null;
				PropertyInfo lProperty = null;
				// Any field is set by name, including private ones without SerializeField and
				// NonSerialized ones, and so is any settable property. Unity's serializer, unlike
				// this stub, reads only serialized fields.
				for (Type t = target.GetType(); t != null && lField == null && lProperty == null; t = t.BaseType)
				{
					const BindingFlags lFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					lField = t.GetField(lProp.Name, lFlags);
					if (lField == null) { lProperty = t.GetProperty(lProp.Name, lFlags); if (lProperty != null && !lProperty.CanWrite) lProperty = null; }
				}
				if (lField != null) lField.SetValue(target, Convert(lProp.Value, lField.FieldType, objects));
				else if (lProperty != null) lProperty.SetValue(target, Convert(lProp.Value, lProperty.PropertyType, objects), null);
			}
		}

		static object Convert(JToken token, Type type, Dictionary<string, GameObject> objects)
		{
			if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				JObject lRef = token as JObject;
				if (token.Type == JTokenType.String) return Resources.Load((string)token, type);
				if (lRef == null) return null;
				if (lRef["asset"] != null) return Resources.Load((string)lRef["asset"], type);
				GameObject lGo;
				if (lRef["object"] == null || objects == null || !objects.TryGetValue((string)lRef["object"], out lGo)) return null;
				Type lCompType = lRef["component"] != null ? ResolveType((string)lRef["component"]) : type;
				if (lCompType == typeof(GameObject) || lCompType == typeof(Object)) return lGo;
				Component lComp = lCompType == null ? null : lGo.GetComponent(lCompType);
				return type.IsInstanceOfType(lComp) ? lComp : null;
			}
			if (type.IsEnum)
				return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
			if (type == typeof(string)) return token.Type == JTokenType.String ? (string)token : token.ToString();
			if (type.IsArray && token is JArray)
			{
				JArray lItems = (JArray)token;
				Array lArray = Array.CreateInstance(type.GetElementType(), lItems.Count);
				for (int i = 0; i < lItems.Count; i++) lArray.SetValue(Convert(lItems[i], type.GetElementType(), objects), i);
				return lArray;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray)
			{
				IList lList = (IList)Activator.CreateInstance(type);
				foreach (JToken lItem in (JArray)token) lList.Add(Convert(lItem, type.GetGenericArguments()[0], objects));
				return lList;
			}
			if (token is JObject && !type.IsPrimitive)
			{
				object lValue = ObjectCloner.New(type);
				Fill(lValue, (JObject)token, objects);
				ObjectCloner.AfterDeserialize(lValue);
				return lValue;
			}
			return token.ToObject(type);
		}
	}
}
