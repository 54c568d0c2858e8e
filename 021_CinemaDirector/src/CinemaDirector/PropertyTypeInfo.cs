/*
 * Enumerates the kinds of value a property can hold, plus None.
 */
namespace CinemaDirector
{

	public enum PropertyTypeInfo
	{
		Color,
		Double,
		Float,
		Int,
		Long,
		None,
		Quaternion,
		Vector2,
		Vector3,
		Vector4,
	}

}
