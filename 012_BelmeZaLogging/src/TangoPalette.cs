/*
 * Fixed colours for drawing log levels, named after shades of the Tango palette.
 */
using UnityEngine;

namespace BelmeZa.Logging
{
    /// <summary>
    /// The Tango desktop palette shades the log levels are drawn in.
    /// </summary>
    public static class TangoPalette
    {
        /// <summary>
        /// Components are red, green, blue and alpha bytes, and every entry is fully opaque. Within
        /// one hue the lower number is the lighter shade, e.g. ORANGE_1 (0xfc, 0xaf, 0x3e) against
        /// ORANGE_2 (0xf5, 0x79, 0x00).
        /// </summary>
        public static readonly Color32 ORANGE_1 = new Color32(0xfc, 0xaf, 0x3e, 0xff);
        public static readonly Color32 ORANGE_2 = new Color32(0xf5, 0x79, 0x00, 0xff);
        public static readonly Color32 CHAMELEON_2 = new Color32(0x73, 0xd2, 0x16, 0xff);
        public static readonly Color32 CHAMELEON_3 = new Color32(0x4e, 0x9a, 0x06, 0xff);
        public static readonly Color32 SKY_BLUE_1 = new Color32(0x72, 0x9f, 0xcf, 0xff);
        public static readonly Color32 SKY_BLUE_3 = new Color32(0x20, 0x4a, 0x87, 0xff);
        public static readonly Color32 PLUM_2 = new Color32(0x75, 0x50, 0x7b, 0xff);
        public static readonly Color32 PLUM_3 = new Color32(0x5c, 0x35, 0x66, 0xff);
        public static readonly Color32 SCARLET_RED_2 = new Color32(0xcc, 0x00, 0x00, 0xff);
        public static readonly Color32 SCARLET_RED_3 = new Color32(0xa4, 0x00, 0x00, 0xff);
        public static readonly Color32 ALUMINIUM_1 = new Color32(0xee, 0xee, 0xec, 0xff);
        public static readonly Color32 ALUMINIUM_4 = new Color32(0x88, 0x8a, 0x85, 0xff);
    }
}
