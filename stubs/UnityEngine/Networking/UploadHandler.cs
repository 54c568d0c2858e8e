// Engine stand-in: UploadHandler, the body a UnityWebRequest sends.
namespace UnityEngine.Networking
{
	public class UploadHandler
	{
		internal byte[] m_Data;

		public byte[] data { get { return m_Data; } }
	}
}
