using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BelmeZa
{
	/// <summary>
	/// Entry point from RData to the registered loader; without one, targets come from Resources and
	/// levels from the scene manager.
	/// </summary>
	public static class Data
	{
		private static readonly List<IDataLoader> s_Loaders = new List<IDataLoader>();
		private static MonoBehaviour s_Runner;

		public static void RegisterDataLoader(IDataLoader aLoader)
		{
			s_Loaders.Add(aLoader);
		}

		public static void UnRegisterDataLoader(IDataLoader aLoader)
		{
			s_Loaders.Remove(aLoader);
		}

		internal static IDataLoader Loader
		{
			get { return s_Loaders.Count > 0 ? s_Loaders[s_Loaders.Count - 1] : null; }
		}

		/// <summary>
		/// The behaviour that runs data coroutines: the loader's, or a persistent one of its own.
		/// </summary>
		internal static MonoBehaviour Runner
		{
			get
			{
				if (Loader != null)
				{
					return Loader.GetInstance();
				}
				if (s_Runner == null)
				{
					GameObject lGo = new GameObject("DataRunner");
					Object.DontDestroyOnLoad(lGo);
					s_Runner = lGo.AddComponent<CoroutineOwner>();
				}
				return s_Runner;
			}
		}

		public static Coroutine LoadLevel(RData aData)
		{
			IDataLoader lLoader = Loader;
			return Runner.StartCoroutine(lLoader != null ? lLoader.LoadLevel(aData) : LoadScene(aData));
		}

		private static IEnumerator LoadScene(RData aData)
		{
			yield return SceneManager.LoadSceneAsync(aData.name);
		}
	}
}
