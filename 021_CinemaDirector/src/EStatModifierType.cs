using UnityEngine;
using BelmeZa;

public enum EStatModifierType
{
    None = -1,

	/// <summary>
	/// Values index stat data, so inserting or reordering entries shifts every stat after it.
	/// </summary>
	Attack = 0,//Never change order
	Defense,
	HitPoint,
	CriticalChance,
	Speed,
}
