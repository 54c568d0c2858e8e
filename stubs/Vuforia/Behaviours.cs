// Stand-in for the Vuforia library: the behaviours scenes carry (camera background, trackables, the platform player); they
// hold no behaviour of their own.
using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// The player is ignored in this stub; in Vuforia, this call sets the platform player the
	/// behaviour uses.
	/// </summary>
	public interface IUnityPlayer { }
	public class NullUnityPlayer : IUnityPlayer { }
	public class AndroidUnityPlayer : IUnityPlayer { }
	public class IOSUnityPlayer : IUnityPlayer { }
	public class PlayModeUnityPlayer : IUnityPlayer { }

	public static class QCARRuntimeUtilities
	{
		public static bool IsPlayMode() { return Application.isEditor; }
	}

	public abstract class QCARAbstractBehaviour : MonoBehaviour
	{
		public void SetUnityPlayerImplementation(IUnityPlayer aPlayer) { }
	}

	public class ComponentFactoryStarterBehaviour : MonoBehaviour { }
	public abstract class KeepAliveAbstractBehaviour : MonoBehaviour { }
	public abstract class MarkerAbstractBehaviour : MonoBehaviour { }
	public abstract class SmartTerrainTrackerAbstractBehaviour : MonoBehaviour { }
	public abstract class VideoTextureRendererAbstractBehaviour : MonoBehaviour { }
	public abstract class WebCamAbstractBehaviour : MonoBehaviour { }
	public class BackgroundPlaneBehaviour : MonoBehaviour { }
	public class DefaultTrackableEventHandler : MonoBehaviour { }
}
