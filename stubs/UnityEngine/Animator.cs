// Engine stand-in: Animator; plays the states of its controller asset on each layer, from the default state on through the
// transitions whose conditions hold (instant) or as Play says; the animation update steps them once a frame with game time x
// speed x the state's speed while enabled and fires the events of each state's clip on the scripts of its GameObject (nothing
// is posed). Its object off for a frame or more, it starts again from the defaults, as the engine does. Without a controller
// state of the name, Play plays a bare state of that name (the same-named clip of the controller, else 1 s long).
using System;
using System.Collections.Generic;
using Asset = UnityEngine.RuntimeAnimatorController;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		sealed class Layer
		{
			internal string m_Name;
			internal Asset.Layer m_Asset;
			internal Asset.State m_State;
			internal string m_StateName;
			internal AnimationClip m_Clip;
			internal float m_Time;
			/// The events at the state's start time are still to fire.
			internal bool m_Entered;
			internal int m_Version;
			internal float Length { get { return m_Clip != null ? m_Clip.length : 1f; } }
			internal float Normalized(float time) { return Length > 0f ? time / Length : 0f; }
		}

		readonly Dictionary<int, float> m_Params = new Dictionary<int, float>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		readonly List<Layer> m_Layers = new List<Layer>();
		[NonSerialized] RuntimeAnimatorController m_Built;
		[NonSerialized] internal bool m_Ready, m_Playback;
		[NonSerialized] int m_SteppedFrame;
		float m_Speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;

		public Animator() { AnimationUpdate.Add(this); }

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public bool isInitialized { get { return runtimeAnimatorController != null && isActiveAndEnabled; } }

		public static int StringToHash(string name)
		{
			uint lCrc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				lCrc ^= b;
				for (int k = 0; k < 8; k++) lCrc = (lCrc >> 1) ^ (0xEDB88320 & (0u - (lCrc & 1)));
			}
			return (int)~lCrc;
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { SetFloat(id, value ? 1f : 0f); }
		public bool GetBool(string name) { return GetFloat(name) != 0f; }
		public void SetInteger(string name, int value) { SetFloat(name, value); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Ensure(); m_Params[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { Ensure(); float v; return m_Params.TryGetValue(id, out v) ? v : 0f; }
		// A trigger stays set until a transition on it is taken (or it is reset).
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { SetFloat(id, 1f); m_Triggers.Add(id); }
		public void ResetTrigger(string name) { SetBool(name, false); }

		// A layer the controller does not declare gets the next index.
		public int GetLayerIndex(string layerName)
		{
			Ensure();
			int lIndex = m_Layers.FindIndex(l => l.m_Name == layerName);
			if (lIndex >= 0) return lIndex;
			m_Layers.Add(new Layer { m_Name = layerName });
			return m_Layers.Count - 1;
		}

		// Layer -1: the first layer holding the state. -Infinity keeps the time of a state already playing.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Ensure();
			Layer lLayer = null;
			Asset.State lState = null;
			bool lDeclared = false;
			for (int i = 0; i < m_Layers.Count && lState == null; i++)
			{
				if (m_Layers[i].m_Asset == null) continue;
				lDeclared |= m_Layers[i].m_Asset.m_States.Length > 0;
				if (layer >= 0 && layer != i) continue;
				lState = m_Layers[i].m_Asset.Find(stateName);
				if (lState != null) lLayer = m_Layers[i];
			}
			if (lState == null && lDeclared) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
			if (lLayer == null)
			{
				while (m_Layers.Count <= Mathf.Max(layer, 0)) m_Layers.Add(new Layer { m_Name = "Layer " + m_Layers.Count });
				lLayer = m_Layers[Mathf.Max(layer, 0)];
			}
			bool lSame = lLayer.m_StateName == stateName;
			if (lSame && float.IsNegativeInfinity(normalizedTime)) return;
			AnimationClip lClip = lState != null ? lState.m_Motion : null;
			if (lState == null && runtimeAnimatorController != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					if (c != null && c.name == stateName) lClip = c;
			Enter(lLayer, lState, stateName, lClip);
			if (!float.IsNegativeInfinity(normalizedTime)) lLayer.m_Time = normalizedTime * lLayer.Length;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Ensure();
			if (layerIndex < 0 || layerIndex >= m_Layers.Count || m_Layers[layerIndex].m_StateName == null) return new AnimatorStateInfo();
			Layer lLayer = m_Layers[layerIndex];
			return new AnimatorStateInfo
			{
				m_Name = lLayer.m_StateName, m_Path = lLayer.m_Name + "." + lLayer.m_StateName,
				m_Tag = lLayer.m_State != null ? lLayer.m_State.m_Tag : "", m_NormalizedTime = lLayer.Normalized(lLayer.m_Time)
			};
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }

		public void Update(float deltaTime) { Ensure(); Advance(deltaTime); }

		public void StartPlayback() { m_Playback = true; }
		public void StopPlayback() { m_Playback = false; }
		public void Stop() { StopPlayback(); }

		public void SetTime(double time)
		{
			Ensure();
			foreach (Layer lLayer in m_Layers) lLayer.m_Time = (float)time;
		}

		public void Rebind() { Build(); }

		/// The animation update's step, once a frame while the object is live: game time (or unscaled time, as updateMode
		/// says) while enabled and not in playback mode.
		internal void Tick()
		{
			Ensure();
			m_SteppedFrame = Time.frameCount;
			if (m_Enabled && !m_Playback) Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		/// Built from the controller on first use, when the controller was changed, or when a step was missed (the object was
		/// off; a disabled animator keeps its state).
		void Ensure()
		{
			if (!m_Ready || m_Built != runtimeAnimatorController || m_SteppedFrame < Time.frameCount - 1) Build();
		}

		void Build()
		{
			m_Ready = true;
			m_Built = runtimeAnimatorController;
			m_SteppedFrame = Time.frameCount;
			m_Params.Clear();
			m_Triggers.Clear();
			m_Layers.Clear();
			if (m_Built != null)
			{
				foreach (Asset.Parameter p in m_Built.m_Parameters)
				{
					int lId = StringToHash(p.m_Name);
					m_Params[lId] = p.m_Type == Asset.ParameterType.Float ? p.m_DefaultFloat : p.m_Type == Asset.ParameterType.Int ? p.m_DefaultInt : p.m_Type == Asset.ParameterType.Bool && p.m_DefaultBool ? 1f : 0f;
					if (p.m_Type == Asset.ParameterType.Trigger) m_Triggers.Add(lId);
				}
				foreach (Asset.Layer lAsset in m_Built.m_Layers)
				{
					Layer lLayer = new Layer { m_Name = lAsset.m_Name, m_Asset = lAsset };
					m_Layers.Add(lLayer);
					Asset.State lDefault = lAsset.Find(lAsset.m_DefaultState) ?? (lAsset.m_States.Length > 0 ? lAsset.m_States[0] : null);
					if (lDefault != null) Enter(lLayer, lDefault, lDefault.m_Name, lDefault.m_Motion);
				}
			}
			if (m_Layers.Count == 0) m_Layers.Add(new Layer { m_Name = "Base Layer" });
		}

		void Enter(Layer layer, Asset.State state, string name, AnimationClip clip)
		{
			layer.m_State = state;
			layer.m_StateName = name;
			layer.m_Clip = clip;
			layer.m_Time = 0f;
			layer.m_Entered = true;
			layer.m_Version++;
		}

		/// Moves each layer's state on, fires the events its clip meets (until one of them changes the state), then takes the
		/// first transition ready: from any state first, then the state's own, in their order.
		void Advance(float deltaTime)
		{
			for (int i = 0; i < m_Layers.Count; i++)
			{
				Layer lLayer = m_Layers[i];
				if (lLayer.m_StateName == null) continue;
				int lVersion = lLayer.m_Version;
				float lPrev = lLayer.m_Time;
				lLayer.m_Time += deltaTime * m_Speed * (lLayer.m_State != null ? lLayer.m_State.m_Speed : 1f);
				if (lLayer.m_Clip != null)
					foreach (AnimationEvent lEvent in lLayer.m_Clip.EventsBetween(lPrev, lLayer.m_Time, lLayer.m_Entered))
					{
						lEvent.Send(gameObject, lLayer.m_Clip, new AnimatorClipInfo { m_Weight = 1f });
						if (lLayer.m_Version != lVersion || !isActiveAndEnabled) break;
					}
				if (lLayer.m_Version != lVersion || !isActiveAndEnabled) continue;
				lLayer.m_Entered = false;
				if (lLayer.m_Asset == null) continue;
				float lPrevN = lLayer.Normalized(lPrev), lNowN = lLayer.Normalized(lLayer.m_Time);
				Asset.Transition lTaken = Array.Find(lLayer.m_Asset.m_AnyStateTransitions, t => (t.m_CanTransitionToSelf || t.m_DstState != lLayer.m_StateName) && IsReady(t, lPrevN, lNowN));
				if (lTaken == null && lLayer.m_State != null) lTaken = Array.Find(lLayer.m_State.m_Transitions, t => IsReady(t, lPrevN, lNowN));
				if (lTaken == null) continue;
				foreach (Asset.Condition c in lTaken.m_Conditions)
					if (m_Triggers.Contains(StringToHash(c.m_ConditionEvent))) m_Params[StringToHash(c.m_ConditionEvent)] = 0f;
				Asset.State lNext = lLayer.m_Asset.Find(lTaken.m_DstState);
				if (lNext == null) Debug.LogError("Animator: the transition's state '" + lTaken.m_DstState + "' is not in the layer '" + lLayer.m_Name + "'.");
				else Enter(lLayer, lNext, lNext.m_Name, lNext.m_Motion);
			}
		}

		/// Exit time (normalized): at or after it when 1 or more, else when it is passed in a loop. Every condition must hold.
		bool IsReady(Asset.Transition transition, float prevNormalized, float normalized)
		{
			if (transition.m_HasExitTime && !(transition.m_ExitTime >= 1f ? normalized >= transition.m_ExitTime
				: Math.Floor(normalized - transition.m_ExitTime) > Math.Floor(prevNormalized - transition.m_ExitTime))) return false;
			foreach (Asset.Condition c in transition.m_Conditions)
			{
				float v;
				m_Params.TryGetValue(StringToHash(c.m_ConditionEvent), out v);
				bool lHolds;
				switch (c.m_ConditionMode)
				{
					case Asset.ConditionMode.If: lHolds = v != 0f; break;
					case Asset.ConditionMode.IfNot: lHolds = v == 0f; break;
					case Asset.ConditionMode.Greater: lHolds = v > c.m_EventTreshold; break;
					case Asset.ConditionMode.Less: lHolds = v < c.m_EventTreshold; break;
					case Asset.ConditionMode.Equals: lHolds = v == c.m_EventTreshold; break;
					default: lHolds = v != c.m_EventTreshold; break;
				}
				if (!lHolds) return false;
			}
			return transition.m_HasExitTime || transition.m_Conditions.Length > 0;
		}
	}
}
