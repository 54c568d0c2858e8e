// Engine stand-in: Animator; keeps the parameters (by name hash), the state played on each layer and its time, which runs with game time x speed while enabled (nothing is animated, no transitions).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		sealed class Layer { internal string m_Name; internal float m_Time, m_Length; }

		readonly Dictionary<int, float> m_Params = new Dictionary<int, float>();
		readonly Dictionary<int, Layer> m_Layers = new Dictionary<int, Layer>();
		readonly List<string> m_LayerNames = new List<string> { "Base Layer" };
		float m_Speed = 1f;
		double m_LastTime = -1;
		bool m_Playback;

		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;

		public float speed { get { return m_Speed; } set { Sync(); m_Speed = value; } }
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
		public void SetBool(int id, bool value) { m_Params[id] = value ? 1f : 0f; }
		public bool GetBool(string name) { return GetFloat(name) != 0f; }
		public void SetInteger(string name, int value) { SetFloat(name, value); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Params[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Params.TryGetValue(id, out v) ? v : 0f; }
		public void SetTrigger(string name) { SetBool(name, true); }
		public void SetTrigger(int id) { SetBool(id, true); }
		public void ResetTrigger(string name) { SetBool(name, false); }

		// The stand-in does not know the controller's layers: a name asked for gets the next index.
		public int GetLayerIndex(string layerName)
		{
			if (!m_LayerNames.Contains(layerName)) m_LayerNames.Add(layerName);
			return m_LayerNames.IndexOf(layerName);
		}

		// The state lasts as long as the controller's clip of the same name, else 1 s; -Infinity keeps the time of a state already playing.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Sync();
			Layer lLayer;
			if (!m_Layers.TryGetValue(Mathf.Max(layer, 0), out lLayer)) m_Layers[Mathf.Max(layer, 0)] = lLayer = new Layer();
			bool lSame = lLayer.m_Name == stateName;
			lLayer.m_Name = stateName;
			lLayer.m_Length = 1f;
			if (runtimeAnimatorController != null)
				foreach (AnimationClip lClip in runtimeAnimatorController.animationClips)
					if (lClip != null && lClip.name == stateName) lLayer.m_Length = lClip.length;
			if (!float.IsNegativeInfinity(normalizedTime)) lLayer.m_Time = normalizedTime * lLayer.m_Length;
			else if (!lSame) lLayer.m_Time = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			Layer lLayer;
			if (!m_Layers.TryGetValue(layerIndex, out lLayer)) return new AnimatorStateInfo();
			return new AnimatorStateInfo { m_Name = lLayer.m_Name, m_NormalizedTime = lLayer.m_Length > 0f ? lLayer.m_Time / lLayer.m_Length : 0f };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }

		public void Update(float deltaTime)
		{
			Sync();
			foreach (Layer lLayer in m_Layers.Values) lLayer.m_Time += deltaTime * m_Speed;
		}

		public void StartPlayback() { Sync(); m_Playback = true; }
		public void StopPlayback() { Sync(); m_Playback = false; }
		public void Stop() { StopPlayback(); }

		public void SetTime(double time)
		{
			Sync();
			foreach (Layer lLayer in m_Layers.Values) lLayer.m_Time = (float)time;
		}

		public void Rebind() { m_Params.Clear(); m_Layers.Clear(); m_LastTime = -1; }

		// Brings the states' time up to the game clock (scaled or unscaled as updateMode says); in playback mode or while off, time stands still.
		void Sync()
		{
			double lNow = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.s_Unscaled : Time.s_Time;
			if (m_LastTime >= 0 && !m_Playback && isActiveAndEnabled)
				foreach (Layer lLayer in m_Layers.Values) lLayer.m_Time += (float)(lNow - m_LastTime) * m_Speed;
			m_LastTime = lNow;
		}
	}
}
