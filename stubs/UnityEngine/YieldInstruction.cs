// Engine stand-in: YieldInstruction, the base of the engine's coroutine waits.
namespace UnityEngine
{
	public class YieldInstruction { }
}
