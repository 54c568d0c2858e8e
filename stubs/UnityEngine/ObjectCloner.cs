// Engine stand-in: the copying behind Object.Instantiate. Serialized fields (public or [SerializeField], all
// fields of engine stand-in types) are copied through the class chain; references to objects inside the
// copied hierarchy point to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
			GameObject lSource = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (lSource == null)
			{
				Object lCopy = (Object)New(original.GetType());
				lCopy.m_IsAsset = false;
				CopyFields(original, lCopy, lMap, 0);
				lCopy.name = original.name + "(Clone)";
				AfterDeserialize(lCopy);
				if (lCopy is ScriptableObject) ((ScriptableObject)lCopy).Wake();
				return lCopy;
			}
			GameObject lRoot = CloneTree(lSource, lMap);
			lRoot.name = lSource.name + "(Clone)";
			CopyAllFields(lMap);
			Transform lTransform = lRoot.transform;
			if (parent != null) lTransform.SetParentInternal(parent, false, false);
			if (position.HasValue) { lTransform.position = position.Value; lTransform.rotation = rotation.Value; }
			else if (parent == null || worldSpace) { lTransform.position = lSource.transform.position; lTransform.rotation = lSource.transform.rotation; }
			EngineLoop.Sync(lRoot);
			return lMap[original];
		}

		// Copies several root objects together (a scene's roots), so references from one to another point at the copies.
		internal static GameObject[] CloneRoots(IList<GameObject> sources)
		{
			Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
			GameObject[] lRoots = new GameObject[sources.Count];
			for (int i = 0; i < sources.Count; i++) lRoots[i] = CloneTree(sources[i], lMap);
			CopyAllFields(lMap);
			for (int i = 0; i < sources.Count; i++)
			{
				lRoots[i].transform.position = sources[i].transform.position; lRoots[i].transform.rotation = sources[i].transform.rotation;
				EngineLoop.Sync(lRoots[i]);
			}
			return lRoots;
		}

		static void CopyAllFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> lPair in map)
			{
				if (lPair.Key is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)lPair.Key).OnBeforeSerialize();
				if (lPair.Key is Component) CopyFields(lPair.Key, lPair.Value, map, 0);
			}
			foreach (Object lCopy in map.Values) AfterDeserialize(lCopy);
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject lGo = new GameObject(source.name);
			lGo.m_ActiveSelf = source.m_ActiveSelf;
			lGo.layer = source.layer;
			lGo.tag = source.tag;
			lGo.hideFlags = source.hideFlags;
			map[source] = lGo;
			foreach (Component lComp in source.m_Components)
			{
				Component lCopy = lGo.AddComponentInternal(lComp.GetType(), false);
				map[lComp] = lCopy;
				if (lComp is Behaviour) ((Behaviour)lCopy).m_Enabled = ((Behaviour)lComp).m_Enabled;
			}
			Transform lFrom = source.transform, lTo = lGo.transform;
			lTo.m_LocalPosition = lFrom.m_LocalPosition; lTo.m_LocalRotation = lFrom.m_LocalRotation; lTo.m_LocalScale = lFrom.m_LocalScale;
			foreach (Transform lChild in lFrom.m_Children)
			{
				Transform lChildCopy = CloneTree(lChild.gameObject, map).transform;
				lChildCopy.m_Parent = lTo;
				lTo.m_Children.Add(lChildCopy);
			}
			return lGo;
		}

		internal static object New(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(type); }
		}
		internal static void AfterDeserialize(object obj) { if (obj is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)obj).OnAfterDeserialize(); }

		static bool IsCore(Type t)
		{
			return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject);
		}
		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			// Nested containers such as a list of lists pass this check here, though Unity's
			// serializer skips them.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if ((t.Namespace != null && t.Namespace.StartsWith("System")) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && !IsCore(t); t = t.BaseType)
			{
				bool lEngine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo lField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!lEngine && (lField.IsInitOnly || !(lField.IsPublic || lField.IsDefined(typeof(SerializeField), false)))) continue;
					bool lOptional = lEngine && Nullable.GetUnderlyingType(lField.FieldType) != null; // the stand-in's optional values (a call's argument)
					if (lField.IsDefined(typeof(NonSerializedAttribute), false) || !(lOptional || IsSerializable(lField.FieldType))) continue;
					lField.SetValue(target, CopyValue(lField.GetValue(source), map, depth));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null stays null here, while after Unity's copy a null array or list is empty and a
			// null field of a serializable class holds a new instance.
			if (value == null) return null;
			Object lObj = value as Object;
			if ((object)lObj != null) { Object lMapped; return map.TryGetValue(lObj, out lMapped) ? lMapped : lObj; }
			Type t = value.GetType();
			// Past depth 10 the value itself is shared with the original here, whereas Unity stops
			// serializing at that depth limit and copies nothing beyond it.
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
			if (value is Array)
			{
				Array lFrom = (Array)value;
				Array lTo = Array.CreateInstance(t.GetElementType(), lFrom.Length);
				for (int i = 0; i < lFrom.Length; i++) lTo.SetValue(CopyValue(lFrom.GetValue(i), map, depth + 1), i);
				return lTo;
			}
			if (value is IList)
			{
				IList lTo = (IList)Activator.CreateInstance(t);
				foreach (object lItem in (IList)value) lTo.Add(CopyValue(lItem, map, depth + 1));
				return lTo;
			}
			object lCopy = t.IsValueType ? value : New(t);
			CopyFields(value, lCopy, map, depth + 1);
			AfterDeserialize(lCopy);
			return lCopy;
		}
	}
}
