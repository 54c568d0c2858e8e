/*
 * Actor action that moves one float property on the actor's materials linearly from m_InitialValue
 * to m_FinalValue over the action's duration. The material changes go through an
 * InstantiatedMaterialPropertyModifer created in Initialize. Trigger sets the start value and
 * ReverseEnd the final one. SetTime resets the materials outside the range unless m_DontHide holds
 * the result, and it caps the time at the duration. UpdateTime passes its time through as given.
 * Kill, called from Unload, disposes of the modifier and clears the reference.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Instantiated Actor", "Instantiated Actor Float Material Property Modifer", CutsceneItemGenre.InstantiatedMaterialItem)]
    public class InstantiatedFloatMaterialPropertyModifier : CinemaActorAction
	{
        public string m_PropertyName;
		
		public float m_InitialValue;
		public float m_FinalValue;
		
		[Header("Editor Only")]
		[Header("In-Game Representation. This will spam Unity Errors (Harmless)")]
		public bool m_RepresentInGame;
		
		/// <summary>
		/// Built in Initialize and used unchecked by most methods, so Initialize must run first.
		/// </summary>
		public InstantiatedMaterialPropertyModifer<float> m_MaterialPropertyModifier;
		
		public override void Initialize (GameObject Actor)
		{
			m_MaterialPropertyModifier = new InstantiatedMaterialPropertyModifer<float>(m_PropertyName);
			m_MaterialPropertyModifier.Initialize(Actor, m_RepresentInGame);
		}
		
		public override void Trigger (GameObject Actor)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(m_InitialValue);
		}
		
		public override void ReverseTrigger (GameObject Actor)
		{
			m_MaterialPropertyModifier.ResetMaterialPackages();
		}
		
		public override void SetTime (GameObject Actor, float time, float deltaTime)
		{
			if (time < 0)
			{
                m_MaterialPropertyModifier.ResetMaterialPackages();
                return;
			}
			// With m_DontHide set, a late time is capped at the duration below, which holds
			// m_FinalValue.
			if (time > duration && !m_DontHide)
			{
                m_MaterialPropertyModifier.ResetMaterialPackages();
				return;
			}

            SetMaterialPropertyValueWithTime(Mathf.Min(time, duration));
        }
		
		public override void UpdateTime (GameObject Actor, float time, float deltaTime)
        {
            SetMaterialPropertyValueWithTime(time);
        }

        public override void End (GameObject Actor)
		{
			// Keeps the last applied value instead of restoring the materials.
			if (m_DontHide)
				return;
            
			m_MaterialPropertyModifier.ResetMaterialPackages();
        }
		
		public override void ReverseEnd (GameObject Actor)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(m_FinalValue);
		}

        void SetMaterialPropertyValueWithTime(float time)
        {
            // Time 0 maps to m_InitialValue and time equal to the duration maps to m_FinalValue.
            m_MaterialPropertyModifier.ApplyValueToMaterialProperty(GetRangeFrom(duration, 0, m_FinalValue, m_InitialValue, time));
        }

        float GetRangeFrom(float aMaxX, float aMinX, float aMaxY, float aMinY, float aX)
        {
            // With initial 1, final 3, duration 4 and time 1, this gives 2 * 1 / 4 + 1 = 1.5. It
            // is not clamped: time 5 would give 3.5, so SetTime passes at most the duration.
            return ((aMaxY - aMinY) * (aX - aMinX) / (aMaxX - aMinX) + aMinY);
        }
		
		public override void Stop ()
		{
			// Guards against a modifier that Kill has already cleared.
			if (m_MaterialPropertyModifier == null)
				return;

			m_MaterialPropertyModifier.ResetMaterialPackages();
		}
		
		public override void Unload ()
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
