// Engine stand-in: PhysicMaterial, the surface a Collider is given; the code only hands it around.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}
}
