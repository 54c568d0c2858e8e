/*
 * Makes this object the audio manager's listener target while enabled. On disable or destroy it
 * clears the target only if it still points here, so a target set by another object is left alone.
 */
using UnityEngine;
using BelmeZa;

public class CutsceneAudioListenerMover : MonoBehaviour
{
	void OnEnable()
	{
		if(!MonoSingleton<GameAudioManager>.IsInstantiated)
			return;
		GameAudioManager.Instance.m_AudioListenerTarget = transform;
	}
	
	void OnDisable()
	{
		RemoveThisAudioListenerTarget();
	}

	void OnDestroy()
	{
		RemoveThisAudioListenerTarget();
	}

	private void RemoveThisAudioListenerTarget()
	{
		if(!MonoSingleton<GameAudioManager>.IsInstantiated)
			return;
		if(GameAudioManager.Instance.m_AudioListenerTarget == transform)
			GameAudioManager.Instance.m_AudioListenerTarget = null;
	}

}
