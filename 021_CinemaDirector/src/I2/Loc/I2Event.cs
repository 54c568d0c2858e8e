/*
 * Declares localization enums for term asset types, spreadsheet update modes and translation
 * flags.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public enum eTermType { Text=0, Font=1, Texture=2, AudioClip=3, GameObject=4, Sprite=5, TextMeshPFont=6, Object = 7 };

    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms };

    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal       = 1 << 0,
        AutoTranslated_Touch        = 1 << 1,
        /// <summary>
        /// 255 sets every bit of the byte, so it covers both single-bit flags above.
        /// </summary>
        AutoTranslated_All          = 255,
    }
}
