/*
 * Formats a color as an uppercase hex string "#RRGGBBAA", two digits per channel, for rich-text
 * color tags.
 */
using UnityEngine;

namespace BelmeZa
{
   public static class ColorExtensions
   {
      public static string ToColorTag(this Color aColor)
      {
         // The Color32 conversion maps each 0–1 channel to 0–255, so opaque red gives "#FF0000FF".
         Color32 color32 = aColor;
         return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color32.r, color32.g, color32.b, color32.a);
      }

      public static string ToColorTag(this Color32 aColor)
      {
         return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", aColor.r, aColor.g, aColor.b, aColor.a);
      }
   }
}
