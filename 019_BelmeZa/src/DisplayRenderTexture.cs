/*
 * Shows a camera's render texture in a RawImage and keeps the image's UV rectangle matched to the
 * screen area the image covers. On enable it subscribes to the Updated event of the
 * RenderTextureFitScreen on m_CameraTexture's object, and it unsubscribes on disable. Each event
 * marks the image dirty and recomputes the UVs at once, and LateUpdate recomputes them again when
 * dirty, or every frame in a WebGL player.
 */
namespace BelmeZa
{
    using BelmeZa.Logging;

    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RawImage))]
    public class DisplayRenderTexture : UnityBehaviour
    {
        private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(DisplayRenderTexture).ToString());

        /// <summary>
        /// Camera whose targetTexture is displayed; its normalized rect gives the share of that
        /// texture the screen fills.
        /// </summary>
        public Camera m_CameraTexture;

        public Camera m_RenderCamera;

        private RawImage m_Image;

        /// <summary>
        /// Set by the Updated event and cleared by LateUpdate.
        /// </summary>
        private bool m_ImageDirty;

        private void Awake()
        {
            this.m_Image = this.GetComponent<RawImage>();
        }

        private void OnEnable()
        {
            // Without this component no event ever sets the dirty flag, so the image then only
            // updates on WebGL, where LateUpdate recomputes every frame.
            var renderTextureFitScreen = this.m_CameraTexture ? this.m_CameraTexture.gameObject.GetComponent<RenderTextureFitScreen>() : null;

            if (renderTextureFitScreen != null)
            {
                renderTextureFitScreen.Updated += this.OnUpdateImageRect;
            }
            else
            {
                m_Logger.LogWarning("in DisplayRenderTexture the Camera Texture doesn't embed a RenderTextureFitScreen component !!");
            }
        }
        private void OnDisable()
        {
            var renderTextureFitScreen = this.m_CameraTexture != null ? this.m_CameraTexture.gameObject.GetComponent<RenderTextureFitScreen>() : null;

            if (renderTextureFitScreen != null)
            {
                renderTextureFitScreen.Updated -= this.OnUpdateImageRect;
            }
        }

        protected void OnUpdateImageRect()
        {
            m_ImageDirty = true;
            UpdateImageRect();
        }

        /// <summary>
        /// Corners 0 and 2 are bottom-left and top-right. Dividing by Screen.width / rect.width
        /// equals dividing by the texture's pixel width: for a 1000-pixel-wide screen and a
        /// 1024-wide texture, rect.width is 1000/1024, the divisor is 1024, and an image starting
        /// at x=512 gets a uv x of 0.5.
        /// </summary>
        protected void UpdateImageRect()
        {
            if (m_Image != null && m_CameraTexture != null && m_CameraTexture.targetTexture != null && m_RenderCamera != null)
            {
                m_Image.texture = m_CameraTexture.targetTexture;

                Vector3[] corners = new Vector3[4];
                m_Image.rectTransform.GetWorldCorners(corners);

                Vector2 min = RectTransformUtility.WorldToScreenPoint(m_RenderCamera, corners[0]);
                Vector2 max = RectTransformUtility.WorldToScreenPoint(m_RenderCamera, corners[2]);

                float textureWidth = m_CameraTexture.rect.width;
                float textureHeight = m_CameraTexture.rect.height;

                float denominatorForUvX = Screen.width / textureWidth;
                float denominatorForUvY = Screen.height / textureHeight;

                m_Image.uvRect = new Rect(min.x / denominatorForUvX, min.y / denominatorForUvY, (max.x - min.x) / denominatorForUvX, (max.y - min.y) / denominatorForUvY);
            }
        }

        /// <summary>
        /// Outside WebGL the dirty flag limits recomputation to frames after an Updated event.
        /// </summary>
        protected void LateUpdate()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                UpdateImageRect();
            }
            else
            {
                if (m_ImageDirty)
                {
                    m_ImageDirty = false;
                    UpdateImageRect();
                }
            }
        }
    }
}
