/*
 * Names an asset either by GUID or by Resources path, name and type name. When only a GUID is set,
 * path, name and type are filled on first read from RDataDictionary. Equality and hashing use the
 * GUID when there is one, and otherwise "path/name:type". The asset comes from target
 * (synchronously) or Load (a coroutine), both going through Data.Loader if one is set and
 * Resources otherwise. It is cached until Dispose, and the reference also writes itself in the
 * OptimizedSerialization format.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa
{
	/// <summary>
	/// Reference to an asset: by GUID (resolved through RDataDictionary) or by Resources folder, name
	/// and type. The target is loaded through the registered IDataLoader, else from Resources.
	/// </summary>
	[Serializable]
	public class RData : IRData, IEquatable<RData>, OptimizedSerialization.IOptzSerializable
	{
		[SerializeField] private string m_GUID;
		[SerializeField] private string m_Path;
		[SerializeField] private string m_Name;
		[SerializeField] private string m_TypeName;
		/// <summary>
		/// Not saved by the engine, so a deserialized reference starts unloaded.
		/// </summary>
		[NonSerialized] private UnityEngine.Object m_Target;

		/// <summary>
		/// Used by OptzDictionary.ReadClass, which may call non-public constructors.
		/// </summary>
		private RData()
		{
		}

		public RData(string aGUID)
		{
			m_GUID = aGUID;
		}

		public RData(string aPath, string aName, Type aType)
		{
			m_Path = aPath;
			m_Name = aName;
			m_TypeName = aType.FullName;
		}

		public static bool IsNullOrEmpty(IRData aData)
		{
			// The name getter resolves through the table first, so a GUID-only reference is not
			// empty. Only null, or an empty GUID together with an empty name, counts as empty.
			return ReferenceEquals(aData, null) || (string.IsNullOrEmpty(aData.GUID) && string.IsNullOrEmpty(aData.name));
		}

		/// <summary>
		/// Fills path, name and type from the GUID table the first time they are read.
		/// </summary>
		private void Resolve()
		{
			RDataValue lValue;
			// Runs only while the name is empty. A GUID missing from the table leaves the fields
			// as they are, and the lookup is repeated on every read.
			if (string.IsNullOrEmpty(m_Name) && !string.IsNullOrEmpty(m_GUID) && RDataDictionary.TryGetValue(m_GUID, out lValue))
			{
				m_Path = lValue.m_Path;
				m_Name = lValue.m_Name;
				m_TypeName = lValue.m_TypeName;
			}
		}

		public string GUID { get { return m_GUID ?? string.Empty; } }
		public string path { get { Resolve(); return m_Path ?? string.Empty; } }
		public string name { get { Resolve(); return m_Name ?? string.Empty; } }
		public string TypeName { get { Resolve(); return m_TypeName; } }
		/// <summary>
		/// An unknown type name falls back to UnityEngine.Object, so Resources.Load still gets a
		/// type.
		/// </summary>
		public Type type { get { return FindType(null) ?? typeof(UnityEngine.Object); } }

		public string ResourcesName
		{
			// Path "UI/Icons" with name "Star" gives "UI/Icons/Star". An empty path gives just
			// "Star".
			get { return string.IsNullOrEmpty(path) ? name : path + "/" + name; }
		}

		public string AssetBundleName
		{
			get { return ResourcesName; }
		}

		public RDataValueType RDataValueType
		{
			get { return IsNullOrEmpty(this) ? RDataValueType.Undefined : RDataValueType.Resources; }
		}

		/// <summary>
		/// Whether the type named by this RData is found in the given assemblies (all loaded ones for null).
		/// </summary>
		public bool TypeExists(Assembly[] aAssemblies)
		{
			return FindType(aAssemblies) != null;
		}

		private Type FindType(Assembly[] aAssemblies)
		{
			string lTypeName = TypeName;
			if (string.IsNullOrEmpty(lTypeName))
			{
				return null;
			}
			// Looks the full name up in each assembly in order and returns the first match. With
			// null, every loaded assembly is scanned on each call.
			return (aAssemblies ?? AppDomain.CurrentDomain.GetAssemblies()).Select(a => a.GetType(lTypeName)).FirstOrDefault(t => t != null);
		}

		public bool IsLoaded
		{
			get { return m_Target != null; }
		}

		public bool IsAvailable
		{
			get
			{
				string lError;
				// Without a loader, every reference counts as available.
				return Data.Loader == null || Data.Loader.IsAvailable(this, out lError);
			}
		}

		public UnityEngine.Object target
		{
			get
			{
				// The engine's null check also matches a destroyed object, so a destroyed target
				// is loaded again.
				if (m_Target == null)
				{
					m_Target = Data.Loader != null ? Data.Loader.GetResources(this) : Resources.Load(ResourcesName, type);
				}
				return m_Target;
			}
		}

		public Coroutine Load()
		{
			return Data.Runner.StartCoroutine(Load_Internal());
		}

		private IEnumerator Load_Internal()
		{
			if (IsLoaded)
			{
				yield break;
			}
			if (Data.Loader == null)
			{
				m_Target = Resources.Load(ResourcesName, type);
				yield break;
			}
			// The loader's routine yields the asset as a value. If it yields no
			// UnityEngine.Object, Value stays null and target later tries a synchronous load.
			Coroutine<UnityEngine.Object> lRoutine = Data.Runner.StartCoroutine<UnityEngine.Object>(Data.Loader.LoadResources(this));
			// Waits on the engine handle until the wrapped routine has finished.
			yield return lRoutine.coroutine;
			m_Target = lRoutine.Value;
		}

		public void Dispose()
		{
			m_Target = null;
		}

		private string Key
		{
			// With a GUID, only the GUID counts, whatever the path. Without one, e.g.
			// "UI/Icons/Star:UnityEngine.Sprite" is used. A GUID reference and a path reference to
			// the same asset are not equal.
			get { return string.IsNullOrEmpty(m_GUID) ? ResourcesName + ":" + TypeName : m_GUID; }
		}

		public bool Equals(RData aOther)
		{
			return !ReferenceEquals(aOther, null) && Key == aOther.Key;
		}

		public override bool Equals(object aOther)
		{
			return Equals(aOther as RData);
		}

		public override int GetHashCode()
		{
			return Key.GetHashCode();
		}

		public static bool operator ==(RData aLeft, RData aRight)
		{
			// Two nulls are equal, and null never equals a non-null reference.
			return ReferenceEquals(aLeft, null) ? ReferenceEquals(aRight, null) : aLeft.Equals(aRight);
		}

		public static bool operator !=(RData aLeft, RData aRight)
		{
			return !(aLeft == aRight);
		}

		/// <summary>
		/// Saved with its table entry, so it resolves again where the table lacks it (a bundle asset).
		/// </summary>
		public void Write(System.IO.BinaryWriter aWriter)
		{
			// Resolves first so that the table entry's path, name and type are stored along with
			// the GUID.
			Resolve();
			OptimizedSerialization.OptzSerializer<string>.Write(aWriter, m_GUID);
			OptimizedSerialization.OptzSerializer<string>.Write(aWriter, m_Path);
			OptimizedSerialization.OptzSerializer<string>.Write(aWriter, m_Name);
			OptimizedSerialization.OptzSerializer<string>.Write(aWriter, m_TypeName);
		}

		public void Read(System.IO.BinaryReader aReader)
		{
			// All four fields are overwritten in the order they were written. Any loaded target is
			// left as it was.
			OptimizedSerialization.OptzSerializer<string>.Read(aReader, out m_GUID);
			OptimizedSerialization.OptzSerializer<string>.Read(aReader, out m_Path);
			OptimizedSerialization.OptzSerializer<string>.Read(aReader, out m_Name);
			OptimizedSerialization.OptzSerializer<string>.Read(aReader, out m_TypeName);
		}

		public override string ToString()
		{
			return string.Format("RData({0} {1} {2})", GUID, ResourcesName, TypeName);
		}
	}

	/// <summary>
	/// Pairs an asset reference with an enum value in a form the engine can serialize.
	/// </summary>
	[Serializable]
	public class RDataAndEnum<E>
	{
		public RData m_RData;
		public E m_Enum;
	}
}
