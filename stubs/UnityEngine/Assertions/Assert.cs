// Engine stand-in: UnityEngine.Assertions; files import the namespace but call nothing in it.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
