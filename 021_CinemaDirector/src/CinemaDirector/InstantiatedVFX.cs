/*
 * Cutscene action that plays the particle systems found under the actor. In play mode it uses real
 * playback, starting the systems once and then pausing, resuming or stopping them. In the editor
 * it fixes their random seed and re-simulates them to the scrubbed time, so previews repeat.
 * m_ParticleSystemPlaying records whether playback has started, so SetTime can end the item once
 * past its duration and the update path does not restart running systems.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Instantiated VFX", "Particle System VFX", CutsceneItemGenre.InstantiatedVFXItem)]
	public class InstantiatedVFX : CinemaActorAction
	{
		[Header("Disclaimer: Playing from tool and scrubing will only")]
		[Header("partly represent final behaviour. Due to unity limitations.")]
		[CinemaReadOnly]
		public ParticleSystem[] m_ParticleSystem;

		bool m_ParticleSystemPlaying;

		public override void Initialize(GameObject Actor)
		{
			m_ParticleSystemPlaying = false;
			m_ParticleSystem = Actor.GetComponentsInChildren<ParticleSystem>();
			if (Application.isPlaying)
			{
				return;
			}
			// A fixed seed makes every editor simulation of the same time produce the same
			// particles.
			InitializeSeedParticleSystems();
		}

		public override void Trigger(GameObject Actor)
		{
			ActivateGameObject(Actor);
			m_ParticleSystemPlaying = true; 
			if (Application.isPlaying)
			{
				PlayParticleSystems();
			}
		}

		/// <summary>
		/// Reversing hides the actor only in the editor; in play mode it is left as it is.
		/// </summary>
		public override void ReverseTrigger(GameObject Actor)
		{
			if (Application.isPlaying)
			{
				return;
			}
			DeactivateGameObject(Actor);
			m_ParticleSystemPlaying = false; 
		}

		public override void SetTime(GameObject Actor, float time, float deltaTime)
		{
			if (time < 0f)
			{
				return;
			}

			if (time > duration)
			{
				if (m_ParticleSystemPlaying)
				{
					End(Actor);
				} 
				return;
			}
			ActivateGameObject(Actor);
			UpdateParticleSystemsWithFailSafe(time);
		}

		public override void UpdateTime(GameObject Actor, float time, float deltaTime)
		{
			ActivateGameObject(Actor);
			UpdateParticleSystemsWithFailSafe(time);
		}

		void UpdateParticleSystemsWithFailSafe(float time)
		{
			if (Application.isPlaying)
			{
				if (!m_ParticleSystemPlaying)
				{
					PlayParticleSystems();
					m_ParticleSystemPlaying = true;
				}
			}
			else
			{
				for (var i = 0; i < m_ParticleSystem.Length; i++)
				{
					var startLifetime = m_ParticleSystem[i].main.startLifetime;
					// Simulate restarts by default, so each call rebuilds the effect from the
					// beginning. Time is wrapped by the start lifetime, using constantMax for a
					// constant lifetime and constantMin otherwise: with a lifetime of 2, a time of
					// 5.5 simulates 1.5.
					m_ParticleSystem[i].Simulate(time % (startLifetime.mode == ParticleSystemCurveMode.Constant ? startLifetime.constantMax : startLifetime.constantMin));
				}
			}
		}

		public override void End(GameObject Actor)
		{
			DeactivateGameObject(Actor);
			m_ParticleSystemPlaying = false;
		}

		public override void ReverseEnd(GameObject Actor)
		{
			if (Application.isPlaying)
			{
				return;
			}
			ActivateGameObject(Actor);
			m_ParticleSystemPlaying = true;
		}

		public override void Pause(GameObject Actor)
		{
			if (!Application.isPlaying)
			{
				return;
			}
			PauseParticleSystem();
		}

		public override void Resume(GameObject Actor)
		{
			if (!Application.isPlaying)
			{
				return;
			}
			PlayParticleSystems();
		}

		public override void Stop(GameObject Actor)
		{
			if (Application.isPlaying)
			{
				StopParticleSystems();
			}
			else
			{
				UpdateParticleSystemsWithFailSafe(0f);
			}
		}

		public override void WaitForInput()
		{
			if (!m_PauseForInput)
			{
				return;
			}
			// Pause and Resume here do not use the actor argument, so null is passed.
			Pause(null);
		}

		public override void InputReceived()
		{
			if (!m_PauseForInput)
			{
				return;
			}
			Resume(null);
		}

		void PlayParticleSystems()
		{
			for (var i = 0; i < m_ParticleSystem.Length; i++)
			{
				m_ParticleSystem[i].Play(true);
			}
		}

		void PauseParticleSystem()
		{
			for (var i = 0; i < m_ParticleSystem.Length; i++)
			{
				m_ParticleSystem[i].Pause(true);
			}
		}

		void StopParticleSystems()
		{
			for (var i = 0; i < m_ParticleSystem.Length; i++)
			{
				m_ParticleSystem[i].Stop(true);
				m_ParticleSystem[i].Clear();
			}
		}

		void InitializeSeedParticleSystems()
		{
			if (m_ParticleSystem == null)
			{
				return;
			}
			
			for (var i = 0; i < m_ParticleSystem.Length; i++)
			{
				m_ParticleSystem[i].randomSeed = 1u;
			}
		}

		public override void Unload()
		{
			if (m_ParticleSystem != null)
			{
				for (var i = 0; i < m_ParticleSystem.Length; i++)
				{
					m_ParticleSystem[i] = null;
				}

				m_ParticleSystem = null;
			}
		}

		/// <summary>
		/// Sets the item's Duration to the longest constantMax start lifetime among the systems, so
		/// lifetimes of 1.5 and 3 give 3. Only a positive maximum is written, so with no systems
		/// the duration stays as it was.
		/// </summary>
		public void SetDurationToParticleSystemsLifetime()
		{
			if (m_ParticleSystem == null)
			{
				return;
			}

			float tempDuration = -1337f;
			for (var i = 0; i < m_ParticleSystem.Length; i++)
			{
				if (m_ParticleSystem[i].main.startLifetime.constantMax > tempDuration)
				{
					tempDuration = m_ParticleSystem[i].main.startLifetime.constantMax;
				}
			}

			if (tempDuration > 0)
			{
				Duration = tempDuration;
			}
		}
	}
}
