/*
 * Plays actor events and actions from this track against the actor transforms supplied by its
 * track group: one actor from an InstantiatedVFXTrackGroup, or a MultiActorTrackGroup's list.
 * SetTime and UpdateTrack each cache the previous elapsedTime and run the base behaviour. They
 * then compare the old and new times with each item's Firetime and EndTime to choose trigger, end,
 * reverse or update calls, repeated once per non-null actor. Initialize, Resume and Stop fan out
 * to the actors the same way, and Stop resets elapsedTime to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// A track to modify a transform actors.
    /// </summary>
    [TimelineTrack("Instantiated VFX Track", TimelineTrackGenre.InstantiatedVFXTrack, CutsceneItemGenre.InstantiatedVFXItem)]
    public class InstantiatedVFXTrack : TimelineTrack, IActorTrack, IMultiActorTrack
    {
        #region Properties
        /// <summary>
        /// Gets the actor being affected by this track.
        /// </summary>
        public Transform Actor
        {
            get
            {
                // Only an ActorTrackGroup supplies this single actor; any other group type, or no
                // group, yields null.
                ActorTrackGroup group = TrackGroup as ActorTrackGroup;
                if (group == null)
                    return null;

                return group.Actor;
            }
        }

        /// <summary>
        /// Gets an array containing the actors being affected by this track.
        /// </summary>
        public List<Transform> Actors
        {
            get
            {
                // In the InstantiatedVFXTrackGroup case each read builds a new one-element list,
                // and the loops below read Actors once per item. A group of neither type makes
                // this return null.
                if (TrackGroup is InstantiatedVFXTrackGroup)
                {
                    List<Transform> actors = new List<Transform>();
                    actors.Add((TrackGroup as InstantiatedVFXTrackGroup).Actor);
                    return actors;
                }
                else if (TrackGroup is MultiActorTrackGroup)
                {
                    return (TrackGroup as MultiActorTrackGroup).Actors;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a list of all actor events in this track.
        /// </summary>
        public CinemaActorEvent[] ActorEvents
        {
            // Re-queried from the track's hierarchy on every access, so Initialize sees items
            // added since the last call.
            get { return GetComponentsInChildren<CinemaActorEvent>(); }
        }

        /// <summary>
        /// Gets a list of all actor actions in this track.
        /// </summary>
        public CinemaActorAction[] ActorActions
        {
            get { return GetComponentsInChildren<CinemaActorAction>(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Setup the track.
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs first. Each event is then initialized once per non-null actor, so
            // with three actors an event's Initialize runs three times, and all events are handled
            // before any action.
            base.Initialize();

            foreach (CinemaActorEvent actorEvent in ActorEvents)
            {
                foreach (Transform actor in Actors)
                {
                    if (actor != null)
                    {
                        actorEvent.Initialize(actor.gameObject);
                    }
                }
            }

            foreach (CinemaActorAction actorAction in ActorActions)
            {
                foreach (Transform actor in Actors)
                {
                    if (actor != null)
                    {
                        actorAction.Initialize(actor.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// The time has been changed to a certain point.
        /// </summary>
        /// <param name="time">The new time of the track.</param>
        public override void SetTime(float time)
        {
            // Captured before the base call so the comparisons below measure the jump from the
            // previous time, not from the new one.
            float lastElapsedTime = elapsedTime;

            // Base implementation to ensure that anything changed just now gets updated.
            base.SetTime(time);

            // Fire anything that should still be firing, but is no longer.
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            foreach (TimelineItem timelineItem in timelineItems)
            {
                CinemaActorEvent actorEvent = timelineItem as CinemaActorEvent;
                if (actorEvent != null)
                {
                    // Forward crossing: with Firetime 2, jumping from 1 to 3 triggers the event,
                    // while a backward jump from 3 to 1 takes the else branch and reverses it.
                    // Jumps that stay on one side of Firetime do neither.
                    if (lastElapsedTime < actorEvent.Firetime && time >= actorEvent.Firetime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorEvent.Trigger(actor.gameObject);
                        }
                    }
                    else if (lastElapsedTime >= actorEvent.Firetime && time < actorEvent.Firetime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorEvent.Reverse(actor.gameObject);
                        }
                    }
                }

                CinemaActorAction actorAction = timelineItem as CinemaActorAction;
                if (actorAction != null)
                {
                    // Every action is seeked, whether or not the time lies inside it. Local time
                    // is time minus Firetime and the delta is the jump size, so Firetime 2,
                    // previous 5, new 3 gives local 1 and delta -2; local time can be negative.
                    foreach (Transform actor in Actors)
                    {
                        if (actor != null)
                            actorAction.SetTime(actor.gameObject, time - actorAction.Firetime, time - lastElapsedTime);
                    }
                }
            }
        }

        /// <summary>
        /// A Track has been updated.
        /// </summary>
        /// <param name="time">The current playback time of the track.</param>
        /// <param name="deltaTime">The change in time since the last update.</param>
        public override void UpdateTrack(float time, float deltaTime)
        {
            // Cache the last elapsed time.
            float lastElapsedTime = elapsedTime;

            // Base implementation to ensure that anything changed just now gets updated.
            base.UpdateTrack(time, deltaTime);

            // Fire anything that should still be firing, but is no longer.
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            // The comparisons below read the field elapsedTime as it stands after the base call,
            // while the local time passed to UpdateTime comes from the time argument.
            foreach (TimelineItem timelineItem in timelineItems)
            {
                CinemaActorEvent actorEvent = timelineItem as CinemaActorEvent;
                if (actorEvent != null)
                {
                    // One check needs the previous time before Firetime and the other at or after
                    // it, so at most one of Trigger or Reverse fires per update.
                    if (lastElapsedTime < actorEvent.Firetime && elapsedTime >= actorEvent.Firetime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorEvent.Trigger(actor.gameObject);
                        }
                    }
                    if (lastElapsedTime >= actorEvent.Firetime && elapsedTime < actorEvent.Firetime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorEvent.Reverse(actor.gameObject);
                        }
                    }
                }

                CinemaActorAction actorAction = timelineItem as CinemaActorAction;
                if (actorAction != null)
                {
                    // True when elapsedTime lies in the half-open range from Firetime up to, but
                    // not including, EndTime.
                    bool isbetweenendtime = (elapsedTime >= actorAction.Firetime) && (elapsedTime < actorAction.EndTime);
                    // In the else-if chain only the first matching case runs, so the update that
                    // triggers an action does not also call UpdateTime. Skipping over a whole
                    // action, e.g. Firetime 2, EndTime 4, from 1 to 5, fails this test and reaches
                    // the End branch without Trigger.
                    if (lastElapsedTime < actorAction.Firetime && isbetweenendtime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorAction.Trigger(actor.gameObject);
                        }
                    }
                    else if (lastElapsedTime <= actorAction.EndTime && elapsedTime > actorAction.EndTime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorAction.End(actor.gameObject);
                        }
                    }
                    else if ((lastElapsedTime >= actorAction.Firetime && lastElapsedTime < actorAction.EndTime) && elapsedTime < actorAction.Firetime)
                    {
                        // Reached when the previous time was inside the action and time moved back
                        // before Firetime, e.g. from 3 to 1 with Firetime 2 and EndTime 4.
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorAction.ReverseTrigger(actor.gameObject);
                        }
                    }
                    else if (lastElapsedTime > actorAction.EndTime && (elapsedTime > actorAction.Firetime && elapsedTime <= actorAction.EndTime))
                    {
                        // Reached when time moves back from past EndTime into the action, e.g.
                        // from 5 to 3 with Firetime 2 and EndTime 4.
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorAction.ReverseEnd(actor.gameObject);
                        }
                    }
                    else if (elapsedTime > actorAction.Firetime && elapsedTime <= actorAction.EndTime)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                            {
                                // Local time is measured from the action's start: with Firetime 2
                                // and time 3.5 the action receives 1.5.
                                float localTime = time - actorAction.Firetime;
                                actorAction.UpdateTime(actor.gameObject, localTime, deltaTime);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The time has been resumed.
        /// </summary>
        public override void Resume()
        {
            base.Resume();

            // Resume any actions.
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            foreach (TimelineItem timelineItem in timelineItems)
            {
                CinemaActorAction actorAction = timelineItem as CinemaActorAction;
                if (actorAction != null)
                {
                    // Only actions strictly inside Firetime to Firetime plus Duration are resumed;
                    // one sitting exactly on either bound is not, and events are not resumed here.
                    if (elapsedTime > actorAction.Firetime && elapsedTime < actorAction.Firetime + actorAction.Duration)
                    {
                        foreach (Transform actor in Actors)
                        {
                            if (actor != null)
                                actorAction.Resume(actor.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The time has been stopped.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            // Reset after the base call so the next update treats every Firetime above zero as not
            // yet reached.
            elapsedTime = 0.0f;

            // Stop any events.
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            // Each event and action is stopped on each non-null actor, whatever the current time.
            foreach (TimelineItem timelineItem in timelineItems)
            {
                CinemaActorEvent actorEvent = timelineItem as CinemaActorEvent;
                if (actorEvent != null)
                {
                    foreach (Transform actor in Actors)
                    {
                        if (actor != null)
                            actorEvent.Stop(actor.gameObject);
                    }
                }

                CinemaActorAction actorAction = timelineItem as CinemaActorAction;
                if (actorAction != null)
                {
                    foreach (Transform actor in Actors)
                    {
                        if (actor != null)
                            actorAction.Stop(actor.gameObject);
                    }
                }
            }
        }
        #endregion
    }
}
