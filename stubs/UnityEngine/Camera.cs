// Engine stand-in: Camera, keeps its settings and does the real projection maths between world, viewport and screen (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		private float m_Aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }

		/// Normalized viewport rect, clamped to 0..1.
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = Rect.MinMaxRect(Mathf.Clamp01(value.xMin), Mathf.Clamp01(value.yMin), Mathf.Clamp01(value.xMax), Mathf.Clamp01(value.yMax)); }
		}

		/// The viewport rect in pixels of the target texture, or of the screen.
		private Rect PixelRect
		{
			get
			{
				float lW = targetTexture != null ? targetTexture.width : Screen.width;
				float lH = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(m_Rect.x * lW, m_Rect.y * lH, m_Rect.width * lW, m_Rect.height * lH);
			}
		}

		public int pixelWidth => (int)PixelRect.width;
		public int pixelHeight => (int)PixelRect.height;
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : PixelRect.height > 0f ? PixelRect.width / PixelRect.height : 1f; } set { m_Aspect = value; } }

		public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
		public static int allCamerasCount => allCameras.Length;
		public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
		/// <summary>
		/// In this stub this is the first active and enabled camera at any time. In Unity it is the
		/// camera that is rendering at that moment, and it is null outside rendering.
		/// </summary>
		public static Camera current => allCameras.FirstOrDefault();

		/// Half the view height at the given distance.
		internal float HalfHeight(float aDistance) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aDistance; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 lLocal = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float lHalf = HalfHeight(lLocal.z);
			return new Vector3(lLocal.x / (lHalf * aspect) * 0.5f + 0.5f, lLocal.y / lHalf * 0.5f + 0.5f, lLocal.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float lHalf = HalfHeight(position.z);
			var lLocal = new Vector3((position.x - 0.5f) * 2f * lHalf * aspect, (position.y - 0.5f) * 2f * lHalf, position.z);
			return transform.position + transform.rotation * lLocal;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 lViewport = WorldToViewportPoint(position);
			Rect lPixels = PixelRect;
			return new Vector3(lPixels.x + lViewport.x * lPixels.width, lPixels.y + lViewport.y * lPixels.height, lViewport.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect lPixels = PixelRect;
			return new Vector3((position.x - lPixels.x) / lPixels.width, (position.y - lPixels.y) / lPixels.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic)
				return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ViewportToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		/// <summary>
		/// The body is empty in this stub, while Unity renders the camera's view at once. So a
		/// targetTexture never receives an image here.
		/// </summary>
		public void Render() { }

		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask;
			clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; targetTexture = other.targetTexture; m_Rect = other.m_Rect;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
		}
	}
}
