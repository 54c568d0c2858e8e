// Engine stand-in: PhysicMaterial, the surface a Collider is given; its dynamic friction slows the bodies sliding on it
// (Physics' fixed step).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction { get; set; } = 0.6f;
	}
}
