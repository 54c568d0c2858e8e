/*
 * Pins a tutorial arrow, a pulse effect and a hold-hand icon onto a tracked transform. SetTarget
 * stores the target, its camera, the orientation and the offset. Each frame, Update projects the
 * target to the screen through that camera and back into this screen's rectangles, then reapplies
 * the rotation and the offset. The Show variants choose which parts are active and raise the
 * screen camera above a playing video. ManageArrowVisibility delays showing until the world map
 * HUD is visible. Combat pause and resume hide every part and then restore each part's earlier
 * state.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;
public class TutorialArrowScreen : UIScreen 
{
	/// <summary>
	/// Down and Up are values 0 and 1, which ValidateOffset uses to choose height over width.
	/// </summary>
	public enum ArrowOrientation
	{
		Down,
		Up,
		Right,
		Left
	}

	public RectTransform ArrowContainer;
    public RectTransform PulseContainer;

    public RectTransform HoldHandIcon;
	
	public CombatCube m_CombatCube;
	public ButtonIgloo m_ButtonTarget;

	private Transform mTrackedObject;
	private Vector2 mTrackedObjectScreenPos;
	private Vector3 mObjectWorldPosInRectangle;
	private Camera mCamera;
	/// <summary>
	/// Distance, in anchored units, that SetOffset pushes the arrow from the target along the
	/// orientation axis.
	/// </summary>
	private float mOffset;
	private ArrowOrientation mOrientation;
	
	private Camera mObjectCamera;

	protected void OnDestroy()
	{
		MonoSingleton<CombatManager>.Instance.GamePaused -= QuickHide;
		MonoSingleton<CombatManager>.Instance.GameResumed -= QuickShow;
		RemoveEventOnWorldMap();
		base.OnDestroy();
	}

    private void Start()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused += QuickHide;
        MonoSingleton<CombatManager>.Instance.GameResumed += QuickShow;
        
		if(mCamera == null)
		{
			SetupCamera();
		}
    }
	
	private void Update()
	{
	    if (mTrackedObject != null)
	    {
	       // The target is projected with its own camera and converted with this screen's camera,
	       // so the two cameras may differ.
	       mTrackedObjectScreenPos = RectTransformUtility.WorldToScreenPoint(mObjectCamera, mTrackedObject.position);
	        RectTransformUtility.ScreenPointToWorldPointInRectangle(ArrowContainer, mTrackedObjectScreenPos, mCamera, out mObjectWorldPosInRectangle);
	        ArrowContainer.position = mObjectWorldPosInRectangle;

	        RectTransformUtility.ScreenPointToWorldPointInRectangle(PulseContainer, mTrackedObjectScreenPos, mCamera, out mObjectWorldPosInRectangle);
	        PulseContainer.position = mObjectWorldPosInRectangle;

	        // The hand icon reuses the point computed for the pulse rectangle.
	        HoldHandIcon.position = mObjectWorldPosInRectangle;
	        
	        // Setting the position above resets anchoredPosition, so the offset is added again
	        // each frame instead of accumulating.
	        SetArrowOrientation(mOrientation);

	        SetOffset(mOffset);
	    }
	}

    
    public Transform GetTarget()
    {
        return mTrackedObject;
    }

	public void SetTarget(Transform aObject, Camera aObjectCamera, ArrowOrientation aOrientation = ArrowOrientation.Down, float aOffset = 0f)
	{
		mTrackedObject = aObject;
		mObjectCamera = aObjectCamera;
		mOrientation = aOrientation;
		
		// The offset is derived only when none is given and the target is a RectTransform. For
		// example, a 200x80 target pointed Down gets 40, and one pointed Right or Left gets 100.
		if(aOffset == 0f && aObject is RectTransform)
		{
			RectTransform rectTransform = aObject as RectTransform;
			switch (aOrientation)
			{
				case ArrowOrientation.Down:
					mOffset = rectTransform.sizeDelta.y * 0.5f;
					break;
				case ArrowOrientation.Up:
					mOffset = rectTransform.sizeDelta.y * 0.5f;
					break;
				case ArrowOrientation.Right:
					mOffset = rectTransform.sizeDelta.x * 0.5f;
					break;
				default:
					mOffset = rectTransform.sizeDelta.x * 0.5f;
					break;
			}
		}
		else
		{
			mOffset = aOffset;
		}

        // The button is looked up on the target first and then on its direct parent only.
        m_ButtonTarget = aObject.GetComponent<ButtonIgloo>();
        if(m_ButtonTarget == null && aObject.parent != null)
        {
            m_ButtonTarget = aObject.parent.GetComponent<ButtonIgloo>();
        }

		// Stays null when the target has no CombatCube.
		m_CombatCube = aObject.GetComponent<CombatCube>();
    }

	public void SetTargetAndShow(Transform aObject, Camera aObjectCamera, ArrowOrientation aOrientation = ArrowOrientation.Down, float aOffset = 0f)
	{
		SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		ManageArrowVisibility();
	}

	private void ManageArrowVisibility()
	{
		// If the HUD exists but is hidden, showing waits for its WorldMapHUDVisible event; with no
		// HUD screen, the arrow shows at once.
		WorldMapHUD worldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;

		if (worldMapHUD != null)
		{
			if (worldMapHUD.m_IsShown)
			{
				Show(true);
				return;
			}

			worldMapHUD.WorldMapHUDVisible += ShowArrowInWorldMapAfterCameraEvent;
			return;
		}

		Show(true);
	}

	private void ShowArrowInWorldMapAfterCameraEvent()
	{
		Show(true);
		// The subscription is dropped after the first firing, so the arrow is shown only once per
		// request.
		RemoveEventOnWorldMap();
	}

	private void RemoveEventOnWorldMap()
	{
		WorldMapHUD worldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
		if (worldMapHUD != null)
		{
			worldMapHUD.WorldMapHUDVisible -= ShowArrowInWorldMapAfterCameraEvent;
		}
	}

    /// <summary>
    /// The defaults show the arrow and the pulse and hide the hand.
    /// </summary>
    public void Show(bool aShowPulseEffect = true, bool aShowHoldHandIcon = false)
    {
        gameObject.SetActive(true);
        ArrowContainer.gameObject.SetActive(true);
        PulseContainer.gameObject.SetActive(aShowPulseEffect);
        HoldHandIcon.gameObject.SetActive(aShowHoldHandIcon);

        SetValidCameraDepth();
    }

	public void ShowOnlyScreenTouch(bool aShowHoldHandIcon = false)
	{
		gameObject.SetActive(true);
		ArrowContainer.gameObject.SetActive(false);
		PulseContainer.gameObject.SetActive(true);
		HoldHandIcon.gameObject.SetActive(aShowHoldHandIcon);

		SetValidCameraDepth();
	}
    
    public void ShowOnlyArrow()
    {
        gameObject.SetActive(true);
        ArrowContainer.gameObject.SetActive(true);
        PulseContainer.gameObject.SetActive(false);
        HoldHandIcon.gameObject.SetActive(false);
        
        SetValidCameraDepth();
    }
    
    public void Hide ()
    {
        // Deactivating this object also hides the arrow, although ArrowContainer keeps its own
        // active flag.
        PulseContainer.gameObject.SetActive(false);
        gameObject.SetActive(false);
        HoldHandIcon.gameObject.SetActive(false);

        RemoveEventOnWorldMap();
    }

    private bool mArrowWasActive = false;
    private bool mPulseWasActive = false;
    private bool mHandWasActive = false;
    /// <summary>
    /// The flags record activeInHierarchy, so parts under an inactive screen are saved as hidden.
    /// QuickShow restores exactly these three states.
    /// </summary>
    public void QuickHide()
    {
        mArrowWasActive = ArrowContainer.gameObject.activeInHierarchy;
        mPulseWasActive = PulseContainer.gameObject.activeInHierarchy;
        mHandWasActive = HoldHandIcon.gameObject.activeInHierarchy;
        
        ArrowContainer.gameObject.SetActive(false);
        PulseContainer.gameObject.SetActive(false);
        HoldHandIcon.gameObject.SetActive(false);
    }

    public void QuickShow()
    {
        ArrowContainer.gameObject.SetActive(mArrowWasActive);
        PulseContainer.gameObject.SetActive(mPulseWasActive);
        HoldHandIcon.gameObject.SetActive(mHandWasActive);
    }

	public void SetArrowOrientation(ArrowOrientation aOrientation)
	{
		Vector3 rotation = Vector3.zero;

		mOrientation = aOrientation;

		switch (aOrientation)
		{
		case ArrowOrientation.Down:
			// Rotation is about z: Left keeps 0, Down is 90, Up is -90 and Right is 180.
			rotation.z = 90;
			break;
		case ArrowOrientation.Up:
			rotation.z = -90;
			break;
		case ArrowOrientation.Right:
			rotation.z = 180;
			break;
		default:
			break;
		}
		
		ArrowContainer.localRotation = Quaternion.Euler(rotation);
	}
	
	public void SetOffset(float aOffset)
	{
		// The offset is added relative to the anchored position: Down adds to y, Up subtracts from
		// y, Right subtracts from x and Left adds to x. For example, anchored y 0 with offset 40
		// and Down gives y 40.
		Vector2 position = ArrowContainer.anchoredPosition;
		
		mOffset = aOffset;
		switch (mOrientation)
		{
		case ArrowOrientation.Down:
			position.y += aOffset;
			break;
		case ArrowOrientation.Up:
			position.y -= aOffset;
			break;
		case ArrowOrientation.Right:
			position.x -= aOffset;
			break;
		case ArrowOrientation.Left:
			position.x += aOffset;
			break;
		default:
			break;
		}
		
		ArrowContainer.anchoredPosition = position;
	}

	private float ValidateOffset(float aOffset)
	{
		// Uses the ImageIgloo flexible height for Down and Up and the flexible width otherwise.
		// Without that component, the given offset is returned unchanged.
		ImageIgloo image = mTrackedObject.gameObject.GetComponent<ImageIgloo>();

		if (image != null)
		{	
			if ((int)mOrientation <= 1)
			{
				aOffset = image.flexibleHeight;
			}
			else
			{
				aOffset = image.flexibleWidth;
			}
		}

		return aOffset;
	}

	private void SetValidCameraDepth()
	{
		if (mCamera == null)
		{
			SetupCamera();
		}

		// While a video plays or is paused, this camera renders one depth above the video camera;
		// otherwise its depth is left unchanged.
		if (MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying ||
			MonoSingleton<VideoPlaybackManager>.Instance.IsPaused)
		{
			mCamera.depth = MonoSingleton<VideoPlaybackManager>.Instance.VideoCameraDepth + 1;
		}
	}

	private void SetupCamera()
	{
		// Always uses the first entry of m_ScreenCameras.
		mCamera = m_ScreenCameras[0];
	}
}
