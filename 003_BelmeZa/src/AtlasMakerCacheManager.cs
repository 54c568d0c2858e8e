using System.Collections;
using BelmeZa.Logging;
using UnityEngine;


namespace BelmeZa
{
	/// <summary>
	/// Cache manager that hold atlases' and sprites' handles to prevent them from being destructed at unused moment.
	/// </summary>
	/// <seealso cref="BelmeZa.IAtlasMakerCacheManager" />
	[AllalorManager]
	public class AtlasMakerCacheManager : MonoSingleton<AtlasMakerCacheManager>, IAtlasMakerCacheManager
	{
		/// <summary>
		/// Returns <c>true</c> if caching is enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is caching enabled; otherwise, <c>false</c>.</value>
		public static bool IsCachingEnabled => IsInstantiated && Application.isPlaying;

		/// <see cref="AtlasMakerCache.CachePersistency" />
		public static ICachePersistencyController CachePersistency => AtlasMakerCache.CachePersistency;

		/// <summary>
		/// Registers this instance and installs a fresh persistency controller on every Init.
		/// </summary>
		protected override void Init()
		{
			AtlasMakerCache.SetCacheManager(this);
			AtlasMakerCache.SetCachePersistencyController(new CachePersistencyController());
		}

		/// <see cref="IAtlasMakerCacheManager.Coroutine" />
		public void Coroutine(IEnumerator aEnumerator)
		{
			// Cache load coroutines run on this MonoBehaviour, so they stop when it is disabled or
			// destroyed.
			StartCoroutine(aEnumerator);
		}

		/// <see cref="IAtlasMakerCacheManager.ClearCache" />
		public void ClearCache()
		{
			AtlasMakerCache.ClearCache();
		}
	}
}
