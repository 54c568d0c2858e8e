// Engine stand-in: EngineLoop, the frame loop hosts and tests step (Start, FixedUpdate, Update, coroutines,
// Invoke, animation, LateUpdate, end of frame, destroys) and the registry of live objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class Invocation { internal MonoBehaviour m_Owner; internal string m_Method; internal double m_Due; internal float m_Rate; internal int m_Frame; }

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		internal static readonly List<KeyValuePair<AsyncOperation, int>> s_Operations = new List<KeyValuePair<AsyncOperation, int>>();
		internal static int s_FixedSteps;

		/// Runs the given number of frames.
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) RunFrame();
		}

		/// Destroys every object and resets time, scenes, loaded assets and the screen (between tests).
		public static void Reset()
		{
			for (int lPass = 0; lPass < 5 && (s_GameObjects.Count > 0 || s_ScriptableObjects.Count > 0); lPass++)
			{
				foreach (GameObject lGo in s_GameObjects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(lGo, true);
				foreach (ScriptableObject lSo in s_ScriptableObjects.ToArray()) DestroyNow(lSo, true);
			}
			foreach (GameObject lGo in s_GameObjects) lGo.m_Destroyed = true;
			s_GameObjects.Clear(); s_Behaviours.Clear(); s_ScriptableObjects.Clear(); s_Coroutines.Clear();
			s_Invokes.Clear(); s_Destroys.Clear(); s_Operations.Clear(); AnimationUpdate.s_Players.Clear();
			s_FixedSteps = 0;
			Time.Reset();
			Physics.Reset();
			Resources.ClearCache();
			PlayerPrefs.Reset();
			Random.Reset();
			Screen.Reset();
			SceneManagement.SceneManager.Reset();
			Input.NextFrame(true);
		}

		static void RunFrame()
		{
			Time.BeginFrame();
			// An operation completes at the start of a frame once the frame count passes the
			// stored number and its scene activation is allowed; it takes no loading time of its
			// own here, unlike Unity, where an operation finishes only when its work is done.
			foreach (KeyValuePair<AsyncOperation, int> lOp in s_Operations.ToArray())
				if (Time.frameCount > lOp.Value && lOp.Key.allowSceneActivation) { s_Operations.Remove(lOp); lOp.Key.Complete(); }
			for (int lPass = 0; lPass < 10; lPass++)
			{
				MonoBehaviour[] lToStart = s_Behaviours.Where(m => m.m_Running && !m.m_Started).ToArray();
				if (lToStart.Length == 0) break;
				foreach (MonoBehaviour lMb in lToStart)
					if (lMb.m_Running && !lMb.m_Started) { lMb.m_Started = true; lMb.SendLifecycle("Start"); }
			}
			while (Time.s_FixedTime + Time.s_FixedDelta <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += Time.s_FixedDelta;
				Time.s_InFixed = true;
				try
				{
					Call("FixedUpdate");
					Physics.Step();
					s_FixedSteps++;
					Tick(Coroutine.PhaseFixed);
				}
				finally { Time.s_InFixed = false; }
			}
			SendMouseEvents.DoSendMouseEvents();
			Call("Update");
			RunInvokes();
			Tick(Coroutine.PhaseUpdate);
			AnimationUpdate.Step();
			Call("LateUpdate");
			Tick(Coroutine.PhaseEndOfFrame);
			// Queued destroys run here, after the end-of-frame coroutines, so those coroutines
			// still see objects destroyed earlier in the frame; Unity instead destroys objects
			// before rendering, which is before WaitForEndOfFrame resumes.
			for (int lPass = 0; lPass < 100; lPass++)
			{
				KeyValuePair<Object, double>[] lDue = s_Destroys.Where(d => d.Value <= Time.s_Time + 1e-6).ToArray();
				if (lDue.Length == 0) break;
				foreach (KeyValuePair<Object, double> lEntry in lDue) { s_Destroys.Remove(lEntry); DestroyNow(lEntry.Key, false); }
			}
			Input.NextFrame();
		}

		static void Call(string method)
		{
			foreach (MonoBehaviour lMb in s_Behaviours.ToArray())
				if (lMb.m_Running && lMb.m_Started && !lMb.m_Destroyed) lMb.SendLifecycle(method);
		}
		static void Tick(int phase)
		{
			foreach (Coroutine lRoutine in s_Coroutines.ToArray())
				if (!lRoutine.m_Done && lRoutine.m_Phase == phase && (lRoutine.m_Ready == null || lRoutine.m_Ready())) lRoutine.Advance();
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new Invocation { m_Owner = owner, m_Method = method, m_Due = Time.s_Time + time, m_Rate = rate, m_Frame = Time.frameCount });
		}
		static void RunInvokes()
		{
			foreach (Invocation lInv in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(lInv)) continue;
				if (lInv.m_Owner.m_Destroyed) { s_Invokes.Remove(lInv); continue; }
				if (Time.frameCount <= lInv.m_Frame || Time.s_Time < lInv.m_Due - 1e-6) continue;
				if (lInv.m_Rate > 0f) lInv.m_Due += lInv.m_Rate; else s_Invokes.Remove(lInv);
				if (!lInv.m_Owner.SendLifecycle(lInv.m_Method))
					Debug.LogError("Trying to Invoke method: " + lInv.m_Owner.GetType().Name + "." + lInv.m_Method + " couldn't be called.");
			}
		}

		/// Brings the scripts of a hierarchy in line with its active state.
		internal static void Sync(GameObject go)
		{
			foreach (GameObject lGo in go.Hierarchy(true).ToList())
			{
				foreach (MonoBehaviour lMb in lGo.m_Components.OfType<MonoBehaviour>().ToList()) lMb.SyncState();
				// An animator turned off loses its state (Unity's default): it starts again from its default state when back on.
				if (!lGo.activeInHierarchy) foreach (Animator lAnimator in lGo.m_Components.OfType<Animator>()) lAnimator.m_Ready = false;
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
		}

		internal static void DestroyNow(Object obj, bool allowAssets)
		{
			if (!obj) return;
			if (obj.m_IsAsset && !allowAssets) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			if (obj is GameObject) DestroyGameObject((GameObject)obj);
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (obj is Component)
			{
				Component lComp = (Component)obj;
				MonoBehaviour lMb = lComp as MonoBehaviour;
				if (lMb != null)
				{
					lMb.m_Destroying = true;
					lMb.SyncState();
					if (lMb.m_Awoken) lMb.SendLifecycle("OnDestroy");
				}
				Forget(lComp);
			}
			else if (obj is ScriptableObject)
			{
				ScriptableObject lSo = (ScriptableObject)obj;
				lSo.Send("OnDisable");
				lSo.Send("OnDestroy");
				lSo.m_Destroyed = true;
				s_ScriptableObjects.Remove(lSo);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> lAll = go.Hierarchy(true).ToList();
			foreach (GameObject lGo in lAll) lGo.m_Destroying = true;
			Sync(go);
			foreach (GameObject lGo in lAll)
				foreach (MonoBehaviour lMb in lGo.m_Components.OfType<MonoBehaviour>().ToList())
					if (lMb.m_Awoken && !lMb.m_Destroyed) lMb.SendLifecycle("OnDestroy");
			foreach (GameObject lGo in lAll)
			{
				foreach (Component lComp in lGo.m_Components.ToList()) Forget(lComp);
				lGo.m_Destroyed = true;
				s_GameObjects.Remove(lGo);
			}
			go.transform.Detach();
		}

		static void Forget(Component comp)
		{
			comp.m_Destroyed = true;
			if (!(comp is Transform)) comp.gameObject.m_Components.Remove(comp);
			MonoBehaviour lMb = comp as MonoBehaviour;
			if (lMb == null) return;
			lMb.StopAllCoroutines();
			s_Behaviours.Remove(lMb);
			s_Invokes.RemoveAll(i => i.m_Owner == lMb);
		}
	}
}
