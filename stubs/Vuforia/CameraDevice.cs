// Stand-in for the Vuforia library: the device camera; it starts and stops, takes any mode and delivers no frames.
namespace Vuforia
{
	public class CameraDevice
	{
		public enum FocusMode { FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO }

		private static readonly CameraDevice s_Instance = new CameraDevice();
		private bool m_Active;

		public static CameraDevice Instance { get { return s_Instance; } }

		public bool Start() { m_Active = true; return true; }
		public bool Stop() { m_Active = false; return true; }
		public bool Deinit() { m_Active = false; return true; }
		public bool IsActive() { return m_Active; }
		public bool SetFocusMode(FocusMode aMode) { return true; }
		public bool SetFlashTorchMode(bool aOn) { return true; }
		public bool SetFrameFormat(Image.PIXEL_FORMAT aFormat, bool aEnabled) { return true; }
		/// No camera frame: null.
		public Image GetCameraImage(Image.PIXEL_FORMAT aFormat) { return null; }
	}
}
