// Engine stand-in: QueryTriggerInteraction, whether Physics queries see trigger colliders (UseGlobal: they do).
namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
}
