// Engine stand-in: Animator; keeps the played state and the triggers set (nothing is animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly HashSet<string> m_Triggers = new HashSet<string>();
		string m_State;

		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;

		public void Play(string stateName) { m_State = stateName; }
		public void SetTrigger(string name) { m_Triggers.Add(name); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }
	}
}
