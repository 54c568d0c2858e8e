/*
 * Prepares a cutscene's runtime elements, wires them to outside audio and dialog handlers, and
 * forwards playback commands and notifications. Loading walks actor instantiators, VFX
 * instantiators, external audio items and dialog triggers in that order, skipping null entries.
 * The coroutine variants yield after each instantiator to spread the work over frames, while the
 * plain variants finish in one call. The m_Loaded flag is set at the end of each load and cleared
 * at the end of each unload. It makes repeated loads or unloads do nothing and gates PlayCutscene.
 */
using System;
using System.Collections;
using UnityEngine;
using CinemaDirector;

public class CutsceneLoader : MonoBehaviour
{
    /// <summary>
    /// Listeners stored here are invoked by the relay methods near the end of the class; each is
    /// skipped when null.
    /// </summary>
    public System.Action<CutsceneLoader> m_OnCutsceneFinished;
    public System.Action m_OnCutscenePaused;
    public System.Action<System.Func<bool>> m_OnCutsceneWaitingForInput;
    public Cutscene m_Cutscene;

    public bool m_UnloadCutsceneElementsOnEnd = true;
    /// <summary>
    /// These four arrays must be non-null before loading or unloading, since every loop reads their
    /// Length; FillCutsceneElements assigns all of them from the hierarchy.
    /// </summary>
    public ActorInstantiator[] m_ActorInstantiators;
    public VFXInstantiator[] m_VFXInstantiators;
    public ExternalAudioItem[] m_ExternalAudio;
    public DialogTrigger[] m_DialogTriggers;
    /// <summary>
    /// Set only at the end of a load or unload, so it stays false while LoadCutsceneCoroutine is
    /// still spreading its work over frames.
    /// </summary>
    [CinemaReadOnly]
    public bool m_Loaded = false;

    public bool isLoaded
    {
        get { return m_Loaded; }
    }

    public IEnumerator LoadCutsceneCoroutine(ExternalAudioInterface aCutsceneAudioInterface = null, DialogInterface aCutsceneDialogInterface = null,
        System.Action aOnLoadingDone = null)
    {
        // An already loaded cutscene is left untouched and aOnLoadingDone is not called.
        if (m_Loaded)
            yield break;

        for (int instantiatorIdx = 0; instantiatorIdx < m_ActorInstantiators.Length; instantiatorIdx++)
        {
            if (m_ActorInstantiators[instantiatorIdx] != null)
            {
                m_ActorInstantiators[instantiatorIdx].Load();
                // One yield per non-null instantiator spreads loading across frames: two actor
                // instantiators and one VFX instantiator mean three yields before the audio step.
                yield return null;
            }
        }

        for (int instantiatorIdx = 0; instantiatorIdx < m_VFXInstantiators.Length; instantiatorIdx++)
        {
            if (m_VFXInstantiators[instantiatorIdx] != null)
            {
                m_VFXInstantiators[instantiatorIdx].Load();
                yield return null;
            }
        }

        for (int audioIdx = 0; audioIdx < m_ExternalAudio.Length; audioIdx++)
        {
            if (m_ExternalAudio[audioIdx] != null)
            {
                // Audio items and dialog triggers are all handled within a single frame, without
                // yields.
                m_ExternalAudio[audioIdx].Load();

                if (aCutsceneAudioInterface != null)
                {
                    // The play handler is added with +=, joining any handler already present,
                    // while the pause, resume and stop handlers are assigned and replace any
                    // earlier one.
                    m_ExternalAudio[audioIdx].m_PlaySound += new System.Action<string, Transform>(aCutsceneAudioInterface.PlaySound);
                    m_ExternalAudio[audioIdx].m_PauseSound = new System.Action<string, Transform>(aCutsceneAudioInterface.PauseSound);
                    m_ExternalAudio[audioIdx].m_ResumeSound = new System.Action<string, Transform>(aCutsceneAudioInterface.ResumeSound);
                    m_ExternalAudio[audioIdx].m_StopSound = new System.Action<string, Transform>(aCutsceneAudioInterface.StopSound);
                }
            }
        }
        
        for (int trigIdx = 0; trigIdx < m_DialogTriggers.Length; trigIdx++)
        {
            // Without a dialog interface the triggers are left unwired, but loading still
            // completes.
            if (m_DialogTriggers[trigIdx] != null && aCutsceneDialogInterface != null)
            {
                m_DialogTriggers[trigIdx].DisplayDialog += new System.Action<string>(aCutsceneDialogInterface.DisplayDialog);
            }
        }

        // The flag is set before the callback, so aOnLoadingDone already sees isLoaded as true.
        m_Loaded = true;
        
        if (aOnLoadingDone != null)
            aOnLoadingDone();
    }

