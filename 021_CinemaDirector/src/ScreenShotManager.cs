/*
 * Renders every enabled camera whose depth is below a limit into one shared render texture, giving
 * a frozen copy of the current frame that can stand in for those cameras. By default the captured
 * cameras are then disabled. They are remembered so RefreshScreenShot can re-render them into the
 * same texture and ClearScreenShot can re-enable them and destroy it. TakeScreenShot does nothing
 * new while a screenshot is active, so ClearScreenShot must run before a new capture.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bit dirty hack in order to take a screenshot
/// </summary>
class ScreenShotManager {

    private static ScreenShotManager m_Instance;
    public static ScreenShotManager Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new ScreenShotManager();
            }
            return m_Instance;
        }
    }
	
	private List<Camera> m_CameraList;
	private RenderTexture m_ScreenShot;
	private bool m_IsScreenShotActive;
	
	public bool IsScreenShotActive {
		get { return m_IsScreenShotActive; }
	}
	
	private ScreenShotManager () {
		m_CameraList = new List<Camera>();
	}
	
	/// <summary>
	/// While a screenshot is active, the existing texture is returned unchanged. aMaxDepth is
	/// exclusive: with aMaxDepth 10, a camera at depth 10 is skipped and one at 9.5 is captured.
	/// </summary>
	public RenderTexture TakeScreenShot (float aMaxDepth, bool aDisableAllTakenCamera = true) {
		if (!m_IsScreenShotActive) {
			Camera vCurrentCamera;
			Camera[] vCamerasList = Camera.allCameras;
			int vCamerasCount = Camera.allCamerasCount;
			// The texture is screen-sized with a 16-bit depth buffer; ARGB1555 keeps only 1 bit of
			// alpha.
			m_ScreenShot = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB1555);			
			m_CameraList.Clear();
			for (int i = 0; i < vCamerasCount; i++) {
				vCurrentCamera = vCamerasList[i];
				if (vCurrentCamera.enabled && vCurrentCamera.depth < aMaxDepth) {
					// Cameras render in Camera.allCameras order into the same target, so each
					// draws over what the previous ones left.
					vCurrentCamera.targetTexture = m_ScreenShot;
					vCurrentCamera.Render();
					// Clearing the target after Render sends the camera back to the screen if it
					// stays enabled.
					vCurrentCamera.targetTexture = null;
					vCurrentCamera.enabled = !aDisableAllTakenCamera;
					m_CameraList.Add(vCurrentCamera);
				}
			}
			m_IsScreenShotActive = true;			
		}
		return m_ScreenShot;
	}
	
	/// Refresh all camaera for the next Render
	public void RefreshScreenShot () {
		if (m_IsScreenShotActive) {
			int vCameraCount = m_CameraList.Count;
			Camera vCurrentCamera;
			for (int i = 0; i < vCameraCount; i++) {
				vCurrentCamera = m_CameraList[i];
				vCurrentCamera.targetTexture = m_ScreenShot;
				vCurrentCamera.Render();
				vCurrentCamera.targetTexture = null;
			}
		}
	}
	
	/// Destroy all saved camera and stock screenshot
	public void ClearScreenShot () {
		if (m_IsScreenShotActive) {
			int vCameraCount = m_CameraList.Count;
			for (int i = 0; i < vCameraCount; i++) {
				// Unity's overloaded == treats destroyed cameras as null, so cameras destroyed
				// while the screenshot was held are skipped.
				if (m_CameraList[i] != null) {
					Camera vCurrentCamera = m_CameraList[i];
					vCurrentCamera.enabled = true;
					vCurrentCamera.targetTexture = null;
				}
			}			
			GameObject.Destroy(m_ScreenShot);
			m_ScreenShot = null;
			m_CameraList.Clear();
			m_IsScreenShotActive = false;
		}
	}	
}
