using System;
using System.Collections.Generic;
using BelmeZa.AtlasMaker.Bridge;
using UnityEngine;


namespace BelmeZa
{
	/// <summary>
	/// A simple implementation of the persistency controller interface.
	/// </summary>
	/// <seealso cref="BelmeZa.ICachePersistencyController" />
	public class CachePersistencyController : ICachePersistencyController
	{
		/// <summary>
		/// A counter map helper that track how many times the same entry is set.
		/// </summary>
		private class PersistencyCounterMap<T>
		{
			private readonly Dictionary<T, int> m_EntryMap = new Dictionary<T, int>();

			/// <summary>
			/// Increment the counter of the entry.
			/// </summary>
			public void Set(T aEntry)
			{
				if (!m_EntryMap.ContainsKey(aEntry))
				{
					m_EntryMap.Add(aEntry, 1);
				}
				else
				{
					m_EntryMap[aEntry]++;
				}
			}

			/// <summary>
			/// Decrement the counter of the entry. If counter reach 0, remove the entry.
			/// </summary>
			public void Remove(T aEntry)
			{
				if (m_EntryMap.ContainsKey(aEntry))
				{
					// Counts never go below one in the map, because an entry is removed when its
					// count reaches zero.
					int count = --m_EntryMap[aEntry];

					if (count == 0)
					{
						m_EntryMap.Remove(aEntry);
					}
				}
			}

			/// <summary>
			/// Returns <c>true</c> if counter of the entry is greater than 0.
			/// </summary>
			public bool IsSet(T aEntry)
			{
				return m_EntryMap.ContainsKey(aEntry);
			}
		}

		/// <summary>
		/// Atlas-level and sprite-level persistency are tracked separately. Marking an atlas
		/// persistent does not make its sprites report persistent.
		/// </summary>
		private readonly PersistencyCounterMap<string> m_PersistentAtlases = new PersistencyCounterMap<string>();

		/// <summary>
		/// Keyed by atlas name, then sprite name. Inner maps stay in place even after their last
		/// sprite is removed.
		/// </summary>
		private readonly Dictionary<string, PersistencyCounterMap<string>> m_PersistentSprites = new Dictionary<string, PersistencyCounterMap<string>>();

		/// <see cref="ICachePersistencyController.SetPersistent(IAtlasIgloo)"/>
		public void SetPersistent(IAtlasIgloo aAtlas)
		{
			string atlasName = GetCurrentAtlasName(aAtlas);

			// An atlas with no resolvable data is ignored silently, which matches the null returns
			// of the IsPersistent overloads.
			if (!string.IsNullOrEmpty(atlasName))
			{
				SetPersistent(atlasName);
			}
		}

		/// <see cref="ICachePersistencyController.SetPersistent(string)"/>
		public void SetPersistent(string aAtlasName)
		{
			m_PersistentAtlases.Set(aAtlasName);
		}

		/// <see cref="ICachePersistencyController.SetPersistent(IAtlasIgloo, String)"/>
		public void SetPersistent(IAtlasIgloo aAtlas, string aSpriteName)
		{
			string atlasName = GetCurrentAtlasName(aAtlas);

			if (!string.IsNullOrEmpty(atlasName))
			{
				SetPersistent(atlasName, aSpriteName);
			}
		}

		/// <see cref="ICachePersistencyController.SetPersistent(string, String)"/>
		public void SetPersistent(string aAtlasName, string aSpriteName)
		{
			// persistent atlas data
			PersistencyCounterMap<string> persistentAtlasSprites;

			// A null atlas name throws here, because Dictionary keys cannot be null.
			if (!m_PersistentSprites.TryGetValue(aAtlasName, out persistentAtlasSprites))
			{
				persistentAtlasSprites = new PersistencyCounterMap<string>();
				m_PersistentSprites.Add(aAtlasName, persistentAtlasSprites);
			}

			persistentAtlasSprites.Set(aSpriteName);
		}

		/// <see cref="ICachePersistencyController.SetPersistent(IAtlasIgloo, IList{String})"/>
		public void SetPersistent(IAtlasIgloo aAtlas, IList<string> aSpriteNames)
		{
			string atlasName = GetCurrentAtlasName(aAtlas);

			if (!string.IsNullOrEmpty(atlasName))
			{
				SetPersistent(atlasName, aSpriteNames);
			}
		}

		/// <see cref="ICachePersistencyController.SetPersistent(string, IList{String})"/>
		public void SetPersistent(string aAtlasName, IList<string> aSpriteNames)
		{
			// check sprite names list
			if (aSpriteNames == null || aSpriteNames.Count == 0) return;

			// set sprites
			for (int i = 0; i < aSpriteNames.Count; ++i)
			{
				// A name that appears twice in the list raises its count twice.
				SetPersistent(aAtlasName, aSpriteNames[i]);
			}
		}

