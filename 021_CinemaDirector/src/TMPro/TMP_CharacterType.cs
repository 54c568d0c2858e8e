/*
 * Tells whether a text element is a character or a sprite.
 */
using UnityEngine;


namespace TMPro
{
    public enum TMP_CharacterType
    {
        Character,
        Sprite
    }
}
