/*
 * Cutscene action that moves one Vector4 material property on the actor's renderers between an
 * initial and a final value. It works through an InstantiatedMaterialPropertyModifer<Vector4>,
 * built in Initialize and used by every later call. Progress is time / duration fed to
 * Vector4.Lerp, and the reset calls restore the captured originals.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Instantiated Actor", "Instantiated Actor Vector4 Material Property Modifer", CutsceneItemGenre.InstantiatedMaterialItem)]
	public class InstantiatedVector4MaterialPropertyModifier : CinemaActorAction
	{
		public string m_PropertyName;
		public Vector4 m_InitialValue;
		public Vector4 m_FinalValue;

		[Header("Editor Only")]
		[Header("In-Game Representation. This will spam Unity Errors (Harmless)")]
		public bool m_RepresentInGame;

		public InstantiatedMaterialPropertyModifer<Vector4> m_MaterialPropertyModifier;

		public override void Initialize(GameObject Actor)
		{
			m_MaterialPropertyModifier = new InstantiatedMaterialPropertyModifer<Vector4>(m_PropertyName);
			m_MaterialPropertyModifier.Initialize(Actor, m_RepresentInGame);
		}

		public override void Trigger(GameObject Actor)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(m_InitialValue);
		}

		public override void ReverseTrigger(GameObject Actor)
		{
			m_MaterialPropertyModifier.ResetMaterialPackages();
		}

		public override void SetTime(GameObject Actor, float time, float deltaTime)
		{
			// A zero duration makes SetTime and UpdateTime return before time / duration can
			// divide by zero.
			if (duration == 0f)
			{
				return;
			}

			if (time < 0f)
			{
				m_MaterialPropertyModifier.ResetMaterialPackages();
				return;
			}
			if (time > duration)
			{
				if (!m_DontHide)
				{
					m_MaterialPropertyModifier.ResetMaterialPackages();
				}
				else
				{
					// Vector4.Lerp clamps its fraction to 0..1, so past the end this holds the
					// final value: with duration 2 and time 3, the fraction 1.5 becomes 1.
					m_MaterialPropertyModifier.ApplyValueToMaterialProperty(Vector4.Lerp(m_InitialValue, m_FinalValue, time / duration));
				}
				return;
			}
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(Vector4.Lerp(m_InitialValue, m_FinalValue, time / duration));
		}

		public override void UpdateTime(GameObject Actor, float time, float deltaTime)
		{
			if (duration == 0f)
			{
				return;
			} 
			// UpdateTime does not clamp time itself; the Lerp clamp keeps the value between the
			// two ends. At time 1 of duration 4, the value is a quarter of the way.
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(Vector4.Lerp(m_InitialValue, m_FinalValue, time / duration));
		}

		public override void End(GameObject Actor)
		{
			if (m_DontHide)
			{
				return;
			}

			m_MaterialPropertyModifier.ResetMaterialPackages();
		} 

		public override void ReverseEnd(GameObject Actor)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(m_FinalValue);
		}

		public override void Stop()
		{
			if (m_MaterialPropertyModifier == null)
			{
				return;
			}
			m_MaterialPropertyModifier.ResetMaterialPackages();
		}

		// Unload everything to ease memory hitting
		public override void Unload()
		{
			Kill();
		}

		public void Kill()
		{
			if (m_MaterialPropertyModifier != null)
			{
				m_MaterialPropertyModifier.Kill();
				m_MaterialPropertyModifier = null;
			}
		}
	}
}
