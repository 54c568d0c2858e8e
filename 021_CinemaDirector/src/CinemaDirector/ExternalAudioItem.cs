/*
 * Timeline action that reports play, pause, resume and stop to four outside callbacks, each given
 * the sound name and the transform where the sound should sit. Initialize picks that transform in
 * priority order: an ExternalAudioAnchor found on the anchor actor, then m_SoundLocation, then
 * this object's own transform. A private AudioSource, when one is present, gives a preview in the
 * editor. SetTime and UpdateTime act on it only outside play mode. Play, Pause and End skip it in
 * play mode unless m_UseAudioSourceOnEditorPlay is set.
 */
using System;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("External Audio", "External Audio Item", CutsceneItemGenre.ExternalAudioItem)]
    public class ExternalAudioItem : TimelineAction
    {
        // Events
        public Action<string, Transform> m_PlaySound;
        public Action<string, Transform> m_PauseSound;
        public Action<string, Transform> m_ResumeSound;
        public Action<string, Transform> m_StopSound;

        public string m_SoundName;
        public Transform m_SoundLocation;

        [Header("Prioritized Over Sound Location")]
        public ActorTrackGroup m_ActorTrackGroupAnchor;
        
        [Header("Prioritized Over SoundName")]
        [Header("Editor Only")]
        public AudioClip m_ForcedAudioClip;
        public bool m_UseAudioSourceOnEditorPlay;

        AudioSource m_AudioSource;
        
        public override void Initialize()
        {
            // Cleared on every initialize, so in play mode the local AudioSource stays untouched
            // unless the flag is set again afterward.
            m_UseAudioSourceOnEditorPlay = false;

            if (m_ActorTrackGroupAnchor != null)
            {
                // GetComponentInChildren also searches the actor itself. An anchor component whose
                // m_SoundAnchor is empty falls back to the existing location.
                ExternalAudioAnchor audioAnchor = m_ActorTrackGroupAnchor.Actor.GetComponentInChildren<ExternalAudioAnchor>();
                Transform anchor = audioAnchor != null ? audioAnchor.m_SoundAnchor : null;
                m_SoundLocation = anchor != null ? anchor : m_SoundLocation;
            }

            if (m_SoundLocation == null)
                m_SoundLocation = transform;
        }

        public void Trigger()
        {
            PlaySound();
        }

        public void SetTime(float audioTime)
        {
            if (Application.isPlaying) return;

            if (m_AudioSource == null) return;

            if (m_AudioSource != null && m_AudioSource.clip != null)
            {
                // Clamp to the clip's length, then skip times within 0.0001 of the end. For
                // example, a 2 s clip given time 5 clamps to 2 and leaves the source's time
                // unchanged.
                audioTime = Mathf.Clamp(audioTime, 0f, m_AudioSource.clip.length);

                if (m_AudioSource.clip.length - audioTime > 0.0001)
                    m_AudioSource.time = audioTime;
            }
        }

        public void UpdateTime(float time, float deltaTime)
        {
            if (Application.isPlaying) return;

            if (m_AudioSource == null) return;

            if (m_AudioSource.clip != null)
            {
                m_AudioSource.mute = false;

                time = Mathf.Clamp(time, 0f, m_AudioSource.clip.length);

                // Times at the very end start no playback.
                if (m_AudioSource.clip.length - time > 0.0001)
                {
                    // While scrubbing, the time is forced on every update. Otherwise it is set
                    // only when starting a stopped source, so a running preview is not restarted
                    // each frame.
                    if (Cutscene.State == Cutscene.CutsceneState.Scrubbing)
                        m_AudioSource.time = time;

                    if (!m_AudioSource.isPlaying)
                    {
                        m_AudioSource.time = time;
                        m_AudioSource.Play();
                    }
                }
            }
        }

        public void End()
        {
            if (Application.isPlaying && !m_UseAudioSourceOnEditorPlay) return;

            if (m_AudioSource == null) return;

            m_AudioSource.Stop();
        }

        void PlaySound()
        {
            // The callback fires in the editor and in play mode alike. Only the local source is
            // gated.
            if (m_PlaySound != null) m_PlaySound(m_SoundName, m_SoundLocation);

            if (Application.isPlaying && !m_UseAudioSourceOnEditorPlay) return;

            if (m_AudioSource == null) return;

            m_AudioSource.Play();
        }

        public void Pause()
        {
            if (m_PauseSound != null) m_PauseSound(m_SoundName, m_SoundLocation);

            if (Application.isPlaying && !m_UseAudioSourceOnEditorPlay) return;

            if (m_AudioSource == null) return;

            m_AudioSource.Pause();
        }

        public void Resume()
        {
            // Resume and Stop only notify their callbacks; the local AudioSource is not touched.
            if (m_ResumeSound != null) m_ResumeSound(m_SoundName, m_SoundLocation);
        }

        public override void Stop()
        {
            if (m_StopSound != null) m_StopSound(m_SoundName, m_SoundLocation);
        }

        public void Load()
        {
        }

        public override void Unload()
        {
            if (m_AudioSource != null)
            {
                // Destroys just the AudioSource component, not its GameObject. The callbacks are
                // then cleared so no listener stays attached after unloading.
                GameObject.Destroy(m_AudioSource);
            }

            if (m_PlaySound != null)
                m_PlaySound = null;

            if (m_PauseSound != null)
                m_PauseSound = null;

            if (m_ResumeSound != null)
                m_ResumeSound = null;

            if (m_StopSound != null)
                m_StopSound = null;
        }
    }
}
