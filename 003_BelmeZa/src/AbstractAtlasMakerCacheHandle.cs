/*
 * Defines the reference-counted handle contract for cached atlas objects, a null-object variant
 * that loads nothing, and an abstract base that holds the cached object, the load state and the
 * count. Callers call IncreaseCount once per use and Release when done, and subclasses decide in
 * ShouldUnload when the count allows unloading. A subclass drives State through SetState and
 * raises LoadComplete when loading ends.
 */
using BelmeZa.Extension.Dotnet;
using System;
using System.Collections;

namespace BelmeZa
{
	internal interface IAtlasMakerCacheHandle<T> where T : class
	{
		// Invoked externally so that it manages this loaded atlas lifetime
		void IncreaseCount();

		// Invoked externally so that it let this class know how many reference holders are still using this image.
		void Release();

		T CachedObject { get; }

		bool IsLoaded { get; }

		AtlasMakerCacheState State { get; }

		// Callback
		event Action LoadComplete;

		IEnumerator Load();
	}

	/// <summary>
	/// Returned in place of a real handle when a load request is rejected; it stays in the Null
	/// state and never holds an object.
	/// </summary>
	internal class NullAtlasMakerCacheHandle<T> : IAtlasMakerCacheHandle<T> where T : class
	{
		public event Action LoadComplete;

		public void Release()
		{
		}

		public void IncreaseCount()
		{
		}

		public T CachedObject
		{
			get { return null; }
		}

		public bool IsLoaded
		{
			get { return false; }
		}

		public AtlasMakerCacheState State
		{
			get { return AtlasMakerCacheState.Null; }
		}

		public IEnumerator Load()
		{
			// Yields once and changes nothing, so callers can still run it as a coroutine.
			yield return null;
		}
	}

	internal class NullTextureCacheHandle : NullAtlasMakerCacheHandle<UnityEngine.Texture2D>, ITextureCacheHandle
	{
		public AtlasData AtlasData
		{
			get { return null; }
		}
	}


	internal abstract class AbstractAtlasMakerCacheHandle<T> : IAtlasMakerCacheHandle<T> where T : class
	{
		public event Action LoadComplete;

		/// <summary>
		/// Stored as a ushort, so it counts up to 65535 holders.
		/// </summary>
		internal ushort m_LoadCount = 0;

		public abstract IEnumerator Load();

		public T CachedObject
		{
			get;
			protected set;
		}

		public AtlasMakerCacheState State
		{
			get;
			private set;
		}

		protected static ICachePersistencyController CachePersistency
		{
			get { return AtlasMakerCache.CachePersistency; }
		}

		protected AbstractAtlasMakerCacheHandle()
		{
			State = AtlasMakerCacheState.Null;
		}

		public virtual void Release()
		{
			// Clamps at zero, so extra Release calls cannot make the count negative.
			if (m_LoadCount > 0)
			{
				m_LoadCount--;
			}
		}

		public virtual void IncreaseCount()
		{
			m_LoadCount++;
		}

		protected void SafeInvokeLoadComplete()
		{
			LoadComplete.SafeInvoke();
		}

		protected void SetState(AtlasMakerCacheState aState)
		{
			State = aState;
		}

		public bool IsLoaded
		{
			get { return State == AtlasMakerCacheState.Loaded; }
		}

		/// <summary>
		/// With the base rule, a handle may unload only once no holder is left.
		/// </summary>
		protected virtual bool ShouldUnload()
		{
			return m_LoadCount == 0;
		}
	}
}
