using System;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;


namespace TMPro
{
    /// <summary>
    /// Contract shared by text components that the graphics system rebuilds.
    /// </summary>
    public interface ITextElement
    {
        /// <summary>
        /// Accessor to the text sharedMaterial
        /// </summary>
        Material        sharedMaterial { get; }

        /// <summary>
        /// Request Rebuild from the Graphic System
        /// </summary>
        void            Rebuild(CanvasUpdate update);

        int             GetInstanceID();
    }

    /// <summary>
    /// Structure containing page information. 
    /// </summary>
    public struct TMP_PageInfo
    {
        /// <summary>
        /// Character index range shown on this page.
        /// </summary>
        public int   firstCharacterIndex;
        public int   lastCharacterIndex;
        /// <summary>
        /// Vertical metrics for the page: ascender above the baseline, descender below it.
        /// </summary>
        public float  ascender;
        public float  baseLine;
        public float  descender;
    }


    /// <summary>
    /// Structure containing Sprite Data
    /// </summary>
    public struct TMP_SpriteInfo
    {
        /// <summary>
        /// Links a sprite to the text character it replaces and to its first vertex.
        /// </summary>
        public int    spriteIndex;
        public int    characterIndex;
        public int    vertexIndex;
    }



    /// <summary>
    /// Struct for managing tags
    /// </summary>
    public struct TagAttribute
    {
        /// <summary>
        /// Locates a tag within the text buffer by start index and length; hashCode identifies its
        /// name.
        /// </summary>
        public int       startIndex;
        public int       length;
        public int       hashCode;
    }



    /// <summary>
    /// Struct for managing xml tags
    /// </summary>
    public struct XML_TagAttribute
    {
        /// <summary>
        /// Names and values are compared by hash codes rather than by string.
        /// </summary>
        public int       nameHashCode;
        public TagType   valueType;
        public int       valueStartIndex;
        /// <summary>
        /// Position of the decimal point in a numeric value.
        /// </summary>
        public int       valueDecimalIndex;
        public int       valueLength;
        public int       valueHashCode;
    }

}
