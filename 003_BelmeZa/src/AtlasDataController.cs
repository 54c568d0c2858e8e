/*
 * Resolves an atlas reference to its texture and calls the constructor's callback once the texture
 * is ready. LoadTexture either takes a handle from the cache or, when caching is off, reads the
 * atlas's own texture. Both paths end in TextureLoaded, which stores the texture. Release detaches
 * from the handle and clears the state.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace BelmeZa
{

    public class AtlasDataController
    {
        
        public AtlasData AtlasData { get; private set; }
        public Texture2D Texture { get; private set; }
        private readonly Action m_TextureLoadedCallback;
        private IAtlasMakerCacheHandle<Texture2D> m_TextureHandle;

        public AtlasDataController( Action aTextureLoadedCallback)
        {
            m_TextureLoadedCallback = aTextureLoadedCallback;
        }

        /// <summary>
        /// Detaching from LoadComplete before running the callback stops this subscription from
        /// calling TextureLoaded a second time.
        /// </summary>
        internal virtual void TextureLoaded(Texture2D aTexture)
        {
            if (m_TextureHandle.IsNotNull())
            {
                m_TextureHandle.LoadComplete -= TextureHandleLoaded;
            }
            Texture = aTexture;
            m_TextureLoadedCallback();
        }

        private void TextureHandleLoaded()
        {
            TextureLoaded(m_TextureHandle.CachedObject);
        }

        public virtual void Release()
        {
            if (m_TextureHandle.IsNotNull())
            {
                m_TextureHandle.LoadComplete -= TextureHandleLoaded;
            }

            // With no AtlasData set, the method returns here, so the handle is neither released
            // nor cleared and Texture is kept.
            if (this.AtlasData.IsNull())
            {
                return;
            }

            //We don't need to release asset bundles in editor, because they're loaded individually so there was an error releasing them
			if(!Application.isEditor && m_TextureHandle != null)
			{
                m_TextureHandle.Release();
			}

            m_TextureHandle = null;
            Texture = null;
            AtlasData = null;
        }

        public void LoadTexture(RData aAtlasData)
        {
            // A null reference, or a target that is not AtlasData, leaves AtlasData null, and the
            // method returns without touching the existing handle or Texture.
            AtlasData = aAtlasData.IsNull() ? null : aAtlasData.target as AtlasData;
            if (AtlasData.IsNull())
            {
                return;
            }

            // The previous handle is released and detached so that a late LoadComplete from it
            // cannot overwrite the new texture.
            if (m_TextureHandle.IsNotNull())
            {
                m_TextureHandle.Release();
                m_TextureHandle.LoadComplete -= TextureHandleLoaded;
            }
            
            if (AtlasMakerCacheManager.IsCachingEnabled)
            {
                m_TextureHandle = AtlasMakerCache.LoadAtlas(aAtlasData);

                // A handle that is already loaded is used at once; otherwise the callback waits
                // for LoadComplete.
                if (m_TextureHandle.IsLoaded)
                {
                    TextureLoaded(m_TextureHandle.CachedObject);
                }
                else
                {
                    m_TextureHandle.LoadComplete += TextureHandleLoaded;
                }

            }
            else
            {

                // The warning appears only in play mode inside the editor, and the texture is
                // still taken directly from the atlas.
                if (Application.isEditor && Application.isPlaying && !AtlasMakerCacheManager.IsInstantiated)
                {
                    UnityEngine.Debug.LogWarning(string.Format("ERROR:: Missing instance of \"{0}\". Make sure it's instantiated in your scene otherwise this will crash outside the editor.", typeof(AtlasMakerCacheManager)));
                }

                //Use the texture directly if caching is disabled
                TextureLoaded(AtlasData.m_Texture.target as Texture2D);
            }

        }
    }
}
