/*
 * Declares the audio manager contract and a base class that keeps track of sound banks. A sound
 * bank is an asset referenced by an RData and filed under a category name. Every public load
 * overload turns its input into a list of SoundBankInfo and starts one coroutine. That coroutine
 * validates each entry, starts its RData.Load, and marks it as loading. After all loads finish, it
 * instantiates each bank under the manager, records it by RData and by category, applies the
 * category volume, disposes the RData and calls the callback. Unloading undoes the bookkeeping and
 * destroys the instance, while per-bank pause, stop and play are left to subclasses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Logger = BelmeZa.Logging.TaggedLogger;
using BelmeZa.CommonInterface.RData;
using BelmeZa.Extension.Unity;

namespace BelmeZa
{
	/// <summary>
	/// Contract that callers use; the generic overloads take an RDataAndEnum whose enum value names
	/// the bank's category.
	/// </summary>
	public interface IAudioManager
	{
		#region Bank
		bool IsSoundBankLoaded(RData aSoundBank);
		bool IsSoundBankLoaded<E>(RDataAndEnum<E> aSoundBank);
		bool IsSoundBankInLoadingState(RData aSoundBank);
		
		Coroutine ChangeSoundBanks<E>(List<RDataAndEnum<E>> aBanksToLoad, Action<List<RDataAndEnum<E>>> aLoadCompleteCallback);
		
		Coroutine LoadSoundBanks<E>(List<RDataAndEnum<E>> aSoundBanks, Action<List<RDataAndEnum<E>>> aLoadCompleteCallback);
		Coroutine LoadSoundBank<E>(RDataAndEnum<E> aSoundBank, Action<RDataAndEnum<E>> aLoadCompleteCallback);
		
		void UnloadSoundBanks(List<RData> aSoundBanks);
		void UnloadSoundBank(RData aSoundBank);
		
		void UnloadSoundBanks<E>(List<RDataAndEnum<E>> aSoundBanks);
		void UnloadSoundBank<E>(RDataAndEnum<E> aSoundBank);
		
		void UnloadAllSoundBanks();
		#endregion

		#region Volume
		void SetMasterVolume(float aVolume);
		float GetMasterVolume();
		
		void SetCategoryVolume(string aCategory, float aVolume);
		float GetCategoryVolume(string aCategory);
		#endregion
		
		#region Play Music
		bool IsMusicPaused { get; }
		
		IAudioObject PlayMusic(string aSoundName, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		IAudioObject PlayMusic(string aSoundName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		IAudioObject PlayMusic(string aSoundName, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		
		bool PauseMusic(float aFadeOut = 0f);
		bool UnPauseMusic(float aFadeIn = 0f);
		
		bool StopMusic(float aFadeOut = 0f);
		#endregion

		#region Play Sound
		IAudioObject PlaySound(string aSoundName, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		IAudioObject PlaySound(string aSoundName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		IAudioObject PlaySound(string aSoundName, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		
		void PauseSound(string aSoundName, float aFadeOut = 0f);
		void UnPauseSound(string aSoundName, float aFadeIn = 0f);
		
		bool StopSound(string aSoundName);
		bool StopSound(string aSoundName, float aFadeOut);
		#endregion

		#region Category
		void PauseCategory(string aCategory, float aFadeOut = 0f);
		void UnPauseCategory(string aCategory, float aFadeIn = 0f);
		void StopCategory(string aCategory);
		void StopCategory(string aCategory, float aFadeOut);
		#endregion

		#region Bank
		void PauseSoundBank(RData aSoundBank, float aFadeOut = 0f);
		void UnPauseSoundBank(RData aSoundBank, float aFadeIn = 0f);
		void StopSoundBank(RData aSoundBank);
		void StopSoundBank(RData aSoundBank, float aFadeOut);
		#endregion

		#region Global
		void PauseAll(float aFadeOut = 0f);
		void UnPauseAll(float aFadeIn = 0f);
		void StopAll();
		void StopAll(float aFadeOut);
		#endregion

		#region Fancy functions
		//allows us to schedule sounds to play on a given dsp time
		IAudioObject PlaySoundScheduled(string aSoundName, double aDspTime, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aStartTime = 0f);
		#endregion
	}

	/// <summary>
	/// Abstract singleton base. On top of the interface it adds overloads that take a plain RData
	/// or a SoundBankInfo, which do not need an enum category.
	/// </summary>
	public abstract class AudioManager : MonoSingleton<AudioManager>, IAudioManager
	{
		#region Bank
		public abstract bool IsSoundBankLoaded(RData aSoundBank);
		/// <summary>
		/// Only available on the class, not on the interface; checks the RData held by the info.
		/// </summary>
		public abstract bool IsSoundBankLoaded(SoundBankInfo aSoundBankInfo);
		public abstract bool IsSoundBankLoaded<E>(RDataAndEnum<E> aSoundBank);
		public abstract bool IsSoundBankInLoadingState(RData aSoundBank);
		
		/// <summary>
		/// Non-generic form, where each bank's category is looked up in the registry instead of
		/// being given.
		/// </summary>
		public abstract Coroutine ChangeSoundBanks(List<RData> aBanksToLoad, Action<List<RData>> aLoadCompleteCallback);
		public abstract Coroutine ChangeSoundBanks<E>(List<RDataAndEnum<E>> aBanksToLoad, Action<List<RDataAndEnum<E>>> aLoadCompleteCallback);
		
		public abstract Coroutine LoadSoundBanks(List<RData> aBanks, Action<List<RData>> aLoadCompleteCallback = null);
		public abstract Coroutine LoadSoundBank(RData aBank, Action<RData> aLoadCompleteCallback);

		public abstract Coroutine LoadSoundBanks(List<SoundBankInfo> aSoundBankInfos, Action<List<SoundBankInfo>> aLoadCompleteCallback);
		public abstract Coroutine LoadSoundBank(SoundBankInfo aSoundBankInfo, Action<SoundBankInfo> aLoadCompleteCallback = null);
		
		public abstract Coroutine LoadSoundBanks<E>(List<RDataAndEnum<E>> aSoundBanks, Action<List<RDataAndEnum<E>>> aLoadCompleteCallback);
		public abstract Coroutine LoadSoundBank<E>(RDataAndEnum<E> aSoundBank, Action<RDataAndEnum<E>> aLoadCompleteCallback);
		
		public abstract void UnloadSoundBanks(List<RData> aSoundBanks);
		public abstract void UnloadSoundBank(RData aSoundBank);
		
		public abstract void UnloadSoundBanks<E>(List<RDataAndEnum<E>> aSoundBanks);
		public abstract void UnloadSoundBank<E>(RDataAndEnum<E> aSoundBank);
		
		public abstract void UnloadAllSoundBanks();
		#endregion

		#region Volume
		public abstract void SetMasterVolume(float aVolume);
		public abstract float GetMasterVolume();
		
		public abstract void SetCategoryVolume(string aCategory, float aVolume);
		public abstract float GetCategoryVolume(string aCategory);
		#endregion
		
		#region Play Music
		public abstract bool IsMusicPaused { get; }
		
		public abstract IAudioObject PlayMusic(string aSoundName, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		public abstract IAudioObject PlayMusic(string aSoundName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		public abstract IAudioObject PlayMusic(string aSoundName, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		
		public abstract bool PauseMusic(float aFadeOut = 0f);
		public abstract bool UnPauseMusic(float aFadeIn = 0f);
		
		public abstract bool StopMusic(float aFadeOut = 0f);
		#endregion

		#region Play Sound
		public abstract IAudioObject PlaySound(string aSoundName, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		public abstract IAudioObject PlaySound(string aSoundName, Transform aParent, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		public abstract IAudioObject PlaySound(string aSoundName, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aDelay = 0f, float aStartTime = 0f);
		
		public abstract void PauseSound(string aSoundName, float aFadeOut = 0f);
		public abstract void UnPauseSound(string aSoundName, float aFadeIn = 0f);
		
		public abstract bool StopSound(string aSoundName);
		public abstract bool StopSound(string aSoundName, float aFadeOut);
		#endregion

		#region Category
		public abstract void PauseCategory(string aCategory, float aFadeOut = 0f);
		public abstract void UnPauseCategory(string aCategory, float aFadeIn = 0f);
		public abstract void StopCategory(string aCategory);
		public abstract void StopCategory(string aCategory, float aFadeOut);
		#endregion

		#region Bank
		public abstract void PauseSoundBank(RData aSoundBank, float aFadeOut = 0f);
		public abstract void UnPauseSoundBank(RData aSoundBank, float aFadeIn = 0f);
		public abstract void StopSoundBank(RData aSoundBank);
		public abstract void StopSoundBank(RData aSoundBank, float aFadeOut);
		#endregion

		#region Global
		public abstract void PauseAll(float aFadeOut = 0f);
		public abstract void UnPauseAll(float aFadeIn = 0f);
		public abstract void StopAll();
		public abstract void StopAll(float aFadeOut);
		#endregion

		#region Fancy functions
		//allows us to schedule sounds to play on a given dsp time
		public abstract IAudioObject PlaySoundScheduled(string aSoundName, double aDspTime, Vector3 aWorldPosition, Transform aParent = null, float aVolume = 1f, float aStartTime = 0f);
		#endregion
	}

	/// <summary>
	/// Pairs a bank RData with its category name. It is serializable so the registry list can be
	/// filled in the editor.
	/// </summary>
	[Serializable]
	public class SoundBankInfo
	{
		public RData m_RData = null;
		public string m_Category = null;
		
		public SoundBankInfo(){}

		public SoundBankInfo(RData aData, string aCategory)
		{
			m_RData = aData;
			m_Category = aCategory;
		}

		/// <summary>
		/// Copies references only, so the new info shares the same RData object as the source.
		/// </summary>
		public SoundBankInfo(SoundBankInfo aInfo)
		{
			m_RData = aInfo.m_RData;
			m_Category = aInfo.m_Category;
		}
	}
	
	/// <summary>
	/// T is the component that subclasses read from an instantiated bank and set the volume on.
	/// </summary>
	public abstract class AbstractAudioManager<T> : AudioManager where T : Component
	{
		private static Logger m_Logger = Logger.Get(typeof(AbstractAudioManager<T>).ToString());

		/// <summary>
		/// Default category, the only one present in m_Categories unless more are added.
		/// </summary>
		private const string CAT_NONE = "NONE";
		/// <summary>
		/// Sentinel returned by GetSoundBankCategory when an RData has no registry entry; it is
		/// never a usable category.
		/// </summary>
		private const string CAT_NOT_FOUND = "NOT_FOUND";
		
		/// <summary>
		/// Category names read once by Init. A category added afterwards gets no bank list or
		/// volume entry, so AddSoundBank rejects banks placed in it.
		/// </summary>
		public List<string> m_Categories = new List<string>() { CAT_NONE };

		public List<string> m_EnumBank = new List<string>();
		
		/// <summary>
		/// Registry mapping each RData to its category, searched by GetSoundBankCategory. A
		/// validated bank with no entry is appended here.
		/// </summary>
		[SerializeField]
		public List<SoundBankInfo> m_SoundBankInfos = new List<SoundBankInfo>();

		/// <summary>
		/// Holds the instantiated component for each loaded RData; whether a key is present is the
		/// meaning of "loaded".
		/// </summary>
		protected Dictionary<RData, T> m_LoadedSoundBanks = new Dictionary<RData, T>();
		/// <summary>
		/// RData whose Load has started but has not yet been instantiated. Load requests for these
		/// are skipped so that a bank is never instantiated twice.
		/// </summary>
		protected List<RData> m_InLoadingSoundBanks = new List<RData>();

		/// <summary>
		/// Lists the loaded components of each category. It only has keys for names that were in
		/// m_Categories when Init ran.
		/// </summary>
		protected Dictionary<string, List<T>> m_SoundBanksByCategory = new Dictionary<string, List<T>>();
		
		/// <summary>
		/// Volume for each category, starting at 1. It is applied to a bank when the bank is added
		/// and whenever the category volume changes.
		/// </summary>
		protected Dictionary<string, float> m_CategoriesVolume = new Dictionary<string, float>();

		#region Abstract functions
		/// <summary>
		/// Returns the T found on a freshly instantiated bank object; the result is stored and used
		/// as the bank's handle.
		/// </summary>
		protected abstract T GetSoundBankComponent(GameObject aGameObject);
		protected abstract void SetSoundBankVolume(T aSoundBank, float volume);
		#endregion

		#region MonoBehavior methods
		protected override void Init()
		{
			InitCategories();
		}
		
		/// <summary>
		/// Coroutines are stopped before the collections are set to null, because a load coroutine
		/// resuming afterwards would dereference them.
		/// </summary>
		protected void OnDestroy()
		{
			StopAllCoroutines();

			m_Categories = null;
			m_EnumBank = null;
			m_SoundBankInfos = null;
			m_LoadedSoundBanks = null;
			m_SoundBanksByCategory = null;
			m_CategoriesVolume = null;

			base.OnDestroy();
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Skips names that are already present, so duplicate names in m_Categories or a second
		/// call do not throw on Dictionary.Add.
		/// </summary>
		private void InitCategories()
		{
			foreach(string lCategory in m_Categories)
			{
				if(!m_SoundBanksByCategory.ContainsKey(lCategory))
				m_SoundBanksByCategory.Add(lCategory, new List<T>());
				
				if(!m_CategoriesVolume.ContainsKey(lCategory))
				m_CategoriesVolume.Add(lCategory, 1f);
			}
		}

		/// <summary>
		/// Checks a request and also has a side effect: an RData missing from the registry is
		/// registered under the requested category. For example, (bankA, "SFX") with no entry for
		/// bankA is accepted and recorded, and a later (bankA, "Music") is then rejected as the
		/// wrong category. Whether the category exists in m_Categories is checked only after
		/// loading, in AddSoundBank.
		/// </summary>
		private bool IsSoundBankInfoValid(SoundBankInfo bank)
		{
			if(RData.IsNullOrEmpty(bank.m_RData))
			{
				m_Logger.LogError(string.Format("You're trying to load a sound bank with an invalid RData: {0}.", bank.m_RData));
				return false;
			}

			if(bank.m_Category == CAT_NOT_FOUND)
			{
				m_Logger.LogError(string.Format("You're trying to add a sound bank in an invalid category: {0}.", bank.m_Category));
				return false;
			}

			string lCategory = GetSoundBankCategory(bank.m_RData);
			if(lCategory != CAT_NOT_FOUND && bank.m_Category != lCategory)
			{
				m_Logger.LogError(string.Format("You're trying to add a sound bank '{0}' in the wrong category '{1}' it should be '{2}'.", bank.m_RData, bank.m_Category, lCategory));
				return false;
			}

			if(lCategory == CAT_NOT_FOUND)
				m_SoundBankInfos.Add(bank);
			
			return true;
		}
		
		#region Load sound bank
		/// <summary>
		/// Lets the single non-generic coroutine invoke callbacks typed on E. Clear releases the
		/// bank list and the delegate once they have been called.
		/// </summary>
		public abstract class AbstractLoadCompleteCallbackWrapper
		{
			public abstract void CallItBack();
			public abstract void Clear();
		}
		
		/// <summary>
		/// Gives back the caller's own list, including entries that were skipped or failed, not
		/// only the banks that loaded.
		/// </summary>
		public class LoadListCompleteCallbackWrapper<E> : AbstractLoadCompleteCallbackWrapper
		{
			public List<RDataAndEnum<E>> m_SoundBanks = null;
			public Action<List<RDataAndEnum<E>>> OnLoadCompleteCallback = null;

			public override void CallItBack()
			{
				OnLoadCompleteCallback(m_SoundBanks);
			}

			public override void Clear()
			{
				m_SoundBanks = null;
				OnLoadCompleteCallback = null;
			}
		}
		
		public class LoadBankCompleteCallbackWrapper<E> : AbstractLoadCompleteCallbackWrapper
		{
			public RDataAndEnum<E> m_SoundBank = null;
			public Action<RDataAndEnum<E>> OnLoadCompleteCallback = null;

			public override void CallItBack()
			{
				OnLoadCompleteCallback(m_SoundBank);
			}

			public override void Clear()
			{
				m_SoundBank = null;
				OnLoadCompleteCallback = null;
			}
		}

		/// <summary>
		/// Loading pass used by the enum-keyed overloads. Entries that are invalid, already loaded
		/// or already loading are skipped with a log, and the remaining loads run together.
		/// </summary>
		private IEnumerator LoadSoundBanks_Internal(List<SoundBankInfo> aSoundBankInfos, AbstractLoadCompleteCallbackWrapper aLoadCompleteCallback)
		{
			List<Coroutine> lCoroutines = new List<Coroutine>();
			List<SoundBankInfo> lSoundBankToLoad = new List<SoundBankInfo>();
			
			foreach(SoundBankInfo bank in aSoundBankInfos)
			{
				if(!IsSoundBankInfoValid(bank))
					continue;
				
				if(IsSoundBankLoaded(bank.m_RData))
				{
					m_Logger.LogWarning(string.Format("You're trying to load a sound bank that is already loaded: '{0}'.", bank.m_RData));
					continue;
				}
				
				if(IsSoundBankInLoadingState(bank.m_RData))
				{
					m_Logger.LogWarning(string.Format("You're trying to load a sound bank that is already waiting to be loaded: '{0}'.", bank.m_RData));
					continue;
				}
				
				// The bank is marked as loading before the coroutine yields. A second request made
				// during the wait therefore hits the in-loading check and is skipped.
				lCoroutines.Add(bank.m_RData.Load());
				m_InLoadingSoundBanks.Add(bank.m_RData);
				
				lSoundBankToLoad.Add(bank);
			}
			
			// Resumes only once the combined routine over every started load has finished.
			yield return MultiRoutine.StartCoroutines(this, lCoroutines.ToArray());

			// Only banks started by this pass are handled here. Each is taken out of the loading
			// set even if AddSoundBank rejects it, and its RData is disposed after the instance
			// has been created from its target.
			foreach(SoundBankInfo bankInfo in lSoundBankToLoad)
			{
				m_InLoadingSoundBanks.Remove(bankInfo.m_RData);
				AddSoundBank(bankInfo);
				bankInfo.m_RData.Dispose();	
			}

			// The wrapper is null when the caller passed no callback, so nothing is called in that
			// case.
			if(aLoadCompleteCallback != null)
			{
				aLoadCompleteCallback.CallItBack();
				aLoadCompleteCallback.Clear();
			}
		}
		
		/// <summary>
		/// Same pass, for the Action-based overloads. The callback receives the complete input
		/// list, including skipped entries, so the single-bank wrappers can index element 0.
		/// </summary>
		private IEnumerator LoadSoundBanks_Internal(List<SoundBankInfo> aSoundBankInfos, Action<List<SoundBankInfo>> aLoadCompleteCallback)
		{
			List<Coroutine> lCoroutines = new List<Coroutine>();
			List<SoundBankInfo> lSoundBankToLoad = new List<SoundBankInfo>();
			
			foreach(SoundBankInfo bank in aSoundBankInfos)
			{
				if(!IsSoundBankInfoValid(bank))
					continue;
				
				if(IsSoundBankLoaded(bank.m_RData))
				{
					m_Logger.LogWarning(string.Format("You're trying to load a sound bank that is already loaded: '{0}'.", bank.m_RData));
					continue;
				}
				
				if(IsSoundBankInLoadingState(bank.m_RData))
				{
					m_Logger.LogWarning(string.Format("You're trying to load a sound bank that is already waiting to be loaded: '{0}'.", bank.m_RData));
					continue;
				}
				
				lCoroutines.Add(bank.m_RData.Load());
				m_InLoadingSoundBanks.Add(bank.m_RData);
				
				lSoundBankToLoad.Add(bank);
			}
			
			yield return MultiRoutine.StartCoroutines(this, lCoroutines.ToArray());

			foreach(SoundBankInfo bankInfo in lSoundBankToLoad)
			{
				m_InLoadingSoundBanks.Remove(bankInfo.m_RData);
				AddSoundBank(bankInfo);
				bankInfo.m_RData.Dispose();
			}

			if(aLoadCompleteCallback != null)
			{
				aLoadCompleteCallback(aSoundBankInfos);
			}
		}

		/// <summary>
		/// Rejects a category missing from m_SoundBanksByCategory or a null target. Otherwise it
		/// instantiates the bank under the manager, records the component, and gives it the current
		/// category volume. The earlier already-loaded check keeps Dictionary.Add from throwing on
		/// a duplicate key.
		/// </summary>
		private void AddSoundBank(SoundBankInfo aBank)
		{
			if(!m_SoundBanksByCategory.ContainsKey(aBank.m_Category))
			{
				m_Logger.LogError(string.Format("You're trying to load a sound bank with an unsupported category: '{0}'.", aBank.m_Category));
				return;
			}

			if(aBank.m_RData.target == null)
			{
				m_Logger.LogError(string.Format("NullReference :: Error loading sound bank {0}. Target was null.", aBank.m_RData.ToString()));
				return;
			}
			
			GameObject lBank = (GameObject)Instantiate(aBank.m_RData.target);

			lBank.transform.ChangeParent(transform, true);
			
			T lComp = GetSoundBankComponent(lBank);
			m_LoadedSoundBanks.Add(aBank.m_RData, lComp);
			m_SoundBanksByCategory[aBank.m_Category].Add(lComp);
			
			SetSoundBankVolume(lComp, GetCategoryVolume(aBank.m_Category));
		}

		/// <summary>
		/// Logs and returns when the bank is not loaded. Otherwise it removes the bank from both
		/// maps, destroys its object, and then calls the OnSoundBankDestroy hook.
		/// </summary>
		private void RemoveSoundBank(RData aSoundBank)
		{
			T lComp = GetSoundBank(aSoundBank);
			if(lComp == null)
			{
				m_Logger.Log(string.Format("You're trying to unload a sound bank that is not loaded: '{0}'.", aSoundBank));
				return;
			}

			m_LoadedSoundBanks.Remove(aSoundBank);
			// The category is found again through the registry rather than stored with the
			// component.
			m_SoundBanksByCategory[GetSoundBankCategory(aSoundBank)].Remove(lComp);
			Destroy(lComp.gameObject);

			OnSoundBankDestroy(aSoundBank);
		}

		/// <summary>
		/// Linear search of the registry; the first matching entry wins, and CAT_NOT_FOUND is
		/// returned when there is none.
		/// </summary>
		private string GetSoundBankCategory(RData aSoundBank)
		{
			foreach(SoundBankInfo lInfo in m_SoundBankInfos)
			{
				if(lInfo.m_RData == aSoundBank)
					return lInfo.m_Category;
			}

			return CAT_NOT_FOUND;
		}

		/// <summary>
		/// Returns null for a bank that is not loaded, which RemoveSoundBank relies on.
		/// </summary>
		protected T GetSoundBank(RData aSoundBank)
		{
			if(IsSoundBankLoaded(aSoundBank))
				return m_LoadedSoundBanks[aSoundBank];

			return null;
		}

		/// <summary>
		/// Returns the live category list, not a copy, so adding or removing through it changes the
		/// manager's state. Returns null for an unknown category.
		/// </summary>
		protected List<T> GetSoundBanks(string aCategory)
		{
			if(!m_SoundBanksByCategory.ContainsKey(aCategory))
				return null;
			
			return m_SoundBanksByCategory[aCategory];
		}

		/// <summary>
		/// Reverse lookup by linear scan over the loaded banks; returns null when the component is
		/// not recorded.
		/// </summary>
		protected RData GetSoundBankRData(T aSoundBank)
		{
			foreach(KeyValuePair<RData, T> lPair in m_LoadedSoundBanks)
			{
				if(lPair.Value == aSoundBank)
					return lPair.Key;
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Hook called after a bank's instance has been destroyed and its bookkeeping removed.
		/// </summary>
		protected virtual void OnSoundBankDestroy(RData aSoundBank) {}

		#endregion
		
		#region Bank
		public sealed override bool IsSoundBankLoaded(SoundBankInfo aSoundBankInfo)
		{
			return IsSoundBankLoaded(aSoundBankInfo.m_RData);
		}

		public sealed override bool IsSoundBankLoaded(RData aSoundBank)
		{
			return m_LoadedSoundBanks.ContainsKey(aSoundBank);
		}
		
		public sealed override bool IsSoundBankInLoadingState(RData aSoundBank)
		{
			return m_InLoadingSoundBanks.Contains(aSoundBank);
		}
		
		public sealed override bool IsSoundBankLoaded<E>(RDataAndEnum<E> aSoundBank)
		{
			return IsSoundBankLoaded(aSoundBank.m_RData);
		}
		
		/// <summary>
		/// Unloads everything synchronously before the load starts. A bank that appears in both the
		/// old and new sets is destroyed and then loaded again.
		/// </summary>
		public sealed override Coroutine ChangeSoundBanks(List<RData> aBanksToLoad, Action<List<RData>> aLoadCompleteCallback)
		{
			UnloadAllSoundBanks();
			return LoadSoundBanks(aBanksToLoad, aLoadCompleteCallback);
		}
		
		public sealed override Coroutine ChangeSoundBanks<E>(List<RDataAndEnum<E>> aBanksToLoad, Action<List<RDataAndEnum<E>>> aLoadCompleteCallback)
		{
			UnloadAllSoundBanks();
			return LoadSoundBanks(aBanksToLoad, aLoadCompleteCallback);
		}
		
		/// <summary>
		/// Categories come from the registry. An RData with no registry entry gets CAT_NOT_FOUND
		/// and is rejected by validation. The callback receives every requested RData in its
		/// original order, whether it loaded or not.
		/// </summary>
		public sealed override Coroutine LoadSoundBanks(List<RData> aSoundBanks, Action<List<RData>> aLoadCompleteCallback)
		{
			Action<List<SoundBankInfo>> lInternalCallback = (aSoundBankInfos) => 
			{
				List<RData> lResults = new List<RData>(aSoundBankInfos.Count);
				foreach(SoundBankInfo lInfo in aSoundBankInfos)
				{
					lResults.Add(lInfo.m_RData);
				} 
				
				if(aLoadCompleteCallback != null)
				{
					aLoadCompleteCallback(lResults);
				}
			};
			
			List<SoundBankInfo> lSoundBankInfos = new List<SoundBankInfo>(aSoundBanks.Count);
			foreach(RData lData in aSoundBanks)
			{
				lSoundBankInfos.Add(new SoundBankInfo(lData, GetSoundBankCategory(lData)));
			}
			
			return StartCoroutine(LoadSoundBanks_Internal(lSoundBankInfos, lInternalCallback));
		}
		
		/// <summary>
		/// The callback receives the requested RData even when the load was skipped or failed.
		/// </summary>
		public sealed override Coroutine LoadSoundBank(RData aSoundBank, Action<RData> aLoadCompleteCallback)
		{
			Action<List<SoundBankInfo>> lInternalCallback = (aSoundBankInfos) => 
			{
				if(aLoadCompleteCallback != null)
				{
					aLoadCompleteCallback(aSoundBankInfos[0].m_RData);
				}
			};
			
			List<SoundBankInfo> lSoundBankInfos = new List<SoundBankInfo>() {new SoundBankInfo(aSoundBank, GetSoundBankCategory(aSoundBank))};
			return StartCoroutine(LoadSoundBanks_Internal(lSoundBankInfos, lInternalCallback));
		}
		
		public sealed override Coroutine LoadSoundBanks(List<SoundBankInfo> aSoundBankInfos, Action<List<SoundBankInfo>> aLoadCompleteCallback)
		{
			return StartCoroutine(LoadSoundBanks_Internal(aSoundBankInfos, aLoadCompleteCallback));
		}
		
		public sealed override Coroutine LoadSoundBank(SoundBankInfo aSoundBankInfo, Action<SoundBankInfo> aLoadCompleteCallback)
		{
			Action<List<SoundBankInfo>> lInternalCallback = (aSoundBankInfos) => 
			{
				if(aLoadCompleteCallback != null)
				{
					aLoadCompleteCallback(aSoundBankInfos[0]);
				}
			};

			List<SoundBankInfo> lSoundBankInfos = new List<SoundBankInfo>() {aSoundBankInfo};
			return StartCoroutine(LoadSoundBanks_Internal(lSoundBankInfos, lInternalCallback));
		}
		
		/// <summary>
		/// The category is the enum value's ToString. For example, a value named Music gives
		/// "Music", which must be listed in m_Categories. No wrapper is built when the callback is
		/// null.
		/// </summary>
		public sealed override Coroutine LoadSoundBanks<E>(List<RDataAndEnum<E>> aSoundBanks, Action<List<RDataAndEnum<E>>> aLoadCompleteCallback)
		{
			LoadListCompleteCallbackWrapper<E> lCallbackWrapper = null;

			if(aLoadCompleteCallback != null)
			{
				lCallbackWrapper = new LoadListCompleteCallbackWrapper<E>() {m_SoundBanks = aSoundBanks, OnLoadCompleteCallback = aLoadCompleteCallback};
			}
			
			List<SoundBankInfo> lSoundBankInfos = new List<SoundBankInfo>(aSoundBanks.Count);
			foreach(RDataAndEnum<E> lData in aSoundBanks)
			{
				lSoundBankInfos.Add(new SoundBankInfo(lData.m_RData, lData.m_Enum.ToString()));
			}
			
			return StartCoroutine(LoadSoundBanks_Internal(lSoundBankInfos, lCallbackWrapper));
		}
		
		/// <summary>
		/// Single-bank form of the enum-keyed load. The wrapper hands back the caller's
		/// RDataAndEnum once the pass ends.
		/// </summary>
		public sealed override Coroutine LoadSoundBank<E>(RDataAndEnum<E> aSoundBank, Action<RDataAndEnum<E>> aLoadCompleteCallback)
		{
			LoadBankCompleteCallbackWrapper<E> lCallbackWrapper = null;

			if(aLoadCompleteCallback != null)
			{
				lCallbackWrapper = new LoadBankCompleteCallbackWrapper<E>() {m_SoundBank = aSoundBank, OnLoadCompleteCallback = aLoadCompleteCallback};
			}
			
			List<SoundBankInfo> lSoundBankInfos = new List<SoundBankInfo>() {new SoundBankInfo(aSoundBank.m_RData, aSoundBank.m_Enum.ToString())};
			
			return StartCoroutine(LoadSoundBanks_Internal(lSoundBankInfos, lCallbackWrapper));
		}
		
		/// <summary>
		/// Each bank is removed independently; banks that are not loaded are only logged.
		/// </summary>
		public sealed override void UnloadSoundBanks(List<RData> aSoundBanks)
		{
			foreach(RData lBank in aSoundBanks)
			{
				UnloadSoundBank(lBank);
			}
		}
		
		public sealed override void UnloadSoundBank(RData aSoundBank)
		{
			RemoveSoundBank(aSoundBank);
		}
		
		public sealed override void UnloadSoundBanks<E>(List<RDataAndEnum<E>> aSoundBanks)
		{
			foreach(RDataAndEnum<E> lBank in aSoundBanks)
			{
				RemoveSoundBank(lBank.m_RData);
			}
		}
		
		public sealed override void UnloadSoundBank<E>(RDataAndEnum<E> aSoundBank)
		{
			RemoveSoundBank(aSoundBank.m_RData);
		}
		
		/// <summary>
		/// The keys are copied first, because RemoveSoundBank changes the dictionary and
		/// enumerating it directly while it is modified would throw.
		/// </summary>
		public sealed override void UnloadAllSoundBanks()
		{
			UnloadSoundBanks(new List<RData>(m_LoadedSoundBanks.Keys));
		}
		#endregion

		#region Volume
		/// <summary>
		/// An unknown category is logged and its volume is not stored. Otherwise the volume is
		/// stored for banks loaded later and pushed to every bank already loaded.
		/// </summary>
		public sealed override void SetCategoryVolume(string aCategory, float aVolume)
		{
			List<T> lBanksToChange = GetSoundBanks(aCategory);
			if(lBanksToChange == null)
			{
				m_Logger.LogError(string.Format("You're trying to change the volume of an unknown category: '{0}'.", aCategory));
				return;
			}
			
			m_CategoriesVolume[aCategory] = aVolume;
			foreach(T lBank in lBanksToChange)
			{
				SetSoundBankVolume(lBank, aVolume);
			}
		}

		/// <summary>
		/// Returns 0 for a category with no volume entry, after logging an error.
		/// </summary>
		public sealed override float GetCategoryVolume(string aCategory)
		{
			if(!m_CategoriesVolume.ContainsKey(aCategory))
			{
				m_Logger.LogError(string.Format("You're trying to change the volume of an unknown category."));
				return 0f;
			}

			return m_CategoriesVolume[aCategory];
		}
		#endregion

		#region Category
		/// <summary>
		/// Maps each component back to its RData and delegates to the subclass PauseSoundBank. The
		/// reverse lookup scans all loaded banks for each bank in the category.
		/// </summary>
		public override void PauseCategory(string aCategory, float aFadeOut = 0f)
		{
			List<T> lSoundBanks = GetSoundBanks(aCategory);
			if(lSoundBanks == null)
			{
				m_Logger.LogError(string.Format("You're trying to pause an unknown category: '{0}'.", aCategory));
				return;
			}
			
			foreach(T lBank in lSoundBanks)
			{
				RData lRData = GetSoundBankRData(lBank);
				if(lRData != null)
				{
					PauseSoundBank(lRData, aFadeOut);
				}
			}
		}
		
		public override void UnPauseCategory(string aCategory, float aFadeIn = 0f)
		{
			List<T> lSoundBanks = GetSoundBanks(aCategory);
			if(lSoundBanks == null)
			{
				m_Logger.LogError(string.Format("You're trying to unpause an unknown category: '{0}'.", aCategory));
				return;
			}
			
			foreach(T lBank in lSoundBanks)
			{
				RData lRData = GetSoundBankRData(lBank);
				if(lRData != null)
				{
					UnPauseSoundBank(lRData, aFadeIn);
				}
			}
		}
		
		/// <summary>
		/// Passes -1 as the fade. What a negative fade means is decided by the subclass
		/// StopSoundBank.
		/// </summary>
		public override void StopCategory(string aCategory)
		{
			StopCategory(aCategory, -1);
		}
		
		/// <summary>
		/// Applies StopSoundBank with the same fade to every loaded bank of the category;
		/// components with no RData are skipped.
		/// </summary>
		public override void StopCategory(string aCategory, float aFadeOut)
		{
			List<T> lSoundBanks = GetSoundBanks(aCategory);
			if(lSoundBanks == null)
			{
				m_Logger.LogError(string.Format("You're trying to stop an unknown category: '{0}'.", aCategory));
				return;
			}
			
			foreach(T lBank in lSoundBanks)
			{
				RData lRData = GetSoundBankRData(lBank);
				if(lRData != null)
				{
					StopSoundBank(lRData, aFadeOut);
				}
			}
		}
		#endregion
	}
}
