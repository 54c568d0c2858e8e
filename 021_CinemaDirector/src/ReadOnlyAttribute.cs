/*
 * Declares an empty attribute; deriving from PropertyAttribute lets Unity property drawers target
 * fields marked with it.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
