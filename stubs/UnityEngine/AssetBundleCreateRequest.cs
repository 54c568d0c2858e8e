// Engine stand-in: AssetBundleCreateRequest, the AsyncOperation of AssetBundle.LoadFromFileAsync.
namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_AssetBundle;
		public AssetBundle assetBundle { get { return m_AssetBundle; } }
	}
}
