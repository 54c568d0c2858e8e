/*
 * Marker property attribute with no data; its parameterless constructor does nothing.
 */
using UnityEngine;

public class CinemaReadOnlyAttribute : PropertyAttribute
{
	public CinemaReadOnlyAttribute()
	{
	}
}
