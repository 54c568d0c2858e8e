/*
 * Generic base holding one serialized enum value, m_EnumValue, whose type subclasses fix.
 */
using UnityEngine;

public abstract class EnumSelector<T>
{
	[SerializeField]
	public T m_EnumValue;
}