    public void LoadCutscene(ExternalAudioInterface aCutsceneAudioInterface = null, DialogInterface aCutsceneDialogInterface = null,
        System.Action aOnLoadingDone = null)
    {
        // Same order and wiring as LoadCutsceneCoroutine, done in one call with no yields.
        if (m_Loaded)
            return;

        for (int instantiatorIdx = 0; instantiatorIdx < m_ActorInstantiators.Length; instantiatorIdx++)
        {
            if (m_ActorInstantiators[instantiatorIdx] != null)
            {
                m_ActorInstantiators[instantiatorIdx].Load();
            }
        }

        for (int instantiatorIdx = 0; instantiatorIdx < m_VFXInstantiators.Length; instantiatorIdx++)
        {
            if (m_VFXInstantiators[instantiatorIdx] != null)
            {
                m_VFXInstantiators[instantiatorIdx].Load();
            }
        }

        for (int audioIdx = 0; audioIdx < m_ExternalAudio.Length; audioIdx++)
        {
            if (m_ExternalAudio[audioIdx] != null)
            {
                m_ExternalAudio[audioIdx].Load();

                if (aCutsceneAudioInterface != null)
                {
                    m_ExternalAudio[audioIdx].m_PlaySound += new System.Action<string, Transform>(aCutsceneAudioInterface.PlaySound);
                    m_ExternalAudio[audioIdx].m_PauseSound = new System.Action<string, Transform>(aCutsceneAudioInterface.PauseSound);
                    m_ExternalAudio[audioIdx].m_ResumeSound = new System.Action<string, Transform>(aCutsceneAudioInterface.ResumeSound);
                    m_ExternalAudio[audioIdx].m_StopSound = new System.Action<string, Transform>(aCutsceneAudioInterface.StopSound);
                }
            }
        }

        for (int trigIdx = 0; trigIdx < m_DialogTriggers.Length; trigIdx++)
        {
            if (m_DialogTriggers[trigIdx] != null && aCutsceneDialogInterface != null)
            {
                m_DialogTriggers[trigIdx].DisplayDialog += new System.Action<string>(aCutsceneDialogInterface.DisplayDialog);
            }
        }

        m_Loaded = true;

        if (aOnLoadingDone != null)
            aOnLoadingDone();
    }

