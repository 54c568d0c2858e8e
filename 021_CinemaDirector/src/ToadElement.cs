/*
 * Moves a pooled toad effect from where it stands to a target point along a timed arc, then
 * reports the landing through OnTarget. Init must run before SetTarget. OnExitPool must already
 * have fetched the Animator, because JumpOnTarget fires its trigger at once and OnEnterPool clears
 * it.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class ToadElement : UnityBehaviour, IPoolableObject
{
	public string m_AnimationTrigger = "Jump";
	public System.Action OnTarget;
	public FXReference m_FxReference;
    public int m_SpecificChildId;

    AnimationCurve m_YAnimationCurve;

	Coroutine m_JumpOnTarget;

	Transform m_CasterTransform;
	Vector3 m_TargetPosition;
	Animator m_Animator;

	float m_MaxDuration;
	float m_MaxJumpingY;

	public void Init(float a_MaxDuration, float a_MaxJumpingY, Transform a_CasterTransform, AnimationCurve a_YAnimationCurve)
	{
		m_MaxDuration = a_MaxDuration;
		m_MaxJumpingY = a_MaxJumpingY;
		m_CasterTransform = a_CasterTransform;
        m_YAnimationCurve = a_YAnimationCurve;
	}

	public void SetTarget(Vector3 a_TargetPosition)
	{
		m_TargetPosition = a_TargetPosition;
		if(m_JumpOnTarget != null)
		{
			StopCoroutine(m_JumpOnTarget);
		}
		// Calling SetTarget again replaces any jump in progress with a new one that starts from
		// the current position.
		m_JumpOnTarget = StartCoroutine("JumpOnTarget");
	}

	IEnumerator JumpOnTarget()
	{
		float time = 0f;
		float ratio = 0f;
		Vector3 initialPos = transform.position;

		m_Animator.SetTrigger(m_AnimationTrigger);

		while(time < m_MaxDuration)
		{
			time += Time.deltaTime;
			// The ratio is clamped at 1, so the final frame lands exactly on the target in X and
			// Z. For example, with a 0.5 s jump, 0.25 s in gives ratio 0.5 and a point halfway
			// across.
			ratio = time / m_MaxDuration;
			ratio = ratio <= 1f ? ratio : 1f;

			Vector3 newPos = Vector3.Lerp(initialPos, m_TargetPosition, ratio);
			// Height is taken from the curve between the start y and m_MaxJumpingY, so the landing
			// height is the lerp at curve(1); a curve value of 0 there lands at the starting
			// height.
			newPos.y = Mathf.Lerp(initialPos.y, m_MaxJumpingY, m_YAnimationCurve.Evaluate(ratio));
			transform.position = newPos;

            Vector3 casterPos = m_CasterTransform.position;
            casterPos.Set(newPos.x, m_CasterTransform.position.y, newPos.z); 

            yield return null; 
		} 
 
		// OnTarget fires once, after the arc finishes.
		if(OnTarget != null) 
		{ 
			OnTarget();
		}

		m_Animator.ResetTrigger(m_AnimationTrigger);
	}

	public Vector3 Position
	{
		get	{ return transform.position;  }
	}

	public void OnEnterPool()
	{
		if(m_JumpOnTarget != null)
		{
			StopCoroutine(m_JumpOnTarget);
			m_JumpOnTarget = null;
		}

		// The trigger is reset and the Animator dropped; OnExitPool fetches it again from the
		// configured child.
		m_Animator.ResetTrigger(m_AnimationTrigger);
		m_Animator = null;
	}

	public void OnExitPool()
	{
		m_Animator = m_FxReference.GetSpecificChild(m_SpecificChildId).GetComponent<Animator>();
	}
}
