/*
 * Actor action that blends one color property on the actor's materials from m_InitialValue to
 * m_FinalValue over the action's duration. The material work goes to an
 * InstantiatedMaterialPropertyModifer built in Initialize. Trigger applies the start color, time
 * updates lerp by time over duration, and ReverseEnd applies the final color. Leaving the range
 * resets the materials, unless m_DontHide keeps the result. Unload calls Kill, which releases and
 * clears the modifier.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Instantiated Actor", "Instantiated Actor Color Material Property Modifer", CutsceneItemGenre.InstantiatedMaterialItem)]
    public class InstantiatedColorMaterialPropertyModifier : CinemaActorAction
	{
		public string m_PropertyName;

		public Color m_InitialValue;
		public Color m_FinalValue;
		
		[Header("Editor Only")]
		[Header("In-Game Representation. This will spam Unity Errors (Harmless)")]
		public bool m_RepresentInGame;
		
		/// <summary>
		/// Created in Initialize. Most methods use it without a null check, so Initialize must come
		/// first.
		/// </summary>
		public InstantiatedMaterialPropertyModifer<Color> m_MaterialPropertyModifier;
		
		public override void Initialize (GameObject Actor)
		{
			m_MaterialPropertyModifier = new InstantiatedMaterialPropertyModifer<Color>(m_PropertyName);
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
            // Zero duration would divide by zero in the fraction below, so the time methods skip
            // it.
            if (duration == 0)
                return;

			if (time < 0)
			{
                m_MaterialPropertyModifier.ResetMaterialPackages();
                return;
			}
			// With m_DontHide set, a late time falls through to the lerp, which clamps its
			// fraction. For example, time 5 of duration 4 gives 1.25 and applies m_FinalValue.
			if (time > duration && !m_DontHide)
			{
                m_MaterialPropertyModifier.ResetMaterialPackages();
				return;
			}

            m_MaterialPropertyModifier.ApplyValueToMaterialProperty(Color.Lerp(m_InitialValue, m_FinalValue, time / duration));
        }
		
		public override void UpdateTime (GameObject Actor, float time, float deltaTime)
        {
            if (duration == 0)
                return;

            m_MaterialPropertyModifier.ApplyValueToMaterialProperty(Color.Lerp(m_InitialValue, m_FinalValue, time / duration));
        }

        public override void End (GameObject Actor)
		{
			if (m_DontHide)
				return;
            
			m_MaterialPropertyModifier.ResetMaterialPackages();
        }
		
		public override void ReverseEnd (GameObject Actor)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(m_FinalValue);
		}
		
		public override void Stop ()
		{
			// Unlike the other methods, Stop tolerates a modifier already cleared by Kill.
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
