// Engine stand-in: AssetBundleRequest, the AsyncOperation of AssetBundle.LoadAssetAsync.
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}
}
