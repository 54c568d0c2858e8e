// Engine stand-in: RuntimeAnimatorController, an animator's state machine asset: its parameters with their defaults and its
// layers of states (each with its clip, tag and speed) and their transitions (conditions on parameters, exit time, from any
// state); lists its clips. The layers are the stand-in's reading of the controller asset, kept for the Animator.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal enum ParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
		internal enum ConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

		[Serializable] internal sealed class Parameter { public string m_Name; public ParameterType m_Type; public float m_DefaultFloat; public int m_DefaultInt; public bool m_DefaultBool; }
		[Serializable] internal sealed class Condition { public ConditionMode m_ConditionMode; public string m_ConditionEvent; public float m_EventTreshold; }
		[Serializable] internal sealed class Transition
		{
			public string m_DstState;
			public bool m_HasExitTime;
			public float m_ExitTime = 1f;
			public bool m_CanTransitionToSelf = true;
			public Condition[] m_Conditions = new Condition[0];
		}
		[Serializable] internal sealed class State
		{
			public string m_Name;
			public AnimationClip m_Motion;
			public string m_Tag = "";
			public float m_Speed = 1f;
			public Transition[] m_Transitions = new Transition[0];
		}
		[Serializable] internal sealed class Layer
		{
			public string m_Name = "Base Layer";
			public string m_DefaultState;
			public State[] m_States = new State[0];
			public Transition[] m_AnyStateTransitions = new Transition[0];

			internal State Find(string name) { return Array.Find(m_States, s => s.m_Name == name); }
		}

		[SerializeField] AnimationClip[] m_AnimationClips = new AnimationClip[0];
		[SerializeField] internal Parameter[] m_Parameters = new Parameter[0];
		[SerializeField] internal Layer[] m_Layers = new Layer[0];

		/// The listed clips and those of the states, each once.
		public AnimationClip[] animationClips
		{
			get
			{
				List<AnimationClip> lClips = new List<AnimationClip>(m_AnimationClips);
				foreach (Layer lLayer in m_Layers)
					foreach (State lState in lLayer.m_States)
						if (lState.m_Motion != null && !lClips.Contains(lState.m_Motion)) lClips.Add(lState.m_Motion);
				return lClips.ToArray();
			}
		}
	}
}
