// Stand-in for the Vuforia library: the tracker manager with its object tracker and data sets (a data set loads when its
// file exists); a tracker runs between Start and Stop.
using System.IO;

namespace Vuforia
{
	public class VuforiaUnity
	{
		public enum StorageType { STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
	}

	public class TrackerManager
	{
		private static readonly TrackerManager s_Instance = new TrackerManager();
		private readonly ObjectTracker m_ObjectTracker = new ObjectTracker();

		public static TrackerManager Instance { get { return s_Instance; } }

		public T GetTracker<T>() where T : Tracker { return m_ObjectTracker as T; }
	}

	public abstract class Tracker
	{
		public bool IsActive { get; private set; }
		public bool Start() { IsActive = true; return true; }
		public void Stop() { IsActive = false; }
	}

	public class ObjectTracker : Tracker
	{
		public DataSet CreateDataSet() { return new DataSet(); }
		public bool ActivateDataSet(DataSet aDataSet) { return true; }
	}

	public class DataSet
	{
		public static bool Exists(string aPath, VuforiaUnity.StorageType aStorageType) { return File.Exists(aPath); }
		public bool Load(string aPath, VuforiaUnity.StorageType aStorageType) { return Exists(aPath, aStorageType); }
	}
}
