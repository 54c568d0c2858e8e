/*
 * Drives a touch-point confirmation panel that keeps its screen camera aligned with a world object
 * and can start a random touch-point video. InitInfos reads the parent object and cube from a
 * ShowConfirmStack and caches the cameras and the panel size. Update then moves the screen camera
 * every frame. OnClickVideo disables map controls and subscribes to the video completion and error
 * events. Each handler unsubscribes itself and re-enables the controls.
 */
using UnityEngine;
using BelmeZa;

public class TouchpointConfirm : UIScreen {
	TouchPointCube m_TouchPointCube;
	/// <summary>
	/// Added in viewport units to the parent's viewport point before it is converted to panel
	/// units.
	/// </summary>
	[Header("Offset from 0.0 to 1.0")]
	public Vector2 m_Offset = new Vector2(0.0f,0.0f);
	Camera m_ScreenCamera;
	Camera m_MainCamera;
	GameObject m_Parent;
	Vector2 m_SizeDelta;
	Vector2 m_HalfDelta;
    public override void InitInfos(object a_Infos){
		ShowConfirmStack l_confirmStack = a_Infos as ShowConfirmStack;
		// Throws unless a_Infos is a ShowConfirmStack whose m_Data is a TouchPointConfirmData.
		TouchPointConfirmData l_touchpointData = (TouchPointConfirmData)l_confirmStack.m_Data;
		m_Parent = l_touchpointData.m_Parent;
        m_TouchPointCube = l_touchpointData.m_TouchPointCube;


		m_MainCamera = Camera.main;
		m_ScreenCamera = m_ScreenCameras[0];
		m_SizeDelta = gameObject.GetComponent <RectTransform>().sizeDelta;
		m_HalfDelta = new Vector2 (m_SizeDelta.x/2, m_SizeDelta.y/2);

		base.InitInfos (a_Infos);
	}

	void Update(){
		// Waits, refreshing Camera.main each frame, until both the main camera and the parent
		// exist.
		if (m_MainCamera == null || m_Parent == null){
			m_MainCamera = Camera.main;
			return;
		}
		Vector3 l_ViewportPoint = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);
		l_ViewportPoint = new Vector3(l_ViewportPoint.x + m_Offset.x , l_ViewportPoint.y + m_Offset.y, l_ViewportPoint.z);
		// Viewport 0.5 maps to zero, so a centred object leaves the camera at its origin. With a
		// width of 800, x = 0.75 gives -(600 - 400) = -200. The camera's z is kept.
		Vector3 l_ViewportPosition = new Vector3(-(l_ViewportPoint.x * m_SizeDelta.x - m_HalfDelta.x), -(l_ViewportPoint.y * m_SizeDelta.y - m_HalfDelta.y), m_ScreenCamera.transform.localPosition.z);
		m_ScreenCamera.transform.localPosition = l_ViewportPosition;
	}

    public void OnClickVideo()
    {
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls(false);
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted += OnVideoCompleted;
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError += OnVideoError;

        MonoSingleton<TouchPointManager>.Instance.PlayRandomTouchPointVideo();

        // Passes new confirm data with a null parent and the cube set to STATE_ACTIVE.
        TouchPointConfirmData confirmData = new TouchPointConfirmData(null, m_TouchPointCube, ECombatCubeState.STATE_ACTIVE);
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, confirmData);
    }

    void OnVideoCompleted(string aVideoPath)
    {
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackCompleted -= OnVideoCompleted;

        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        // Only a completed video clears all touch points and saves; an error only restores the
        // controls.
        MonoSingleton<ProgressionManager>.Instance.ZoneProgression.ClearAllTouchPointsAndSave();
    }

    void OnVideoError(string aVideoPath, int aStopPercent)
    {
        MonoSingleton<VideoPlaybackManager>.Instance.OnVideoPlaybackError -= OnVideoError;
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    public void OnAnimationOutCallback(){
		MonoSingleton<WorldMapManager>.Instance.RemoveConfirmFromAnim();
	}
}
