/*
 * Formats a Color as #RRGGBB, truncating each channel and ignoring alpha.
 */
using UnityEngine;

public class ColorUtil {

		public static string ColorToHex(Color aColor)
		{
				string hex = string.Format ("#{0:X2}{1:X2}{2:X2}", (int)(aColor.r * 255), (int)(aColor.g * 255), (int)(aColor.b * 255));
				return hex;

		}


}
