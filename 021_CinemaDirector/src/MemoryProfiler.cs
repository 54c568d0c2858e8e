/*
 * Measures how much runtime memory loaded Unity objects take by summing
 * Profiler.GetRuntimeMemorySize over Resources.FindObjectsOfTypeAll. The total is cached with a
 * running min and max, and reading a property rescans at most once per second of unscaled time.
 * TakeGlobalMemorySnaphot stores the total, and optionally a per-type breakdown, in one
 * GlobalMemorySnapshotData per enum key for later display. TakeObjectsInMemorySnapshot records
 * every object and writes a CSV that splits them into new and previously seen ones. It then keeps
 * that snapshot as the baseline for the next call.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Byte counts for one global snapshot; the breakdown fields stay zero unless the profiler's
/// extreme flag was on when it was taken.
/// </summary>
public class GlobalMemorySnapshotData
{
	public float m_TotalMemoryInByte;
	public float m_TextureMemoryInByte;
	public float m_MeshMemoryInByte;
	public float m_AnimationMemoryInByte;
	public float m_ParticleMemoryInByte;
	public float m_AudioMemoryInByte;

	public void Reset()
	{
		m_TotalMemoryInByte = 0;
		m_TextureMemoryInByte = 0;
		m_MeshMemoryInByte = 0;
		m_AnimationMemoryInByte = 0;
		m_ParticleMemoryInByte = 0;
		m_AudioMemoryInByte = 0;
	}

	/// <summary>
	/// Builds a tab-separated line in megabytes by multiplying each byte count by
	/// BYTES_IN_MEGABYTES, so 3,145,728 bytes shows as 3. Whether the breakdown is added depends on
	/// the profiler's flag at display time, not at capture time.
	/// </summary>
	public string FormatDataForDisplay()
	{
		string textToDisplay = string.Empty;
		MemoryProfiler __profiler = BelmeZa.MonoSingleton<ApplicationManager>.Instance.MemoryProfiler;

		textToDisplay += "Total: " + (m_TotalMemoryInByte * MemoryProfiler.BYTES_IN_MEGABYTES);

		if (__profiler.EnableExtreMemoryProfiling)
		{
			textToDisplay += "\tTexture: " + (m_TextureMemoryInByte * MemoryProfiler.BYTES_IN_MEGABYTES);
			textToDisplay += "\tMesh: " + (m_MeshMemoryInByte * MemoryProfiler.BYTES_IN_MEGABYTES);
			textToDisplay += "\tAnimation: " + (m_AnimationMemoryInByte * MemoryProfiler.BYTES_IN_MEGABYTES);
			textToDisplay += "\tParticle: " + (m_ParticleMemoryInByte * MemoryProfiler.BYTES_IN_MEGABYTES);
			textToDisplay += "\tAudio: " + (m_AudioMemoryInByte * MemoryProfiler.BYTES_IN_MEGABYTES);
		}

		return textToDisplay;
	}
}


public class MemoryProfiler
{
	/// <summary>
	/// Record for one object, used both to compare two object snapshots and to write one CSV row.
	/// </summary>
	struct ObjectSnapshot
	{
		public string m_Name;
		public int m_GUID;
		public string m_RootPath;
		public string m_Type;
		public int m_MemSizeInBytes;

		public void Init(UnityEngine.Object aObject, int aObjectMemoryInBytes)
		{
			m_Name = aObject.name;
			m_GUID = aObject.GetInstanceID();

			// Only GameObjects get a root path; for any other object m_RootPath stays null.
			if (aObject is GameObject)
			{
				m_RootPath = BuildPathFromRoot(aObject as GameObject);
			}

			m_Type = aObject.GetType().FullName;
			m_MemSizeInBytes = aObjectMemoryInBytes;
		}

		/// <summary>
		/// Two records match when they share an instance ID, or when name, type name and root path
		/// are all equal, so an object recreated under a new ID still counts as already seen.
		/// </summary>
		public bool IsTheSame(ObjectSnapshot aSnapshotObject)
		{
			if (m_GUID == aSnapshotObject.m_GUID)
			{
				return true;
			}

			if (m_Name == aSnapshotObject.m_Name && m_Type == aSnapshotObject.m_Type && m_RootPath == aSnapshotObject.m_RootPath)
			{
				return true;
			}

			return false;
		}

		public string ToCsvData()
		{
			return string.Format(DUMP_OBJECT_DATA_FORMAT, m_Name, m_Type, m_GUID, m_RootPath, m_MemSizeInBytes);
		}

		private string BuildPathFromRoot(GameObject aGameObject)
		{
			string rootPath = string.Empty;
			return rootPath;
		}
	}

	/// <summary>
	/// Results of the last full scan; the Kb and Mb values are truncated from the byte total.
	/// </summary>
	int m_TotalResourcesMemoryInMb = 0;
	int m_TotalResourcesMemoryInKb = 0;
	int m_TotalResourcesMemoryInByte = 0;
	float m_LastResourcesMemoryUpdateTime = 0f;

	/// <summary>
	/// Lowest and highest totals seen across all scans; a minimum of 0 means no scan has run yet.
	/// </summary>
	int m_MinMemoryInBytes = 0;
	int m_MaxMemoryInBytes = 0;

	/// <summary>
	/// m_LastSnapshot is the baseline for the next dump and starts as an empty array;
	/// m_CurrentSnapshot holds data only between a snapshotting scan and PrepareForNextSnapshot.
	/// </summary>
	ObjectSnapshot[] m_LastSnapshot;
	ObjectSnapshot[] m_CurrentSnapshot;

	Dictionary<EGlobalMemorySnapshotType, GlobalMemorySnapshotData> m_LoadingMemorySnapshotByType;

	bool m_EnableExtreMemoryProfiling = false;
	bool m_EnableMemoryProfiling = false;

	/// <summary>
	/// Semicolon-separated CSV with one row per object, written under
	/// Application.persistentDataPath.
	/// </summary>
	const string DUMP_FILE_FORMAT = "{0}/MemoryDump.csv";
	const string DUMP_OBJECT_DATA_FORMAT = "{0};{1};{2};{3};{4}\n";
	const string DUMP_DATA_HEADER = ("Name;Type;GUID;RootPath;SizeInBytes\n");

	const int BYTES_IN_KILOBYTE = 1024;
	const int KILOBYTES_IN_MEGABYTE = 1024;

	/// <summary>
	/// A multiplier, not a divisor: bytes times this gives megabytes, e.g. 2,097,152 × 1/1,048,576
	/// = 2.
	/// </summary>
	public const float BYTES_IN_MEGABYTES = (1f / (KILOBYTES_IN_MEGABYTE * BYTES_IN_KILOBYTE));

	const float MEMORY_UPDATE_TIME = 1f;

	/// <summary>
	/// Creates and zeroes one GlobalMemorySnapshotData for each enum value 0 through 16, so lookups
	/// with those keys find an entry; any other key throws KeyNotFoundException.
	/// </summary>
	public MemoryProfiler()
	{
		int __nbSnapshotTypes = 17;
		m_LastSnapshot = new ObjectSnapshot[0];
		m_LoadingMemorySnapshotByType = new Dictionary<EGlobalMemorySnapshotType, GlobalMemorySnapshotData>();

		for (int i = 0; i < __nbSnapshotTypes; i++)
		{
			GlobalMemorySnapshotData __data = new GlobalMemorySnapshotData();
			__data.Reset();
			m_LoadingMemorySnapshotByType[(EGlobalMemorySnapshotType)i] = __data;
		}
	}

	/// <summary>
	/// Scans every loaded object once and sums their runtime sizes. When asked, it also fills
	/// m_CurrentSnapshot with one record per object, in scan order. The sum then updates the cached
	/// counters and the time of the last scan.
	/// </summary>
	void RefreshTotalResourcesMemory(bool aTakeObjectsInMemorySnapshot = false)
	{
		UnityEngine.Object[] __allObjectInMemory = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));

		int __totalMemoryInBytes = 0;

		int __currentResourceMemory = 0;
		int __currentIndex = 0;

		if (aTakeObjectsInMemorySnapshot)
		{
			m_CurrentSnapshot = new ObjectSnapshot[__allObjectInMemory.Length];
		}

		foreach (UnityEngine.Object __resource in __allObjectInMemory)
		{
			__currentResourceMemory = UnityEngine.Profiling.Profiler.GetRuntimeMemorySize(__resource);
			__totalMemoryInBytes += __currentResourceMemory;

			if (aTakeObjectsInMemorySnapshot)
			{
				ObjectSnapshot __currentSnapShot = new ObjectSnapshot();
				__currentSnapShot.Init(__resource, __currentResourceMemory);

				m_CurrentSnapshot[__currentIndex] = __currentSnapShot;
			}

			// The index advances for every object so the snapshot array lines up with the scan
			// order.
			__currentIndex++;
		}

		RefreshMemoryVariables(__totalMemoryInBytes);
	}

	public void ForceRefreshTotalResourcesMemory()
	{
		RefreshTotalResourcesMemory();
	}

	/// <summary>
	/// Runs the same scan limited to one type; the result is not cached, so each call does a full
	/// FindObjectsOfTypeAll.
	/// </summary>
	public int GetTotalMemoryByResourceTypeInByte(Type aResourceType)
	{
		UnityEngine.Object[] __allObjectInMemory = Resources.FindObjectsOfTypeAll(aResourceType);

		int __totalMemoryInBytes = 0;

		int __currentResourceMemory = 0;

		foreach (UnityEngine.Object __resource in __allObjectInMemory)
		{
			__currentResourceMemory = UnityEngine.Profiling.Profiler.GetRuntimeMemorySize(__resource);
			__totalMemoryInBytes += __currentResourceMemory;
		}

		return __totalMemoryInBytes;
	}

	public int GetTotalTextureMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(Texture));
	}

	public int GetTotalMeshMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(Mesh));
	}

	public int GetTotalParticleSystemMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(ParticleSystem));
	}

	public int GetTotalAnimationClipMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(AnimationClip));
	}

	public int GetTotalAudioManagerMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(BelmeZa.AudioManager));
	}

	public int GetTotalAudioClipMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(AudioClip));
	}

	public int GetTotalAudioSourceMemoryInByte()
	{
		return GetTotalMemoryByResourceTypeInByte(typeof(AudioSource));
	}

	/// <summary>
	/// Counts AudioManager components, audio clips and audio sources together, with three separate
	/// scans.
	/// </summary>
	public int GetTotalAudioMemoryInByte()
	{
		int __totalMemory = GetTotalAudioManagerMemoryInByte();
		__totalMemory += GetTotalAudioClipMemoryInByte();
		__totalMemory += GetTotalAudioSourceMemoryInByte();

		return __totalMemory;
	}

	/// <summary>
	/// Integer division truncates: 5,000,000 bytes gives 4,882 KB, which then gives 4 MB.
	/// </summary>
	void RefreshMemoryVariables(int aMemoryInbytes)
	{
		// A minimum of zero is treated as unset, so the first scan always seeds it.
		if (m_MinMemoryInBytes == 0 || aMemoryInbytes < m_MinMemoryInBytes)
		{
			m_MinMemoryInBytes = aMemoryInbytes;
		}

		if (aMemoryInbytes > m_MaxMemoryInBytes)
		{
			m_MaxMemoryInBytes = aMemoryInbytes;
		}

		m_TotalResourcesMemoryInByte = aMemoryInbytes;
		m_TotalResourcesMemoryInKb = (aMemoryInbytes / BYTES_IN_KILOBYTE);
		m_TotalResourcesMemoryInMb = (m_TotalResourcesMemoryInKb / KILOBYTES_IN_MEGABYTE);

		m_LastResourcesMemoryUpdateTime = Time.unscaledTime;
	}

	/// <summary>
	/// Rescans only if at least MEMORY_UPDATE_TIME seconds of unscaled time have passed since the
	/// last scan; otherwise the cached values stand.
	/// </summary>
	void RefreshMemoryCounter()
	{
		float __timeDiff = Time.unscaledTime - m_LastResourcesMemoryUpdateTime;
		if (__timeDiff >= MEMORY_UPDATE_TIME)
		{
			RefreshTotalResourcesMemory();
		}
	}

	/// <summary>
	/// Needs m_CurrentSnapshot filled by a snapshotting scan. Objects that match any record of the
	/// previous snapshot go to the persistent section and the rest go to the new section. On the
	/// first call the baseline is empty, so every object counts as new. Any earlier dump file is
	/// deleted and replaced.
	/// </summary>
	void DumpMemorySnapShotResult()
	{
		string __filePath = string.Format(DUMP_FILE_FORMAT, Application.persistentDataPath);
		string __newObjectsText = string.Empty;
		string __persistentData = string.Empty;

		if (File.Exists(__filePath))
		{
			File.Delete(__filePath);
		}

		foreach (ObjectSnapshot __objectSnapshot in m_CurrentSnapshot)
		{
			if (IsObjectSnapshotPresentInSnapshot(__objectSnapshot, m_LastSnapshot))
			{
				__persistentData += __objectSnapshot.ToCsvData();
			}
			else
			{
				__newObjectsText += __objectSnapshot.ToCsvData();
			}
		}

		string __textData = GetMemorySnapShotTextCsv(__newObjectsText, __persistentData);

		File.WriteAllText(__filePath, __textData);
	}

	/// <summary>
	/// Linear search that stops at the first match, so its cost grows with the size of both
	/// snapshots.
	/// </summary>
	bool IsObjectSnapshotPresentInSnapshot(ObjectSnapshot aObjSnapshot, ObjectSnapshot[] aSnapshotInfo)
	{
		bool presentInSnapshot = false;
		foreach(ObjectSnapshot __objInfo in aSnapshotInfo)
		{
			if (aObjSnapshot.IsTheSame(__objInfo))
			{
				presentInSnapshot = true;
				break;
			}
		}
		return presentInSnapshot;
	}

	/// <summary>
	/// Writes three sections, each with its own header and separated by blank lines: new objects,
	/// persistent objects, then every object of the current snapshot.
	/// </summary>
	string GetMemorySnapShotTextCsv(string aNewObjectsText, string aPersistentObjectsText)
	{
		string __csvData = string.Empty;

		__csvData += DUMP_DATA_HEADER;
		__csvData += aNewObjectsText;
		__csvData += "\n\n\n\n";
		__csvData += DUMP_DATA_HEADER;
		__csvData += aPersistentObjectsText;
		__csvData += "\n\n\n\n";
		__csvData += DUMP_DATA_HEADER;

		foreach (ObjectSnapshot __objectSnapshot in m_CurrentSnapshot)
		{
			__csvData += __objectSnapshot.ToCsvData();
		}

		return __csvData;
	}

	/// <summary>
	/// The current snapshot becomes the baseline, so the next dump reports objects relative to this
	/// one.
	/// </summary>
	void PrepareForNextSnapshot()
	{
		m_LastSnapshot = m_CurrentSnapshot;
		m_CurrentSnapshot = null;
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to this method are dropped at compile time
	/// unless ENABLE_MEMORY_PROFILER is defined where the call is made.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_MEMORY_PROFILER")]
	public void TakeGlobalMemorySnaphot(EGlobalMemorySnapshotType aType)
	{
		// Reuses the entry created in the constructor for this key and zeroes it, so breakdown
		// values from an earlier snapshot don't linger.
		GlobalMemorySnapshotData __data = m_LoadingMemorySnapshotByType[aType];
		__data.Reset();

		// Refresh toutes les variables mais on snapshot pas les objets
		RefreshTotalResourcesMemory(false);

		__data.m_TotalMemoryInByte = m_TotalResourcesMemoryInByte;

		// Each per-type sum rescans the objects of its type, so this path costs several extra
		// scans.
		if (m_EnableExtreMemoryProfiling)
		{
			__data.m_TextureMemoryInByte = GetTotalTextureMemoryInByte();
			__data.m_MeshMemoryInByte = GetTotalMeshMemoryInByte();
			__data.m_AnimationMemoryInByte = GetTotalAnimationClipMemoryInByte();
			__data.m_ParticleMemoryInByte = GetTotalParticleSystemMemoryInByte();
			__data.m_AudioMemoryInByte = GetTotalAudioMemoryInByte();
		}
	}

	// permet au memory profiler de mettre à jour ses valeurs (local et global)
	public void TakeObjectsInMemorySnapshot()
	{
		// The order matters: the scan fills m_CurrentSnapshot, the dump compares it with
		// m_LastSnapshot, and only then does it become the baseline.
		RefreshTotalResourcesMemory(true);
		DumpMemorySnapShotResult();
		PrepareForNextSnapshot();
	}

	public GlobalMemorySnapshotData GetMemorySnapshotByType(EGlobalMemorySnapshotType aType)
	{
		return m_LoadingMemorySnapshotByType[aType];
	}

	// pour debug seulement : Mo
	public int TotalResourcesMemoryInMb
	{
		get
		{
			// Reading any of these counters may trigger a full object scan through
			// RefreshMemoryCounter.
			RefreshMemoryCounter();
			return m_TotalResourcesMemoryInMb;
		}
	}

	// pour debug seulement : Kilo
	public int TotalResourcesMemoryInKb
	{
		get
		{
			RefreshMemoryCounter();
			return m_TotalResourcesMemoryInKb;
		}
	}

	// utile : bytes
	public int TotalResourcesMemoryInBytes
	{
		get
		{
			RefreshMemoryCounter();
			return m_TotalResourcesMemoryInByte;
		}
	}

	// pour info: bytes
	public int MinMemoryInBytes
	{
		get
		{
			RefreshMemoryCounter();
			return m_MinMemoryInBytes;
		}
	}

	// pour info: bytes
	public int MaxMemoryInBytes
	{
		get
		{
			RefreshMemoryCounter();
			return m_MaxMemoryInBytes;
		}
	}

	public bool EnableExtreMemoryProfiling
	{
		set
		{
			m_EnableExtreMemoryProfiling = value;
		}
		get
		{
			return m_EnableExtreMemoryProfiling;
		}
	}

	public bool EnableMemoryProfiling
	{
		set
		{
			m_EnableMemoryProfiling = value;
		}
		get
		{
			return m_EnableMemoryProfiling;
		}
	}
}
