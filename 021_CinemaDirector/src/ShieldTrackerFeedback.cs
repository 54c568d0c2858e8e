/*
 * Keeps a UI marker over a tracked 3D shield. Each Update projects the shield's position to screen
 * space through the scanning camera, then back onto the marker's plane through the UI screen's
 * first camera. Tracking needs both SetTrackedShield and SetScanningCamera. ClearTrackedShield
 * restores the starting anchored position and deactivates the marker.
 */
using UnityEngine;
using BelmeZa;

public class ShieldTrackerFeedback : MonoBehaviour
{
	GameObject mShieldToTrack;

	RectTransform mScreenTransform;
	ImageIgloo mImage;
	Vector2 mInitialPos;
	ShieldScannerUI mUIScreen;
	Camera mCamera;
	Camera m_ScanningCamera;

	private Vector3 mVec3Helper = new Vector3();

	void Awake()
	{
		mScreenTransform = transform as RectTransform;
		mImage = GetComponent<ImageIgloo>();
		// Requires the grandparent to hold a ShieldScannerUI with at least one screen camera, or
		// Awake throws.
		mUIScreen = transform.parent.parent.gameObject.GetComponent<ShieldScannerUI>();
		mCamera = mUIScreen.m_ScreenCameras[0];

		// Kept so ClearTrackedShield can return the marker to its layout position.
		mInitialPos = new Vector2(mScreenTransform.anchoredPosition.x, mScreenTransform.anchoredPosition.y);
	}

	void Update()
	{
		UpdatePositionFromTrackedShield();
	}

	void UpdatePositionFromTrackedShield()
	{
		// Until both the shield and the camera are set, the marker stays wherever it last was.
		if (mShieldToTrack != null && m_ScanningCamera != null)
		{
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(m_ScanningCamera, mShieldToTrack.transform.position);
			RectTransformUtility.ScreenPointToWorldPointInRectangle(mScreenTransform, screenPos, mCamera, out mVec3Helper);
			mScreenTransform.position = mVec3Helper;
		}
	}

	public void SetTrackedShield(GameObject aShieldToTrack)
	{
		mShieldToTrack = aShieldToTrack;
		enabled = true;
		gameObject.SetActive(true);

		// Positions the marker at once, before the next Update.
		UpdatePositionFromTrackedShield();
	}

	public void ClearTrackedShield()
	{
		mShieldToTrack = null;

		// Guards a call made before Awake has run.
		if (mScreenTransform != null)
		{
			mScreenTransform.anchoredPosition = new Vector2(mInitialPos.x, mInitialPos.y);
		}

		enabled = false;
		gameObject.SetActive(false);
	}

	public GameObject GetTrackedShieldData()
	{
		return mShieldToTrack;
	}

	public void SetColor(Color aColor)
	{
		if (mImage != null)
		{
			mImage.color = aColor;
		}
	}

	public void SetScanningCamera(Camera aCam)
	{
		m_ScanningCamera = aCam;
	}

	public Vector2 GetViewportPosition()
	{
		// Returns the anchor, not a value derived from the tracked position.
		return mScreenTransform.anchorMax;
	}

	public Vector3 GetPosition()
	{
		return mScreenTransform.position;
	}

	public Vector2 GetSizeDelta()
	{
		return mScreenTransform.sizeDelta;
	}
}
