// Engine stand-in: CanvasUpdate, the stages of a canvas rebuild.
namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }
}
