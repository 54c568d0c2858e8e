// Engine stand-in: the UnityAction delegates (no argument or one).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
}
