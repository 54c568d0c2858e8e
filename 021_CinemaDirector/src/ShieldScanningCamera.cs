/*
 * Drives a camera through named Animator triggers and two shake paths. Each Play method enables
 * the Animator and sets one trigger. OnCompletedAnimation switches the Animator off again and
 * raises OnAnimationCompleted. Timed shakes go through a Shaker component added in Awake. A
 * CamShake given to AddCameraShake decays on every FixedUpdate and moves the camera's local
 * position until it dies out.
 */
using UnityEngine;

public class ShieldScanningCamera : MonoBehaviour
{
	Shaker m_Shaker;

	Animator m_Animator;

	public event System.Action OnAnimationCompleted;

	public float m_PowerShakingMagnitude = 0.5f;

    CamShake m_CamShake;
    Vector3 m_ShakeOffset = Vector3.zero;

	public Animator CamAnimator
	{
		get
		{
			return m_Animator;
		}
	}

	void Awake()
	{
		// A new Shaker is added on each Awake. The Animator must already be on the same object.
		m_Shaker = gameObject.AddComponent<Shaker>();
		m_Animator = GetComponent<Animator>();
	}

	public void PlayGoUpMechIntro()
	{
		// Re-enabling is needed because OnCompletedAnimation switches the Animator off after each
		// animation.
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingUpMechIntro");
	}

	public void PlayGoUpScanOnly()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingUpScanOnly");
	}

	public void PlayGoToFightAnimMechIntro()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoToFightMechIntro");
	}

	public void PlayGoToFightScanOnlyAnim()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoToFightScanOnly");
	}

	public void PlayGoToFightFromScanAnim()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoToFightFromScan");
	}

	public void PlayGoBackFromFightMechIntroAnim()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingDownFromFightMechIntro");
	}

	public void PlayGoBackFromFightScanOnly()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingDownFromFightScanOnly");
	}

	public void PlayFightToScanAnim()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("FightToScanAnim");
	}

	public void PlayGoDownMechMission()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingDownFromScanMechIntro");
	}

	public void PlayGoDownScanOnly()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingDownFromScanScanOnly");
	}

	public void PlayGoDownPowerScanOnly()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("GoingDownFromScanPowerScanOnly");
	}

	public void PlayShakingAnimation(float aDurationInSeconds)
	{
		// Passes 0 as the first argument, where the impact shake passes m_PowerShakingMagnitude
		// for both.
		m_Shaker.StartShakeAnimation(0, m_PowerShakingMagnitude, aDurationInSeconds);
	}

	public void PlayImpactShakingAnimation(float aDurationInSeconds)
	{
		m_Shaker.StartShakeAnimation(m_PowerShakingMagnitude, m_PowerShakingMagnitude, aDurationInSeconds);
	}

	public void OnCompletedAnimation()
	{
		// Disabling the Animator stops it overriding the transform until the next Play method or
		// CompleteEndingAnimAfterShake.
		m_Animator.enabled = false;
		if (OnAnimationCompleted != null)
		{
			OnAnimationCompleted();
		}
	}

	public void CompleteEndingAnimAfterShake()
	{
		// Sets no trigger, so the Animator resumes from whatever state it was in.
		m_Animator.enabled = true;
	}

	public void PlayIncludeEnemyAnimation()
	{
		m_Animator.enabled = true;
		m_Animator.SetTrigger("IncludeEnemy");
	}

    public void AddCameraShake(CamShake aCamShake)
    {
        // Replaces any shake already running and resets it before the first FixedUpdate reads it.
        m_CamShake = aCamShake;
        m_CamShake.Reset();
    }

    protected void FixedUpdate()
    {
        UpdateShake();
    }

    protected void UpdateShake()
    {
        if(m_CamShake == null)
            return;

        Vector3 newOffset = Vector3.zero;
        if(m_CamShake.m_CurTimeLeft > 0f)
        {
            // The remaining time drops by the unscaled delta, while the offset below is scaled by
            // Time.deltaTime.
            m_CamShake.m_CurTimeLeft -= Time.unscaledDeltaTime;
            // Intensity decays geometrically. With damping 0.9 and intensity 1, successive steps
            // give 0.9, 0.81, 0.729.
            m_CamShake.m_CurIntensity *= m_CamShake.m_Damping;
            newOffset = Random.insideUnitSphere * m_CamShake.m_CurIntensity * Time.deltaTime;
        }
        else if(Vector3.SqrMagnitude(m_ShakeOffset - newOffset) < Mathf.Epsilon)
        {
            // Once the time is up, newOffset stays zero, and the shake is dropped when the stored
            // offset is within epsilon of it.
            m_ShakeOffset = Vector3.zero;
            m_CamShake = null;
            return;
        }

        // Overwrites localPosition with a point 75% of the way from m_ShakeOffset to newOffset.
        // For example, (0,0,0) and (0.4,0,0) give (0.3,0,0).
        transform.localPosition = Vector3.Lerp(m_ShakeOffset, newOffset, 0.75f);
    }

}
