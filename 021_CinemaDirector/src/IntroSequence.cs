/*
 * Runs a combat intro cutscene in stages. PreloadData starts a coroutine that loads DataToPreload
 * and instantiates the Fortrex object from it, so that coroutine must finish before Play or
 * MoveKnights touch mFortrex. Play places the Fortrex, tweens the camera between two targets and
 * starts a falling-pitch sound; the door events stop the sound and report the pre-spawn stage as
 * done. PlayMoveKnights walks the controlled knight out with its controllers off. After the walk
 * and an animation delay, it gives control back and reports the sequence completed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class IntroSequence : AbstractIntroSequence
{	
	public IntroCameraInfo m_IntroCameraInfo;
	public Transform m_FortrexSpawnPosition;
	public Transform m_KnightMovePosition;
	
	private CombatIntroFortrex mFortrex;	
	private KnightController m_Knight;
	private CombatCamera mCamera;
	public float m_KnightAnimIntroDuration = 1.5f;
	
	public override void Play()
	{		
		base.Play();

		if (m_IntroCameraInfo == null)
		{
			return;
		}
		
		// Started by string name because a name-based StopCoroutine, as in OnDoorStartOpen, only
		// stops coroutines that were started by name.
		StartCoroutine("PlayRollingFortrexSound");

		mFortrex.transform.position = m_FortrexSpawnPosition.position;
		// This expects the main camera to sit under a parent that carries a CombatCamera.
		mCamera = Camera.main.transform.parent.GetComponent<CombatCamera>();
		mCamera.SetTransform(m_IntroCameraInfo.m_CameraIntroStartTarget);
		mCamera.MoveTo(new CamMoveTo(m_IntroCameraInfo.m_CameraIntroEndTarget, m_IntroCameraInfo.m_CameraIntroTweenDuration, CAM_PRIORITY.LOW), 
						CAM_PRIORITY.LOW);
		
		mFortrex.GetComponent<CombatIntroFortrex>().DoorOpened += OnFortrexDoorOpened;
		mFortrex.GetComponent<CombatIntroFortrex>().DoorStartOpen += OnDoorStartOpen;
	}	
	
	public override void PlayMoveKnights()
	{
		StartCoroutine(MoveKnights());
	}
	
	private IEnumerator PlayRollingFortrexSound ()
	{
		AudioObject fortrexSound = MonoSingleton<AudioManager>.Instance.PlaySound("Fortrex_Acceleration", this.transform) as AudioObject;
		
		// The `as` cast gives null when PlaySound returns anything other than an AudioObject, and
		// then the coroutine ends at once.
		if (fortrexSound != null)
		{
			do
			{
				// Pitch drops 0.005 each frame, so a sound that starts at pitch 1 reaches 0 and is
				// stopped after about 200 frames.
				fortrexSound.pitch -= 0.005f;
				yield return null;
			}
			while (fortrexSound.pitch > 0);
			
			fortrexSound.Stop();
		}
	}
	
	private void OnDoorStartOpen ()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Fortrex_OpeningDoor_SFX", this.transform);
		mFortrex.GetComponent<CombatIntroFortrex>().DoorStartOpen -= OnDoorStartOpen;
		StopCoroutine("PlayRollingFortrexSound");
	}
	
	public override RData PreloadData()
	{
		StartCoroutine(DoFortrexPreloading());		
		// Returns at once while loading and instantiation go on in the coroutine, so mFortrex is
		// still unset when the caller gets the data.
		return DataToPreload;
	}
	
	private IEnumerator DoFortrexPreloading ()
	{
		if(!DataToPreload.IsLoaded)
		{
			// Loads only when not yet loaded, but every call still instantiates a new copy of the
			// target.
			yield return DataToPreload.Load();//load fortrex data
		}
		
		mFortrex = ((GameObject) Instantiate(DataToPreload.target)).GetComponent<CombatIntroFortrex>() as CombatIntroFortrex;
	}

	private void OnFortrexDoorOpened()
	{
		NotifyOnPreKnightSpawnSequenceDone();
	}
	
	private IEnumerator MoveKnights()
	{
		// The shared placement transform is moved to the knight plus the offset; knight (2,0,5)
		// with offset (0,3,-6) gives (2,3,-1).
		m_IntroCameraInfo.m_CameraFinalPlacement.position = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position + m_IntroCameraInfo.m_CameraFinalPlacementKnightOffset;
		CamMoveTo moveToData = new CamMoveTo(new CamMoveToBase(	m_IntroCameraInfo.m_CameraFinalPlacement,
																m_IntroCameraInfo.m_CameraFinalPlacementTweenDuration,
																CAM_PRIORITY.LOW));
		
		mCamera.MoveTo(moveToData, CAM_PRIORITY.LOW);
		
		m_Knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		// This marker component lives only for the cutscene and is destroyed in
		// WaitAndEndCutScene.
		m_Knight.gameObject.AddComponent<CutSceneController>();
		// The knight stays inactive while its controllers are disabled and it is moved to the
		// Fortrex spawn point, then it is shown again.
		m_Knight.gameObject.SetActive(false);

		m_Knight.gameObject.GetComponent<PlayerKnightController>().enabled = false;
		AIKnightController ai = m_Knight.gameObject.GetComponent<AIKnightController>();
		if (ai != null)
		{
			ai.enabled = false;
		}

		m_Knight.transform.position = mFortrex.m_SpawnPoint.position;
		m_Knight.gameObject.SetActive(true);
		Vector3 beginFightPos = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint();	
		
		// Subscribed before MoveTo so the arrival event is caught; the handler is removed only
		// after the end delay.
		m_Knight.OnDestinationReached += OnKnightMoveDone;
		m_Knight.MoveTo(beginFightPos, true, true);
		
		yield return new WaitForSeconds(0.5f);
		
		yield return null;
	}

	private void OnKnightMoveDone()
	{
		// The trigger fires on arrival, and control returns m_KnightAnimIntroDuration seconds
		// later (1.5 by default).
		m_Knight.GetAnimator().SetTrigger("LevelStart");
		StartCoroutine(WaitAndEndCutScene());
	}
	
	private IEnumerator WaitAndEndCutScene()
	{
		yield return new WaitForSeconds(m_KnightAnimIntroDuration);
		
		m_Knight.OnDestinationReached -= OnKnightMoveDone;
		Destroy(m_Knight.GetComponent<CutSceneController>());
		m_Knight.gameObject.GetComponent<PlayerKnightController>().enabled = true;

		AIKnightController ai = m_Knight.gameObject.GetComponent<AIKnightController>();
		if (ai != null)
		{
			ai.enabled = true;
		}
		// Input is restored before completion is reported, so listeners see a playable knight.
		m_Knight.IsListeningInput = true;
		NotifyOnSequenceCompleted();
	}
}
