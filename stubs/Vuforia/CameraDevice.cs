// Stand-in for the Vuforia library: the device camera; it starts and stops and takes any mode; while it runs, its frame is
// the image file (binary PGM, grayscale) that the setting VUFORIA_CAMERA_IMAGE names, none without one.
using System;
using System.IO;
using System.Text;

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

		/// The named image's pixels, rows from the top; null while stopped or without an image.
		public Image GetCameraImage(Image.PIXEL_FORMAT aFormat)
		{
			string lPath = Environment.GetEnvironmentVariable("VUFORIA_CAMERA_IMAGE");
			if (!m_Active || string.IsNullOrEmpty(lPath) || !File.Exists(lPath))
				return null;
			byte[] lFile = File.ReadAllBytes(lPath);
			// Header: "P5", width, height, max value, each after white space, then one white space and the pixels.
			int lPos = 0;
			string[] lHeader = new string[4];
			for (int i = 0; i < 4; i++)
			{
				while (char.IsWhiteSpace((char)lFile[lPos])) lPos++;
				int lStart = lPos;
				while (!char.IsWhiteSpace((char)lFile[lPos])) lPos++;
				lHeader[i] = Encoding.ASCII.GetString(lFile, lStart, lPos - lStart);
			}
			if (lHeader[0] != "P5")
				return null;
			Image lImage = new Image { Width = int.Parse(lHeader[1]), Height = int.Parse(lHeader[2]) };
			lImage.Pixels = new byte[lImage.Width * lImage.Height];
			Array.Copy(lFile, lPos + 1, lImage.Pixels, 0, lImage.Pixels.Length);
			return lImage;
		}
	}
}
