/*
 * Gives atlas code one replaceable access point to the logger, application path, main resolution
 * name and asset loading. Self returns the instance passed to Init, or else creates a default that
 * wires Unity-backed implementations. External turns resource entries into assets and resolves
 * atlas data from an atlas through its entry for an enum index.
 */
using BelmeZa.CommonInterface.RData;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using UnityEngine;

namespace BelmeZa.AtlasMaker.Bridge
{
	public class RuntimeBridge : IRuntimeBridge
	{
		private static IRuntimeBridge s_Self = null;

		/// <summary>
		/// Replaces the shared instance; calling it before Self is first read keeps the default
		/// from being created.
		/// </summary>
		public static void Init(IRuntimeBridge aInstance)
		{
			s_Self = aInstance;
		}

		public static IRuntimeBridge Self
		{
			get { return s_Self ?? (s_Self = new RuntimeBridge()); }
		}

		public UnityEngine.ILogger Logger { get; set; }
		public IApplication Application { get; set; }
		public IResolution Resolution { get; set; }
		public IExternal External { get; set; }

		/// <summary>
		/// Protected, so only subclasses or the lazy getter in Self can build one.
		/// </summary>
		protected RuntimeBridge()
		{
			Logger = BelmeZa.Logging.Debug.logger;
			Application = new Application();
			Resolution = new Resolution();
			External = new External();
		}
	}

	public class Application : IApplication
	{
		public string dataPath { get { return UnityEngine.Application.dataPath; }}
	}

	public class Resolution : IResolution
	{
		public string MainResolutionReferenceName
		{
			// Yields an empty string when no main resolution reference is set.
			get { return ResolutionManager.MainResolutionReference.IsNotNull() ? ResolutionManager.MainResolutionReference.m_ResolutionNameInEnum : string.Empty; }
		}
	}

	public class External : IExternal
	{
		private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(External).ToString());

		public virtual T GetAsset<T>(IRData aRData) where T : Object
		{
			return GetAsset<T>(aRData, true);
		}

		public virtual T GetAsset<T>(IRData aRData, bool aDirectCast) where T : Object
		{
			if (aRData == null)
			{
				return null;
			}

			// The direct cast throws InvalidCastException on a type mismatch, while the as-cast
			// returns null.
			return aDirectCast ? (T)aRData.target : (aRData.target as T);
		}

		public virtual Coroutine LoadAsset(IRData aRData)
		{
			return aRData.Load();
		}

		public virtual AtlasData GetAtlasData(IAtlasIgloo aAtlas, int aEnumIndex)
		{
			RData lData = aAtlas.GetEntry(aEnumIndex);

			// A missing entry is logged and becomes null instead of an exception.
			if (lData.IsNull())
			{
				m_Logger.LogWarning(string.Format("Error retrieving the atlas data for atlas: {0}, enum index: {1}", aAtlas.name, aEnumIndex));
				return null;
			}

			return GetAsset<AtlasData>(lData, false);
		}

		public virtual AtlasData GetMainAtlasData(IAtlasIgloo aAtlas)
		{
			// Index 0 is treated as the main atlas entry.
			return GetAtlasData(aAtlas, 0);
		}
	}
}
