/*
 * Moves a heal particle toward a character, heals that character on arrival, plays a sound, and
 * returns the effect to its pool once the sound has finished. Init stores the source, target and
 * heal data, and picks a starting drift direction. It then starts MoveToCharacter, which steers a
 * little each frame with a pull that keeps growing. When that coroutine arrives it applies the
 * heal and starts WaitForSound, which pools the attached PlayingFX if one exists. Nothing moves
 * until Init has been called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BladeOfBraveryHealParticle : MonoBehaviour
{
	private const float SFX_TIME = 0.5f;

	private const float MIN_DISTANCE = 1f;
	private const float MIN_DISTANCETOFADE = 4.5f;

	private GameObject	m_From;
	protected CharacterController m_To;

	protected Vector3 m_Direction;
	protected HealEffectData m_HealData;

	protected float m_MagnetForce;

	private AudioObject m_AudioObj;
	protected string m_SFXToPlay;

	public void Init(GameObject aFrom, CharacterController aTo, HealEffectData aHealData, string aSFXToPlay = "BladeOfBravery_Heal_SFX")
	{
		m_SFXToPlay = aSFXToPlay;
		m_HealData = aHealData;

		m_From = aFrom;
		m_To = aTo;

		// Points from the target toward the source with length 0.75, so the particle first drifts
		// away from the character before the pull bends it back.
		m_Direction = (m_From.transform.position - m_To.transform.position).normalized * 0.75f;
		// Turns the drift by a random angle of up to 30 degrees either way around the vertical
		// axis, so successive particles fan out.
		m_Direction = Quaternion.Euler(0, Random.Range(-30f, 30f), 0 ) * m_Direction;
		// The pull starts weak; MoveToCharacter raises it by 0.0009 per moving frame and caps it
		// at 1.
		m_MagnetForce = 0.01f;

		StartCoroutine("MoveToCharacter");

	}

	private IEnumerator MoveToCharacter()
	{
		float dist = Vector3.Distance(m_To.transform.position, transform.position);

		bool goDirectlyToCharacter = false;

		// dist is first measured to the target's real position, but after each step it is measured
		// to the point raised to height 1.
		while( dist > MIN_DISTANCE )
		{
			// Frames with zero deltaTime, such as a pause, do no steering, so the particle holds
			// still.
			if(Time.deltaTime != 0)
			{
				Vector3 to = m_To.transform.position;
				to.y = 1f;
				Vector3 magnet = to - transform.position;
				magnet.Normalize();
				
				// Once the drift comes within 20 degrees of the pull, the flag latches and stays
				// true for the rest of the flight.
				if( Vector3.Angle(m_Direction,magnet) < 20f )
				{
					goDirectlyToCharacter = true;
				}

				if(goDirectlyToCharacter)
				{
					m_Direction  = magnet;
				}
				else
				{
					m_Direction += magnet * m_MagnetForce;
				}

				// Each frame's step is at most 0.3 units; a direction of length 0.75 moves 0.3,
				// one of length 0.1 moves 0.1.
				transform.position += m_Direction.normalized * Mathf.Min(m_Direction.magnitude, 0.3f);
				m_MagnetForce += 0.0009f;
				// Rising from 0.01 by 0.0009 per moving frame, the pull reaches the cap of 1 after
				// about 1100 frames.
				m_MagnetForce = m_MagnetForce > 1f ? 1f : m_MagnetForce;


				yield return null;
				dist = Vector3.Distance(to, transform.position);

				// Emission stops within 4.5 units of the target, so the trail fades before
				// arrival; the call repeats on every frame inside that range.
				if (dist < MIN_DISTANCETOFADE)
					FXManager.Instance.StopParticleEmitters(gameObject, false);
			}
			else
				yield return null;
		}

		m_AudioObj = GameAudioManager.Instance.Play3DSoundWithParent(m_SFXToPlay, transform, 1f, 0f);

		if (m_AudioObj != null)
		{
			// Clearing the field when playback completes lets WaitForSound skip its wait if the
			// sound is already over.
			m_AudioObj.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject) {
				m_AudioObj = null;
			});
		}

		m_To.Heal(m_HealData);

		StartCoroutine("WaitForSound");

	}

	private IEnumerator WaitForSound()
	{
		if (m_AudioObj != null)
			yield return new WaitForSeconds(m_AudioObj.clipLength);


		PlayingFX fx = GetComponent<PlayingFX>();

		if (fx != null)
		{
			fx.AddToPool();
			fx = null;
		}

	}
}