    public IEnumerator UnloadCoroutine(System.Action aOnUnloadingDone = null)
    {
        // The first yield happens even when nothing is loaded, so the coroutine's work starts at
        // least one frame later.
        yield return null;
            
        // When not loaded, the coroutine ends without calling aOnUnloadingDone.
        if (!m_Loaded)
        {
            yield break;
        }

        for (int instantiatorIdx = 0; instantiatorIdx < m_ActorInstantiators.Length; instantiatorIdx++)
        {
            if (m_ActorInstantiators[instantiatorIdx] != null)
            {
                m_ActorInstantiators[instantiatorIdx].Unload();
                yield return null;
            }
        }

        for (int instantiatorIdx = 0; instantiatorIdx < m_VFXInstantiators.Length; instantiatorIdx++)
        {
            if (m_VFXInstantiators[instantiatorIdx] != null)
            {
                m_VFXInstantiators[instantiatorIdx].Unload();
                yield return null;
            }
        }

        for (int audioIdx = 0; audioIdx < m_ExternalAudio.Length; audioIdx++)
        {
            if (m_ExternalAudio[audioIdx] != null)
            {
                m_ExternalAudio[audioIdx].Unload();
            }
        }

        for (int trigIdx = 0; trigIdx < m_DialogTriggers.Length; trigIdx++)
        {
            if (m_DialogTriggers[trigIdx] != null)
            {
                // Assigning null drops every DisplayDialog subscriber, not only the one added by
                // the load methods.
                m_DialogTriggers[trigIdx].DisplayDialog = null;
            }
        }
        
        m_Loaded = false;

        if (aOnUnloadingDone != null)
            aOnUnloadingDone();
    }

    public void Unload(System.Action aOnUnloadingDone = null)
    {
        // Synchronous counterpart of UnloadCoroutine, with the same order and the same silent
        // return when nothing is loaded.
        if (!m_Loaded)
        {
            return;
        }

        for (int instantiatorIdx = 0; instantiatorIdx < m_ActorInstantiators.Length; instantiatorIdx++)
        {
            if (m_ActorInstantiators[instantiatorIdx] != null)
            {
                m_ActorInstantiators[instantiatorIdx].Unload();
            }
        }

        for (int instantiatorIdx = 0; instantiatorIdx < m_VFXInstantiators.Length; instantiatorIdx++)
        {
            if (m_VFXInstantiators[instantiatorIdx] != null)
            {
                m_VFXInstantiators[instantiatorIdx].Unload();
            }
        }

        for (int audioIdx = 0; audioIdx < m_ExternalAudio.Length; audioIdx++)
        {
            if (m_ExternalAudio[audioIdx] != null)
            {
                m_ExternalAudio[audioIdx].Unload();
            }
        }

        for (int trigIdx = 0; trigIdx < m_DialogTriggers.Length; trigIdx++)
        {
            if (m_DialogTriggers[trigIdx] != null)
            {
                m_DialogTriggers[trigIdx].DisplayDialog = null;
            }
        }

        m_Loaded = false;

        if(aOnUnloadingDone != null)
            aOnUnloadingDone();
    }
    
    public void PlayCutscene()
    {
        // Play is refused until a load has finished; pause, stop and skip below forward without
        // this check.
        if (!m_Loaded)
            return;

        m_Cutscene.Play();
    }

    public void PauseCutscene()
    {
        m_Cutscene.Pause();
    }

    public void StopCutscene()
    {
        m_Cutscene.Stop();
    }

    public void SkipCutscene()
    {
        m_Cutscene.Skip();
    }
    
    public void CutsceneFinished()
    {
        if (m_OnCutsceneFinished != null)
            m_OnCutsceneFinished(this);
    }

    public void CutscenePaused()
    {
        if (m_OnCutscenePaused != null)
            m_OnCutscenePaused();
    }

    public void CutsceneWaitingForInput()
    {
        // The listener receives SendInputCutscene as a Func<bool> it can call later to pass input
        // to the cutscene and get the cutscene's answer.
        if (m_OnCutsceneWaitingForInput != null)
            m_OnCutsceneWaitingForInput(SendInputCutscene);
    }
    
    public bool SendInputCutscene()
    {
        return m_Cutscene.InputReceived();
    }

    public void FillCutsceneElements()
    {
        // Replaces all four arrays with the components found in this hierarchy; replacing them
        // while loaded changes which elements Unload reaches.
        m_ActorInstantiators = GetComponentsInChildren<ActorInstantiator>();
        m_VFXInstantiators = GetComponentsInChildren<VFXInstantiator>();
        m_ExternalAudio = GetComponentsInChildren<ExternalAudioItem>();
        m_DialogTriggers = GetComponentsInChildren<DialogTrigger>();
    }
}
