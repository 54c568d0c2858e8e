using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CinemaDirector
{
    /// <summary>
    /// A track to fire ExternalAudioClips.
    /// </summary>
    [TimelineTrack("External Audio Track", TimelineTrackGenre.ExternalAudioTrack, CutsceneItemGenre.ExternalAudioItem)]
    public class ExternalAudioTrack : TimelineTrack
    {
        #region Properties
        /// <summary>
        /// Gets a list of all sound effects in the track.
        /// </summary>
        public ExternalAudioItem[] AudioClips
        {
            // Searched again on every read, so each read allocates a new array that reflects the
            // current children.
            get { return GetComponentsInChildren<ExternalAudioItem>(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The time has been changed to a certain point.
        /// </summary>
        /// <param name="time">The new time of the track.</param>
        public override void SetTime(float time)
        {
            elapsedTime = time;
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            // Only passes the local time on; no item is triggered or ended here. Local time is
            // negative before an item's firetime.
            foreach (TimelineItem timelineItem in timelineItems)
            {
                ExternalAudioItem audioItem = timelineItem as ExternalAudioItem;
                if (audioItem != null)
                {
                    // Get the relative time.
                    float localTime = time - audioItem.Firetime;

                    // Set the time.
                    audioItem.SetTime(localTime);
                }
            }
        }

        /// <summary>
        /// The time has been paused.
        /// </summary>
        public override void Pause()
        {
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            foreach (TimelineItem timelineItem in timelineItems)
            {
                ExternalAudioItem audioItem = timelineItem as ExternalAudioItem;
                if (audioItem != null)
                {
                    // Only items whose span strictly contains the running time are paused, so one
                    // at exactly its firetime or end is left alone. Resume uses the same test, so
                    // it only touches items paused here.
                    if (Cutscene.RunningTime > audioItem.Firetime
                        && Cutscene.RunningTime < audioItem.Firetime + audioItem.Duration)
                    {
                        audioItem.Pause();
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
            // Kept before elapsedTime is overwritten so the checks below can detect crossing a
            // firetime or end time between two updates.
            float lastElapsedTime = elapsedTime;
            elapsedTime = time;

            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            foreach (TimelineItem timelineItem in timelineItems)
            {
                ExternalAudioItem audioItem = timelineItem as ExternalAudioItem;
                if (audioItem != null)
                {
                    // If lastElapsedtime is lower than the firetime.
                    // Trigger on the next frame if elapsedTime is bigger than firetime.
                    if (lastElapsedTime < audioItem.Firetime || lastElapsedTime <= 0.0f)
                    {
                        // The lastElapsedTime <= 0 case lets an item at firetime 0 trigger. Going
                        // from 0 to 0.02 fires it, while 0.02 to 0.04 does not fire it again.
                        if (elapsedTime >= audioItem.Firetime)
                            audioItem.Trigger();
                    }

                    // Updated strictly after the firetime, up to and including the end. With
                    // Firetime 2 and Duration 3, updates run for 2 < t <= 5, with local times up
                    // to 3.
                    if (elapsedTime > audioItem.Firetime && elapsedTime <= (audioItem.Firetime + audioItem.Duration))
                    {
                        // Get the relative time.
                        float localTime = time - audioItem.Firetime;

                        // Update the time.
                        audioItem.UpdateTime(localTime, deltaTime);
                    }

                    // When the end of the item has just been passed, end the item.
                    if (lastElapsedTime <= (audioItem.Firetime + audioItem.Duration) && elapsedTime > (audioItem.Firetime + audioItem.Duration))
                    {
                        // Ends once, on the update that moves past Firetime + Duration. Going from
                        // 4.98 to 5.01 ends an item spanning 2 to 5.
                        audioItem.End();
                    }
                }
            }
        }

        /// <summary>
        /// The time has been resumed.
        /// </summary>
        public override void Resume()
        {
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            foreach (TimelineItem timelineItem in timelineItems)
            {
                ExternalAudioItem audioItem = timelineItem as ExternalAudioItem;
                if (audioItem != null)
                {
                    if (Cutscene.RunningTime > audioItem.Firetime
                        && Cutscene.RunningTime < audioItem.Firetime + audioItem.Duration)
                    {
                        audioItem.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// The time has been stopped.
        /// </summary>
        public override void Stop()
        {
            // Resetting to 0 makes the next update treat every item as not yet fired, so replaying
            // triggers them again.
            elapsedTime = 0.0f;
            IEnumerable<TimelineItem> timelineItems = GetTimelineItems();
            foreach (TimelineItem timelineItem in timelineItems)
            {
                ExternalAudioItem audioItem = timelineItem as ExternalAudioItem;
                if (audioItem != null)
                {
                    audioItem.Stop();
                }
            }
        }
        #endregion
    }
}
