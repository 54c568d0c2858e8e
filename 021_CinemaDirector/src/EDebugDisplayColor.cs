/*
 * Named debug text colors, with Default at 0 and twenty-two colors numbered 1 to 22.
 */
using UnityEngine;

public enum EDebugDisplayColor
{
	Default = 0,
	aqua,
	black,
	blue,
	brown,
	cyan,
	darkblue,
	fuchsia,
	green,
	grey,
	lightblue,
	lime,
	magenta,
	maroon,
	navy,
	olive,
	orange,
	purple,
	red,
	silver,
	teal,
	white,
	yellow,
}
