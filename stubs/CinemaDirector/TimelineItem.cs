// Stand-in for the Cinema Director library (modified copy): the timeline items (events fire at a time, actions span a
// duration), each under its track; global items act alone, actor items on their track group's actor.
using UnityEngine;

namespace CinemaDirector
{
	public abstract class TimelineItem : MonoBehaviour
	{
		[SerializeField] protected float firetime;

		public float Firetime { get { return firetime; } }
		public TimelineTrack TimelineTrack { get { return GetComponentInParent<TimelineTrack>(true); } }
		public Cutscene Cutscene { get { TimelineTrack lTrack = TimelineTrack; return lTrack != null ? lTrack.Cutscene : null; } }

		public virtual void Initialize() { }
		public virtual void Stop() { }
		/// Called when the cutscene has finished, to let go of what the item holds.
		public virtual void Unload() { }
		public virtual void WaitForInput() { }
		public virtual void InputReceived() { }
	}

	public abstract class TimelineAction : TimelineItem
	{
		[SerializeField] protected float duration = 1f;

		public float Duration { get { return duration; } set { duration = value; } }
		public float EndTime { get { return firetime + duration; } }
	}

	public abstract class CinemaGlobalEvent : TimelineItem
	{
		public abstract void Trigger();
		public virtual void Reverse() { }
	}

	public abstract class CinemaGlobalAction : TimelineAction
	{
		public abstract void Trigger();
		public abstract void End();
		public virtual void UpdateTime(float time, float deltaTime) { }
		public virtual void SetTime(float time, float deltaTime) { }
		public virtual void ReverseTrigger() { }
		public virtual void ReverseEnd() { }
		public virtual void Pause() { }
		public virtual void Resume() { }
	}

	public abstract class CinemaActorEvent : TimelineItem
	{
		public abstract void Trigger(GameObject Actor);
		public virtual void Reverse(GameObject Actor) { }
		public virtual void Initialize(GameObject Actor) { }
		public virtual void Stop(GameObject Actor) { }
	}

	public abstract class CinemaActorAction : TimelineAction
	{
		/// Pause the item while the cutscene waits for input.
		public bool m_PauseForInput;
		/// Leave the actor as it is when the cutscene stops.
		public bool m_DontStop;
		/// Leave the actor shown (and the item's last state) after the item ends.
		public bool m_DontHide;

		public abstract void Trigger(GameObject Actor);
		public abstract void End(GameObject Actor);
		public virtual void Initialize(GameObject Actor) { }
		public virtual void UpdateTime(GameObject Actor, float time, float deltaTime) { }
		public virtual void SetTime(GameObject Actor, float time, float deltaTime) { }
		public virtual void ReverseTrigger(GameObject Actor) { }
		public virtual void ReverseEnd(GameObject Actor) { }
		public virtual void Pause(GameObject Actor) { }
		public virtual void Resume(GameObject Actor) { }
		public virtual void Stop(GameObject Actor) { }

		protected void ActivateGameObject(GameObject Actor)
		{
			if (Actor != null && !Actor.activeSelf)
				Actor.SetActive(true);
		}

		protected void DeactivateGameObject(GameObject Actor)
		{
			if (Actor != null && !m_DontHide && Actor.activeSelf)
				Actor.SetActive(false);
		}
	}
}
