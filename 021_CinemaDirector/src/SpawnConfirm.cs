/*
 * A confirmation popup that follows a world object on screen. InitInfos reads the parent from a
 * ShowConfirmStack and caches the popup's sizes, and Update moves the screen camera each frame
 * from the parent's viewport position. Its spawn button forwards to the world map HUD's minimap
 * click handler.
 */
using UnityEngine;
using BelmeZa;

public class SpawnConfirm : BelmeZa.UIScreen 
{
	private Camera m_ScreenCamera;

	private Camera		m_MainCamera = null;
	private GameObject	m_Parent = null;

	[Header("Offset from 0.0 to 1.0")]
	public Vector2		m_Offset = new Vector2( 0.0f, 0.0f );

	private Vector2 m_SizeDelta;
	private Vector2 m_HalfDelta;

	#region UIScreen
	public override void InitInfos(object a_Infos)
	{
		// This is a direct cast, so an argument that is not a ShowConfirmStack throws here.
		ShowConfirmStack stack = (ShowConfirmStack)a_Infos;

		m_Parent = stack.Parent;
		m_MainCamera = Camera.main;
		m_ScreenCamera = m_ScreenCameras[0];
		m_SizeDelta = gameObject.GetComponent< RectTransform >().sizeDelta;
		m_HalfDelta = new Vector2( m_SizeDelta.x / 2.0f, m_SizeDelta.y / 2.0f );

		base.InitInfos(a_Infos);
	}

	private void Update()
	{
		// Until InitInfos sets the parent, or while there is no main camera, each frame only
		// retries Camera.main.
		if ( m_MainCamera == null || m_Parent == null )
		{
			m_MainCamera = Camera.main;

			return;
		}

		Vector3 viewPort = m_MainCamera.WorldToViewportPoint( m_Parent.transform.position );

		viewPort = new Vector3( viewPort.x + m_Offset.x, viewPort.y + m_Offset.y, viewPort.z );

		// Viewport (0.5, 0.5) with no offset gives position (0, 0), and the screen camera's z is
		// kept.
		Vector3 targetPos = new Vector3( -( viewPort.x * m_SizeDelta.x - m_HalfDelta.x ),
										 -( viewPort.y * m_SizeDelta.y - m_HalfDelta.y ),
										   m_ScreenCamera.transform.localPosition.z );

		m_ScreenCamera.transform.localPosition = targetPos;
	}
    #endregion

	#region Event
	public void OnClickSpawn()
	{
        // Does nothing when the HUD screen is not found or is not a WorldMapHUD.
        WorldMapHUD worldMapHud = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
        if(worldMapHud != null)
        {
            worldMapHud.OnWorldMinimapClick(true);
        }
	}
	#endregion

	#region AnimCallback
	public void OnAnimationOutCallback()
	{
		WorldMapManager.Instance.RemoveConfirmFromAnim();
	}
	#endregion
}
