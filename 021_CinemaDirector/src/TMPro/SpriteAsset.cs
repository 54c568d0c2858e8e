/*
 * Serializable records for font glyphs and sprites: each record holds its position and size in a
 * sheet, offsets and an advance, and sprites also carry a pivot, a scale and the sprite itself.
 * SpriteAsset is a ScriptableObject that bundles a sprite sheet texture, its material and the list
 * of sprite records.
 */
using UnityEngine;
using System.Collections.Generic;


namespace TMPro
{
    [System.Serializable]
    public class GlyphInfo
    {
        public int id;
        public float x;
        public float y;
        public float width;
        public float height;
        public float xOffset;
        public float yOffset;
        public float xAdvance;
    }


    [System.Serializable]
    public class SpriteInfo
    {
        public int id;
        public string name;
        public float x;
        public float y;
        public float width;
        public float height;
        public Vector2 pivot;

        public float xOffset;
        public float yOffset;
        public float xAdvance;
        public float scale;

        public Sprite sprite;
    }


    public class SpriteAsset : ScriptableObject
    {
        public Texture spriteSheet;
        public Material material;

        public List<SpriteInfo> spriteInfoList;

        // Internal use
        private List<Sprite> m_sprites;


        void OnEnable()
        {
            
        }

        public void AddSprites(string path)
        {
            
        }

        void OnValidate()
        {
            // Editor edits to this asset raise the sprite-asset-changed event, so that listeners
            // can react to the new values.
            TMPro_EventManager.ON_SPRITE_ASSET_PROPERTY_CHANGED(true, this);
        }

    }
}
