// Engine stand-in: DownloadHandlerBuffer, keeps the received bytes in memory.
namespace UnityEngine.Networking
{
	public class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
