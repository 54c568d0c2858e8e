// Stand-in for the Cinema Director library (modified copy): the tracks of a track group; each frame a track fires its
// items whose times the running time has crossed (trigger/end forward, reverse backward) and updates those running.
using System.Linq;
using UnityEngine;

namespace CinemaDirector
{
	public class TimelineTrack : MonoBehaviour
	{
		/// Below zero before the first update, so items at time zero fire on the first frame.
		protected float elapsedTime = -1f;

		public TrackGroup TrackGroup { get { return GetComponentInParent<TrackGroup>(true); } }
		public Cutscene Cutscene { get { TrackGroup lGroup = TrackGroup; return lGroup != null ? lGroup.Cutscene : null; } }
		public virtual TimelineItem[] TimelineItems { get { return GetComponentsInChildren<TimelineItem>(); } }

		/// The items in the order of their times.
		public TimelineItem[] GetTimelineItems()
		{
			return TimelineItems.OrderBy(i => i.Firetime).ToArray();
		}

		public virtual void Initialize()
		{
			elapsedTime = -1f;
			foreach (TimelineItem lItem in GetTimelineItems())
				lItem.Initialize();
		}

		public virtual void UpdateTrack(float time, float deltaTime)
		{
			float lLast = elapsedTime;
			elapsedTime = time;
			foreach (TimelineItem lItem in GetTimelineItems())
			{
				FireEvent(lItem as CinemaGlobalEvent, lLast, time);
				CinemaGlobalAction lAction = lItem as CinemaGlobalAction;
				if (lAction == null) continue;
				if (lLast < lAction.Firetime && time >= lAction.Firetime && time < lAction.EndTime) lAction.Trigger();
				else if (lLast < lAction.EndTime && time >= lAction.EndTime) lAction.End();
				else if (lLast >= lAction.Firetime && lLast < lAction.EndTime && time < lAction.Firetime) lAction.ReverseTrigger();
				else if (lLast >= lAction.EndTime && time >= lAction.Firetime && time < lAction.EndTime) lAction.ReverseEnd();
				else if (time > lAction.Firetime && time < lAction.EndTime) lAction.UpdateTime(time - lAction.Firetime, deltaTime);
			}
		}

		/// A jump to a time: events crossed fire (or reverse), actions are set to their local time.
		public virtual void SetTime(float time)
		{
			float lLast = elapsedTime;
			elapsedTime = time;
			foreach (TimelineItem lItem in GetTimelineItems())
			{
				FireEvent(lItem as CinemaGlobalEvent, lLast, time);
				CinemaGlobalAction lAction = lItem as CinemaGlobalAction;
				if (lAction != null)
					lAction.SetTime(time - lAction.Firetime, time - lLast);
			}
		}

		public virtual void Pause()
		{
			foreach (CinemaGlobalAction lAction in Running<CinemaGlobalAction>())
				lAction.Pause();
		}

		public virtual void Resume()
		{
			foreach (CinemaGlobalAction lAction in Running<CinemaGlobalAction>())
				lAction.Resume();
		}

		public virtual void Stop()
		{
			elapsedTime = -1f;
			foreach (TimelineItem lItem in GetTimelineItems())
				lItem.Stop();
		}

		public virtual void WaitForInput()
		{
			foreach (TimelineItem lItem in GetTimelineItems())
				lItem.WaitForInput();
		}

		public virtual void InputReceived()
		{
			foreach (TimelineItem lItem in GetTimelineItems())
				lItem.InputReceived();
		}

		public virtual void Unload()
		{
			foreach (TimelineItem lItem in GetTimelineItems())
				lItem.Unload();
		}

		/// An event the time has crossed fires: forward it triggers, backward it reverses.
		private static void FireEvent(CinemaGlobalEvent aEvent, float aLast, float aTime)
		{
			if (aEvent == null) return;
			if (aLast < aEvent.Firetime && aTime >= aEvent.Firetime) aEvent.Trigger();
			else if (aLast >= aEvent.Firetime && aTime < aEvent.Firetime) aEvent.Reverse();
		}

		/// The actions of type T whose span holds the current time.
		protected T[] Running<T>() where T : TimelineAction
		{
			return GetTimelineItems().OfType<T>().Where(a => elapsedTime > a.Firetime && elapsedTime < a.EndTime).ToArray();
		}
	}

	/// A track of actor items, played on the actor of its ActorTrackGroup.
	public class ActorItemTrack : TimelineTrack, IActorTrack
	{
		public Transform Actor
		{
			get { ActorTrackGroup lGroup = TrackGroup as ActorTrackGroup; return lGroup != null ? lGroup.Actor : null; }
		}

		private GameObject ActorObject { get { Transform lActor = Actor; return lActor != null ? lActor.gameObject : null; } }

		public override void Initialize()
		{
			base.Initialize();
			GameObject lActor = ActorObject;
			if (lActor == null) return;
			foreach (TimelineItem lItem in GetTimelineItems())
			{
				if (lItem is CinemaActorEvent) ((CinemaActorEvent)lItem).Initialize(lActor);
				if (lItem is CinemaActorAction) ((CinemaActorAction)lItem).Initialize(lActor);
			}
		}

		public override void UpdateTrack(float time, float deltaTime)
		{
			float lLast = elapsedTime;
			base.UpdateTrack(time, deltaTime);
			GameObject lActor = ActorObject;
			if (lActor == null) return;
			foreach (TimelineItem lItem in GetTimelineItems())
			{
				CinemaActorEvent lEvent = lItem as CinemaActorEvent;
				if (lEvent != null)
				{
					if (lLast < lEvent.Firetime && time >= lEvent.Firetime) lEvent.Trigger(lActor);
					else if (lLast >= lEvent.Firetime && time < lEvent.Firetime) lEvent.Reverse(lActor);
				}
				CinemaActorAction lAction = lItem as CinemaActorAction;
				if (lAction == null) continue;
				if (lLast < lAction.Firetime && time >= lAction.Firetime && time < lAction.EndTime) lAction.Trigger(lActor);
				else if (lLast <= lAction.EndTime && time > lAction.EndTime) lAction.End(lActor);
				else if (lLast >= lAction.Firetime && lLast < lAction.EndTime && time < lAction.Firetime) lAction.ReverseTrigger(lActor);
				else if (lLast > lAction.EndTime && time > lAction.Firetime && time <= lAction.EndTime) lAction.ReverseEnd(lActor);
				else if (time > lAction.Firetime && time <= lAction.EndTime) lAction.UpdateTime(lActor, time - lAction.Firetime, deltaTime);
			}
		}

		public override void Pause()
		{
			base.Pause();
			GameObject lActor = ActorObject;
			foreach (CinemaActorAction lAction in Running<CinemaActorAction>())
				lAction.Pause(lActor);
		}

		public override void Resume()
		{
			base.Resume();
			GameObject lActor = ActorObject;
			foreach (CinemaActorAction lAction in Running<CinemaActorAction>())
				lAction.Resume(lActor);
		}

		public override void Stop()
		{
			base.Stop();
			GameObject lActor = ActorObject;
			if (lActor == null) return;
			foreach (TimelineItem lItem in GetTimelineItems())
			{
				if (lItem is CinemaActorEvent) ((CinemaActorEvent)lItem).Stop(lActor);
				if (lItem is CinemaActorAction) ((CinemaActorAction)lItem).Stop(lActor);
			}
		}
	}
}
