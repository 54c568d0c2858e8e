using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using BelmeZa.Logging;
using LogType = UnityEngine.LogType;

using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace BelmeZa
{
	/// <summary>
	/// This class is the Manager of all the assetbundles for the game. <br>
	/// With this class, you can verify that the assetbundles are up to date. You can also <br>
	/// update them by redownloading the new versions, delete non user assetbundles and <br>
	/// open/close them. <br>
	/// It will also load your Data from your assetbundle as if it was a Resource file. <br><br>
	/// After your download has reached 100%, you have to call PreloadLocalBundle in order <br>
	/// to update the different compatibilities in the RDataDictionnary. This method is a coroutine <br>
	/// that loads asynchronously all the RData and update their GUID in order a get load them easily. <br>
	/// Since it is asynchronous, the method is considered ended when onBundleLoadEnd is called. <br>
	/// You will have to manually load every level of your game you want to start and <br>
	/// only after you got all the RData you need. <br>
	/// </summary>
	[AllalorManager]
	public class ResourcesLoader : MonoSingleton<ResourcesLoader>
	{
		static TaggedLogger m_Logger = TaggedLogger.Get(typeof(ResourcesLoader).ToString());

		public enum AssetBundleError
		{
			None,
			DownloadFailed,
			ParsingBinaryFailed,
			NotEnoughDiskSpace,
			WritingAssetBundleFailed,
			OpenAssetBundleFailed,
			DeprecatedApplication,
			Md5NotMatching,
			AddingError,
			ConfigurationLoading,
			CheckIntegrityFailed,
			OnAssetBundleError_AssetBundleNotFound,
			OnCheckForUpdatesFailed,
			NOT_ENOUGH_SPACE = NotEnoughDiskSpace,
		}

		class ParallelDownload
		{
			public UnityWebRequest m_WWWRequest;
			public string m_FullPath;
			public BundleInfos m_BundleInfos;
			public AssetbundleUpdateContent m_AssetbundleUpdate;
		}

		/// <summary>
		/// This class is used to debug the progression of the method DownloadBundles. <br>
		/// You have to create a BundleDownloadProgress with the method <br>
		/// BundleDownloadProgress progress = new BundleDownloadProgress(); <br>
		/// Then you have to subscribe your methods to fire when the update event is called. <br>
		/// Finally, call the method DownloadBundles with progress as a parameter. <br>
		/// You can call CurrentProgress and TotalDownload in your method that you subscribed <br>
		/// to the event to get the data.
		/// </summary>
		public class BundleDownloadProgress
		{
			/// <summary>
			/// Return the total of bytes to download, can be 0 if we do not <br>
			/// need to download anything.
			/// </summary>
			/// <value>The total download.</value>
			public int TotalDownload { get; private set; }
			/// <summary>
			/// Return the progression of the download, it can reach TotalDownload, <br>
			/// but if the total is 0, it will be 0 too. Don't divide the total by <br>
			/// this value or you will have an exception.
			/// </summary>
			/// <value>The current progress.</value>
			public int CurrentProgress { get; private set; }
			/// <summary>
			/// Return the download progression in a ratio between 0 and 1. <br>
			/// If TotalDownload is 0, it will return 1.
			/// </summary>
			/// <value>The ratio.</value>
			public float Ratio
			{
				get
				{
					// With nothing to download, the ratio is 1, which avoids a division by zero.
					if (TotalDownload != 0)
					{
						return CurrentProgress / (float)TotalDownload;
					}
					return 1f;
				}
			}
			/// <summary>
			/// Occurs when update.
			/// </summary>
			public event Action Update;

			public BundleDownloadProgress()
			{
				TotalDownload = 0;
				CurrentProgress = 0;
			}

			internal void Init(ICollection<BundleInfos> aBundleList)
			{
				if (aBundleList == null || aBundleList.Count == 0)
				{
					TotalDownload = 0;
					CurrentProgress = 0;
					return;
				}

				foreach (BundleInfos bundle in aBundleList)
				{
					// Bundles linked to a streamed scene count only their scene size here.
					TotalDownload += bundle.m_LinkedToStreamedScene ? bundle.m_StreamedSceneSize : bundle.m_Size;
				}
				
				CurrentProgress = 0;
			}

			internal void SetProgression(int aBytes)
			{
				CurrentProgress = aBytes;
				
				if (Update != null)
				{
					Update();
				}
			}
		}
		
		internal class InternalLoader : MonoBehaviour, IDataLoader
		{
			private ResourcesLoader m_ResourcesLoader;
			
			public void Init(ResourcesLoader aLoader)
			{
				m_ResourcesLoader = aLoader;
			}
			
			public MonoBehaviour GetInstance()
			{
				return this;
			}
			
			public IEnumerator LoadResources(RData aData)
			{
				// Data mapped to a bundle loads from it. Anything else falls back to Resources.
				if (m_ResourcesLoader.m_ResourcesInfos.ContainsKey(aData))
				{
					Coroutine<UnityEngine.Object> routine = this.StartCoroutine<UnityEngine.Object>(m_ResourcesLoader.LoadDataFromBundle(aData));
					yield return routine.coroutine;
					yield return routine.Value;
				}
else
                {
					yield return Resources.Load(aData.ResourcesName, aData.type);
				}
			}
			
			public IEnumerator LoadLevel(RData aData)
			{
				if (m_ResourcesLoader.m_ResourcesInfos.ContainsKey(aData))
				{
					yield return this.StartCoroutineAdvanced(m_ResourcesLoader.LoadStreamedLevel(aData));
				}
else
                {
					yield return SceneManager.LoadSceneAsync(aData.name);
				}
			}

			public UnityEngine.Object GetResources(RData aData)
			{
				if (m_ResourcesLoader.m_ResourcesInfos.ContainsKey(aData))
				{
					return m_ResourcesLoader.GetDataFromBundle(aData);
				}
				return Resources.Load(aData.ResourcesName, aData.type);
			}
			
			public bool IsAvailable(RData aData, out string aErrorMessage)
			{
				bool isInTheBundle = m_ResourcesLoader.m_ResourcesInfos.ContainsKey(aData);
				if (!isInTheBundle)
				{
					aErrorMessage = null;
					return true;
				}
				// Data not mapped to any bundle is always reported available, since it comes from
				// Resources.
				bool valid = m_ResourcesLoader.m_BundlesInfo[m_ResourcesLoader.m_ResourcesInfos[aData]].Valid;
				if (valid)
				{
					aErrorMessage = null;
					return true;
				}

				aErrorMessage = string.Format("The Data {0} is not yet available, did you check for updates and download the Assetbundle {1} ?", aData, m_ResourcesLoader.m_ResourcesInfos[aData]);
				return false;
			}
		}

		private class AssetbundleUpdateContent
		{
			public int m_BundleVersionToUpdate;
			public readonly Dictionary<string, BundleInfos> m_BundlesInfoToUpdate = new Dictionary<string, BundleInfos>();
			public List<string> m_BundlesInfoToRemove = new List<string>();
			public int m_DownloadProgress;
			public int m_UpdateSize;

			
		}
		
		private class PendingRoutine
		{
			public readonly Coroutine m_Routine;
			public readonly int m_RoutineId;

			public PendingRoutine(int aHash, Coroutine aRoutine)
			{
				m_RoutineId = aHash; m_Routine = aRoutine;
			}
		}

		private bool m_UpdateFailed = false;
		public float m_DownloadInnactivityTimeout = 30;
		public int m_ParallelDownloadNb = 1;
		private List<ParallelDownload> m_ParallelDownloads = new List<ParallelDownload>();
		
		/// <summary>
		/// Duration for closing assetbundle
		/// </summary>
		public float m_DefaultOpenTimer = 10f;

		private const string STREAMED_SCENE_TAG = "_StreamedScene";
		private const string DATA_FILE_NAME = "ResourcesLoaderData";

		public RData m_DefaultSettings;
		protected AssetBundleSettings m_CurrentSettings;
		private UnityWebRequest m_Request;
		private InternalLoader m_Loader;
		
		protected string m_DirectoryOutput = string.Empty;
		protected string m_DirectoryTmpOutput = string.Empty;
		protected string m_LastBundleReadPath = string.Empty;

		/// <summary>
		/// A dictionary containing all the information related to downloaded content.<br />
		/// The first Key is the path of the bundle, not local path.
		/// The second Key is the size of the full file
		/// The third Key is the partial file MD5
		/// The value of the final three Keys is a list of GUIDs contained in the aforementioned partial files
		/// </summary>
		private Dictionary<string, BundleInfos> m_BundlesInfo = new Dictionary<string, BundleInfos>();

		/// <summary>
		/// Key = RData, Value = BundleKey <br>
		/// This dictionary is used to associate a particular RData to the BundleInfos it's part of <br>
		/// It can also be used for quick dependency tests <br>
		/// If two bundles have the same dependency, we will take the one in the latest version <br><br>
		/// This Dictionary is returned after a call to LoadConfig. <br>
		/// </summary>
		private Dictionary<RData, string> m_ResourcesInfos = new Dictionary<RData, string>();

		private readonly Dictionary<string, OpenedBundle> m_OpenedBundles = new Dictionary<string, OpenedBundle>();
		private readonly Dictionary<string, float> m_OpenedBundlesTimer = new Dictionary<string, float>();

		/// <summary>
		/// used in loading process to slowly load bundles
		/// </summary>
		private AssetbundleUpdateContent m_OldUpdateWayContent;

		public bool m_ForceConfigDownload = true;

		private readonly Queue<PendingRoutine> m_PendingRoutines = new Queue<PendingRoutine>();

		private static Action<AssetBundleError, string, string> s_OnAssetBundleError;
		private static Action s_OnCheckForUpdatesDone;
		private static Action s_OnBundleUpdateBegin;
		private static Action s_OnBundleUpdateEnd;
		private static Action s_OnBundleLoadEnd;

		protected IAssetBundleWriter m_FileWriter;

		protected override void Init()
		{
			m_Loader = gameObject.AddComponent<InternalLoader>();
			m_Loader.Init(this);

			m_ExistingResourcesLookup = new Dictionary<string, List<RData>>();
			Data.RegisterDataLoader(m_Loader);

			InitFileWriter();

			// Registers load, save and reset with the profile, tagged with SERIALIZE_VERSION.
			ProfileManager.InstanceQuick.Register(DATA_FILE_NAME, BundleLoadAsync, 100, BundleSave, BundleReset, SERIALIZE_VERSION, false, false);
		}

		protected void OnDestroy()
		{
			ProfileManager.InstanceQuick.Unregister(DATA_FILE_NAME, false);
			Data.UnRegisterDataLoader(m_Loader);
			base.OnDestroy();
		}

		private IEnumerator LoadDataFromBundle(RData aData)
		{
			// The bundle is opened with a timer so it stays open for m_DefaultOpenTimer seconds
			// after the close, which serves repeated loads.
			UnityEngine.WWW www = OpenBundleForTime(m_ResourcesInfos[aData], m_DefaultOpenTimer);
			if (www != null)
			{
				yield return www;
				if (!string.IsNullOrEmpty(www.error) || !www.isDone)
				{
					CloseBundle(m_ResourcesInfos[aData]);
					yield break;
				}
				yield return www.assetBundle.LoadAsset(aData.AssetBundleName, aData.type);
			}
			CloseBundle(m_ResourcesInfos[aData]);
		}

		private UnityEngine.Object GetDataFromBundle(RData aData)
		{
			if (m_OpenedBundles.ContainsKey(m_ResourcesInfos[aData]))
			{
				// This only works on a bundle that is already open. Opening here only bumps its
				// count, which the close below undoes.
				UnityEngine.WWW www = OpenBundle(m_ResourcesInfos[aData], m_BundlesInfo[m_ResourcesInfos[aData]].m_Version);
				if (www.isDone && string.IsNullOrEmpty(www.error))
				{
					UnityEngine.Object result = www.assetBundle.LoadAsset(aData.AssetBundleName, aData.type);
					CloseBundle(m_ResourcesInfos[aData]);
					return result;
				}
else
                {
					CloseBundle(m_ResourcesInfos[aData]);
				}
			}
			
			m_Logger.LogError(
				"You are trying to .target a resources in an AssetBundle without having the assetbundle opened before or the resources in the caching system." +
				"\nTry to use .Load() on your RData before the .target or keep your assetbundle open with ResourcesLoader.Instance.OpenBundle()" +
				"\nResource : " + aData + "\nassetbundle : " + m_ResourcesInfos[aData]
			);
			return null;
		}

		/// <summary>
		/// It return true if you have a Local configuration. <br>
		/// This mean that you don't need to call LoadConfig before CheckForUpdates. The local <br>
		/// configuration is automatically loaded at the start of the app. <br>
		/// This value has nothing to do with whether all the assetbundles are downloaded.
		/// </summary>
		public bool LocalConfigExist
		{
			get
			{
				return m_BundlesInfo.Count > 0;
			}
		}

		/// <summary>
		/// Return true if the assetbundle are available for loading.
		/// </summary>
		public bool AssetBundleReady
		{
			get
			{
				return m_ResourcesInfos.Count > 0;
			}
		}

		/// <summary>
		/// Gets a value indicating the number of bytes to update in this session.
		/// </summary>
		public int UpdateSize
		{
			get
			{
				return m_OldUpdateWayContent == null ? 0 : m_OldUpdateWayContent.m_UpdateSize;
			}
		}

		/// <summary>
		/// Gets a value indicating progression in the UpdateAllBundle of the assetbundles.
		/// </summary>
		public float DownloadProgress
		{
			get
			{
				return m_OldUpdateWayContent == null ? 0 : m_OldUpdateWayContent.m_DownloadProgress / (float)m_OldUpdateWayContent.m_UpdateSize;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the assetbundle and local data are up to date.
		/// </summary>
		public int AssetBundleVersion
		{
			get
			{
				return m_BundleVersion;
			}
		}
		protected int m_BundleVersion;
		
		public void BundleReset()
		{
			m_BundlesInfo = new Dictionary<string, BundleInfos>();
			m_ResourcesInfos = new Dictionary<RData, string>();
		}

		private void BundleSave(BinaryWriter aOutStrm)
		{
			OptimizedSerialization.OptzSerializer<int>.Write(aOutStrm, m_BundleVersion);
			OptimizedSerialization.OptzSerializer<string>.Write(aOutStrm, m_LastBundleReadPath);
			OptimizedSerialization.OptzSerializerClassValue<Dictionary<string, BundleInfos>, string, BundleInfos>.Write(aOutStrm, m_BundlesInfo);
			OptimizedSerialization.OptzSerializerClassKey<Dictionary<RData, string>, RData, string>.Write(aOutStrm, m_ResourcesInfos);
		}

		private const int SERIALIZE_VERSION = 1;
		private IEnumerator BundleLoadAsync(BinaryReader aInStrm, int aVersion, uint aMaxIterations)
		{
			// Version 0 data has no last read path, so m_LastBundleReadPath keeps its current
			// value.
			if (aVersion == 0)
			{
				OptimizedSerialization.OptzSerializer<int>.Read(aInStrm, out m_BundleVersion);
			}
else if (aVersion == SERIALIZE_VERSION)
            {
				OptimizedSerialization.OptzSerializer<int>.Read(aInStrm, out m_BundleVersion);
				OptimizedSerialization.OptzSerializer<string>.Read(aInStrm, out m_LastBundleReadPath);
			}

			m_BundlesInfo = new Dictionary<string, BundleInfos>();
			OptimizedSerialization.OptzSerializerClassValue<Dictionary<string, BundleInfos>, string, BundleInfos>.Read(aInStrm, out m_BundlesInfo);
			yield return null;
			
			m_ResourcesInfos = new Dictionary<RData, string>();
			OptimizedSerialization.OptzSerializerClassKey<Dictionary<RData, string>, RData, string>.Read(aInStrm, out m_ResourcesInfos);
			
			BuildExistingResourcesLookup();
			yield return null;
			
			HashSet<string> unresolvedTypes = null;

			int iterations = 0;
			foreach (RData data in m_ResourcesInfos.Keys)
			{
				// Yields once every aMaxIterations + 1 entries to spread registration over several
				// frames.
				if (iterations++ > aMaxIterations)
				{
					iterations = 0;
					yield return null;
				}

				// Data whose type cannot be resolved is skipped, not registered. All such types
				// are reported together in one log entry.
				if (!data.TypeExists(null))
				{
					if (unresolvedTypes == null)
					{
						unresolvedTypes = new HashSet<string>();
					}
					unresolvedTypes.Add(data.TypeName);
					continue;
				}
				RDataDictionary.AddValue(data.GUID, new RDataValue(data));
			}

			if (m_Logger.CanLog(LogType.Log) && unresolvedTypes != null)
			{
				StringBuilder typesStringBuilder = new StringBuilder();
				foreach (string type in unresolvedTypes)
				{
					typesStringBuilder.AppendLine(type);
				}
				m_Logger.LogFormat(LogType.Log, "Some types wasn't found but was ignored from AssetBundle loading:\n{0}", typesStringBuilder);
			}
		}

		protected virtual void InitFileWriter()
		{
			if (Application.isWebPlayer)
			{
				m_FileWriter = new AssetBundleWebWriter();
			}
else
            {
				m_FileWriter = new AssetBundleWriter();
			}

			m_DirectoryOutput = string.Format("{0}/SavedAssets", Application.persistentDataPath);
			m_DirectoryTmpOutput = string.Format("{0}/SavedAssets/Temp", Application.persistentDataPath);
		}

		#region Check For Updates

		/// <summary>
		/// Load the local configuration. This is the information related to all the assetbundle <br>
		/// you got on the disk.<br>
		/// You have to call this method before any server call. You may call it <br>
		/// automatically at the start of the app, but I suggest you to call it when you need it. <br>
		/// You do not need to check your local config before checking for update. <br>
		/// You get a list of all downloadable assetbundle with their version by calling this method. <br>
		/// Please note that every AssetBundle related information is stored under this call,<br>
		/// information regarding data/language/etc. should be stored elsewhere.
		/// </summary>
		public void LoadConfig()
		{
			DecryptSavedFile();
			ProfileManager.InstanceQuick.LoadDataFromFile(DATA_FILE_NAME, false);
			m_ConfigLoaded = true;
		}

		/// <summary>
		/// <see cref="LoadConfig"/>, asynchronous version.
		/// </summary>
		/// <returns></returns>
		public IEnumerator LoadConfigAsync()
		{
			DecryptSavedFile();
			yield return ProfileManager.InstanceQuick.LoadDataFromFileAsync(DATA_FILE_NAME, false);
			m_ConfigLoaded = true;
		}
		
		private void DecryptSavedFile()
		{
			// A file saved under the class name is decrypted and rewritten under DATA_FILE_NAME.
			// The old file is deleted even when decryption returns null.
			string filePath = string.Format("{0}/{1}_Qu.svg", ProfileManager.Instance.Persistent, GetType().Name);
			FileInfo file = new FileInfo(filePath);
			if (file.Exists)
			{
				byte[] data = null;
				using (Stream stream = ObreVik.IO.File.OpenRead(file.FullName))
				{
					data = EncryptData.Decrypt(stream);
				}
				if (data != null)
				{
					filePath = string.Format("{0}/{1}_Qu.svg", ProfileManager.Instance.Persistent, DATA_FILE_NAME);
					FileInfo newFile = new FileInfo(filePath);
					ObreVik.IO.File.CreateAndWriteAllBytes(newFile.FullName, data);
				}
				file.Delete();
				
				GC.Collect();
			}
		}

		/// <summary>
		/// This method will check for the new configuration of the assetsbundles. <br>
		/// You also have to use this method when you need to download new assetbundles. <br>
		/// The method takes the information g from the action LoadConfigDone to check for updates. <br>
		/// After the call to this method, you want to check if you need to download the assetbundles to <br>
		/// get the new versions. You can check if you need to download the assetsbundles directly <br>
		/// with the method NeedToDownloadTheUpdate. <br>
		/// If there is no need to download anything, you just have to wait for the method <br>
		/// OnPreloadBundleDone. OnPreloadBundleDone will fire when everything is ready to be loaded. <br>
		/// After you have the new assetbundles, you have to call PreloadLocalBundle to update the <br>
		/// information in the RDataDictionnary. OnPreloadBundleDone is called when the information is ready <br>
		/// to be used. You can get all the Resources at this moment.
		/// </summary>
		/// <param name="RData">Information of the Assetbundle and a string containing the application version.</param>
		/// <returns>Did we start the coroutine</returns>
		public Coroutine CheckForUpdates(RData aSettings)
		{
			return CheckForUpdates(aSettings.target as AssetBundleSettings);
		}

		public Coroutine CheckForUpdates(AssetBundleSettings aSettings)
		{
			m_CurrentSettings = aSettings;
			return CheckForUpdates();
		}

		public Coroutine CheckForUpdates()
		{
			if (m_CurrentSettings == null)
			{
				m_CurrentSettings = m_DefaultSettings.target as AssetBundleSettings;
			}

			return StartCoroutine(CheckForUpdates_Internal(false));
		}

		public Coroutine UpdateAllBundle()
		{
			if (m_OldUpdateWayContent == null)
			{
				return null;
			}

			m_OldUpdateWayContent.m_DownloadProgress = 0;
			return StartUpdateAllBundle_Internal(m_OldUpdateWayContent);
		}

		//----------------------------------

		/// <summary>
		/// <see cref="CheckForUpdates"/>, but only for a single bundle
		/// </summary>
		/// <returns>Did we start the coroutine</returns>
		/// <param name="aRData">A RData object</param>
		/// <param name="aBundleVersion">The associated version of the application</param>
		public Coroutine UpdateRData(RData aSettings)
		{
			return UpdateRData(aSettings.target as AssetBundleSettings);
		}

		public Coroutine UpdateRData(AssetBundleSettings aSettings)
		{
			m_CurrentSettings = aSettings;
			return UpdateRData();
		}

		public Coroutine UpdateRData()
		{
			return StartCoroutine(CheckForUpdates_Internal(true));
		}
		
		private bool m_ConfigLoaded = false;
		
		private IEnumerator CheckForUpdates_Internal(bool aUpdateRDataEntry = false)
		{
			if (!m_ConfigLoaded)
			{
				LogAssetBundleError(
					AssetBundleError.ConfigurationLoading, 
					string.Empty,
					"You have to call LoadConfig before any server access or your local configuration will be corrupted !"
				);
				
				if (s_OnCheckForUpdatesDone != null)
					s_OnCheckForUpdatesDone();
				
				yield break;
			}
			
			// When forced download is off and the root equals the last one read, the server
			// request is skipped.
			if (!m_ForceConfigDownload && m_LastBundleReadPath == m_CurrentSettings.m_AssetsBundleRoot)
			{
				if (s_OnCheckForUpdatesDone != null)
					s_OnCheckForUpdatesDone();
				
				yield break;
			}

			string bundleUrl = m_CurrentSettings.m_AssetsBundleRoot + m_CurrentSettings.m_AssetsBundleName;
			m_Request = UnityWebRequest.Get(bundleUrl);
			m_Request.Send();
			
			while (!m_Request.isDone && !m_Request.isError)
			{
				yield return null;
			}

			if (m_Request.isError)
			{
				LogAssetBundleError(AssetBundleError.DownloadFailed, bundleUrl, m_Request.error);

				if (s_OnCheckForUpdatesDone != null)
					s_OnCheckForUpdatesDone();

				yield break;
			}
else
            {
				if (m_Request.downloadHandler.data == null)
				{
					LogAssetBundleError(AssetBundleError.DownloadFailed, bundleUrl, "Invalid data received, got zero byte");
				}
else
                {
					AssetBundleData data = AssetBundleData.FromBytes(m_Request.downloadHandler.data);
					if (data != null)
					{
						m_LastBundleReadPath = m_CurrentSettings.m_AssetsBundleRoot;
						// In RData-update mode the config is applied directly. Otherwise it is
						// gathered into m_OldUpdateWayContent for UpdateAllBundle.
						yield return ReadNewConfig(data, !aUpdateRDataEntry);
					}
else
                    {
						LogAssetBundleError(AssetBundleError.ParsingBinaryFailed, bundleUrl, "Error parsing binary file");
					}
				}
			}
			
			m_Request.Dispose();
			
			if (s_OnCheckForUpdatesDone != null)
				s_OnCheckForUpdatesDone();
		}

		private Coroutine StartUpdateAllBundle_Internal(AssetbundleUpdateContent aAssetbundleUpdate)
		{
			// The id is only used to match this run with the PendingRoutine queued just below. It
			// is derived from the start time.
			int hash = Time.realtimeSinceStartup.GetHashCode();

			Coroutine routine = this.StartCoroutineAdvanced(UpdateAllBundle_Internal(hash, aAssetbundleUpdate));

			// The routine is queued after it has started. If its first pass finds the queue
			// without it, it yields and checks again on the next frame.
			m_PendingRoutines.Enqueue(new PendingRoutine(hash, routine));

			return routine;
		}
		private Coroutine m_CurentDownloadCoroutine;
		private IEnumerator UpdateAllBundle_Internal(int aHash, AssetbundleUpdateContent aAssetbundleUpdate)
		{
			m_UpdateFailed = false;
			while (true)
			{
				// Update runs are serialized. Each run waits until no download coroutine is active
				// and its own id is at the head of the queue, so runs start in the order
				// StartUpdateAllBundle_Internal queued them.
				if (m_CurentDownloadCoroutine == null && m_PendingRoutines.Count > 0 && m_PendingRoutines.Peek().m_RoutineId == aHash)
				{
					PendingRoutine routine = m_PendingRoutines.Dequeue();

					m_CurentDownloadCoroutine = routine.m_Routine;

					break;
				}
				yield return null;
			}

			if (s_OnBundleUpdateBegin != null)
				s_OnBundleUpdateBegin();
			
			if (!ObreVik.CurrentDevice.HasStorageFreeSpace(aAssetbundleUpdate.m_UpdateSize))
			{
				LogAssetBundleError(
					AssetBundleError.NotEnoughDiskSpace, 
					aAssetbundleUpdate.m_BundleVersionToUpdate.ToString(),
					"Unable to download an update because there is not enough available space on disk."
				);
				if (s_OnBundleUpdateEnd != null)
					s_OnBundleUpdateEnd();
				StopCoroutine(m_CurentDownloadCoroutine);
				m_CurentDownloadCoroutine = null;

			}
else
            {
				Coroutine checkRoutine = this.StartCoroutine(CheckParallelDownload());
				
				foreach(KeyValuePair<string, BundleInfos> bundle in aAssetbundleUpdate.m_BundlesInfoToUpdate)
				{
					// A bundle is fetched when it has an MD5 and this update has not made it valid
					// yet. It is also fetched when its streamed-scene companion entry is missing or
					// invalid.
					if((!string.IsNullOrEmpty(bundle.Value.m_MD5) && !bundle.Value.Valid) ||
					   (bundle.Value.m_LinkedToStreamedScene && (!m_BundlesInfo.ContainsKey(bundle.Key+STREAMED_SCENE_TAG) || !m_BundlesInfo[bundle.Key+STREAMED_SCENE_TAG].Valid)))
					{
						string fullPath = GetAssetBundleTempDiskPosition(bundle.Value.m_Path);
						// A temp file whose MD5 already matches is reused instead of downloaded
						// again. The web player always downloads.
						if (Application.isWebPlayer || !ObreVik.IO.File.Exists(fullPath) || !ObreVik.MD5Hash.CompareHashToFile(bundle.Value.m_MD5, fullPath))
						{
							string cdn = m_CurrentSettings.m_AssetsBundleRoot.Substring(0, m_CurrentSettings.m_AssetsBundleRoot.LastIndexOf("/", StringComparison.Ordinal));
							cdn = cdn.Substring(0, cdn.LastIndexOf("/", StringComparison.Ordinal));
							string bundleUrl = cdn + "/V" + bundle.Value.m_Version + "/" + bundle.Value.m_Path;
				
							if (bundle.Value.m_LinkedToStreamedScene)
							{
								bundleUrl = bundleUrl.Replace(".assetbundle", ".unity3d");
							}
							
							ParallelDownload download = new ParallelDownload();
							download.m_WWWRequest = CreateUnityWebRequest(bundleUrl, fullPath);
							download.m_FullPath = fullPath;
							download.m_BundleInfos = bundle.Value;
							download.m_AssetbundleUpdate = aAssetbundleUpdate;
							
							m_ParallelDownloads.Add(download);
							
							// This blocks while every parallel slot is busy. CheckParallelDownload
							// frees a slot each time a request finishes or fails.
							while (!m_UpdateFailed && m_ParallelDownloads.Count == m_ParallelDownloadNb)
							{
								m_Logger.LogFormat(LogType.Log, "ResourcesLoader::UpdateAllBundle_Internal {0} Parallel Download(s) Ungoing.", m_ParallelDownloadNb);
								yield return null;
							}
							
							if (m_UpdateFailed)
							{
								foreach(ParallelDownload pending in m_ParallelDownloads)
								{
									pending.m_WWWRequest.Dispose();
								}
								m_ParallelDownloads.Clear();
								this.StopCoroutine(checkRoutine);
							}
							
							if (bundle.Value.m_LinkedToStreamedScene)
							{
								fullPath = GetAssetBundleTempDiskPosition(bundle.Value.m_Path);
								fullPath = fullPath.Replace(".assetbundle", ".unity3d");
								bundleUrl = m_CurrentSettings.m_AssetsBundleRoot + "../V" + bundle.Value.m_Version + "/" + bundle.Value.m_Path.Replace(".assetbundle", ".unity3d");
								if (Application.isWebPlayer || !ObreVik.IO.File.Exists(fullPath) || !ObreVik.MD5Hash.CompareHashToFile(bundle.Value.m_MD5, fullPath))
								{
									ParallelDownload sceneDownload = new ParallelDownload();
									sceneDownload.m_WWWRequest = CreateUnityWebRequest(bundleUrl, fullPath);
									sceneDownload.m_FullPath = fullPath;
									sceneDownload.m_BundleInfos = bundle.Value;
									sceneDownload.m_AssetbundleUpdate = aAssetbundleUpdate;
									m_ParallelDownloads.Add(sceneDownload);
								}
							}							
						}

					}
				}
				
				// flush remaining downloads
				while (!m_UpdateFailed && m_ParallelDownloads.Count > 0)
				{
					// This waits for downloads still in flight after the last bundle was queued.
					yield return null;
				}
				this.StopCoroutine(checkRoutine);

				// Files stay in the temp folder and the bookkeeping stays unchanged unless every
				// download succeeded.
				if (!m_UpdateFailed)
				{
					FinalizeUpdate(aAssetbundleUpdate);
				}
				if (s_OnBundleUpdateEnd != null)
					s_OnBundleUpdateEnd();
				
				StopCoroutine(m_CurentDownloadCoroutine);
				m_CurentDownloadCoroutine = null;
			}
			
			
		}

		private IEnumerator CheckParallelDownload()
		{
			while (!m_UpdateFailed)
			{
				string error = "";
				string urlError = null;
				m_Logger.Log("ResourcesLoader::CheckParallelDownload started!");
				int i = 0;
				for(i = m_ParallelDownloads.Count-1; i >= 0; i--)
				{
					ParallelDownload download = m_ParallelDownloads[i];
					// The list is walked backwards so RemoveAt does not skip the next entry.
					if(download.m_WWWRequest.isDone || download.m_WWWRequest.isError)
					{
						m_Logger.Log("ResourcesLoader::m_WWWRequest.isDone : " + download.m_WWWRequest.url + ", error = " + download.m_WWWRequest.error);
						m_ParallelDownloads.RemoveAt(i);
						// isError covers transport failures only; an HTTP error status fails too.
						if (download.m_WWWRequest.isError || download.m_WWWRequest.responseCode >= 400)
						{
							// Error
							error = download.m_WWWRequest.error;
							urlError = download.m_WWWRequest.url;
							m_UpdateFailed = true;
						}
else
                        {
							// The response body goes to the temp path. Progress counts the
							// declared bundle size, not the bytes received.
							File.WriteAllBytes(download.m_FullPath, download.m_WWWRequest.downloadHandler.data);
							// Success
							download.m_AssetbundleUpdate.m_DownloadProgress += download.m_BundleInfos.m_Size;
						}

						download.m_WWWRequest.Dispose();
					}
				}
				
				if (m_UpdateFailed)
				{
					LogAssetBundleError(AssetBundleError.DownloadFailed, urlError, error);
				}
				
				yield return null;
			}
		}

		/// <summary>
		/// UnityWebRequest MUST be disposed after usage
		/// This method will introduce side effects in the form of creating a directories
		/// </summary>
		private UnityWebRequest CreateUnityWebRequest(string aBundleUrl, string aFullPath)
		{
			string folder = System.IO.Path.GetDirectoryName (aFullPath);
			UnityWebRequest request = UnityWebRequest.Get (aBundleUrl);
			System.IO.Directory.CreateDirectory (folder);

			m_Logger.LogFormat(LogType.Log, "Starting download of file: {0}", aBundleUrl);
			request.Send ();

			return request;
		}
		
		/// <summary>
		/// Reads the new config and updates the DataDictionnary accordingily.
		/// </summary>
		/// <param name="aNewConfig">Downloaded config</param>
		private IEnumerator ReadNewConfig(AssetBundleData aNewConfig, bool aAddToUpdate)
		{
			// The whole config is rejected when the app version is below the minimum it requires.
			if (aNewConfig.m_MinimumAppVersion <= m_CurrentSettings.mAppVersion)
			{
				if ( aAddToUpdate )
				{
					m_OldUpdateWayContent = new AssetbundleUpdateContent();
					m_OldUpdateWayContent.m_UpdateSize = 0;
					m_OldUpdateWayContent.m_BundleVersionToUpdate = aNewConfig.m_BundleVersion;
					m_OldUpdateWayContent.m_BundlesInfoToRemove = aNewConfig.m_RemovedBundles;
				}

				for (int iConfig = 0; iConfig < aNewConfig.m_AssetBundleInfos.Count; iConfig++)
				{
					BundleInfos newBundle = aNewConfig.m_AssetBundleInfos[iConfig];
					string key = newBundle.GetKeyName();

					if (ShouldWeGetThisBundle(key) && ShouldWeUpdateThisBundle(key, newBundle))
					{
						if (aAddToUpdate)
						{
							AddBundleToUpdate(key, newBundle);
						}
						else
						{
							UpdateBundleInfos(key, newBundle);
						}
					}

					// Yields every 3000 entries, which includes the first one at index 0.
					if (iConfig % 3000 == 0)
					{
						yield return null;
					}
				}

				if (!aAddToUpdate)
				{
					// Only direct mode removes bundles and saves here. Queued mode does both in
					// FinalizeUpdate.
					RemoveBundles(aNewConfig.m_RemovedBundles);

					ProfileManager.InstanceQuick.SaveDataToFile(DATA_FILE_NAME, false);
				}
			}
			else
            {
				LogAssetBundleError(
					AssetBundleError.DeprecatedApplication, 
					m_CurrentSettings.m_AssetsBundleRoot + "/" + m_CurrentSettings.m_AssetsBundleName,
					"Minimum app version is " + aNewConfig.m_MinimumAppVersion + " while current app is at version " + m_CurrentSettings.mAppVersion
				);
			}
		}

		/// <summary>
		/// This method take a list of GUID of resources and delete those <br>
		/// RData in the Local Configuration list. It also delete the <br>
		/// associated file in the saved assets. It's like when nobody needed <br>
		/// a RData anymore and the bundle was removed from the project <br>
		/// on the server.
		/// </summary>
		/// <param name="aResourcesInfosToUpdate">A List of GUID to remove.</param>
		public void RemoveBundles(List<string> aResourcesInfosToUpdate)
		{
			foreach (string guid in aResourcesInfosToUpdate)
			{
				m_BundlesInfo.Remove(guid);
				
				if (m_ResourcesInfos.ContainsValue(guid))
				{
					List<RData> keysToRemove = new List<RData>();
					foreach(KeyValuePair<RData, string> keyAndVal in m_ResourcesInfos)
					{
						if(keyAndVal.Value == guid)
						{
							keysToRemove.Add(keyAndVal.Key);
						}
					}

					foreach(RData key in keysToRemove)
					{
						m_ResourcesInfos.Remove (key);
					}
					
					RemoveBundleFromDisk(guid);
				}
			}
		}

		public void RemoveBundles(params string[] aResourcesInfosToUpdate)
		{
			RemoveBundles(new List<string>(aResourcesInfosToUpdate));
		}

		protected virtual void RemoveBundleFromDisk(string aBundlePath)
		{
			m_FileWriter.Delete(GetAssetBundleDiskPosition(aBundlePath));
			m_FileWriter.Delete(GetAssetBundleDiskPosition(aBundlePath).Replace(".assetbundle", ".unity3d"));
		}

		private void UpdateBundleInfos(string aBundleKey, BundleInfos aBundleInfo)
		{
			UpdateResourcesInfos(aBundleKey, aBundleInfo);

			if (aBundleInfo.m_LinkedToStreamedScene)
			{
				BundleInfos streamedBundle = new BundleInfos(
					aBundlePath: aBundleInfo.m_Path.Replace(".assetbundle", ".unity3d"),
					aVersion: aBundleInfo.m_Version,
					aBundleSize: aBundleInfo.m_StreamedSceneSize,
					aMD5: aBundleInfo.m_SceneMD5,
					aLinkedToStreamedScene: false,
					aStreamedSceneSize: 0,
					aStreamedSceneMD5: string.Empty
				);

				if (m_BundlesInfo.ContainsKey(aBundleKey + STREAMED_SCENE_TAG))
				{
					m_BundlesInfo[aBundleKey + STREAMED_SCENE_TAG] = streamedBundle;
				}
else
                {
					m_BundlesInfo.Add(aBundleKey + STREAMED_SCENE_TAG, streamedBundle);
				}
			}

			if (m_BundlesInfo.ContainsKey(aBundleKey))
			{
				// An entry whose version rises is marked invalid so it has to be downloaded again.
				// At the same version, the incoming object keeps its own Valid flag.
				if (m_BundlesInfo[aBundleKey].m_Version < aBundleInfo.m_Version)
				{
					aBundleInfo.Valid = false;
				}

				m_BundlesInfo[aBundleKey] = aBundleInfo;
			}
else
            {
				// New keys start invalid until a download finalizes them.
				aBundleInfo.Valid = false;
				m_BundlesInfo.Add(aBundleKey, aBundleInfo);
			}
		}

		private Dictionary<string, List<RData>> m_ExistingResourcesLookup;

		/// <summary>
		/// Builds a map from bundle key to its RData list. UpdateResourcesInfos uses it to find
		/// resources a bundle no longer holds.
		/// </summary>
		private void BuildExistingResourcesLookup()
		{
			m_ExistingResourcesLookup = new Dictionary<string, List<RData>>();
			foreach(KeyValuePair<RData, string> currentPair in m_ResourcesInfos)
			{
				List<RData> datas;
				if(!m_ExistingResourcesLookup.TryGetValue(currentPair.Value, out datas))
				{
					datas = new List<RData>();
					m_ExistingResourcesLookup[currentPair.Value] = datas;
				}
				datas.Add(currentPair.Key);
			}
		}

		private void UpdateResourcesInfos(string aBundleKey, BundleInfos aBundleInfo)
		{
			// FinalizeUpdate drops the lookup, so the next update rebuilds it from the current map.
			if (m_ExistingResourcesLookup == null)
			{
				BuildExistingResourcesLookup();
			}

			List<RData> existingResources;
			// When the bundle has no lookup entry, the list is empty and nothing gets unmapped at
			// the end.
			if(!m_ExistingResourcesLookup.TryGetValue(aBundleKey, out existingResources))
			{
				existingResources = new List<RData>();
			}
			
			List<string> unresolvedTypes = null;

			foreach (BundleData bundleData in aBundleInfo.m_BundleData)
			{
				// An RData is registered in RDataDictionary only the first time it is seen. Later
				// bundles only remap it to their key.
				if (!m_ResourcesInfos.ContainsKey(bundleData.m_RData))
				{
					m_ResourcesInfos.Add(bundleData.m_RData, aBundleKey);
					if (!bundleData.m_RData.TypeExists(null))
					{
						if (unresolvedTypes == null)
						{
							unresolvedTypes = new List<string>();
						}
						unresolvedTypes.Add(bundleData.m_RData.TypeName);
						continue;
					}
					
					RDataAddResult res = RDataDictionary.AddValue(bundleData.m_RData.GUID, new RDataValue(bundleData.m_RData));
					
					if(res == RDataAddResult.AddRefused)
					{
						LogAssetBundleError(
							AssetBundleError.AddingError, 
							m_CurrentSettings.m_AssetsBundleRoot + "/" + m_CurrentSettings.m_AssetsBundleName, 
							string.Format("An error occured while adding value {0} to the RDataDictionary.", bundleData.m_RData)
						);
					}
				}
else
                {
					m_ResourcesInfos[bundleData.m_RData] = aBundleKey;
				}
				
				// Entries this bundle still lists are struck off. Only the ones it dropped remain,
				// and those are unmapped below.
				if(existingResources.Contains(bundleData.m_RData))
				{
					existingResources.Remove(bundleData.m_RData);
				}
			}

			if (unresolvedTypes != null)
			{
				m_Logger.LogFormat(LogType.Log, "Some types wasn't found but was ignored from AssetBundle loading:\n{0}", string.Join("\n", unresolvedTypes.ToArray()));
			}
			
			foreach(RData deprecatedData in existingResources)
			{
				m_ResourcesInfos.Remove(deprecatedData);
			}
		}

		private void AddBundleToUpdate(string aBundleKey, BundleInfos aBundleInfo)
		{
			if (!m_OldUpdateWayContent.m_BundlesInfoToUpdate.ContainsKey(aBundleKey))
			{
				m_OldUpdateWayContent.m_BundlesInfoToUpdate.Add(aBundleKey, aBundleInfo);
				// The size adds the streamed scene size, which is 0 for bundles without a scene.
				m_OldUpdateWayContent.m_UpdateSize += aBundleInfo.m_Size + aBundleInfo.m_StreamedSceneSize;
			}
else
            {
				m_Logger.LogError("Attempting to add twice AssetBundle with name \'" + aBundleKey + "\'");
			}
		}

		#endregion

		/// <summary>
		/// Return a full path for saved files.
		/// </summary>
		/// <returns>The full path.</returns>
		/// <param name="aBundlePath">local path</param>
		protected virtual string GetAssetBundleDiskPosition(string aBundlePath)
		{
			// Slashes are flattened, so "ui/icons.assetbundle" becomes
			// ".../SavedAssets/ui_icons.assetbundle".
			return m_DirectoryOutput + "/" + aBundlePath.Replace("/", "_");
		}

		protected virtual string GetAssetBundleTempDiskPosition(string aBundlePath)
		{
			return m_DirectoryTmpOutput + "/" + aBundlePath.Replace("/", "_");
		}

		private bool ShouldWeGetThisBundle(string aBundleKey)
		{
			// An empty include list accepts every bundle. Otherwise any matching regex accepts it,
			// and null regex entries are skipped.
			if (m_CurrentSettings.m_IncludedAssetbundles.Count > 0)
			{
				for (int iBundle = 0; iBundle < m_CurrentSettings.m_IncludedAssetbundles.Count; iBundle++)
				{
					Regex regex = m_CurrentSettings.GetRegexByIndex(iBundle);
					if (regex != null && regex.IsMatch(aBundleKey))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}

		private bool ShouldWeUpdateThisBundle(string aBundleKey, BundleInfos aBundleInfo)
		{
			if (!IsBundleAvailable(aBundleKey))
			{
				return true;
			}
			if (m_BundlesInfo[aBundleKey].m_Version < aBundleInfo.m_Version)
			{
				return true;
			}
			
			// At equal versions with a known MD5, the hash alone decides. The streamed-scene check
			// below is not reached in that case.
			if (!Application.isWebPlayer && m_BundlesInfo[aBundleKey].m_Version == aBundleInfo.m_Version && !string.IsNullOrEmpty(aBundleInfo.m_MD5))
			{
				return m_BundlesInfo[aBundleKey].m_MD5 != aBundleInfo.m_MD5;
			}

			if (aBundleInfo.m_LinkedToStreamedScene)
			{
				aBundleKey += STREAMED_SCENE_TAG;
				if (!m_BundlesInfo.ContainsKey(aBundleKey))
				{
					return true;
				}

				if (!Application.isWebPlayer)
					return aBundleInfo.m_SceneMD5 != m_BundlesInfo[aBundleKey].m_SceneMD5;
			}

			return false;
		}

		#region Bundle Loading methods

		/// <summary>
		/// Load the bundle containing the array of object. <br>
		/// Sometime, you need to load a Data without target it directly. Here is such a Case. <br>
		/// If you want to opening the bundle with the assets inside, you have to call this method <br>
		/// in order to do the job. This bundle will never close and you may want to implement <br>
		/// a way to notice the manager that you're ready to close it.<br>
		/// You may also want to set an update path to your bundle in order to keep the bundle working <br>
		/// on all device.
		/// </summary>
		/// <param name="arObject">RData of the object.</param>
		public Coroutine LoadBundle(params RData[] aData)
		{
			return LoadBundle(new List<RData>(aData));
		}

		public Coroutine LoadBundle(List<RData> aData)
		{
			if (m_OldUpdateWayContent == null)
			{
				m_OldUpdateWayContent = new AssetbundleUpdateContent();
			}
			
			foreach (RData data in aData)
			{
				if (m_ResourcesInfos.ContainsKey(data))
				{
					string key = m_ResourcesInfos[data];
					
					if (key.EndsWith(STREAMED_SCENE_TAG))
					{
						key = key.Remove(key.Length-STREAMED_SCENE_TAG.Length);
					}
					
					BundleInfos info = m_BundlesInfo[key];
					if (!info.Valid)
					{
						if(!m_OldUpdateWayContent.m_BundlesInfoToUpdate.ContainsKey(key))
						{
							AddBundleToUpdate(key, info);
						}
					}
				}
			}
			
			return StartUpdateAllBundle_Internal(m_OldUpdateWayContent);
		}

		protected virtual bool SaveWwwOnDisk(byte[] aDownload, string aUrl, string aTemporaryPath)
		{
			bool success = true;
			
			try
			{
				m_FileWriter.WriteOnDisk(aTemporaryPath, aDownload);
			}
			catch(Exception ex)
			{
				LogAssetBundleError(AssetBundleError.WritingAssetBundleFailed, aUrl, ex.Message);
				success = false;
			}
			
			return success;
		}

		private bool SaveBundleOnDisk(UnityEngine.WWW aDownload, string aTemporaryPath)
		{
			return Application.isWebPlayer || SaveWwwOnDisk(aDownload.bytes, aDownload.url, aTemporaryPath);
		}

		private void FinalizeUpdate(AssetbundleUpdateContent aUpdateContent)
		{
			foreach (KeyValuePair<string, BundleInfos> currentBundlePair in aUpdateContent.m_BundlesInfoToUpdate)
			{
				// Entries this update already made valid are skipped, so repeating a finished run
				// changes nothing.
				if (!currentBundlePair.Value.Valid)
				{
					UpdateResourcesInfos(currentBundlePair.Key, currentBundlePair.Value);
				
					if(!string.IsNullOrEmpty(currentBundlePair.Value.m_MD5))
						m_FileWriter.Move(GetAssetBundleTempDiskPosition(currentBundlePair.Value.m_Path), GetAssetBundleDiskPosition(currentBundlePair.Value.m_Path));

					if (currentBundlePair.Value.m_LinkedToStreamedScene)
					{
						m_FileWriter.Move(GetAssetBundleTempDiskPosition(currentBundlePair.Value.m_Path).Replace(".assetbundle", ".unity3d"), GetAssetBundleDiskPosition(currentBundlePair.Value.m_Path).Replace(".assetbundle", ".unity3d"));

						BundleInfos streamedBundle = new BundleInfos(
							aBundlePath: currentBundlePair.Value.m_Path.Replace(".assetbundle", ".unity3d"),
							aVersion: currentBundlePair.Value.m_Version,
							aBundleSize: currentBundlePair.Value.m_StreamedSceneSize,
							aMD5: currentBundlePair.Value.m_SceneMD5,
							aLinkedToStreamedScene: false,
							aStreamedSceneSize: 0,
							aStreamedSceneMD5: string.Empty
						);
						if (m_BundlesInfo.ContainsKey(currentBundlePair.Key + STREAMED_SCENE_TAG))
						{
							m_BundlesInfo[currentBundlePair.Key + STREAMED_SCENE_TAG] = streamedBundle;
						}
else
                        {
							m_BundlesInfo.Add(currentBundlePair.Key + STREAMED_SCENE_TAG, streamedBundle);
						}
						m_BundlesInfo[currentBundlePair.Key + STREAMED_SCENE_TAG].Valid = true;
					}
					
					if (m_BundlesInfo.ContainsKey(currentBundlePair.Key))
					{
						m_BundlesInfo[currentBundlePair.Key] = currentBundlePair.Value;
					}
else
                    {
						m_BundlesInfo.Add(currentBundlePair.Key, currentBundlePair.Value);
					}
					m_BundlesInfo[currentBundlePair.Key].Valid = true;
				}
			}
			
			RemoveBundles(aUpdateContent.m_BundlesInfoToRemove);

			// The version is stored only after removals, and it is saved in the same step.
			m_BundleVersion = aUpdateContent.m_BundleVersionToUpdate;

			ProfileManager.InstanceQuick.SaveDataToFile(DATA_FILE_NAME, false);
			
			if(m_ExistingResourcesLookup != null)
			{
				m_ExistingResourcesLookup.Clear();
				m_ExistingResourcesLookup = null;
			}
		}

		private IEnumerator PreLoadAllBundle_Internal()
		{
			// The map is rebuilt from scratch. For an RData found in two bundles, the first bundle
			// enumerated keeps it and the conflict is logged.
			m_ResourcesInfos.Clear();
			
			foreach (KeyValuePair<string, BundleInfos> currentBundleInfo in m_BundlesInfo)
			{
				foreach (BundleData bundleData in currentBundleInfo.Value.m_BundleData)
				{
					if (m_ResourcesInfos.ContainsKey(bundleData.m_RData))
					{
						if (currentBundleInfo.Key != m_ResourcesInfos[bundleData.m_RData])
						{
							m_Logger.LogError("A RData exist in two assetbundle : " + bundleData.m_RData + "\nAsset 1 : " + m_ResourcesInfos[bundleData.m_RData] + "\nAsset 2 : " + currentBundleInfo.Key);
						}
					}
					else
                    {
						m_ResourcesInfos.Add(bundleData.m_RData, currentBundleInfo.Key);
					}
				}
			}

			if (s_OnBundleLoadEnd != null)
				s_OnBundleLoadEnd();

			yield break;
		}

		public static event Action<AssetBundleError, string, string> OnAssetBundleError
		{
			add
			{
				s_OnAssetBundleError += value;
			}
			remove
			{
				s_OnAssetBundleError -= value;
			}
		}

		public static event Action OnCheckForUpdatesDone
		{
			add
			{
				s_OnCheckForUpdatesDone += value;
			}
			remove
			{
				s_OnCheckForUpdatesDone -= value;
			}
		}

		public static event Action OnBundleUpdateBegin
		{
			add
			{
				s_OnBundleUpdateBegin += value;
			}
			remove
			{
				s_OnBundleUpdateBegin -= value;
			}
		}

		public static event Action OnBundleUpdateEnd
		{
			add
			{
				s_OnBundleUpdateEnd += value;
			}
			remove
			{
				s_OnBundleUpdateEnd -= value;
			}
		}

		public static event Action OnBundleLoadEnd
		{
			add
			{
				s_OnBundleLoadEnd += value;
			}
			remove
			{
				s_OnBundleLoadEnd -= value;
			}
		}

		internal void LogAssetBundleError(AssetBundleError aErrorType, string aFile, string aMessage)
		{
			if (s_OnAssetBundleError != null)
			{
				s_OnAssetBundleError(aErrorType, aFile, aMessage);
			}
else
            {
				m_Logger.LogError("An Asset bundle failed with error [" + aErrorType + "](" + aFile + ") and message [" + aMessage + "], but nobody is listening for OnAssetBundleError.");
			}
		}

		/// <summary>
		/// Arg the name if a streamed level.
		/// </summary>
		private IEnumerator LoadStreamedLevel(RData aStreamedLevel)
		{
			// The streamed scene is opened under its tagged key, with the version taken from the
			// main bundle entry.
			WWW www = OpenBundle(m_ResourcesInfos[aStreamedLevel] + STREAMED_SCENE_TAG, m_BundlesInfo[m_ResourcesInfos[aStreamedLevel]].m_Version);
			yield return www;
			if (!string.IsNullOrEmpty(www.error) || !www.isDone)
			{
				m_Logger.LogError("LoadStreamedLevel : Unable to load the corresponding streamed scene : " + www.error);
				yield break;
			}

			AssetBundle streamedBundle = www.assetBundle;
			
			yield return SceneManager.LoadSceneAsync(aStreamedLevel.name);

			CloseBundle(m_ResourcesInfos[aStreamedLevel] + STREAMED_SCENE_TAG);
		}

		/// <summary>
		/// Check if bundles are available. The bundle has to exist and has to be valid.
		/// </summary>
		/// <returns><c>true</c>, if bundle available is ready to load, <c>false</c> otherwise.</returns>
		/// <param name="aBundles">Array of asset bundles keys.</param>
		public bool IsBundleAvailable(params string[] aBundles)
		{
			return IsBundleAvailable(new List<string>(aBundles));
		}

		public bool IsBundleAvailable(List<string> aBundles)
		{
			foreach (string bundleKey in aBundles)
			{
				if (!m_BundlesInfo.ContainsKey(bundleKey))
				{
					return false;
				}
				if (!m_BundlesInfo[bundleKey].Valid)
				{
					return false;
				}
			}
			return true;
		}
		#endregion Bundle management

		#region Initialization

		public Coroutine<List<BundleInfos>> CheckFileIntegrity()
		{
			return this.StartCoroutine<List<BundleInfos>>(CheckFileIntegrity_Internal(new List<BundleInfos>()));
		}

		private IEnumerator CheckFileIntegrity_Internal(ICollection<BundleInfos> aList)
		{
			using (UnityEngine.WWW www = new UnityEngine.WWW(m_CurrentSettings.m_AssetsBundleRoot + m_CurrentSettings.m_AssetsBundleName))
			{
				yield return www;
				if (string.IsNullOrEmpty(www.error) && www.bytes != null)
				{
					AssetBundleData data = AssetBundleData.FromBytes(www.bytes);

					foreach (BundleInfos serverBundle in data.m_AssetBundleInfos)
					{
						string key = serverBundle.GetKeyName();
						
						if (ShouldWeGetThisBundle(key))
						{
							string localPath;
							if (!Application.isWebPlayer && m_BundlesInfo.ContainsKey(key) &&
							    m_BundlesInfo[key].m_Version  == serverBundle.m_Version && 
							    !string.IsNullOrEmpty(serverBundle.m_MD5))
							{
								localPath = m_DirectoryOutput + "/" + serverBundle.m_Path.Replace("/", "_");
							
								if (!ObreVik.MD5Hash.CompareHashToFile(serverBundle.m_MD5, localPath))
								{
									aList.Add(serverBundle);
								}
							}
							
							if (serverBundle.m_LinkedToStreamedScene && !Application.isWebPlayer)
							{
								localPath = m_DirectoryOutput + "/" + serverBundle.m_Path.Replace("/", "_").Replace(".assetbundle", ".unity3d");
							
								if (!ObreVik.MD5Hash.CompareHashToFile(serverBundle.m_SceneMD5, localPath))
								{
									aList.Add(serverBundle);
								}
							}
						}
					}
				}
				else
                {
					LogAssetBundleError(AssetBundleError.CheckIntegrityFailed, www.url, www.error);
				}
			}
			yield return aList;
		}

		/// <summary>
		/// This method will let you check if some bundles are available on the local disk
		/// and will download them. When the download is done, you receive a list of bundles
		/// in your callback. You can update the bundles of the list on the disk with Unpack.
		/// </summary>
		/// <param name="aBundleList">The list of bundles you want to download.</param>
		/// <param name="aProgression">A class that will let you have the progression of the download.</param>
		/// <param name="aCallback">Will return a list after the download is finished on a success, null otherwise.</param>
		public Coroutine DownloadBundles(List<BundleInfos> aBundleList, BundleDownloadProgress aProgression)
		{
			aProgression.Init(aBundleList);
			return StartCoroutine(DownloadBundles_Internal(aBundleList, aProgression));
		}
		
		public Coroutine DownloadBundles(List<BundleInfos> aBundleList)
		{
			return StartCoroutine(DownloadBundles_Internal(aBundleList, new BundleDownloadProgress()));
		}

		private IEnumerator DownloadBundles_Internal(List<BundleInfos> aBundleList, BundleDownloadProgress aProgression)
		{
			if (aBundleList != null)
			{
				if (aBundleList.Count == 0)
				{
					yield break;
				}

				bool failed = false;

				foreach (BundleInfos bundle in aBundleList)
				{
					string bundleKey = bundle.GetKeyName();
					string fullPath = GetAssetBundleTempDiskPosition(bundle.m_Path);
					WWW download = null;
					if (!Application.isWebPlayer && ObreVik.IO.File.Exists(fullPath) && ObreVik.MD5Hash.CompareHashToFile(bundle.m_MD5, fullPath))
					{
						download = new WWW("file:///" + fullPath);
					}

					if (download == null && !string.IsNullOrEmpty(bundle.m_MD5))
					{

						string cdn = m_CurrentSettings.m_AssetsBundleRoot.Substring(0, m_CurrentSettings.m_AssetsBundleRoot.LastIndexOf("/", StringComparison.Ordinal));
						cdn = cdn.Substring(0, cdn.LastIndexOf("/", StringComparison.Ordinal));
						if (Application.isWebPlayer)
						{
							download = UnityEngine.WWW.LoadFromCacheOrDownload(cdn + "/V" + bundle.m_Version + "/" + bundle.m_Path, bundle.m_Version);
						}
						else
						{
							download = new WWW(cdn + "/V" + bundle.m_Version + "/" + bundle.m_Path);
						}
					}

					int downloadProgress = aProgression.CurrentProgress;
					if (download != null)
					{
						while (!download.isDone && string.IsNullOrEmpty(download.error))
						{
							// Progress is estimated as the fraction done times the declared size,
							// rounded up. After the wait it is set to the full size whatever the
							// outcome.
							aProgression.SetProgression(Mathf.CeilToInt(downloadProgress + download.progress * bundle.m_Size));
							yield return null;
						}
						aProgression.SetProgression(Mathf.CeilToInt(downloadProgress + bundle.m_Size));

						if (!string.IsNullOrEmpty(download.error) || !download.isDone)
						{
							// Error
							LogAssetBundleError(AssetBundleError.DownloadFailed, download.url, download.error);
							failed = true;
						}
						else
						{
							try
							{
								// Reading assetBundle forces the data to be parsed. An exception
								// marks the download as failed.
								AssetBundle parsedBundle = download.assetBundle;
							}
							catch (Exception ex)
							{
								LogAssetBundleError(AssetBundleError.DownloadFailed, download.url, download.error);
								failed = true;
							}

						}

						if (!failed)
						{
							if (!SaveBundleOnDisk(download, fullPath))
							{
								m_Logger.LogWarning("Failed : " + bundleKey);
								failed = true;
							}
							else
                            {
								// Unload(false) frees the bundle but keeps any objects already
								// loaded from it.
								download.assetBundle.Unload(false);
							}
						}

						download.Dispose();
					}

					if (bundle.m_LinkedToStreamedScene)
					{
						string streamingTemporaryPath = GetAssetBundleTempDiskPosition(bundle.m_Path);
						streamingTemporaryPath = streamingTemporaryPath.Replace(".assetbundle", ".unity3d");
						WWW streamedScene = null;
						if (!Application.isWebPlayer && ObreVik.IO.File.Exists(streamingTemporaryPath))
						{
							using (Stream fileStream = ObreVik.IO.File.OpenRead(streamingTemporaryPath))
							{
								using (BinaryReader reader = new BinaryReader(fileStream))
								{
									string fileHash = ObreVik.MD5Hash.GetHash(reader.ReadBytes((int)fileStream.Length));
									if (fileHash == bundle.m_MD5)
									{
										streamedScene = new WWW("file:///" + streamingTemporaryPath);
									}
								}
							}
						}

						if (streamedScene == null)
						{
							string fullBundlePath = m_CurrentSettings.m_AssetsBundleRoot + "../V" + bundle.m_Version + "/" + bundle.m_Path.Replace(".assetbundle", ".unity3d");
							if (Application.isWebPlayer)
							{
								streamedScene = UnityEngine.WWW.LoadFromCacheOrDownload(fullBundlePath, bundle.m_Version);
							}
							else
                            {
								streamedScene = new WWW(fullBundlePath);
							}
						}

						downloadProgress = aProgression.CurrentProgress;
						while (!streamedScene.isDone)
						{
							aProgression.SetProgression(Mathf.CeilToInt(downloadProgress + streamedScene.progress * bundle.m_StreamedSceneSize));
							yield return null;
						}
						aProgression.SetProgression(Mathf.CeilToInt(downloadProgress + bundle.m_StreamedSceneSize));

						if (!string.IsNullOrEmpty(streamedScene.error) || !streamedScene.isDone)
						{
							// Error
							LogAssetBundleError(AssetBundleError.DownloadFailed, streamedScene.url, streamedScene.error);
							failed = true;
						}
						else if (!Application.isWebPlayer && !SaveWwwOnDisk(streamedScene.bytes, streamedScene.url, streamingTemporaryPath))
						{
							m_Logger.LogWarning("Failed : " + streamingTemporaryPath);
							failed = true;
						}

						streamedScene.Dispose();
						streamedScene = null;
					}

					// The first failure stops the loop. Nothing is finalized, and earlier temp
					// files stay on disk.
					if (failed)
					{
						break;
					}
					download = null;
				}
				if (!failed)
					FinalizeUpdate(aBundleList);
			}
		}

		private void FinalizeUpdate(List<BundleInfos> aBundleList)
		{
			foreach (BundleInfos bundle in aBundleList)
			{
				string bundleKey = bundle.GetKeyName();

				UpdateResourcesInfos(bundleKey, bundle);

				if (!string.IsNullOrEmpty(bundle.m_MD5))
				{
					m_FileWriter.Move(GetAssetBundleTempDiskPosition(bundle.m_Path), GetAssetBundleDiskPosition(bundle.m_Path));
				}

				if (bundle.m_LinkedToStreamedScene)
				{
					m_FileWriter.Move(GetAssetBundleTempDiskPosition(bundle.m_Path).Replace(".assetbundle", ".unity3d"), GetAssetBundleDiskPosition(bundle.m_Path).Replace(".assetbundle", ".unity3d"));
					BundleInfos streamedBundle = new BundleInfos(
						aBundlePath: bundle.m_Path.Replace(".assetbundle", ".unity3d"),
						aVersion: bundle.m_Version,
						aBundleSize: bundle.m_StreamedSceneSize,
						aMD5: bundle.m_SceneMD5,
						aLinkedToStreamedScene: false,
						aStreamedSceneSize: 0,
						aStreamedSceneMD5: string.Empty
					);

					if (m_BundlesInfo.ContainsKey(bundleKey + STREAMED_SCENE_TAG))
					{
						m_BundlesInfo[bundleKey + STREAMED_SCENE_TAG] = streamedBundle;
					}
else
                    {
						m_BundlesInfo.Add(bundleKey + STREAMED_SCENE_TAG, streamedBundle);
					}
					m_BundlesInfo[bundleKey + STREAMED_SCENE_TAG].Valid = true;
				}

				if (m_BundlesInfo.ContainsKey(bundleKey))
				{
					m_BundlesInfo[bundleKey] = bundle;
				}
else
                {
					m_BundlesInfo.Add(bundleKey, bundle);
				}
				m_BundlesInfo[bundleKey].Valid = true;
			}

			ProfileManager.InstanceQuick.SaveDataToFile(DATA_FILE_NAME, false);
			
			if(m_ExistingResourcesLookup != null)
			{
				m_ExistingResourcesLookup.Clear();
				m_ExistingResourcesLookup = null;
			}
		}
		
		#endregion

		#region AssetBundle Open/Close Method

		/// <summary>
		///	Open an Assetbundle in order to have access to it's content. <br>
		/// This can let you LoadDataFromBundle of the assetbundle. <br>
		/// The difference with a classic UnityLoading is that the assetbundle is created <br>
		/// with separate asset. you can load one Data with its dependency and not load the <br>
		/// other ones that aren't assign to it in your prefab. <br>
		//  We are keeping track of how many times an assetbundle is opened, so we do not <br>
		/// need to open it twice or close it twice. But you may close the assetbundle as <br>
		/// many times without breaking anything. But please, verify that you have opened it <br>
		/// and you have not closed it. This will also destroy every asset in the memory. <br>
		/// You will not be able to call LoadDataFromBundle anymore. To do so, you have to reload <br>
		/// the assetbundle.
		/// </summary>
		/// <param name="aBundleKey">Filename of the bundle in local memory with the .assetbundle extension.</param>
		/// <param name="aVersion">Asset version.</param>
		public WWW OpenBundle(string aBundleKey)
		{
			int version;
			if (m_BundlesInfo.ContainsKey(aBundleKey))
			{
				version = m_BundlesInfo[aBundleKey].m_Version;
			}
else
            {
				m_Logger.LogError("This Bundle does not exist : " + aBundleKey);
				return null;
			}

			return OpenBundle(aBundleKey, version);
		}

		private WWW OpenBundle(string aBundleKey, int aVersion)
		{
			// Open bundles are shared and reference counted, so each OpenBundle needs a matching
			// CloseBundle.
			if (m_OpenedBundles.ContainsKey(aBundleKey))
			{
				m_OpenedBundles[aBundleKey].m_Request++;
				return m_OpenedBundles[aBundleKey].m_Bundle;
			}
			if (m_BundlesInfo[aBundleKey].Valid)
			{
				WWW request;
				if (Application.isWebPlayer)
				{
					request = UnityEngine.WWW.LoadFromCacheOrDownload(m_CurrentSettings.m_AssetsBundleRoot + "../V" + aVersion + "/" + m_BundlesInfo[aBundleKey].m_Path, aVersion);
				}
else
                {
                    // Local files also go through the version-keyed cache.
                    request = UnityEngine.WWW.LoadFromCacheOrDownload("file:///" + GetAssetBundleDiskPosition(m_BundlesInfo[aBundleKey].m_Path), aVersion);
                }
				m_OpenedBundles.Add(aBundleKey, new OpenedBundle(request));
				return m_OpenedBundles[aBundleKey].m_Bundle;
			}
else
            {
				m_Logger.LogError("The Bundle " + aBundleKey + " is not yet made available. Was it downloaded");
				return null;
			}
		}

		/// <summary>
		/// Tell the manager that the assetbundle won't be used anymore. It won't close <br>
		/// the assetbundle immediatly ummediatly. It will probably do nothing. This assure that <br>
		/// the bundle won't be closed while someone needs it. This is the correct way to close an bundle.
		/// <see cref="OpenBundle"/>
		/// </summary>
		/// <param name="aBundleKey">Filename of the bundle in local memory.</param>
		public void CloseBundle(string aBundleKey)
		{
			if (m_OpenedBundles.ContainsKey(aBundleKey))
			{
				OpenedBundle bundle = m_OpenedBundles[aBundleKey];
				// The count is decremented and then clamped to zero below, so extra CloseBundle
				// calls leave it at zero.
				int remainingRequests = --bundle.m_Request; // unity 5.1.2 bug
				if (remainingRequests <= 0)
				{
					m_OpenedBundles[aBundleKey].m_Request = 0;

					// tu sembles souhaiter fermer le bundle immédiatement a partir du moment ou il n'est pas 
					// dans la liste des bundles à fermer automatiquement
					if (!m_OpenedBundlesTimer.ContainsKey(aBundleKey))
					{
						m_OpenedBundles[aBundleKey].CloseBundle();
						m_OpenedBundles.Remove(aBundleKey);
					}
				}
			}
		}
		
		private void TryCloseBundle(string aBundleKey)
		{
			if (m_OpenedBundles[aBundleKey].m_Request <= 0)
			{
				m_OpenedBundles[aBundleKey].CloseBundle();
				m_OpenedBundles.Remove(aBundleKey);
			}
		}
		
		private WWW OpenBundleForTime(string aBundleKey, float aTimeToClose)
		{
			WWW result = OpenBundle(aBundleKey, m_BundlesInfo[aBundleKey].m_Version);
			if (result != null)
			{
				if (m_OpenedBundlesTimer.ContainsKey(aBundleKey))
				{
					// Keeps the longer of the remaining time and the requested time.
					if (aTimeToClose > m_OpenedBundlesTimer[aBundleKey])
					{
						m_OpenedBundlesTimer[aBundleKey] = aTimeToClose;
					}
				}
else
                {
					m_OpenedBundlesTimer.Add(aBundleKey, aTimeToClose);

					// timer count = 1 => Count was 0, timer stopped
					if (m_OpenedBundlesTimer.Count == 1)
					{
						StartCoroutine(CloseBundleForTime());
					}
				}
			}
			return result;
		}

		private IEnumerator CloseBundleForTime()
		{
			while (m_OpenedBundlesTimer.Count > 0)
			{
				float timer = Time.realtimeSinceStartup;
				yield return new WaitForSeconds(0.5f);
				// WaitForSeconds follows scaled time, so the real elapsed seconds are measured and
				// subtracted instead.
				timer = Time.realtimeSinceStartup - timer;
				// The keys are copied because entries are changed and removed inside the loop.
				foreach (string key in new List<string>(m_OpenedBundlesTimer.Keys))
				{
					m_OpenedBundlesTimer[key] = m_OpenedBundlesTimer[key] - timer;
					if (m_OpenedBundlesTimer[key] <= 0)
					{
						m_OpenedBundlesTimer.Remove(key);
						TryCloseBundle(key);
					}
				}
			}
		}
		#endregion

		private IEnumerator SendUnityWebRequestAndValidateTimeout(UnityWebRequest aRequest, float aTimeout = 20.0f)
		{
			float lastIdleTime = Time.realtimeSinceStartup;
			float currentWaitedTime = 0;
			float lastDownloadProgress = aRequest.downloadProgress;
			
			bool hasTimedOut = false;
			aRequest.Send();
			// Only time without progress counts toward the timeout, and any progress resets it.
			// With aTimeout 20, a request stalled for 25 seconds is aborted, while one that
			// advances every few seconds never is.
			while(!hasTimedOut && !aRequest.isDone && !aRequest.isError && !m_UpdateFailed)
			{
				yield return null;
					
				if(lastDownloadProgress == aRequest.downloadProgress)
				{
					currentWaitedTime += (Time.realtimeSinceStartup - lastIdleTime);
					hasTimedOut = currentWaitedTime > aTimeout;
				}
else
                {
					currentWaitedTime = 0;
				}
				lastDownloadProgress = aRequest.downloadProgress;
				lastIdleTime = Time.realtimeSinceStartup;
			}
			
			// This also aborts when another download has already flagged the update as failed.
			if((hasTimedOut && !aRequest.isDone && !aRequest.isError) || m_UpdateFailed)
			{
				aRequest.Abort();
			}
		}
	}
}
