/*
 * Runs every action registered in the shared static list, one per frame, on a coroutine that
 * starts when the component awakes, and reports completion and fractional progress through
 * IDelayedAction. Count is re-read on each pass, so actions added before the loop ends, even by a
 * running action, are also run. With an empty list, completion is set on the first coroutine step
 * and progress stays 0.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using BelmeZa.CommonInterface.Common;

namespace BelmeZa.Core.RuntimeInit
{
    public class RuntimeInitializer : MonoBehaviour, IDelayedAction
    {
        /// <summary>
        /// Static, so registrations made before any initializer exists are kept, and each
        /// initializer instance runs the whole list.
        /// </summary>
        protected readonly static List<Action> INITIALIZER_ACTIONS = new List<Action>();
        public static void RegisterForRuntimeInit(Action aInitAction)
        {
            INITIALIZER_ACTIONS.Add(aInitAction);
        }

        public bool m_IsCompleted;
        public float m_Progression;

        void Awake()
        {
            m_IsCompleted = false;
            m_Progression = 0.0f;
            StartCoroutine(InitializeModules());
        }

        IEnumerator InitializeModules()
        {
            for (int i = 0; i < INITIALIZER_ACTIONS.Count;)
            {
                INITIALIZER_ACTIONS[i++].Invoke();
                // i has already been incremented, so with 4 actions the second call gives 2/4 =
                // 0.5 and the last gives 1.0.
                m_Progression = i / (float)INITIALIZER_ACTIONS.Count;
                yield return null;
            }

            m_IsCompleted = true;
        }

        public bool IsCompleted
        {
            get { return m_IsCompleted; }
        }
        public bool ErrorFound
        {
            get { return false; }
        }
        public float ValueProgression
        {
            get { return m_Progression; }
        }
    }
}
