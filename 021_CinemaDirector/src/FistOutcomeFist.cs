/*
 * Pooled fist effect that glides to a destination and, if that destination is a live target,
 * performs a wind-up and strike. OnExitPool caches the mesh renderer and child transform and must
 * run before Init, because the fades and the strike use them. Init stores the curves and timings
 * and fades the shader's fresnel value in. Each MoveTo chooses either a fixed point or a
 * character, sizes the seek duration by distance, and restarts Seek. Seek ends by raising
 * OnAttackReady after the strike, or OnTargetAlreadyDead when there is no live target. The owning
 * outcome uses these events to choose the next move.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class FistOutcomeFist : UnityBehaviour, IPoolableObject
{
	/// <summary>
	/// Shader float that FadeIn and FadeOut animate between the two limits below.
	/// </summary>
	private const string 						FRESNEL_ID = "_FresnelIntensity";
	private const float 						MIN_FRESNEL_INTENSITY = -1.5f;
	private const float 						MAX_FRESNEL_INTENSITY = 0.04f;

	public System.Action<CharacterController>	OnAttackReady;
	public System.Action						OnTargetAlreadyDead;

	public FXReference							m_FxReference;
	/// <summary>
	/// Local position of the child effect, set in OnExitPool. Its z value also sets the strike
	/// travel: with the default of -8, the fist rises 8 units in the wind-up and drops 8 in the
	/// strike.
	/// </summary>
	public Vector3 								m_ChildFxPosition				= new Vector3(0f, 0f, -8f);
	public Vector3								m_ChildFxEulersAngle			= new Vector3(0f, 90f, 0f);

	private CharacterController					m_Target;
	private MeshRenderer						m_MeshRenderer;
	private AnimationCurve						m_AnimationCurve;
	private AnimationCurve						m_AttackDelayCurve;
	private AnimationCurve						m_AttackCurve;
	/// <summary>
	/// A NaN x value marks follow-target mode. Any other value is a fixed destination.
	/// </summary>
	private Vector3								m_Pos;
	private Transform							m_ChildTransform;
	private float								m_SeekDuration;

	// Init parameters
	private float 								m_MaxDuration;
	private float 								m_MaxDistance;
	private float 								m_AttackDelay;
	private float 								m_AttackDuration;

	private float								m_AttackBaseRotation;
	private float							 	m_AttackOffsetRotation;
	private float 								m_FadeDuration;

	public void Init(AnimationCurve a_AnimationCurve,
	                 AnimationCurve a_AttackDelayCurve,
	                 AnimationCurve a_AttackCurve,
	                 float a_MaxDuration, 
	                 float a_MaxDistance, 
	                 float a_AttackDelay, 
	                 float a_AttackDuration, 
	                 float a_AttackBaseRotation, 
	                 float a_AttackOffsetRotation, 
	                 float a_FadeDuration)
	{
		m_AnimationCurve = a_AnimationCurve;
		m_AttackDelayCurve = a_AttackDelayCurve;
		m_AttackCurve = a_AttackCurve;
		m_MaxDuration = a_MaxDuration;
		m_MaxDistance = a_MaxDistance;
		m_AttackDelay = a_AttackDelay;
		m_AttackDuration = a_AttackDuration;
		m_AttackBaseRotation = a_AttackBaseRotation;
		m_AttackOffsetRotation = a_AttackOffsetRotation;
		m_FadeDuration = a_FadeDuration;

		StopCoroutine("FadeIn");
		StartCoroutine("FadeIn");
	}

	public void MoveTo(Vector3 a_Pos)
	{
		// Clearing the target makes Seek treat arrival as having no target, so it raises
		// OnTargetAlreadyDead.
		m_Target = null;
		m_Pos = a_Pos;
		SetDuration(m_Pos);
		StartSeeking();
	}

	public void MoveTo(CharacterController a_Target)
	{
		m_Target = a_Target;
		// The NaN sentinel makes Seek re-read the target's current position every frame.
		m_Pos = new Vector3(float.NaN, float.NaN, float.NaN);
		SetDuration(m_Target.Position);
		StartSeeking();
	}

	private void SetDuration(Vector3 a_Pos)
	{
		// Example: a distance of 5 with a range of 10 and a duration of 1.5 gives 0.5 × 1.5 = 0.75
		// s. A distance of 0.5 clamps to 0.1, giving 0.15 s. Any distance beyond 10 gives 1.5 s.
		m_SeekDuration = Mathf.Clamp(Vector3.Distance(transform.position, a_Pos) / m_MaxDistance, 0.1f, 1f) * m_MaxDuration;
	}

	private void StartSeeking()
	{
		// Restarting replaces any seek in progress, including a pending wind-up and strike.
		StopCoroutine("Seek");
		StartCoroutine("Seek");
	}

	private IEnumerator Seek()
	{
		WaitForEndOfFrame waitFps = new WaitForEndOfFrame();

		// Seek the entity
		Vector3 startingPos = transform.position;
		Vector3 endingPos = transform.position;
		float time = 0f;
		float ratio = 0f;

		while(time < m_SeekDuration)
		{
			time += Time.deltaTime;
			ratio = time / m_SeekDuration;
			// The destination is recomputed every frame so the fist chases a moving target.
			// Locking y to the fist's height keeps the travel horizontal.
			endingPos = float.IsNaN(m_Pos.x) ? m_Target.Position : m_Pos;
			endingPos.y = transform.position.y;
			Quaternion newRotation = Quaternion.LookRotation(endingPos - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, ratio);
			// Interpolates from the fixed start position, so the curve alone shapes the speed
			// along the path.
			transform.position = Vector3.Lerp(startingPos, endingPos, m_AnimationCurve.Evaluate(ratio));

			yield return waitFps;
		}

		// Covers both arrival at a fixed point and a target that stopped being targetable during
		// the seek.
		if(m_Target == null || !m_Target.IsTargetable())
		{
			if(OnTargetAlreadyDead != null)
			{
				OnTargetAlreadyDead();
			}

			yield return waitFps;
			yield break;
		}

		Vector3 newPos = transform.position;
		Vector3 newRot = m_ChildTransform.localEulerAngles;
		float startingY = transform.position.y;
		// Negating the child's z offset turns it into a rise. With -8, endingY is 8 units above
		// the current height.
		float endingY = transform.position.y + m_ChildFxPosition.z * -1;
		// Random.value lies in [0, 1], so the defaults give a tilt between -95 and -105 degrees.
		float endingRot = m_AttackBaseRotation + (Random.value * m_AttackOffsetRotation);

		// Attack graphic
		time = 0f;
		while(time < m_AttackDelay)
		{
			time += Time.deltaTime;

			// The wind-up tilts the child from 0 to endingRot while raising the fist, both driven
			// by the same curve.
			newRot.z = Mathf.Lerp(0f, endingRot, m_AttackDelayCurve.Evaluate(time / m_AttackDelay));
			newPos.y = Mathf.Lerp(startingY, endingY, m_AttackDelayCurve.Evaluate(time / m_AttackDelay));
			m_ChildTransform.localEulerAngles = newRot;
			transform.position = newPos;
			yield return waitFps;
		}

		time = 0f;
		newPos = transform.position;
		startingY = transform.position.y;
		// The strike drops by the same offset that the wind-up rose by.
		endingY = transform.position.y + m_ChildFxPosition.z;

		while(time < m_AttackDuration)
		{
			time += Time.deltaTime;

			// The tilt returns to 0 during the strike.
			newRot.z = Mathf.Lerp(endingRot, 0f, m_AttackCurve.Evaluate(time / m_AttackDuration));
			newPos.y = Mathf.Lerp(startingY, endingY, m_AttackCurve.Evaluate(time / m_AttackDuration));
			m_ChildTransform.localEulerAngles = newRot;
			transform.position = newPos;
			yield return waitFps;
		}

		// At this point, we give hit to target
		if(OnAttackReady != null)
		{
			// The target's targetability was checked only before the wind-up, not after the
			// strike.
			OnAttackReady(m_Target);
		}

		yield return waitFps;
	}

	public void PlayFadeOut()
	{
		// FadeOut always starts from the maximum fresnel value, whatever value FadeIn had reached.
		StopAllCoroutines();
		StartCoroutine("FadeOut");
	}

	private IEnumerator FadeIn()
	{
		WaitForEndOfFrame waitFps = new WaitForEndOfFrame();
		float time = 0f;

		while(time < m_FadeDuration)
		{
			time += Time.deltaTime;
			// Accessing .material gives this renderer its own material instance, so the fade
			// affects only this fist.
			m_MeshRenderer.material.SetFloat(FRESNEL_ID, Mathf.Lerp(MIN_FRESNEL_INTENSITY, MAX_FRESNEL_INTENSITY, time / m_FadeDuration));
			yield return waitFps;
		}
	}

	private IEnumerator FadeOut()
	{
		WaitForEndOfFrame waitFps = new WaitForEndOfFrame();
		float time = 0f;

		while(time < m_FadeDuration)
		{
			time += Time.deltaTime;

			m_MeshRenderer.material.SetFloat(FRESNEL_ID, Mathf.Lerp(MAX_FRESNEL_INTENSITY, MIN_FRESNEL_INTENSITY, time / m_FadeDuration));
			yield return waitFps;
		}
	}

	public void OnExitPool()
	{
		// Child 0 must have a MeshRenderer. Fresnel is reset to the value FadeIn starts from.
		m_MeshRenderer = m_FxReference.GetSpecificChild(0).GetComponent<MeshRenderer>();
		m_MeshRenderer.material.SetFloat(FRESNEL_ID, MIN_FRESNEL_INTENSITY);
		m_ChildTransform = m_FxReference.ChildFx.transform;
		m_ChildTransform.localPosition = m_ChildFxPosition;
		m_ChildTransform.localEulerAngles = m_ChildFxEulersAngle;
	}

	public void OnEnterPool()
	{
		// Stops any seek or fade so a recycled fist does not move or raise events for an old
		// target. The event subscribers are not cleared here.
		StopAllCoroutines();
		m_Target = null;
	}
}
