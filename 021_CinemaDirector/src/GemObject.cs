/*
 * Gem visual that fades through its material's _Dissolve value: Show moves it toward 1 and Hide
 * toward -1. Show and Hide only arm a timed fade, and Update advances it each frame until either
 * end is reached. While m_DissolveDuration is positive, a fade or a delayed Show is pending, and
 * further Show and Hide calls are ignored until the fade ends or Reset runs. The gem also owns an
 * optional cast-feedback effect, which returns to the pool when a power is deactivated or the gem
 * is destroyed.
 */
using UnityEngine;
using System;

public class GemObject : MonoBehaviour
{
	public MeshRenderer m_Renderer;
	public Transform m_Center;
	public bool m_HideOnDisable = false;
	public Action OnHide = null;

	private PlayingFX m_GemFeedback = null;
	private bool m_FeedbackEnabled = true;
	/// <summary>
	/// A value of -1 in these fields means no fade or delay is active.
	/// </summary>
	private float m_CurrentDissolve = -1;
	private float m_DissolveDir = -1;
	private float m_DissolveDuration = -1;
	private float m_Delay = -1;

	void Start()
	{
		PowerActivationManager.Instance.PowerDeactivated += OnPowerDeactivated;
	}

	void OnDisable()
	{
		// Only forces the fully hidden value when m_HideOnDisable is set.
		if (m_Renderer == null || m_HideOnDisable == false)
		{
			return;
		}

		m_Renderer.material.SetFloat("_Dissolve", -1);
	}

	public void SetColor(Color aColor)
	{
		m_Renderer.material.SetColor("_Color", aColor);
	}

	public Color GetColor()
	{
		return m_Renderer.material.GetColor("_Color");
	}

	public void DisableFeedback()
	{
		m_FeedbackEnabled = false;
	}

	public bool HasFeedback()
	{
		return m_FeedbackEnabled;
	}

    public void PlayGemFeedback(Color aColor)
    {
        m_GemFeedback = FXManager.Instance.PlayFX(EFX.GEM_POWER_CAST_FEEDBACK, m_Center.position, Vector3.zero);
        m_GemFeedback.transform.SetParent(m_Center);
        FXStartColor lFXStartColor = m_GemFeedback.GetComponent<FXStartColor>();
        lFXStartColor.SetColor(FX_COLOR_INDEX.COLOR_01, aColor);
    }

	public void Show(float aDuration, float aDelay)
	{
		if (m_Renderer == null || m_DissolveDuration > 0)
		{
			return;
		}

		m_Delay = aDelay;
		m_DissolveDuration = aDuration;

		// A delayed Show only stores its values here; Update counts the delay down and calls Show
		// again.
		if (m_Delay > 0)
		{
			return;
		}

		// A zero or negative duration applies the final value at once instead of fading.
		if (aDuration <= 0)
		{
			m_Renderer.material.SetFloat("_Dissolve", 1);
			return;
		}

		m_DissolveDuration = aDuration;
		m_CurrentDissolve = -1;
		m_DissolveDir = 1;
	}

	public void Hide(float aDuration = 1)
	{
		if (m_Renderer == null || m_DissolveDuration > 0)
		{
			return;
		}

		if (aDuration <= 0)
		{
			m_Renderer.material.SetFloat("_Dissolve", -1);
			return;
		}

		m_DissolveDuration = aDuration;
		m_CurrentDissolve = 1;
		m_DissolveDir = -1;
	}

	private void OnPowerDeactivated(EPower aPower)
	{
		AddFXToPool();
	}

	private void AddFXToPool()
	{
		if (m_GemFeedback != null)
		{
			m_GemFeedback.transform.SetParent(null);
			m_GemFeedback.AddToPool();
			m_GemFeedback = null;
		}
	}

	/// <summary>
	/// Clearing the duration lets the next Show or Hide start at once; the material keeps its
	/// current dissolve value.
	/// </summary>
	public void Reset()
	{
		m_DissolveDuration = -1;
	}

	void Update()
	{
		// The duration is cleared before calling Show again so that Show's in-progress guard lets
		// the call through. With a 0.5 delay and 0.2-second frames, the delay goes to 0.3, then
		// 0.1, then -0.1, and the fade starts on the third frame.
		if (m_Delay > 0)
		{
			m_Delay -= Time.deltaTime;
			float lDuration = m_DissolveDuration;
			m_DissolveDuration = -1;
			Show(lDuration, m_Delay);
			return;
		}

		if (m_DissolveDuration <= 0)
		{
			return;
		}

		// The value travels two units, from -1 to 1, at 1/duration per second, so a duration of 1
		// gives a two-second fade.
		m_CurrentDissolve += Time.deltaTime * m_DissolveDir / m_DissolveDuration;

		m_Renderer.material.SetFloat("_Dissolve", Mathf.Clamp(m_CurrentDissolve, -1, 1));

		// Clearing the duration at either end ends the fade and unblocks Show and Hide.
		if (Mathf.Abs(m_CurrentDissolve) >= 1)
		{
			m_DissolveDuration = -1;
		}
	}
		
	/// <summary>
	/// Resets the local transform so the gem sits at its parent's origin with no rotation and unit
	/// scale.
	/// </summary>
	public void SetupGemWithParent(Transform aGemParent)
	{
		transform.SetParent(aGemParent);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public void ReturnToPool()
	{
		FXManager.Instance.AddToPool(gameObject, "UISpecific");
	}

	void OnDestroy()
	{
		// Unsubscribes only while the manager still exists, so destruction during teardown does
		// not recreate or touch a missing instance.
		AddFXToPool();

		if (PowerActivationManager.IsInstantiated)
		{
			PowerActivationManager.Instance.PowerDeactivated -= OnPowerDeactivated;
		}
	}
}
