/*
 * Cutscene action that drives one integer material property on every renderer under the actor,
 * through an InstantiatedMaterialPropertyModifer<int>. Initialize must run first, since it builds
 * the modifier that every other call uses. Trigger sets the initial value, scrubbing interpolates
 * between the initial and final values, and the reset calls restore each material's captured
 * original value.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Instantiated Actor", "Instantiated Actor Int Material Property Modifer", CutsceneItemGenre.InstantiatedMaterialItem)]
	public class InstantiatedIntMaterialPropertyModifier : CinemaActorAction
	{
		public string m_PropertyName;
		public int m_InitialValue;
		public int m_FinalValue;

		[Header("Editor Only")]
		[Header("In-Game Representation. This will spam Unity Errors (Harmless)")]
		public bool m_RepresentInGame;

		public InstantiatedMaterialPropertyModifer<int> m_MaterialPropertyModifier;

		public override void Initialize(GameObject Actor)
		{
			m_MaterialPropertyModifier = new InstantiatedMaterialPropertyModifer<int>(m_PropertyName);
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
			if (time < 0f)
			{
				m_MaterialPropertyModifier.ResetMaterialPackages();
				return;
			}

			// Past the end, materials go back to their originals unless m_DontHide is set.
			if (time > duration)
			{
				if (!m_DontHide)
				{
					m_MaterialPropertyModifier.ResetMaterialPackages();
				}
				else
				{
					// Past the item's end the final value is held.
					m_MaterialPropertyModifier.ApplyValueToMaterialProperty(m_FinalValue);
				}
				return;
			}
			else
			{
				// Both duration and time are truncated to int before the linear map: with duration
				// 4.7, time 2.9, initial 10 and final 30, this gives 20 * 2 / 4 + 10 = 20.
				m_MaterialPropertyModifier.ApplyValueToMaterialProperty(GetRangeFrom((int)duration, 0, m_FinalValue, m_InitialValue, (int)time));
			}
		}

		public override void UpdateTime(GameObject Actor, float time, float deltaTime)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(GetRangeFrom((int)duration, 0, m_FinalValue, m_InitialValue, (int)time));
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

		void SetMaterialPropertyValueWithTime(float time)
		{
			m_MaterialPropertyModifier.ApplyValueToMaterialProperty(GetRangeFrom((int)duration, 0, m_FinalValue, m_InitialValue, (int)time));
		}

		/// <summary>
		/// Maps aMinX..aMaxX linearly onto aMinY..aMaxY in integer arithmetic, dividing last, so
		/// the result rounds toward zero. A zero-width range returns aMinY, which is why a duration
		/// under one second yields the initial value.
		/// </summary>
		public int GetRangeFrom(int aMaxX, int aMinX, int aMaxY, int aMinY, int aX)
		{
			if (aMaxX == aMinX)
			{
				return aMinY;
			}
			return (aMaxY - aMinY) * (aX - aMinX) / (aMaxX - aMinX) + aMinY;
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
