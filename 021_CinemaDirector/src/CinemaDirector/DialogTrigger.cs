/*
 * Cutscene event that, only in play mode, passes m_LocalizationTerm to whatever callback is
 * attached to DisplayDialog, on forward triggering and on reverse alike; Unload detaches the
 * callback.
 */
using System;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Dialog", "Dialog Trigger", CutsceneItemGenre.DialogItem)]
    public class DialogTrigger : CinemaGlobalEvent
    {
        /// <summary>
        /// Attached by outside code; while it is null, triggering does nothing.
        /// </summary>
        public Action<string> DisplayDialog;
        
        public string m_LocalizationTerm;

        public override void Trigger()
        {
            DialogEvent();
        }

        public override void Reverse()
        {
            DialogEvent();
        }

        private void DialogEvent()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (DisplayDialog != null)
                DisplayDialog(m_LocalizationTerm);
        }

        public override void Unload()
        {
            if (DisplayDialog != null)
                DisplayDialog = null;
        }
    }
}
