/*
 * Runs a pooled paddle through a chain of coroutines started by name. Appear fades the dissolve
 * value from -1 to 1 over one second. WaitAnimation then triggers the swing and raises OnMoveBall
 * once. Dissolve fades the value back and returns the object to the pool through its PlayingFX.
 * Every frame of each stage turns the paddle toward m_LookAt.
 */
using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class PinballMagicianPaddle : UnityBehaviour, IPoolableObject
{
	private const string WAIT_ANIMATION_ID = "WaitAnimation";
	private const string APPEAR_ID = "Appear";
	private const string DISSOLVE_ID = "Dissolve";
	/// <summary>
	/// Material float stepped between DISSOLVE_EMPTY_VALUE and DISSOLVE_FULL_VALUE.
	/// </summary>
	private const string MATERIAL_DISSOLVE_ID = "_Dissolve";
	private const string SWING_ALL_TRIGGER = "Swing_All";

	private const float WAIT_ANIMATION_DELAY = 0.75f;
	private const float ANIMATION_RATIO_TRIGGER = 0.33f;
	private const float DISSOLVE_DELAY = 1.0f;

	private const float DISSOLVE_EMPTY_VALUE = -1.0f;
	private const float DISSOLVE_FULL_VALUE = 1.0f;
	

	/// <summary>
	/// Raised once per swing, part way through WaitAnimation.
	/// </summary>
	public Action OnMoveBall;
	public SkinnedMeshRenderer m_RendererToDissolve;
	public Animator m_Animator;

	/// <summary>
	/// A zero argument to PlayAppear keeps the previous target.
	/// </summary>
	private Vector3 m_LookAt;

	public void PlayAppear(Vector3 a_LookAt)
	{
		if(a_LookAt != Vector3.zero)
		{
			m_LookAt = a_LookAt;
		}
		
		// Coroutines are started by name so the same name can stop them; stopping first keeps a
		// restart from running two copies.
		StopCoroutine(APPEAR_ID);
		StartCoroutine(APPEAR_ID);
	}

	private IEnumerator Appear()
	{
		float time = 0.0f;
		float ratio = 0.0f;
		// Starting from the empty value makes a reused paddle fade in from the start.
		m_RendererToDissolve.material.SetFloat(MATERIAL_DISSOLVE_ID, DISSOLVE_EMPTY_VALUE);
		
		while(time < DISSOLVE_DELAY)
		{
			transform.LookAt(m_LookAt);

			time += Time.deltaTime;

			ratio = time / DISSOLVE_DELAY;

			// The ratio is capped at 1; a frame ending at time 1.02 gives 1, so the fade ends
			// exactly at full.
			ratio = ratio < DISSOLVE_DELAY ? ratio : DISSOLVE_DELAY;
			
			m_RendererToDissolve.material.SetFloat(MATERIAL_DISSOLVE_ID, Mathf.Lerp(DISSOLVE_EMPTY_VALUE, DISSOLVE_FULL_VALUE, ratio));
			
			yield return 0;
		}
		StartWaitAnimation();
	}

	private void StartWaitAnimation()
	{
		StopCoroutine(WAIT_ANIMATION_ID);
		StartCoroutine(WAIT_ANIMATION_ID);
	}
	
	private IEnumerator WaitAnimation()
	{
		if(m_Animator)
		{
			m_Animator.SetTrigger(SWING_ALL_TRIGGER);
		}

		bool isCallbackCalled = false;

		float time = 0.0f;
		
		while(time < WAIT_ANIMATION_DELAY)
		{
			transform.LookAt(m_LookAt);

			// Threshold is 0.75 × 0.33 ≈ 0.25 s; the flag keeps the callback to a single call even
			// though later frames also pass the test.
			if(time >= (WAIT_ANIMATION_DELAY * ANIMATION_RATIO_TRIGGER) && !isCallbackCalled)
			{
				isCallbackCalled = true;
				if(OnMoveBall != null)
				{
					OnMoveBall();
				}
			}
			time += Time.deltaTime;
			
			yield return 0;
		}

		StartDissolve();
	}

	private void StartDissolve()
	{
		StopCoroutine(DISSOLVE_ID);
		StartCoroutine(DISSOLVE_ID);
	}

	private IEnumerator Dissolve()
	{
		float time = 0.0f;
		float ratio = 0.0f;

		m_RendererToDissolve.material.SetFloat(MATERIAL_DISSOLVE_ID, DISSOLVE_FULL_VALUE);

		while(time < DISSOLVE_DELAY)
		{
			transform.LookAt(m_LookAt);

			time += Time.deltaTime;

			ratio = time / DISSOLVE_DELAY;
			ratio = ratio < DISSOLVE_DELAY ? ratio : DISSOLVE_DELAY;

			// The same one-second fade as Appear, from full back to empty.
			m_RendererToDissolve.material.SetFloat(MATERIAL_DISSOLVE_ID, Mathf.Lerp(DISSOLVE_FULL_VALUE, DISSOLVE_EMPTY_VALUE, ratio));
			
			yield return 0;
		}
		
		// Release goes through the PlayingFX on this object; without one the paddle simply stays.
		AddToPool();
	}

	private void AddToPool()
	{
		PlayingFX playingFx = gameObject.GetComponent<PlayingFX>();
		if(playingFx != null)
		{
			playingFx.AddToPool();
			playingFx = null;
		}
	}

	/// <summary>
	/// Stops the three stages without returning the paddle to the pool.
	/// </summary>
	public void StopCoroutines()
	{
		StopCoroutine(APPEAR_ID);
		StopCoroutine(DISSOLVE_ID);
		StopCoroutine(WAIT_ANIMATION_ID);
	}

	/// <summary>
	/// Taken from the pool at the empty dissolve value, so it starts hidden until Appear runs.
	/// </summary>
	public void OnExitPool()
	{
		RenderToDefault();
	}

	public void OnEnterPool()
	{
		StopAllCoroutines();
	}

	public void RenderToDefault()
	{
		if(m_RendererToDissolve != null)
		{
			m_RendererToDissolve.material.SetFloat(MATERIAL_DISSOLVE_ID, DISSOLVE_EMPTY_VALUE);
		}
	}

	/// <summary>
	/// The target the paddle faces; the power aims the ball at it.
	/// </summary>
	public Vector3 GetLookAt
	{
		get { return m_LookAt; }
	}
}
