/*
 * Instantiates a list of objects across frames and reports each one as it finishes loading. A
 * launcher component runs three stages from Update: an optional pre-load enumerator, then a
 * DelayedLoader, then an optional post-load enumerator. It moves to the next stage only when the
 * current stage's MoveNext returns false. DelayedLoader asks a supplied function to create each
 * non-null object and waits on the IDelayedAction components it gets back, raising OnTargetLoaded
 * once they are all complete or errored. The launcher forwards those per-object events, raises
 * OnTargetsLaunched once when loading ends, and stops updating after the post-loader finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using BelmeZa.CommonInterface.Common;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Extension.Unity;
using BelmeZa.CommonInterface.RData;
using BelmeZa.Logging;

namespace BelmeZa
{
    public interface IDelayedLoader : IEnumerator
    {
        event Action<object> OnTargetLoaded;
        object Current { get; }
        int CurrentIndex { get; }
    }

    public class DelayedLoader : IDelayedLoader
    {
        private bool m_ForceDelayed;
        /// <summary>
        /// Actions returned for the object being loaded now; null means nothing is being waited on.
        /// </summary>
        private IDelayedAction[] m_CurDelayedObject;
        /// <summary>
        /// Object whose actions were still running when it was created; its OnTargetLoaded is
        /// raised by the later MoveNext that finds those actions complete.
        /// </summary>
        private object m_CurPendingObject;
        private Func<object, IDelayedAction[]> m_IntantiateFunc;       
        
        /// <summary>
        /// Starts before the first entry so that the first MoveNext advances to index 0.
        /// </summary>
        private int m_CurIndex = -1;

        private List<object> m_Objects;

        public event Action<object> OnTargetLoaded;

        public DelayedLoader(List<object> aObjects, Func<object, IDelayedAction[]> aInstantiateFunc, bool aForceDelayed = false)
        {
            m_Objects = aObjects;
            m_IntantiateFunc = aInstantiateFunc;
            m_ForceDelayed = aForceDelayed;

            m_CurIndex = -1;
            m_CurDelayedObject = null;
        }

        public object Current
        {
            // Valid only after MoveNext has returned true; at -1 or past the end the list index is
            // out of range.
            get { return m_Objects[m_CurIndex]; }
        }

        public int CurrentIndex
        {
            get { return m_CurIndex; }
        }

        /// <summary>
        /// Example with objects [A, null, B], where A's actions complete on creation and B's need
        /// frames, and m_ForceDelayed is false. The first call raises the event for A, skips index
        /// 1, marks B pending and returns true. Later calls return true while B runs. Once B
        /// completes, one call raises the event for B, moves the index to 3 and returns false.
        /// </summary>
        public bool MoveNext()
        {
            //si CurObj n'est pas null, que l'operatin n'a pas causé d'érreur et qu'il n'est pas terminé
            //on continue de l'update.
            if (!Completed(m_CurDelayedObject))
                return true;

            if (m_CurPendingObject != null)
            {
                var loaded = m_CurPendingObject;
                m_CurPendingObject = null;
                if (OnTargetLoaded != null)
                    OnTargetLoaded(loaded);
            }

            m_CurDelayedObject = null;

            // Skips null entries and objects already complete on creation without spending a frame
            // on them, unless m_ForceDelayed is set.
            while (Completed(m_CurDelayedObject))
            {
                ++m_CurIndex;

                if (m_CurIndex >= m_Objects.Count)
                    break;

                var target = m_Objects[m_CurIndex];
                if (target == null)
                    continue;

                m_CurDelayedObject = m_IntantiateFunc(target);

                // OnTargetLoaded fires here only when the object is already complete on creation;
                // an object that needs more frames raises it on the frame it completes.
                if (Completed(m_CurDelayedObject))
                {
                    if (OnTargetLoaded != null)
                        OnTargetLoaded(target);
                }
                else
                    m_CurPendingObject = target;

                if (!Completed(m_CurDelayedObject) || m_ForceDelayed)
                    return true;
            }

            return false;
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Treats a null array, an empty array, null entries and actions with ErrorFound as done,
        /// so a failed action never holds up the loader; only a non-errored action with IsCompleted
        /// false makes this return false.
        /// </summary>
        bool Completed(IDelayedAction[] aActions)
        {
            if (aActions != null)
            {
                foreach (var curAction in aActions)
                {
                    if (curAction == null)
                        continue;

                    if (curAction.ErrorFound)
                        continue;

                    //arret de propagation de la valeur false!
                    if (!curAction.IsCompleted)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    public abstract class AbstractLauncher<T> : MonoBehaviour
    {

        public List<T> m_List;
        public bool m_SetDontDestroyable = false;

        public bool m_ForceDelayed = false;

        public bool m_LoadOnStart = true;

        public bool m_AutoParent = true;

        private int m_CurrentIndexLoading = -1;

        private IEnumerator m_PreLoader;
        protected abstract IDelayedLoader CreateLoader();

        private IDelayedLoader m_DelayedLoader;
        private IEnumerator m_PostLoader;
        private bool m_IsStarted;
        private bool m_IsCompleted;
        private bool m_LoaderIsInit;
        private bool m_PostLoaderIsInit;

        public event Action<object> OnTargetsLaunched;
        public event Action<object> OnTargetLaunched;

        /// <summary>
        /// Static field of a generic class, so each closed type AbstractLauncher&lt;T&gt; has its
        /// own logger, tagged with that type's name.
        /// </summary>
        static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractLauncher<T>).ToString());
        protected static TaggedLogger MyDebug
        {
            get { return m_Logger; }
            set { m_Logger = value; }
        }

        public int CountObjectLoading
        {
            get
            {
                // Returns 0 instead of throwing when no list is assigned.
                if(m_List.IsNotNull() == false)
                {
                    return 0;
                }

                return m_List.Count;
            }
        }

        public int ProgressionLoading {
            get
            {
                // Stays -1 until the loader exists, and Update reads it before stepping the
                // loader, so it trails the loader's index by one step.
                return m_CurrentIndexLoading;
            }
        }

        protected void Start()
        {
            // When auto-parenting, instances become children of this object, so keeping this
            // object alive keeps them too; otherwise InstantiateObject marks each instance itself.
            if (m_AutoParent && m_SetDontDestroyable )
            {
                if (Application.isPlaying == true)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }

            if (m_LoadOnStart)
            {
                Begin();
            }
        }
        
        protected void OnDestroy()
        {
            m_List.Clear();

            OnTargetsLaunched = null;
            OnTargetLaunched = null;
            m_PreLoader = null;
            m_DelayedLoader = null;
            m_PostLoader = null;
        }

        protected virtual IEnumerator CreatePreLoad()
        {
            //Implementer une methode qui s'occupe de precharger les ressources, 
            //entre autre l'Interne n'est pas DelayedAction donc le DelayedLauncher ne sait pas comment l'instantier
            return null;
        }

        protected virtual IEnumerator CreatePostLoader()
        {
            //Implementer une methode qui peut executer quelconque action a la toute fin du chargement de
            // toutes les ressources et n'est pas un DelayedAction
            return null;
        }

        public void Begin()
        {
            // Update does nothing until this sets m_IsStarted; with m_LoadOnStart false, a caller
            // must invoke Begin.
            m_PreLoader = CreatePreLoad();
            m_IsStarted = true;
        }

        protected void Update()
        {
            if (!m_IsStarted || m_IsCompleted)
                return;

            // A stage whose MoveNext returns true ends this frame's work; one that returns false
            // lets the next stage run in the same frame.
            if (m_PreLoader != null)
            {
                if (m_PreLoader.MoveNext())
                    return;
            }

            if (!m_LoaderIsInit)
            {
                m_LoaderIsInit = true;

                m_DelayedLoader = CreateLoader();

                if (m_DelayedLoader == null)
                {
                    MyDebug.LogError("No delayedLoader specify in return of - CreateLoader -, please implement CreateLoader with a return not null.");
                }
                else
                {
                    // Adding the delegate copies the handlers currently on OnTargetLaunched, so
                    // only handlers attached before this point are called for loaded objects.
                    m_DelayedLoader.OnTargetLoaded += OnTargetLaunched;
                }
            }

            if (m_DelayedLoader == null)
                return;

            m_CurrentIndexLoading = m_DelayedLoader.CurrentIndex;

            //simple statement
            if (m_DelayedLoader.MoveNext())
                return;

            // The flag makes OnTargetsLaunched fire and the post-loader get created only once,
            // even though the loader's MoveNext keeps returning false on every later frame while
            // the post-loader runs.
            if (!m_PostLoaderIsInit)
            {
                if (OnTargetsLaunched != null)
                {
                    OnTargetsLaunched(this);
                }

                m_PostLoader = CreatePostLoader();
                m_PostLoaderIsInit = true;
            }

            if (m_PostLoader != null)
            {
                if (m_PostLoader.MoveNext())
                    return;
            }

            // Makes Update return at once from now on; no stage runs again after this.
            m_IsCompleted = true;
        }

        protected virtual IDelayedAction[] InstantiateObject(object aPrefab)
        {
            GameObject newGO = Instantiate((UnityEngine.Object)aPrefab) as GameObject;

            if (m_AutoParent)
            {
                newGO.transform.ChangeParent(transform, true);
            }

            if (!m_AutoParent && m_SetDontDestroyable )
            {
                if (Application.isPlaying == true)
                {
                    DontDestroyOnLoad(newGO);
                }
            }

            // Every IDelayedAction on the new GameObject itself is waited on; an object with none
            // counts as loaded at once.
            return newGO.GetComponents<IDelayedAction>();
        }
    }
}
