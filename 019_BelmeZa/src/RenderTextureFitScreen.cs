/*
 * Sizes a camera's render texture to the next power of two at or above the screen size and narrows
 * the camera's viewport to the screen-sized corner of that texture. Awake puts m_CamRenderTexture
 * on the camera and zeroes the cached screen size, so the first LateUpdate always runs the resize.
 * Later frames act only when Screen.width or Screen.height changes. After each resize the Updated
 * event tells listeners such as DisplayRenderTexture to recompute their UVs.
 */
namespace BelmeZa
{
    using System;

    using BelmeZa.Logging;

    using UnityEngine;

    [RequireComponent(typeof(Camera))]
    public class RenderTextureFitScreen : UnityBehaviour
    {
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(RenderTextureFitScreen).ToString());

        public RenderTexture m_CamRenderTexture;

        private Camera m_CameraCpnt;

        /// <summary>
        /// Last screen size handled; zero until the first LateUpdate.
        /// </summary>
        private int m_ScreenWidth;

        private int m_ScreenHeight;

        public event Action Updated;

        private void Awake()
        {
            this.m_CameraCpnt = this.GetComponent<Camera>();

            if (!this.m_CamRenderTexture)
            {
                m_Logger.LogWarning("No render texture on Camera" + this.gameObject);
            }

            this.m_CameraCpnt.targetTexture = this.m_CamRenderTexture;
            this.m_ScreenWidth = 0;
            this.m_ScreenHeight = 0;
        }

        /// <summary>
        /// Skipped while the camera has no target texture. For a 1280x720 screen the texture
        /// becomes 2048x1024 and the camera rect is 0.625 by about 0.703, so rendering fills
        /// exactly 1280x720 pixels from the texture's bottom-left.
        /// </summary>
        protected void UpdateViewPortRect()
        {
            if (this.m_CameraCpnt.targetTexture)
            {
                if ((Screen.width != this.m_ScreenWidth) || (this.m_ScreenHeight != Screen.height))
                {
                    this.m_ScreenWidth = Screen.width;
                    this.m_ScreenHeight = Screen.height;

                    this.UpdateRenderTextureSize();

                    int renderTextureWidth = this.m_CameraCpnt.targetTexture.width;
                    int renderTextureHeight = this.m_CameraCpnt.targetTexture.height;

                    this.m_CameraCpnt.rect = new Rect(0, 0, Screen.width / (float)renderTextureWidth, Screen.height / (float)renderTextureHeight);
                    this.OnUpdated();
                }
            }
        }

        private void UpdateRenderTextureSize()
        {
            float width = Mathf.NextPowerOfTwo(this.m_ScreenWidth);
            float height = Mathf.NextPowerOfTwo(this.m_ScreenHeight);

            // On WebGL both sides take the larger value, making the texture square: 2048x2048 for
            // a 1280x720 screen.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                float max = Mathf.Max(width, height);
                width = height = max;
            }

            if (this.m_CameraCpnt.targetTexture != null)
            {
                // A new texture replaces the old one only when the size differs. It copies the old
                // format and anti-aliasing and gets a 24-bit depth buffer, while the
                // m_CamRenderTexture field keeps referring to the texture first set on it.
                if (this.m_CameraCpnt.targetTexture.width != width || this.m_CameraCpnt.targetTexture.height != height)
                {
                    RenderTextureFormat format = this.m_CameraCpnt.targetTexture.format;
                    int antiAliasing = this.m_CameraCpnt.targetTexture.antiAliasing;
                    this.m_CameraCpnt.targetTexture.Release();
                    this.m_CameraCpnt.targetTexture = new RenderTexture((int)width, (int)height, 24);

                    this.m_CameraCpnt.targetTexture.name = "RunTimeRT";
                    this.m_CameraCpnt.targetTexture.format = format;
                    this.m_CameraCpnt.targetTexture.antiAliasing = antiAliasing;
                }
            }
        }

        private void LateUpdate()
        {
            this.UpdateViewPortRect();
        }

        protected virtual void OnUpdated()
        {
            // Copying the delegate to a local keeps a handler that unsubscribes between the check
            // and the call from causing a null invocation.
            var handler = this.Updated;

            if (handler != null)
            {
                handler();
            }
        }
    }
}
