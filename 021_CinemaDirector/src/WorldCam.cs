/*
 * Moves the camera rig over the world map; InitWorldCam must run first to set the Fortrex as both
 * home and followed target. Update then either follows the target at an offset plus a shake
 * offset, or, after ShowMapLocation, blends position and rotation toward a destination. On arrival
 * it raises callbacks and waits. Then it either flies back to the Fortrex through ReturnToFortrex
 * or resumes following, and raises OnShowMapLocationDone. Pause freezes this movement, ShakeCam
 * adds a brief random offset, and animation events are relayed as OnCameraAnimationEvent.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System;

public class WorldCam : MonoBehaviour {
	/// <summary>
	/// Holds m_TimeToReachTarget from before ShowMapLocation shortened it for a short trip; it is
	/// copied back once the arrival wait has been counted.
	/// </summary>
	float m_OriginalTimeToReachTarget;
	[HideInInspector]
	public Vector3 mOffset;
	public Vector3 m_FortrexOffset = new Vector3(0, 28, -19);
	public Vector3 m_KnightVehiculeOffset = new Vector3(0, 18, -12);

	public float m_TimeToReachTarget = 3;

	private enum EworldCameraState
	{
		INIT,
		FOLLOW_TARGET,
		SHOW_MAP_LOCATION,
		
	};
	
	private EworldCameraState m_CurrentState;

	private Transform m_Fortrex;
	private Transform mTarget;

	private float m_StartTime;
	private float m_FracJourney;

	private float m_ShowMapLocationTimer;

	private Vector3 m_MapLocationStartPos;
	private Vector3 m_MapLocationEndPos;
	private Quaternion m_MapLocationStartRot;
	private Quaternion m_MapLocationEndRot;

	// By default, after the camera reaches its location, it comes back to the Fortrex.
	// If this boolean is false, the camera will remain in this position
	private bool m_MustGoBackToFortrex;

	// This boolean is only here to avoid to get several time the OnDestinationReached callback
	private bool m_DestHasBeenReached;

	public Action m_OnDestinationReached;
	public Action m_OnBackToFortrexEvent;
	public Action<WorldCam> OnWaitBeforeReturningToFortrex;

	private Quaternion m_DefaultRotation;
	private Transform m_ParentTransform;

	private Vector3 mShakeOffset;

	private bool m_IsPaused = false;

	public bool IsDestinationReached()
	{
		return m_DestHasBeenReached;
	}

	void Awake () 
	{
		// All movement and rotation are applied to m_ParentTransform, so when a parent exists the
		// whole rig moves rather than the camera alone.
		if(this.transform.parent != null)
		{
			m_ParentTransform = this.transform.parent.transform;
		}
		else
		{
			m_ParentTransform = this.transform;
		}
	}

	public void InitWorldCam(Transform aTarget)
	{
		m_CurrentState = EworldCameraState.FOLLOW_TARGET;
		m_Fortrex = aTarget;
		mTarget = aTarget;
		mOffset = m_FortrexOffset;		
		// The rotation at init becomes the end rotation of every ShowMapLocation blend.
		m_DefaultRotation = m_ParentTransform.rotation;
		m_IsPaused = false;
		MonoSingleton<GameAudioManager>.Instance.m_AudioListenerTarget = mTarget.transform;
		m_ParentTransform.position = mTarget.transform.position + m_FortrexOffset;
	}
	
	void OnDestroy()
	{
		if(MonoSingleton<GameAudioManager>.IsInstantiated)
		{
			MonoSingleton<GameAudioManager>.Instance.m_AudioListenerTarget = null;
		}
	}

	void Update () {

		if(m_IsPaused)
			return;

		switch (m_CurrentState)
		{
		case EworldCameraState.INIT:
			break;
		case EworldCameraState.FOLLOW_TARGET:
			m_ParentTransform.position = mTarget.transform.position + mOffset + mShakeOffset;
			break;
		case EworldCameraState.SHOW_MAP_LOCATION:
			// m_StartTime accumulates elapsed seconds, so with a 3 s travel time, 1.5 s in gives
			// m_FracJourney 0.5 and the camera is halfway.
			if(m_FracJourney < 1)
			{
				m_StartTime += Time.deltaTime;
				m_FracJourney = m_StartTime / m_TimeToReachTarget;
				
				// LERP POS & LERP ROT
				m_ParentTransform.position = Vector3.Lerp(m_MapLocationStartPos, m_MapLocationEndPos, m_FracJourney);
				m_ParentTransform.rotation = Quaternion.Lerp(m_MapLocationStartRot, m_MapLocationEndRot, m_FracJourney);
			}
			else
			{
				m_ParentTransform.position = m_MapLocationEndPos;

				// This branch runs every frame while waiting at the destination, so the flag
				// limits arrival callbacks to one per trip. A trip that stays raises
				// m_OnBackToFortrexEvent, and a trip that will return raises
				// m_OnDestinationReached.
				if(m_DestHasBeenReached == false)
				{
					m_DestHasBeenReached = true;

					if(m_MustGoBackToFortrex == false)
					{
						if (m_OnBackToFortrexEvent != null)
						{
							m_OnBackToFortrexEvent();
						}
					}

					if(m_MustGoBackToFortrex == true && m_OnDestinationReached != null)
					{
						m_OnDestinationReached();
					}
				}

				// A negative wait skips the countdown and leaves the camera parked. A zero wait,
				// as ReturnToFortrex passes, ends on the first arrived frame: 0 >= 0, then 0 minus
				// deltaTime is <= 0.
				if(m_ShowMapLocationTimer >= 0)
				{
					m_ShowMapLocationTimer -= Time.deltaTime;

					if(m_ShowMapLocationTimer <= 0)
					{
						if(m_MustGoBackToFortrex)
						{
							m_DestHasBeenReached = false;
							ReturnToFortrex();
						}
						else
						{
							m_CurrentState = EworldCameraState.FOLLOW_TARGET;
						}

						if(OnShowMapLocationDone != null)
						{
							OnShowMapLocationDone();
						}
					}

                    m_TimeToReachTarget = m_OriginalTimeToReachTarget;
				}
			}

			
			break;
		}
	}

	public void Pause()
	{
		m_IsPaused = true;
	}
	
	public void Resume()
	{
		m_IsPaused = false;
	}

	public void ReturnToFortrex()
	{
		if(OnWaitBeforeReturningToFortrex != null)
		{
			OnWaitBeforeReturningToFortrex(this);
		}
		// No wait and no return, so on arrival the state falls back to FOLLOW_TARGET on whatever
		// mTarget currently is.
		ShowMapLocation(m_Fortrex, false, 0, false);
	}
	
	public void ShowMapLocation(Transform aTarget, bool aMustGoBackToFortrex = true, float aWaitTime = 1, bool aIsHidingHud = false)
	{
		m_CurrentState = EworldCameraState.SHOW_MAP_LOCATION;

		// The blend starts from the followed target plus the Fortrex offset, not from the rig's
		// current position.
		m_MapLocationStartPos = mTarget.transform.position + m_FortrexOffset;
		m_MapLocationEndPos = aTarget.position + m_FortrexOffset;
		
		m_MapLocationStartRot = m_ParentTransform.rotation;
		m_MapLocationEndRot = m_DefaultRotation;

		m_StartTime = 0;
		m_FracJourney = 0;
		m_MustGoBackToFortrex = aMustGoBackToFortrex;

		m_ShowMapLocationTimer = aWaitTime;
		m_DestHasBeenReached = false;

		if (aIsHidingHud)
		{
			WorldMapHUD lHUD = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
			if(lHUD != null)
			{
				lHUD.HideHud();
			}
		}

        m_OriginalTimeToReachTarget = m_TimeToReachTarget;
        // Trips shorter than 15 units get a travel time scaled by squared distance. With 3 s and
        // 7.5 units to go, 56.25 * 3 / 225 gives 0.75 s.
        float sqrDist = (m_MapLocationEndPos - m_ParentTransform.position).sqrMagnitude;
        if (sqrDist < 15 * 15)
        {
            m_TimeToReachTarget = sqrDist * m_TimeToReachTarget / (15 * 15);
        }
	}

	public void GoToFortrex()
	{
		FollowTarget(m_Fortrex);		
		// Snaps immediately using m_FortrexOffset, while the per-frame follow uses mOffset plus
		// the shake offset.
		m_ParentTransform.position = m_Fortrex.transform.position + m_FortrexOffset;
		 
	}

	public void FollowTarget(Transform aTarget)
	{
		mTarget = aTarget;
		m_CurrentState = EworldCameraState.FOLLOW_TARGET;
	}

	//callback of animation
	private void OnCameraAnimationEnded()
	{
		// The handler removes itself when it runs, so the HUD is shown again only once, after this
		// return flight ends.
		OnShowMapLocationDone += OnCamAnimReturnToFortrex;
		ReturnToFortrex();
	}

	private void OnCamAnimReturnToFortrex()
	{
		OnShowMapLocationDone -= OnCamAnimReturnToFortrex;

		WorldMapHUD lHUD = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen) as WorldMapHUD;
		if (lHUD != null)
		{
			lHUD.ShowHud();
		}
	}
	
	public void ShakeCam(float aIntensity)
	{
		// Stopping by name first replaces a running shake with the new intensity instead of having
		// two coroutines write mShakeOffset.
		StopCoroutine("DoShakeCam");
		StartCoroutine("DoShakeCam", aIntensity);
	}

	IEnumerator DoShakeCam(float aIntensity)
	{
		// Duration grows with intensity: intensity 2 shakes for 1 s with offsets up to 2 units.
		float duration = 0.5f * aIntensity;

		while(duration > 0)
		{
			mShakeOffset = UnityEngine.Random.insideUnitSphere * aIntensity;
			duration -= Time.deltaTime;
			yield return null;
		}

		mShakeOffset = Vector3.zero;
	}

	public bool IsShowingMapLocation()
	{
		return m_CurrentState == EworldCameraState.SHOW_MAP_LOCATION;
	}

	public bool IsFollowingFortrex()
	{
		// Compares transform references, so following a different transform at the same spot still
		// returns false.
		return m_CurrentState == EworldCameraState.FOLLOW_TARGET && mTarget == m_Fortrex;
	}

	public Action OnShowMapLocationDone;

	/// <summary>
	/// Plays the camera animations; their clips raise OnCameraAnimationEvent through OnAnimationEvent.
	/// </summary>
	public Animator mAnimator;
	public event Action<ECameraAnimEvent> OnCameraAnimationEvent;

	public void StartCameraAnimation(string aAnimationName)
	{
		mAnimator.Play(aAnimationName);
	}

	private void OnAnimationEvent(ECameraAnimEvent aEvent)
	{
		if (OnCameraAnimationEvent != null)
		{
			OnCameraAnimationEvent(aEvent);
		}
	}
}
