using BelmeZa;
using UnityEngine;

public class Robin : MonoBehaviour
{
	[SerializeField]
	private Animator m_Animator;

	private float m_CurrentDelay;
	private float m_Timer;

	private bool m_IsBreakingIdle;

	// Editor variables
	[SerializeField]
	private float m_MinimumIdleBreakerDelay = 5.5f;
	[SerializeField]
	private float m_MaximumIdleBreakerDelay = 10.2f;
	
	// Audio
	string m_HitGemSFX = "RobinAnimation_SFX";
    private void Start()
    {
        Reset();
    }

	private void Update()
	{
		IdleBreakerTimer();
	}

	public void HitGemCallback()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_HitGemSFX);
	}

    private void IdleBreakerTimer()
	{
		// This prevent the case of the timer hitting at 0 just as the idlebreaker has been launched
		if (m_IsBreakingIdle)
		{
			return;
		}

		// Timer logic
		if (m_Timer < m_CurrentDelay)
		{
			m_Timer += Time.deltaTime;
		}
		else
		{
			GotoIdleBreaker();
		}
	}

	private void GotoIdleBreaker()
	{
		// Stays true until the animation event calls IdleBreakerCallback. If that event is
		// missing, the idle break never repeats.
		m_Animator.SetBool("BreakIdle", true);

		m_IsBreakingIdle = true;
	}

	/// <summary>
	/// Callback for an Animation Event
	/// </summary>
	private void IdleBreakerCallback()
	{
		Reset();
	}

	private void RandomizeDelay()
	{
		m_CurrentDelay = Random.Range(m_MinimumIdleBreakerDelay, m_MaximumIdleBreakerDelay);
	}

	/// <summary>
	/// Also runs from Start, so the first delay is random too.
	/// </summary>
	private void Reset()
	{
		m_Timer = 0;
		RandomizeDelay();
		m_IsBreakingIdle = false;
		m_Animator.SetBool("BreakIdle", false);
	}
}