		/// <see cref="ICachePersistencyController.RemovePersistency(IAtlasIgloo)"/>
		public void RemovePersistency(IAtlasIgloo aAtlas)
		{
			string atlasName = GetCurrentAtlasName(aAtlas);

			if (!string.IsNullOrEmpty(atlasName))
			{
				RemovePersistency(atlasName);
			}
		}

		/// <see cref="ICachePersistencyController.RemovePersistency(string)"/>
		public void RemovePersistency(string aAtlasName)
		{
			// Removing an unknown atlas name does nothing.
			m_PersistentAtlases.Remove(aAtlasName);
		}

		/// <see cref="ICachePersistencyController.RemovePersistency(IAtlasIgloo, String)"/>
		public void RemovePersistency(IAtlasIgloo aAtlas, string aSpriteName)
		{
			string atlasName = GetCurrentAtlasName(aAtlas);

			if (!string.IsNullOrEmpty(atlasName))
			{
				RemovePersistency(atlasName, aSpriteName);
			}
		}

		/// <see cref="ICachePersistencyController.RemovePersistency(string, String)"/>
		public void RemovePersistency(string aAtlasName, string aSpriteName)
		{
			// persistent atlas data
			PersistencyCounterMap<string> persistentAtlasSprites;

			// Nothing to remove when the atlas never had persistent sprites.
			if (!m_PersistentSprites.TryGetValue(aAtlasName, out persistentAtlasSprites))
			{
				return;
			}

			persistentAtlasSprites.Remove(aSpriteName);
		}

		/// <see cref="ICachePersistencyController.RemovePersistency(IAtlasIgloo, IList{String})"/>
		public void RemovePersistency(IAtlasIgloo aAtlas, IList<string> aSpriteNames)
		{
			string atlasName = GetCurrentAtlasName(aAtlas);

			if (!string.IsNullOrEmpty(atlasName))
			{
				RemovePersistency(atlasName, aSpriteNames);
			}
		}

		/// <see cref="ICachePersistencyController.RemovePersistency(string, IList{String})"/>
		public void RemovePersistency(string aAtlasName, IList<string> aSpriteNames)
		{
			// check sprite names list
			if (aSpriteNames == null || aSpriteNames.Count == 0) return;

			// remove sprites
			for (int i = 0; i < aSpriteNames.Count; ++i)
			{
				RemovePersistency(aAtlasName, aSpriteNames[i]);
			}
		}

		/// <see cref="ICachePersistencyController.IsPersistent(IAtlasIgloo)"/>
		public bool IsPersistent(IAtlasIgloo aAtlas)
		{
			string name = GetCurrentAtlasName(aAtlas);
			return !string.IsNullOrEmpty(name) && IsPersistent(name);
		}

		/// <see cref="ICachePersistencyController.IsPersistent(string)"/>
		public bool IsPersistent(string aAtlasName)
		{
			return m_PersistentAtlases.IsSet(aAtlasName);
		}

		/// <see cref="ICachePersistencyController.IsPersistent(IAtlasIgloo, String)"/>
		public bool IsPersistent(IAtlasIgloo aAtlas, string aSpriteName)
		{
			string name = GetCurrentAtlasName(aAtlas);
			return !string.IsNullOrEmpty(name) && IsPersistent(name, aSpriteName);
		}

		/// <see cref="ICachePersistencyController.IsPersistent(string, String)"/>
		public bool IsPersistent(string aAtlasName, string aSpriteName)
		{
			// persistent atlas data
			PersistencyCounterMap<string> persistentAtlasSprites;

			// Atlas-level persistency is not consulted here, only the sprite map.
			if (!m_PersistentSprites.TryGetValue(aAtlasName, out persistentAtlasSprites))
			{
				return false;
			}

			return persistentAtlasSprites.IsSet(aSpriteName);
		}

		/// <summary>
		/// Gets the name of the currently used atlas data. This is usefull because IAtlasIgloo have no way to know the
		/// the name of the atlasData representing.
		/// </summary>
		/// <param name="aAtlas">The atlas.</param>
		/// <returns>
		/// The currently loaded (not pending) atlas data name of the atlas.
		/// </returns>
		private static string GetCurrentAtlasName(IAtlasIgloo aAtlas)
		{
			if (aAtlas == null) return null;
			// The name comes from the atlas data for the best resolution. Calls made while a
			// different resolution index applies can therefore target a different atlas name.
			AtlasData atlasData = RuntimeBridge.Self.External.GetAtlasData(aAtlas, ResolutionManager.BestResolutionIndex);
			return atlasData != null ? atlasData.name : null;
		}
	}
}
