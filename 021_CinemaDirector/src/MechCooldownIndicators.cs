/*
 * Shows a dash cooldown as a slider that fills over the cooldown time. A MechCooldown's dash
 * event, connected through AddCallbacks, starts the indicator, and a new event restarts it. The
 * indicator is hidden at start and again when the time runs out.
 */
using BelmeZa;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MechCooldownIndicators : MonoBehaviour
{
	private void Start()
	{
		this.m_DashGameObject.SetActive(false);
	}

	/// <summary>
	/// Should be paired with AddCallbacks on the same MechCooldown so that no handler is left
	/// attached to it.
	/// </summary>
	public void RemoveCallbacks(MechCooldown aMechCooldown)
	{
		aMechCooldown.m_StartGuiCooldownDash -= new Action<float>(this.StartCooldownDash);
	}

	public void AddCallbacks(MechCooldown aMechCooldown)
	{
		aMechCooldown.m_StartGuiCooldownDash += new Action<float>(this.StartCooldownDash);
	}

	/// <summary>
	/// Stops any dash countdown still running before starting a new one, so only one coroutine
	/// drives the slider.
	/// </summary>
	private void StartCooldownDash(float aTime)
	{
		if (this.m_DashCoroutine != null)
		{
			base.StopCoroutine(this.m_DashCoroutine);
		}
		this.m_DashCoroutine = base.StartCoroutine(this.UpdateDashIndicator(aTime));
	}

	/// <summary>
	/// The slider value is elapsed time over total time, e.g. 0.5 one second into a 2-second
	/// cooldown. If aTime is zero or less, the object is shown and hidden in the same frame. If
	/// there is no slider, nothing is shown.
	/// </summary>
	private IEnumerator UpdateDashIndicator(float aTime)
	{
		if (this.m_Slider != null)
		{
			this.m_DashGameObject.SetActive(true);
			float time = 0f;
			while (time < aTime)
			{
				float percent = time / aTime;
				this.m_Slider.value = percent;
				time += Time.deltaTime;
				yield return null;
			}
			this.m_DashGameObject.SetActive(false);
		}
		yield break;
	}

	public GameObject m_DashGameObject;

	public SliderIgloo m_Slider;

	private Coroutine m_DashCoroutine;
}
