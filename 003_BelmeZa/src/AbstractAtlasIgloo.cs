/*
 * Maps keys of type T to atlas resource entries in a Unity asset. Unity cannot serialize
 * dictionaries, so two serialized lists are paired by index and turned into a dictionary by
 * Rebuild, which runs after every deserialization and on demand from GetEntry.
 */
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
	[System.Serializable]
	public abstract class AbstractAtlasIgloo<T> : ScriptableObject, IAtlasIgloo, ISerializationCallbackReceiver
	{
		private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractAtlasIgloo<T>).ToString());

		[SerializeField]
		public List<T> m_Resolutions = new List<T>();
		[SerializeField]
		public List<RData> m_AtlasDatas = new List<RData>();

		// Dictionnary is not serializable in unity, so we rebuild it at each rebuild when unity needs to serialize
		public Dictionary<T, RData> m_AtlasByRes;

		/// <summary>
		/// Reads the map directly without rebuilding it, so Rebuild must already have run; a
		/// missing key throws KeyNotFoundException.
		/// </summary>
		public RData this [T aKey]
		{
			get
			{
				return m_AtlasByRes[aKey];
			}
		}

		public RData GetEntry(int aEnumIndex)
		{
			if (m_AtlasByRes.IsNull())
			{
				Rebuild();
			}

			RData lRes = null;
			// Boxes the int and unboxes it as T, which only works when T is int or an int-based
			// enum; a key with no entry leaves lRes null.
			m_AtlasByRes.TryGetValue((T)(object)aEnumIndex, out lRes);
			return lRes;
		}

		public void Rebuild()
		{
			// Pairs entries by index up to the shorter list, e.g. 3 resolutions and 2 datas give 2
			// entries.
			int lCount = Mathf.Min(m_Resolutions.Count, m_AtlasDatas.Count);

			m_AtlasByRes = new Dictionary<T, RData>(lCount);

			for (int i = 0; i < lCount; i++)
			{
				// A repeated resolution keeps its first entry instead of throwing.
				if (!m_AtlasByRes.ContainsKey(m_Resolutions[i]))
				{
					m_AtlasByRes.Add(m_Resolutions[i], m_AtlasDatas[i]);
				}
			}
		}

		public List<RData> AllAtlasRData
		{
			// Returns a new list, so callers can change it without touching the serialized one.
			get { return new List<RData>(m_AtlasDatas); }
		}

		string IAtlasIgloo.name
		{
			get { return base.name; }
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			Rebuild();
		}

		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
			// Nothing to do, because we can't serialize the dictionary
		}
	}
}
