/*
 * Keeps UI screens stacked on ordered layers. Each screen is a prefab loaded from an RData,
 * instantiated, placed under a per-layer root object, and given camera depths by layer order and
 * then by stack position. Screen changes, level changes and "go back" requests each start a
 * coroutine and enqueue a PendingRoutines entry keyed by a hash; a request waits until its entry
 * reaches the head of m_PendingTransitions and no other request holds m_IsInTransition, then hides
 * the old screens, optionally shows a transition screen, loads the target and raises the static
 * events. m_PreviousScreens records screens and levels for LoadPrevious, and input flags are
 * recomputed on every add and remove from each layer's m_BlockInputs and m_InputOnTopOnly. Awake
 * must run before any other member, because it registers the singleton and reads the layer list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa.CommonInterface.RData;
using BelmeZa.Extension.Unity;
using BelmeZa.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = BelmeZa.Logging.Debug;
using LogType = UnityEngine.LogType;

namespace BelmeZa
{
    public class ScreenManager : MonoBehaviour
    {
        #region Universal Parameters

        /// <summary>
        /// The last ScreenManager whose Awake ran; nothing in this class ever clears it.
        /// </summary>
        private static ScreenManager s_Instance;

        /// <summary>
        /// Logs an error when no instance has registered yet, but still returns null, so callers
        /// must handle a null result themselves.
        /// </summary>
        public static ScreenManager Instance
        {
            get {
                if( s_Instance == null )
                {
                    Debug.LogError( string.Format( "The MonoSingleton '{0}' was not found in the scene.", typeof(ScreenManager) ) );
                }
                return s_Instance;
            }
        }

        public static bool IsInstantiated
        {
            get { return s_Instance != null; }
        }

        /// <summary>
        /// True only when an instance exists and its GameObject is active in the hierarchy; an
        /// instance that exists but is inactive gives false here and true for IsInstantiated.
        /// </summary>
        public static bool IsEnabled
        {
            get { return s_Instance != null && s_Instance.gameObject.activeInHierarchy; }
        }
        /// <summary>
        /// Loads the LayerSettings asset from IglooPath.SCREEN_MANAGER_LAYER and returns it as
        /// given; Awake treats a null result as a missing configuration.
        /// </summary>
        public static LayerSettings LoadLayers ()
        {
            return IglooPath.LoadResource<LayerSettings>(IglooPath.SCREEN_MANAGER_LAYER);
        }

        #endregion

        /// <summary>
        /// Layer that ChangeScreen and ChangeLevel work on. The screen at index 0 of its list is
        /// treated as "the current screen" for history and for the old screen passed to the change
        /// events.
        /// </summary>
        public Layer m_MainLayer;
        /// <summary>
        /// Scene that must be active before a changed-to screen is shown; ChangeScreen_Internal
        /// compares it by name with the active scene and loads it when they differ, which brings
        /// screens back after a level change.
        /// </summary>
        public RData m_DefaultScreenScene;

        /// <summary>
        /// When true, Awake and the ChangeScreen, ChangeLevel and LoadPrevious overloads without a
        /// transition argument copy m_DefaultTransitionScreen into m_CurrentTransitionScreen and
        /// request that a transition be played.
        /// </summary>
        public bool m_UseDefaultTransition;
        public RData m_DefaultTransitionScreen;
        /// <summary>
        /// Layer on which transition screens are shown and hidden around a change.
        /// </summary>
        public Layer m_TransitionLayer;

        /// <summary>
        /// Layer used only for screens shown with aIsLoading set, which happens only through
        /// PlayLoadingScreen.
        /// </summary>
        public Layer m_LoadingLayer;
        /// <summary>
        /// Configured layers in order; their order sets camera depth and decides which layers block
        /// input to the layers before them. It is assigned only in Awake, when the settings asset
        /// loads.
        /// </summary>
        private List<LayerInfos> m_Layer;

        /// <summary>
        /// First camera depth handed out by UpdateScreensDepth; with 10, the cameras get 10, 11, 12
        /// and so on, in stack order.
        /// </summary>
        public int m_BaseCameraDepth = 10;

        /// <summary>
        /// Represent the layers and the root object containing all the screens on the layer.
        /// </summary>
        private readonly Dictionary<int, Transform> m_LayerObjects = new Dictionary<int, Transform> ();
        /// <summary>
        /// Live screens per layer ID. Each list is kept in ascending priority, so the last element
        /// is the top of that layer; lists are created lazily by GetInsertPosition.
        /// </summary>
        private readonly Dictionary<int, List<ScreenInfos>> m_CurrentScreens = new Dictionary<int, List<ScreenInfos>> ();

        /// <summary>
        /// True while one queued request owns the transition slot. It is set by the wait loops and
        /// cleared at the end of the internal routines (only when their hash is nonzero) or of
        /// LoadPreviousScreenOrScene_Internal.
        /// </summary>
        private bool m_IsInTransition;
        /// <summary>
        /// Shared transition screen. The WithTransition overloads overwrite it when they are
        /// called, not when their turn comes, and the internal routines read it while they run.
        /// </summary>
        private RData m_CurrentTransitionScreen;
        /// <summary>
        /// Global switch, AND-ed with each request's own transition flag.
        /// </summary>
        private bool m_IsTransitionEnabled = true;

        /// <summary>
        /// FIFO of requested changes; only the head entry may claim the transition slot.
        /// </summary>
        private readonly Queue<PendingRoutines> m_PendingTransitions = new Queue<PendingRoutines>();

        /// <summary>
        /// True while LoadPrevious replays a history entry; it makes the Register methods return
        /// early so that the replay does not rewrite the history it is consuming.
        /// </summary>
        private bool m_IsInPreviousProcess;
        /// <summary>
        /// True after a screen change and false after a level change. It decides whether history
        /// records the main-layer screen or the active scene, and whether main-layer screens are
        /// collected for destruction. It starts true.
        /// </summary>
        private bool m_IsInScreenSystem = true;

        /// <summary>
        /// History used as a stack of mixed entries: ScreenInfos for screens and RData for levels.
        /// LoadPrevious pops the last element and uses its type to choose between a screen change
        /// and a level change.
        /// </summary>
        private readonly List<object> m_PreviousScreens = new List<object>();

        /// <summary>
        /// One-shot loading screen armed by LoadingScreen_SetLoading and taken, then cleared, as
        /// the first step of the next ChangeScreen_Internal or ChangeLevel_Internal.
        /// </summary>
        private RData m_LoadingNextScreen;
        private static System.Action<UIScreenLoading> s_OnLoadingScreenLoaded;

        static TaggedLogger s_Logger = TaggedLogger.Get(typeof(ScreenManager).ToString());

        #region Public static event methods

        /// <summary>
        /// Static backing delegates for the public events, so subscriptions belong to the type
        /// rather than to whichever instance is current.
        /// </summary>
        private static System.Action<string> s_OnLevelChange;
        private static System.Action<string> s_OnLevelChanged;
        private static System.Action<RData, UIScreen> s_OnScreenLoaded;
        private static System.Action<RData, UIScreen> s_OnScreenAnimationInDone;
        private static System.Action<RData, UIScreen> s_OnScreenAnimationOutBegin;
        private static System.Action<RData, UIScreen> s_OnScreenDestroyed;
        /// <summary>
        /// Raised on every pass of a screen request's wait loop, so a single request can raise it
        /// several times.
        /// </summary>
        private static System.Action<RData> s_OnScreenChangeRequest;
        /// <summary>
        /// Begin and End are raised only for queued requests (nonzero hash), never for the nested
        /// changes run by LoadPrevious or PlayLoadingScreen.
        /// </summary>
        private static System.Action<RData, RData> s_OnScreenChangeBegin;
        private static System.Action<RData, RData> s_OnScreenChangeEnd;
        /// <summary>
        /// Raised with the target level name after the request has claimed the slot and before any
        /// screen is hidden.
        /// </summary>
        public static event System.Action<string> OnLevelChange {
            add { s_OnLevelChange += value; }
            remove { s_OnLevelChange -= value; }
        }
        /// <summary>
        /// Raised last, after the level has loaded and the transition screen has been hidden and
        /// the slot released.
        /// </summary>
        public static event System.Action<string> OnLevelChanged {
            add { s_OnLevelChanged += value; }
            remove { s_OnLevelChanged -= value; }
        }

        /// <summary>
        /// Raised once a screen is inserted and its own load callback has run, before its intro
        /// starts.
        /// </summary>
        public static event System.Action<RData, UIScreen> OnScreenLoaded {
            add { s_OnScreenLoaded += value; }
            remove { s_OnScreenLoaded -= value; }
        }

        /// <summary>
        /// Raised after a screen's intro finishes, either inside ShowScreen_Internal or in
        /// ChangeScreen_Internal's closing phase.
        /// </summary>
        public static event System.Action<RData, UIScreen> OnScreenAnimationInDone {
            add { s_OnScreenAnimationInDone += value; }
            remove { s_OnScreenAnimationInDone -= value; }
        }

        /// <summary>
        /// Raised just before a screen's outro starts, whether or not the screen will then be
        /// destroyed.
        /// </summary>
        public static event System.Action<RData, UIScreen> OnScreenAnimationOutBegin {
            add { s_OnScreenAnimationOutBegin += value; }
            remove { s_OnScreenAnimationOutBegin -= value; }
        }

        /// <summary>
        /// Raised after the screen is removed from its layer list and its GameObject has been
        /// scheduled for destruction.
        /// </summary>
        public static event System.Action<RData, UIScreen> OnScreenDestroyed {
            add { s_OnScreenDestroyed += value; }
            remove { s_OnScreenDestroyed -= value; }
        }

        /// <summary>
        /// Receives the requested screen while a screen change waits for its turn.
        /// </summary>
        public static event System.Action<RData> OnScreenChangeRequest {
            add { s_OnScreenChangeRequest += value; }
            remove { s_OnScreenChangeRequest -= value; }
        }

        /// <summary>
        /// Receives the old and new screens after history has been updated and before anything is
        /// hidden.
        /// </summary>
        public static event System.Action<RData, RData> OnScreenChangeBegin {
            add { s_OnScreenChangeBegin += value; }
            remove { s_OnScreenChangeBegin -= value; }
        }

        /// <summary>
        /// Raised after the slot is released. If a loading screen replaced the target, the new
        /// screen reported here differs from the one given to Begin.
        /// </summary>
        public static event System.Action<RData, RData> OnScreenChangeEnd {
            add { s_OnScreenChangeEnd += value; }
            remove { s_OnScreenChangeEnd -= value; }
        }

        #endregion

        #region Properties

        public bool IsTranstitionEnabled {
            get { return m_IsTransitionEnabled; }
            set { m_IsTransitionEnabled = value; }
        }

        /// <summary>
        /// Coroutine of the request that currently holds the slot; waiting requests yield on it
        /// instead of polling every frame.
        /// </summary>
        public Coroutine TransitionRoutine {
            get;
            set;
        }
        /// <summary>
        /// Raised by PlayLoadingScreen with the UIScreenLoading instance the loading screen
        /// reported through its first init callback, or null if it reported none.
        /// </summary>
        public static event System.Action<UIScreenLoading> OnLoadingScreenLoaded {
            add { s_OnLoadingScreenLoaded += value; }
            remove { s_OnLoadingScreenLoaded -= value; }
        }

        #endregion

        #region MonoBehaviour methods

        /// <summary>
        /// Registers the singleton, seeds the default transition and builds one child GameObject
        /// per configured layer, named "index - name" and keyed by LayerId; screens are later
        /// parented under these roots.
        /// </summary>
        private void Awake()
        {
            // A second instance is logged and then replaces the first; the older one stays in the
            // scene but is no longer reachable through Instance.
            if( s_Instance != null )
            {
                s_Logger.LogFormat(LogType.Error,"{0} - Duplicate found initializing instance '{1}': an instance already exists, we expect that this manager work as a singleton.\nWill overwrite '{2}' by this new one", 
                    typeof(ScreenManager).Name,
                    GetType().Name,
                    Instance.GetType().Name );
            }

            s_Instance = this;
            
            // Seeds the transition screen so that a change requested before any explicit
            // transition still has one when the default is enabled.
            if (m_UseDefaultTransition)
            {
            m_CurrentTransitionScreen = m_DefaultTransitionScreen;
            }
            
            LayerSettings layers = ScreenManager.LoadLayers();
            if (layers != null)
            {
                m_Layer = layers.m_Layers;
                // LayerIds must be unique, because Dictionary.Add throws on a repeated key.
                for (int i = 0; i < m_Layer.Count; i++)
                {
                    Transform layerObject = new GameObject(string.Format("{0} - {1}", i, m_Layer[i].m_LayerName)).transform;
                    layerObject.ChangeParent(transform, true);
                    m_LayerObjects.Add(m_Layer[i].LayerId, layerObject);
                }

                s_Logger.Log ( "Layers Ready" );
            }
            else
            {
                s_Logger.LogError("Layers file can't be found !");
            }
        }

        #endregion

        #region Layer And Camera handling

        #region Public queries

        /// <summary>
        /// Returns a new Layer wrapping the matched ID, so results must be compared by m_LayerID
        /// and not by reference. With duplicate names the first configured layer wins; an unknown
        /// name gives null.
        /// </summary>
        public Layer GetLayerByName(string aLayerName)
        {
            LayerInfos foundLayer = m_Layer.Find (aL => aL.m_LayerName == aLayerName);

            if (foundLayer == null)
            {
                return null;
            }

            return new Layer ( foundLayer.LayerId ) ;
        }

        /// <summary>
        /// Picks the screen that owns the highest camera depth, not the last list entry. Example: A
        /// has a camera at depth 12 and B has cameras at 13 and 14, so B is returned. Since
        /// maxDepth starts at -1, a camera at depth -1 or below is never chosen, and a layer with
        /// no screens gives null.
        /// </summary>
        public UIScreen GetTopScreenOnLayer(string aLayerName)
        {
            Layer layer = GetLayerByName(aLayerName);
            if (layer == null)
            {
                s_Logger.LogFormat(LogType.Warning,"GetTopScreenOnLayer => Layer {0} not found", aLayerName);
                return null;
            }

            float maxDepth = -1;
            UIScreen toReturn = null;
            if (m_CurrentScreens.ContainsKey(layer.m_LayerID) && m_CurrentScreens[layer.m_LayerID] != null)
            {
                foreach (ScreenInfos screenInfo in m_CurrentScreens[layer.m_LayerID])
                {
                    for (int i = 0; i < screenInfo.m_UIScreen.m_ScreenCameras.Count; i++)
                    {
                        if (maxDepth < screenInfo.m_UIScreen.m_ScreenCameras[i].depth)
                        {
                            maxDepth = screenInfo.m_UIScreen.m_ScreenCameras[i].depth;
                            toReturn = screenInfo.m_UIScreen;
                        }
                    }
                }
            }
            
            return toReturn;
        }

        /// <summary>
        /// False both for an unknown layer name (with a warning) and for a known layer that has no
        /// list or an empty one.
        /// </summary>
        public bool IsAnyScreenOnLayer(string aLayerName)
        {
            Layer layer = GetLayerByName(aLayerName);
            if(layer == null)
            {
                s_Logger.LogFormat(LogType.Warning,"IsAnyScreenOnLayer => Layer {0} not found", aLayerName);
                return false;
            }
            
            return m_CurrentScreens.ContainsKey(layer.m_LayerID) && 
                   m_CurrentScreens[layer.m_LayerID] != null &&
                   m_CurrentScreens[layer.m_LayerID].Count > 0;
        }
        
        #endregion

        #region Init Camera

        /// <summary>
        /// The AddCamera overloads register a UIScreen that already exists. Its m_RData is null, so
        /// InsertScreen does not reparent it, UpdateScreensDepth does not move it, and
        /// DestroyScreen does not destroy its GameObject. Priority defaults to 0 and hide-other to
        /// false.
        /// </summary>
        public void AddCamera(UIScreen aCameraScreen)
        {
            ScreenInfos screenInfos = new ScreenInfos(null, aCameraScreen.m_DefaultLayer, aCameraScreen, 0, false, null, null);
            InsertScreen(screenInfos);
        }

        /// <summary>
        /// Registers the screen on the given layer; unlike ShowScreen_Internal, this path does not
        /// copy aLayer into the screen's m_DefaultLayer.
        /// </summary>
        public void AddCamera(UIScreen aCameraScreen, Layer aLayer)
        {
            ScreenInfos screenInfos = new ScreenInfos(null, aLayer, aCameraScreen, 0, false, null, null);
            InsertScreen(screenInfos);
        }

        public void AddCamera(UIScreen aCameraScreen, Layer aLayer, int aPriority)
        {
            ScreenInfos screenInfos = new ScreenInfos(null, aLayer, aCameraScreen, aPriority, false, null, null);
            InsertScreen(screenInfos);
        }

        public void AddCamera(UIScreen aCameraScreen, Layer aLayer, int aPriority, bool aHideOther)
        {
            ScreenInfos screenInfos = new ScreenInfos(null, aLayer, aCameraScreen, aPriority, aHideOther, null, null);
            InsertScreen(screenInfos);
        }

        public void AddCamera(UIScreen aCameraScreen, int aPriority)
        {
            ScreenInfos screenInfos = new ScreenInfos(null, aCameraScreen.m_DefaultLayer, aCameraScreen, aPriority, false, null, null);
            InsertScreen(screenInfos);
        }

        public void AddCamera(UIScreen aCameraScreen, int aPriority, bool aHideOther)
        {
            ScreenInfos screenInfos = new ScreenInfos(null, aCameraScreen.m_DefaultLayer, aCameraScreen, aPriority, aHideOther, null, null);
            InsertScreen(screenInfos);
        }

        /// <summary>
        /// Looks the screen up only in the list of its m_DefaultLayer, so it must have been
        /// registered on that layer.
        /// </summary>
        public void RemoveCamera(UIScreen aCameraScreen)
        {
            ScreenInfos screen = m_CurrentScreens[aCameraScreen.m_DefaultLayer.m_LayerID].Find(a => a.m_UIScreen == aCameraScreen);

            DestroyScreen(screen);
        }
        #endregion

        #region LoadLevel

        /// <summary>
        /// A bare level name is wrapped in an RData whose first argument is empty and whose type is
        /// UnityEngine.Object.
        /// </summary>
        public Coroutine ChangeLevelWithTransition(string aLevel, RData aTransition)
        {
            return ChangeLevelWithTransition(new RData("", aLevel, typeof(UnityEngine.Object)), aTransition);
        }

        /// <summary>
        /// Stores the transition immediately, builds a hash from the level text plus the current
        /// real time, starts the routine and only then enqueues the entry; the routine's wait loop
        /// keeps polling, so it finds its entry on a later check.
        /// </summary>
        public Coroutine ChangeLevelWithTransition(RData aLevel, RData aTransition)
        {
            m_CurrentTransitionScreen = aTransition;

            int hash = (aLevel.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeLevel_Internal(hash, aLevel, true));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        public Coroutine ChangeLevelWithoutTransition(string aLevel)
        {
            return ChangeLevelWithoutTransition(new RData("", aLevel, typeof(UnityEngine.Object)));
        }

        /// <summary>
        /// Same queueing as the transition overload, but passes false so that no transition screen
        /// is shown for this change.
        /// </summary>
        public Coroutine ChangeLevelWithoutTransition(RData aLevel)
        {
            int hash = (aLevel.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeLevel_Internal(hash, aLevel, false));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        public Coroutine ChangeLevel(string aLevel)
        {
            return ChangeLevel(new RData("", aLevel, typeof(UnityEngine.Object)));
        }

        /// <summary>
        /// Plays a transition only when m_UseDefaultTransition is set, and then uses the default
        /// transition screen.
        /// </summary>
        public Coroutine ChangeLevel(RData aLevel)
        {
            if (m_UseDefaultTransition)
            {
                m_CurrentTransitionScreen = m_DefaultTransitionScreen;
            }
            int hash = (aLevel.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeLevel_Internal(hash, aLevel, m_UseDefaultTransition));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        /// <summary>
        /// Change the level (scene). You can precise the transition to access to it.
        /// </summary>
        /// <returns>The level.</returns>
        private IEnumerator ChangeLevel_Internal(int aHash, RData aLevel, bool aPlayTransition)
        {
            // The loading screen is taken before waiting, so it belongs to the request that was
            // issued right after LoadingScreen_SetLoading, even if that request runs later.
            RData loadingScreen = m_LoadingNextScreen;
            m_LoadingNextScreen = null;

            // Hash 0 marks a nested call from LoadPreviousScreenOrScene_Internal, which already
            // holds the slot; waiting here would never finish, because m_IsInTransition stays true
            // until that caller clears it.
            if (aHash != 0)
            {
                yield return StartCoroutine(WaitForChangeLevelTransitionToEnd(aHash));
            }

            if (s_OnLevelChange != null )
            {
                s_OnLevelChange(aLevel.name);
            }

            // The bottom screen of the main layer, or null when the layer has no screens.
            RData oldScreen = m_CurrentScreens.ContainsKey(m_MainLayer.m_LayerID) && 
                              m_CurrentScreens[m_MainLayer.m_LayerID].Count > 0 ? 
                    m_CurrentScreens[m_MainLayer.m_LayerID][0].m_RData : null;

            // After a screen change, the main-layer screen goes into history; after a level
            // change, the active scene goes in instead and is also reported as the old screen.
            if (m_IsInScreenSystem)
            {
                RegisterToPreviousScreens(m_MainLayer);
            }
            else
            {
                oldScreen = new RData("", SceneManager.GetActiveScene().name, typeof(UnityEngine.Object));
                RegisterToPreviousLevel(oldScreen);
            }

            // PlayLoadingScreen shows the loading screen through a nested screen change that
            // already hides the main layer, then returns only once the loading screen reports that
            // it has finished.
            if (!RData.IsNullOrEmpty(loadingScreen))
            {
                yield return this.StartCoroutineAdvanced(PlayLoadingScreen(loadingScreen, aPlayTransition, false, oldScreen, aLevel));
            }


            List<Coroutine> coroutines = new List<Coroutine>();
            List<ScreenInfos> oldScreens = new List<ScreenInfos> ();
            // Without a loading screen, every main-layer screen plays its outro and is kept for
            // destruction. With one, only the loading screen's entry, found in any layer by its
            // RData, is hidden, because the main layer was already cleared.
            if (m_IsInScreenSystem)
            {
                if (RData.IsNullOrEmpty(loadingScreen))
                {
                    if (m_CurrentScreens.ContainsKey(m_MainLayer.m_LayerID))
                    {
                        oldScreens.AddRange(m_CurrentScreens[m_MainLayer.m_LayerID]);
                    }

                    coroutines.Add(this.StartCoroutineAdvanced(HideScreenLayer_Internal(m_MainLayer, false)));
                }
                else
                {
                    foreach (KeyValuePair<int, List<ScreenInfos>> pair in m_CurrentScreens)
                    {
                        ScreenInfos info =pair.Value.Find(a => a.m_RData == loadingScreen);
                        if (info != null)
                        {
                            oldScreens.Add(info);
                            break;
                        }
                    }

                    coroutines.Add(this.StartCoroutineAdvanced(HideScreen_Internal(oldScreens[0], false)));
                }
            }

            // Yield if there is m_TransitionScreen
            if (aPlayTransition && m_IsTransitionEnabled && !RData.IsNullOrEmpty(m_CurrentTransitionScreen))
            {
                coroutines.Add(ShowScreen(m_CurrentTransitionScreen, m_TransitionLayer));
            }
            
            if (coroutines.Count > 0)
            {
                yield return MultiRoutine.StartCoroutines(this, coroutines.ToArray());
            }

            // Old screens are destroyed after their outros and before the new level loads.
            if (m_IsInScreenSystem)
            {
                foreach (ScreenInfos screen in oldScreens)
                {
                    DestroyScreen(screen);
                }
            }
            yield return Data.LoadLevel(aLevel);

            // Yield if there is m_TransitionScreen
            if (aPlayTransition && m_IsTransitionEnabled && !RData.IsNullOrEmpty(m_CurrentTransitionScreen))
            {
                yield return HideScreen(m_CurrentTransitionScreen, m_TransitionLayer);
            }

            // The next request will now record the scene rather than a screen in history.
            m_IsInScreenSystem = false;

            // Only queued requests release the slot; for nested calls the caller does it.
            if (aHash != 0)
            {
                m_IsInTransition = false;
            }
            if (s_OnLevelChanged != null)
            {
                s_OnLevelChanged(aLevel.name);
            }
        }

        /// <summary>
        /// Loops until the slot is free and this request's entry is at the head, then dequeues it
        /// and claims the slot. Example: A and B are queued; A claims and dequeues itself, so B is
        /// now at the head but yields on A's coroutine until A clears m_IsInTransition, and then
        /// claims on its next check.
        /// </summary>
        private IEnumerator WaitForChangeLevelTransitionToEnd(int aHash)
        {
            while (true)
            {
                if (!m_IsInTransition &&
                    m_PendingTransitions.Count > 0 && m_PendingTransitions.Peek().m_RoutineId == aHash)
                {
                    PendingRoutines pending = m_PendingTransitions.Dequeue();
                    TransitionRoutine = pending.m_Routine;
                    m_IsInTransition = true;
                    break;
                }
                if (m_IsInTransition)
                {
                    yield return TransitionRoutine;
                }
                else
                {
                    yield return null;
                }
            }
        }
        #endregion

        #region ChangeScreen
        /// <summary>
        /// "Instant" means no transition and aInOutCombo set, so the new screen's intro runs
        /// together with the old screens' outros instead of after them.
        /// </summary>
        public Coroutine ChangeScreenInstant(RData aScreen)
        {
            return ChangeScreenInstant(aScreen, null, null);
        }

        public Coroutine ChangeScreenInstant(RData aScreen, object aScreenInfos)
        {
            return ChangeScreenInstant(aScreen, aScreenInfos, null);
        }

        public Coroutine ChangeScreenInstant(RData aScreen, object aScreenInfos, Action<UIScreen> aCallback)
        {
            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   false,
                                                                   true, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }
        /// <summary>
        /// The ChangeAndGet overloads use StartCoroutine&lt;UIScreen&gt;, and the internal routine
        /// yields the new UIScreen, so callers can obtain the screen it created.
        /// </summary>
        public Coroutine<UIScreen> ChangeAndGetScreenInstant(RData aScreen)
        {
            return ChangeAndGetScreenInstant(aScreen, null, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreenInstant(RData aScreen, object aScreenInfos)
        {
            return ChangeAndGetScreenInstant(aScreen, aScreenInfos, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreenInstant(RData aScreen, object aScreenInfos, Action<UIScreen> aCallback)
        {
            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine<UIScreen> routine = this.StartCoroutine<UIScreen>(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   false,
                                                                   true, false));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine.coroutine));

            return routine;
        }



        public Coroutine ChangeScreenWithTransition(RData aScreen, RData aTransition )
        {
            return ChangeScreenWithTransition(aScreen, aTransition, null, null);
        }

        public Coroutine ChangeScreenWithTransition(RData aScreen, RData aTransition, object aScreenInfos)
        {
            return ChangeScreenWithTransition(aScreen, aTransition, aScreenInfos, null);
        }

        /// <summary>
        /// Transition played and combo off: old screens leave, the transition covers the change,
        /// and the new screen's intro runs while the transition hides.
        /// </summary>
        public Coroutine ChangeScreenWithTransition(RData aScreen, RData aTransition, object aScreenInfos, Action<UIScreen> aCallback)
        {
            m_CurrentTransitionScreen = aTransition;

            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   true,
                                                                   false, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        public Coroutine<UIScreen> ChangeAndGetScreenWithTransition(RData aScreen, RData aTransition)
        {
            return ChangeAndGetScreenWithTransition(aScreen, aTransition, null, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreenWithTransition(RData aScreen, RData aTransition, object aScreenInfos)
        {
            return ChangeAndGetScreenWithTransition(aScreen, aTransition, aScreenInfos, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreenWithTransition(RData aScreen, RData aTransition, object aScreenInfos, Action<UIScreen> aCallback)
        {
            m_CurrentTransitionScreen = aTransition;

            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine<UIScreen> routine = this.StartCoroutine<UIScreen>(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   true,
                                                                   false, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine.coroutine));

            return routine;
        }

        public Coroutine ChangeScreenWithoutTransition(RData aScreen)
        {
            return ChangeScreenWithoutTransition(aScreen, null, null);
        }

        public Coroutine ChangeScreenWithoutTransition(RData aScreen, object aScreenInfos)
        {
            return ChangeScreenWithoutTransition(aScreen, aScreenInfos, null);
        }
        
        /// <summary>
        /// No transition and no combo: hide, destroy, show, then run the intro, one after another.
        /// </summary>
        public Coroutine ChangeScreenWithoutTransition(RData aScreen, object aScreenInfos, Action<UIScreen> aCallback)
        {
            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   false,
                                                                   false, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        public Coroutine<UIScreen> ChangeAndGetScreenWithoutTransition(RData aScreen)
        {
            return ChangeAndGetScreenWithoutTransition(aScreen, null, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreenWithoutTransition(RData aScreen, object aScreenInfos)
        {
            return ChangeAndGetScreenWithoutTransition(aScreen, aScreenInfos, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreenWithoutTransition(RData aScreen, object aScreenInfos, Action<UIScreen> aCallback)
        {
            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine<UIScreen> routine = this.StartCoroutine<UIScreen>(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   false,
                                                                   false, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine.coroutine));

            return routine;
        }

        public Coroutine ChangeScreen(RData aScreen)
        {
            return ChangeScreen(aScreen, null, null);
        }

        public Coroutine ChangeScreen(RData aScreen, object aScreenInfos)
        {
            return ChangeScreen(aScreen, aScreenInfos, null);
        }

        /// <summary>
        /// Follows m_UseDefaultTransition, like ChangeLevel(RData).
        /// </summary>
        public Coroutine ChangeScreen(RData aScreen, object aScreenInfos, Action<UIScreen> aCallback)
        {
            if (m_UseDefaultTransition)
            {
                m_CurrentTransitionScreen = m_DefaultTransitionScreen;
            }

            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   m_UseDefaultTransition,
                                                                   false, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        public Coroutine<UIScreen> ChangeAndGetScreen(RData aScreen)
        {
            return ChangeAndGetScreen(aScreen, null, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreen(RData aScreen, object aScreenInfos)
        {
            return ChangeAndGetScreen(aScreen, aScreenInfos, null);
        }

        public Coroutine<UIScreen> ChangeAndGetScreen(RData aScreen, object aScreenInfos, Action<UIScreen> aCallback)
        {
            if (m_UseDefaultTransition)
            {
                m_CurrentTransitionScreen = m_DefaultTransitionScreen;
            }

            int hash = (aScreen.ToString() + Time.realtimeSinceStartup).GetHashCode();
            Coroutine<UIScreen> routine = this.StartCoroutine<UIScreen>(ChangeScreen_Internal(hash,
                                                                   aScreen,
                                                                   aScreenInfos,
                                                                   aCallback,
                                                                   m_UseDefaultTransition,
                                                                   false, false ) );
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine.coroutine));

            return routine;
        }

        /// <summary>
        /// Change the current screen on the main layer by the screen passed.
        /// </summary>
        private IEnumerator ChangeScreen_Internal(int aHash, RData aScreen, object aScreenInfos, Action<UIScreen> aCallback, bool aPlayTransition, bool aInOutCombo, bool aIsLoading)
        {
            // One-shot loading screen, taken before waiting for the same reason as in
            // ChangeLevel_Internal.
            RData loadingScreen = m_LoadingNextScreen;
            m_LoadingNextScreen = null;

            // Hash 0 is used by LoadPrevious and by PlayLoadingScreen, which both run inside a
            // request that already holds the slot.
            if (aHash != 0)
            {
                yield return StartCoroutine(WaitForChangeScreenTransitionToEnd(aHash, aScreen));
            }

            // From here on, aPlayTransition already includes the global switch, and
            // PlayLoadingScreen receives the combined value.
            aPlayTransition = aPlayTransition && m_IsTransitionEnabled;

            RData oldScreen = m_CurrentScreens.ContainsKey(m_MainLayer.m_LayerID) && 
                              m_CurrentScreens[m_MainLayer.m_LayerID].Count > 0 ? 
                                                m_CurrentScreens[m_MainLayer.m_LayerID][0].m_RData : null;
            // History is written only for queued requests. During a LoadPrevious replay from a
            // level, the old screen is still reported as the active scene, but nothing is
            // recorded.
            if (aHash != 0)
            {
                if (m_IsInScreenSystem)
                {
                    RegisterToPreviousScreens(m_MainLayer);
                }
                else
                {
                    oldScreen = new RData("", SceneManager.GetActiveScene().name, typeof(UnityEngine.Object));
                    RegisterToPreviousLevel(oldScreen);
                }
            }
            else if (m_IsInPreviousProcess && !m_IsInScreenSystem)
            {
                oldScreen = new RData("", SceneManager.GetActiveScene().name, typeof(UnityEngine.Object));
            }

            if (aHash != 0 && s_OnScreenChangeBegin != null)
            {
                s_OnScreenChangeBegin(oldScreen, aScreen);
            }

            // If the loading screen finishes with a non-null RData, that screen, its arguments and
            // its callback replace the requested target; a finish with null keeps the original
            // target.
            if (!RData.IsNullOrEmpty(loadingScreen))
            {
                Coroutine<LoadingBreakData> loadingScreenRoutine= this.StartCoroutine<LoadingBreakData> ( PlayLoadingScreen ( loadingScreen, aPlayTransition, aInOutCombo, oldScreen, aScreen ) );
                yield return loadingScreenRoutine.coroutine;

                LoadingBreakData data = loadingScreenRoutine.Value;
                if( data != null )
                {
                    aScreen = data.m_Screen;
                    aScreenInfos = data.m_Args;
                    aCallback = data.m_Callback;
                }
            }

            // With a loading screen, only its entry is destroyed later. Otherwise all main-layer
            // screens are, but only when the previous change was a screen change; after a level
            // change nothing is collected here, although the outro still plays on the main layer.
            List<ScreenInfos> oldScreens = new List<ScreenInfos> ();
            if (!RData.IsNullOrEmpty(loadingScreen))
            {
                foreach (KeyValuePair<int, List<ScreenInfos>> pair in m_CurrentScreens)
                {
                    ScreenInfos info =pair.Value.Find(a => a.m_RData == loadingScreen);
                    if (info != null)
                    {
                        oldScreens.Add(info);
                        break;
                    }
                }
            }
            else if (m_IsInScreenSystem && m_CurrentScreens.ContainsKey(m_MainLayer.m_LayerID))
            {
                oldScreens.AddRange(m_CurrentScreens[m_MainLayer.m_LayerID]);
            }
            
            // The new screen goes to the loading layer when this call shows a loading screen, and
            // to the main layer otherwise, always with priority 0.
            ScreenInfos screen = new ScreenInfos(aScreen, 
                                                 aIsLoading ? m_LoadingLayer : m_MainLayer,  // Layer
                                                 null, // UIScreen
                                                 0,  // Priority
                                                 false,     // Hide other is false, we use the hide all everywhere
                                                 aScreenInfos,
                                                 aCallback);
            
            List<Coroutine> hideRoutine = new List<Coroutine>();
            // Mirrors the hide choice above: the loading screen alone, or the whole main layer
            // without destroying it.
            hideRoutine.Add(!RData.IsNullOrEmpty(loadingScreen)
                ? this.StartCoroutineAdvanced(HideScreen_Internal(oldScreens[0], false))
                : this.StartCoroutineAdvanced(HideScreenLayer_Internal(m_MainLayer, false)));

            // The transition starts alongside the outros and uses priority 0 on m_TransitionLayer.
            if (aPlayTransition)
            {
                hideRoutine.Add(ShowScreen(m_CurrentTransitionScreen, null, null, m_TransitionLayer, 0, false));
            }

            // Combined path, taken only when no transition plays: ShowScreen_Internal is told to
            // run the intro, so load, insert and intro overlap the outros. The old screens are
            // destroyed only after everything has finished, and the yielded UIScreen becomes the
            // routine's value.
            if (!aPlayTransition & aInOutCombo)
            {
                Coroutine<UIScreen> showRoutine = this.StartCoroutine<UIScreen>(ShowScreen_Internal(screen, true));
                hideRoutine.Add(showRoutine.coroutine);
                yield return MultiRoutine.StartCoroutines(this, hideRoutine.ToArray());
                yield return showRoutine.Value;
                
                foreach (ScreenInfos oldScreenInfo in oldScreens)
                {
                    DestroyScreen(oldScreenInfo);
                }
            }
            else
            {
                yield return MultiRoutine.StartCoroutines(this, hideRoutine.ToArray());
            }

            // After a level change the screens' own scene must come back before the new screen is
            // instantiated; the names are compared, so any scene with the same name counts as
            // already loaded.
            if (m_DefaultScreenScene.name != SceneManager.GetActiveScene().name)
            {
                yield return Data.LoadLevel(m_DefaultScreenScene);
            }

            // Sequential path: old screens are destroyed first, then the new screen is loaded and
            // inserted with its cameras off. Passing false keeps ShowScreen_Internal from starting
            // the intro, which runs below instead.
            if (!aInOutCombo)
            {
                foreach (ScreenInfos oldScreenInfo in oldScreens)
                {
                    DestroyScreen(oldScreenInfo);
                }

                Coroutine<UIScreen> showRoutine = this.StartCoroutine<UIScreen>(ShowScreen_Internal(screen, false));
                yield return showRoutine.coroutine;
                yield return showRoutine.Value;
            }
            

            // The list is reused for the closing phase: the transition hides while the new screen
            // plays its intro.
            hideRoutine.Clear();
            if (aPlayTransition)
            {
                hideRoutine.Add(HideScreen(m_CurrentTransitionScreen, m_TransitionLayer));
            }

            if (!aInOutCombo)
            {
                // ShowScreen_Internal left the cameras off; they are turned on only now, just
                // before the intro, and a screen marked hidden stays off.
                SetCameraEnabled(screen, true);
                hideRoutine.Add(screen.m_UIScreen.StartIntro());
                yield return MultiRoutine.StartCoroutines(this, hideRoutine.ToArray());
                if (s_OnScreenAnimationInDone != null)
                {
                    s_OnScreenAnimationInDone.Invoke(screen.m_RData, screen.m_UIScreen);
                }
            }
            else if (hideRoutine.Count > 0)
            {
                yield return MultiRoutine.StartCoroutines(this, hideRoutine.ToArray());
            }

            // Later requests will now record screens, not the scene, in history.
            m_IsInScreenSystem = true;

            if (aHash != 0)
            {
                m_IsInTransition = false;
            }

            if (aHash != 0 && s_OnScreenChangeEnd != null)
            {
                s_OnScreenChangeEnd(oldScreen, aScreen);
            }
        }
        
        /// <summary>
        /// Same claiming logic as WaitForChangeLevelTransitionToEnd, but it raises
        /// OnScreenChangeRequest on every pass, at least once even when the slot is free
        /// immediately.
        /// </summary>
        private IEnumerator WaitForChangeScreenTransitionToEnd(int aHash, RData aScreen)
        {
            while (true)
            {
                if (s_OnScreenChangeRequest != null)
                {
                    s_OnScreenChangeRequest(aScreen);
                }
                
                if (!m_IsInTransition && 
                    m_PendingTransitions.Count > 0 && m_PendingTransitions.Peek().m_RoutineId == aHash)
                {
                    PendingRoutines pending = m_PendingTransitions.Dequeue();
                    TransitionRoutine = pending.m_Routine;
                    m_IsInTransition = true;
                    break;
                }
                if (m_IsInTransition)
                {
                    yield return TransitionRoutine;
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Shows aLoading on m_LoadingLayer through a nested, unqueued screen change. Its init
        /// infos are an object[]: an Action&lt;UIScreenLoading&gt; for registering itself, an
        /// Action&lt;RData, object, Action&lt;UIScreen&gt;&gt; for signalling that it has finished
        /// (optionally with a replacement target), then the previous and next screens. The routine
        /// then polls every frame until the finish call and yields LoadingBreakData, or null, as
        /// its last value.
        /// </summary>
        private IEnumerator PlayLoadingScreen(RData aLoading, bool aPlayTransition, bool aInOutCombo, RData aPreviousScreen, RData aNextScreen)
        {
            bool loadingFinished = false;
            UIScreenLoading screenLoading = null;
            LoadingBreakData screenToBreak = null;
            yield return this.StartCoroutineAdvanced ( ChangeScreen_Internal ( 0,
                                                                          aLoading,
                                                                          new object[]
                                                                          {
                                                                              new Action<UIScreenLoading>( (aScreen) =>
                                                                              {
                                                                                  screenLoading = aScreen;

                                                                              }),
                                                                              
                                                                              new Action<RData, object, Action<UIScreen>>( (aScreen, aObject, aCallback) =>
                                                                              {
                                                                                  loadingFinished = true;
                                                                                  if( aScreen != null )
                                                                                  {
                                                                                      screenToBreak = new LoadingBreakData ( aScreen, aObject, aCallback );
                                                                                  }
                                                                              }),

                                                                              aPreviousScreen,
                                                                              aNextScreen
                                                                          },
                                                                          null,
                                                                          aPlayTransition,
                                                                          aInOutCombo, true ) );
            // Raised only after the nested change has finished, so the loading screen has already
            // had its chance to register through the first action.
            if( s_OnLoadingScreenLoaded != null )
            {
                s_OnLoadingScreenLoaded( screenLoading );
            }

            // The change cannot go on until the loading screen calls the finish action; if it
            // never does, this loop keeps polling.
            while (loadingFinished == false)
            {
                yield return null;
            }

            yield return screenToBreak;
        }

        /// <summary>
        /// Arms the loading screen for the next ChangeScreen or ChangeLevel request. It must be
        /// called before that request, because the internal routines read and clear it as their
        /// first step.
        /// </summary>
        public void LoadingScreen_SetLoading(RData aLoadingScreen)
        {
            m_LoadingNextScreen = aLoadingScreen;
        }

        #endregion

        #region ShowScreen

        /// <summary>
        /// Shortcut overloads: a null layer means the screen's own m_DefaultLayer; priority 0 and
        /// hide-other false unless given.
        /// </summary>
        public Coroutine ShowScreen ( RData aScreen )
        {
            return ShowScreen ( aScreen, null, null, null, 0, false );
        }

        public Coroutine ShowScreen(RData aScreen, Layer aLayer)
        {
            return ShowScreen(aScreen, null, null, aLayer, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos)
        {
            return ShowScreen(aScreen, aInitInfos, null, null, 0, false);
        }

        public Coroutine ShowScreen( RData aScreen, object aInitInfos, Layer aLayer )
        {
            return ShowScreen ( aScreen, aInitInfos, null, aLayer, 0, false );
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback)
        {
            return ShowScreen(aScreen, aInitInfos, aCallback, null, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, int aPriority, bool aHideOther)
        {
            return ShowScreen(aScreen, aInitInfos, null, null, aPriority, aHideOther);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback)
        {
            return ShowScreen( aScreen, null, aCallback, null, 0, false );
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback, Layer aLayer)
        {
            return ShowScreen(aScreen, null, aCallback, aLayer, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback, int aPriority, bool aHideOther)
        {
            return ShowScreen(aScreen, null, aCallback, null, aPriority, aHideOther);
        }

        /// <summary>
        /// Loads the screen and open it on the specified layer with the parameter.
        /// </summary>
        public Coroutine ShowScreen ( RData aScreen, object aInitInfos, Action<UIScreen> aCallback, Layer aLayer, int aPriority, bool aHideOther )
        {
            // Not queued and not tied to m_IsInTransition, so it runs at once even during a
            // change, always plays the intro and stacks the screen without removing others.
            ScreenInfos screen = new ScreenInfos(aScreen, 
                                                 aLayer,    // Layer
                                                 null,          // UIScreen
                                                 aPriority,     // Priority
                                                 aHideOther,    // HideOther
                                                 aInitInfos,
                                                 aCallback );
            return this.StartCoroutineAdvanced ( ShowScreen_Internal ( screen, true ) );
        }

        /// <summary>
        /// No callback is passed; ShowScreen_Internal yields the UIScreen after insertion and
        /// before the intro, and that is the value exposed through Coroutine&lt;UIScreen&gt;.
        /// </summary>
        public Coroutine<UIScreen> ShowAndGetScreen ( RData aScreen )
        {
            return ShowAndGetScreen ( aScreen, null, null, 0, false );
        }

        public Coroutine<UIScreen> ShowAndGetScreen ( RData aScreen, Layer aLayer )
        {
            return ShowAndGetScreen ( aScreen, null, aLayer, 0, false );
        }

        public Coroutine<UIScreen> ShowAndGetScreen ( RData aScreen, object aInitInfos )
        {
            return ShowAndGetScreen ( aScreen, aInitInfos, null, 0, false );
        }

        public Coroutine<UIScreen> ShowAndGetScreen ( RData aScreen, object aInitInfos, Layer aLayer)
        {
            return ShowAndGetScreen ( aScreen, aInitInfos, aLayer, 0, false );
        }

        public Coroutine<UIScreen> ShowAndGetScreen ( RData aScreen, object aInitInfos, int aPriority, bool aHideOther)
        {
            return ShowAndGetScreen ( aScreen, aInitInfos, null, aPriority, aHideOther );
        }

        /// <summary>
        /// Loads the screen and open it on the specified layer with the parameter.
        /// </summary>
        public Coroutine<UIScreen> ShowAndGetScreen ( RData aScreen, object aInitInfos, Layer aLayer, int aPriority, bool aHideOther )
        {
            ScreenInfos screen = new ScreenInfos(aScreen, 
                                                 aLayer,    // Layer
                                                 null,          // UIScreen
                                                 aPriority,     // Priority
                                                 aHideOther,    // HideOther
                                                 aInitInfos,
                                                 null );
            return this.StartCoroutine<UIScreen> ( ShowScreen_Internal ( screen, true ) );
        }

        /// <summary>
        /// This overload always yields the UIScreen once the screen has been initialised.
        /// </summary>
        private IEnumerator ShowScreen_Internal(ScreenInfos aScreen, bool aPlayTransition)
        {
            return ShowScreen_Internal(aScreen, aPlayTransition, true);
        }

        /// <summary>
        /// Load the RData, instantiate it, bind the UIScreen, insert it, run the callbacks,
        /// optionally yield the screen and play the intro, and finally dispose of the RData.
        /// </summary>
        private IEnumerator ShowScreen_Internal ( ScreenInfos aScreen, bool aPlayTransition, bool aYieldAfterScreenInit)
        {
            // A null or empty RData ends the routine without creating a screen, so ChangeAndGet
            // callers receive no screen value.
            if( RData.IsNullOrEmpty ( aScreen.m_RData ) )
            {
                s_Logger.LogError ( "ShowScreen_Internal - RData is null : " + aScreen.m_RData );
                yield break;
            }

            s_Logger.Log ( "ShowScreen_Internal - Loading RData : " + aScreen.m_RData );
            // When the layer is known in advance, input for the screens already there is updated
            // before the asynchronous load. The new screen has no UIScreen yet, so only the others
            // are affected; InsertScreen runs the update again once it is in the list.
            if (aScreen.m_Layer != null)
            {
                int insertPosition = GetInsertPosition(aScreen.m_Priority, aScreen.m_Layer);
                UpdateInputLayers_OnAddScreen(aScreen.m_Layer, aScreen, insertPosition);
            }

            if (!aScreen.m_RData.IsLoaded)
            {
                yield return aScreen.m_RData.Load();
            }

            if (aScreen.m_RData.target != null)
            {
                s_Logger.Log("ShowScreen_Internal - Instantiate : "+ aScreen.m_RData.target );

                // The cast gives null when target is not a GameObject, and then nothing is
                // registered.
                GameObject oScreen = (UnityEngine.Object.Instantiate(aScreen.m_RData.target) as GameObject);

                if (oScreen != null)
                {
                    // Renames the instance to the RData name, replacing the name Instantiate gave
                    // it.
                    oScreen.name = aScreen.m_RData.name;
                    s_Logger.Log("ShowScreen_Internal - Screen Object : " + oScreen , oScreen);

                    aScreen.m_UIScreen = oScreen.GetComponent<UIScreen>();

                    if (aScreen.m_UIScreen != null)
                    {
                        // Cameras stay off until the intro, so the screen is not rendered while it
                        // is being initialised.
                        SetCameraEnabled(aScreen, false);
                        if (aScreen.m_ScreenInfos != null)
                        {
                            aScreen.m_UIScreen.InitInfos(aScreen.m_ScreenInfos);
                        }

                        // An explicit layer overrides the screen's default and is written back
                        // into m_DefaultLayer, because HideScreen(UIScreen), RemoveCamera,
                        // ContainsScreen(UIScreen) and UpdateScreenCameras look screens up by
                        // m_DefaultLayer.
                        if (aScreen.m_Layer != null)
                        {
                            aScreen.m_UIScreen.m_DefaultLayer = aScreen.m_Layer;
                        }
                        else
                        {
                            aScreen.m_Layer = aScreen.m_UIScreen.m_DefaultLayer;
                        }

                        // Inserted before the callbacks run, so the callbacks already find the
                        // screen registered, depth-sorted and with its input set.
                        InsertScreen(aScreen);
                        

                        if (aScreen.m_OnScreenLoaded != null)
                        {
                            aScreen.m_OnScreenLoaded(aScreen.m_UIScreen);
                        }

                        if (s_OnScreenLoaded != null)
                        {
                            s_OnScreenLoaded(aScreen.m_RData, aScreen.m_UIScreen);
                        }

                        if (aYieldAfterScreenInit)
                        {
                            yield return aScreen.m_UIScreen;
                        }
                        
                        if (aPlayTransition)
                        {
                            SetCameraEnabled(aScreen, true);
                            yield return aScreen.m_UIScreen.StartIntro();
                            if (s_OnScreenAnimationInDone != null)
                            {
                                s_OnScreenAnimationInDone.Invoke(aScreen.m_RData, aScreen.m_UIScreen);
                            }
                        }
                    }
                    else
                    {
                        // The object stays instantiated but is not tracked, so none of the hide
                        // methods will remove it.
                        Debug.LogWarning("The screen " + aScreen.m_RData + " doesn't contains a UIScreen script but has been instantiated with the ScreenManager.", oScreen);
                    }
                }
            }
            else
            {
                Debug.LogError("[ScreenManager.ShowScreen] The RData screen could not be loaded : " + aScreen.m_RData);
            }
            // Reached on every path after the empty check, including failed loads.
            aScreen.m_RData.Dispose();
        }

        /// <summary>
        /// Gets the position to insert a new screen.
        /// </summary>
        /// <returns>the position where to insert the new screen.</returns>
        private int GetInsertPosition(int aScreenPriority, Layer aLayer)
        {
            // Creates the layer's list if it is missing, so calling this has a side effect.
            if (!m_CurrentScreens.ContainsKey(aLayer.m_LayerID))
            {
                m_CurrentScreens.Add(aLayer.m_LayerID, new List<ScreenInfos>());
            }

            // Returns the index of the first screen with a strictly higher priority. Example:
            // priorities [0, 0, 5] and a new priority 0 give index 2, after the equal ones; a
            // priority of 10 gives 3, the top. Higher priority therefore means higher in the
            // stack.
            int i = 0;
            for (; i < m_CurrentScreens[aLayer.m_LayerID].Count; i++)
            {
                if (m_CurrentScreens[aLayer.m_LayerID][i].m_Priority > aScreenPriority)
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Insert the newly created screen and takes every actions necessary.
        /// </summary>
        /// <param name="aScreen"></param>
        private void InsertScreen(ScreenInfos aScreen)
        {
            // Recomputed here, because the list may have changed while the screen was loading.
            int insertPosition = GetInsertPosition(aScreen.m_Priority, aScreen.m_Layer);
            m_CurrentScreens[aScreen.m_Layer.m_LayerID].Insert(insertPosition, aScreen);

            // Only screens created from an RData are moved under a layer root; screens added
            // through AddCamera keep their own parent.
            if (aScreen.m_RData != null)
            {
                // We are using the layer system
                if (!m_LayerObjects.ContainsKey(aScreen.m_Layer.m_LayerID))
                {
                    s_Logger.LogFormat(LogType.Warning,"InsertScreen - The layer {0} isn't created in the manager. Verify that this Layer is part of the initial configuration.", aScreen.m_Layer);

                    Transform layerObject = new GameObject(string.Format("{0} - {1}", m_LayerObjects.Count, aScreen.m_Layer.m_LayerID)).transform;
                    layerObject.ChangeParent(transform, true);
                    m_LayerObjects.Add(aScreen.m_Layer.m_LayerID, layerObject);
                }

                aScreen.m_UIScreen.transform.ChangeParent(m_LayerObjects[aScreen.m_Layer.m_LayerID], true);
            }

            // If the screen directly above the new one is hidden, the new one sits under an active
            // hide-other screen and starts hidden as well.
            if ( insertPosition < m_CurrentScreens[aScreen.m_Layer.m_LayerID].Count - 1 &&
                 m_CurrentScreens[aScreen.m_Layer.m_LayerID][insertPosition + 1].m_IsHidden)
            {
                aScreen.m_IsHidden = true;
                SetCameraEnabled(aScreen, false);
            }

            // Hides the screens below, stopping at the first one already hidden, since everything
            // from there down was hidden by an earlier hide-other screen.
            if (aScreen.m_HideOther)
            {
                for (int i = insertPosition - 1; i >= 0; i--)
                {
                    if (m_CurrentScreens[aScreen.m_Layer.m_LayerID][i].m_IsHidden)
                    {
                        break;
                    }
                    m_CurrentScreens[aScreen.m_Layer.m_LayerID][i].m_IsHidden = true;
                    SetCameraEnabled(m_CurrentScreens[aScreen.m_Layer.m_LayerID][i], false);
                }
            }

            // Depths are renumbered for every layer, since one insertion shifts every camera above
            // it.
            UpdateScreensDepth();
            UpdateInputLayers_OnAddScreen(aScreen.m_Layer, aScreen, insertPosition);
            
            OnScreenFinishedLoading ( aScreen );
        }

        /// <summary>
        /// Empty hook called at the end of InsertScreen, for subclasses that need to act once a
        /// screen is registered.
        /// </summary>
        protected virtual void OnScreenFinishedLoading(ScreenInfos aScreen)
        {
        }

        #endregion

        #region HideScreen

        /// <summary>
        /// Hide the screen contained in the layer specified.
        /// </summary>
        private IEnumerator HideScreenLayer_Internal ( Layer aLayerToHide, bool aDestroyScreens )
        {
            // Screens are copied into a separate list, so destroying them later does not change
            // the layer list while it is being walked; the outros all start before any is waited
            // on.
            List<ScreenInfos> screens = new List<ScreenInfos> ();
            List<Coroutine> coroutines = new List<Coroutine> ();

            if ( m_CurrentScreens.ContainsKey ( aLayerToHide.m_LayerID ) )
            {
                foreach ( ScreenInfos screenInfo in m_CurrentScreens[aLayerToHide.m_LayerID] )
                {
                    if ( s_OnScreenAnimationOutBegin != null )
                    {
                        s_OnScreenAnimationOutBegin.Invoke ( screenInfo.m_RData, screenInfo.m_UIScreen );
                    }

                    screens.Add ( screenInfo );
                    coroutines.Add ( screenInfo.m_UIScreen.StartOutro () );
                }

                yield return MultiRoutine.StartCoroutines ( this, coroutines.ToArray () );
            }

            // Callers pass false when they destroy the screens themselves later, after a
            // transition or a load.
            if ( aDestroyScreens == false )
            {
                yield break;
            }

            foreach ( ScreenInfos screen in screens )
            {
                DestroyScreen ( screen );
            }
        }

        /// <summary>
        /// Hide the screen contained in the layer specified.
        /// </summary>
        public Coroutine HideScreenLayer(Layer aLayer)
        {
            // Returns null when the layer has never had a list. The enumerators are created before
            // any of them runs, so removals during hiding do not disturb this loop.
            if (!m_CurrentScreens.ContainsKey(aLayer.m_LayerID))
            {
                return null;
            }

            List<IEnumerator> coroutines = new List<IEnumerator>(m_CurrentScreens[aLayer.m_LayerID].Count);
            foreach (ScreenInfos screenInfos in m_CurrentScreens[aLayer.m_LayerID])
            {
                coroutines.Add(HideScreen_Internal(screenInfos, true));
            }

            return MultiRoutine.StartCoroutines(this, coroutines.ToArray());
        }

        /// <summary>
        /// Searches every layer, in dictionary order, by RData; the first match is hidden and
        /// destroyed. When nothing matches, it logs an error and returns null.
        /// </summary>
        public Coroutine HideScreen(RData aScreen)
        {
            foreach (KeyValuePair<int, List<ScreenInfos>> layer in m_CurrentScreens)
            {
                ScreenInfos toHide = layer.Value.Find(aS => aS.m_RData == aScreen);
                if (toHide != null)
                {
                    return this.StartCoroutineAdvanced(HideScreen_Internal(toHide, true));
                }
            }

            Debug.LogError("[ScreenManager.HideScreen] No instance of " + aScreen + 
                               " is present in any existing layer.");
            return null;
        }

        /// <summary>
        /// Searches only the list of the screen's m_DefaultLayer.
        /// </summary>
        public Coroutine HideScreen(UIScreen aScreen)
        {
            if (m_CurrentScreens.ContainsKey(aScreen.m_DefaultLayer.m_LayerID))
            {
                ScreenInfos toHide = m_CurrentScreens[aScreen.m_DefaultLayer.m_LayerID].Find(aS => aS.m_UIScreen == aScreen);
                if (toHide != null)
                {
                    return this.StartCoroutineAdvanced(HideScreen_Internal(toHide, true));
                }
            }

            Debug.LogError("[ScreenManager.HideScreen] No instance of " + aScreen.name + 
                               " is present on the layer "+ aScreen.m_DefaultLayer);
            return null;
        }

        /// <summary>
        /// Not queued: runs at once, whatever the transition state.
        /// </summary>
        public Coroutine HideAndShowScreen(UIScreen aHideSCreen, RData aShowScreen)
        {
            return StartCoroutine(HideAndShowScreen_Internal(aHideSCreen, aShowScreen));
        }
        public Coroutine HideAndShowScreen(RData aHideScreen, RData aShowScreen)
        {
            return StartCoroutine(HideAndShowScreen_Internal(aHideScreen, aShowScreen));
        }

        /// <summary>
        /// Starts loading the next screen before hiding, so the load overlaps the outro;
        /// ShowScreen_Internal waits for it again if needed. The show is started without being
        /// waited on, so the returned coroutine ends as soon as the show begins. If the screen to
        /// hide is not found, HideScreen returns null, which only waits a frame.
        /// </summary>
        private IEnumerator HideAndShowScreen_Internal(UIScreen aHideScreen, RData aShowScreen)
        {
            aShowScreen.Load();
            yield return HideScreen(aHideScreen);
            ScreenInfos screen = new ScreenInfos(aShowScreen, null, null, 0, false, null, null);
            this.StartCoroutineAdvanced(ShowScreen_Internal(screen, true, false));
        }

        private IEnumerator HideAndShowScreen_Internal(RData aHideScreen, RData aShowScreen)
        {
            aShowScreen.Load();
            yield return HideScreen(aHideScreen);
            ScreenInfos screen = new ScreenInfos(aShowScreen, null, null, 0, false, null, null);
            this.StartCoroutineAdvanced(ShowScreen_Internal(screen, true, false));
        }

        /// <summary>
        /// Looks the screen up only on the given layer; a missing layer or screen is logged and
        /// returns null.
        /// </summary>
        public Coroutine HideScreen(RData aScreen, Layer aLayer)
        {
            if (m_CurrentScreens.ContainsKey(aLayer.m_LayerID))
            {
                ScreenInfos toHide = m_CurrentScreens[aLayer.m_LayerID].Find(aS => aS.m_RData == aScreen);
                if (toHide != null)
                {
                    return this.StartCoroutineAdvanced(HideScreen_Internal(toHide, true));
                }
            }

            Debug.LogError("[ScreenManager.HideScreen] No instance of " + aScreen + 
                               " is present on the layer "+ aLayer);
            return null;
        }
        
        /// <summary>
        /// Coroutine Internally used to hide the screen and destroy it when it's done.
        /// Unlike HideScreen(string, Layer) this method works even with the screens instantiated by name.
        /// </summary>
        /// <returns>The screen.</returns>
        private IEnumerator HideScreen_Internal(ScreenInfos aScreen, bool aDestroyScreen)
        {
            // The event fires before the outro, and destruction waits until the outro ends.
            if (s_OnScreenAnimationOutBegin != null)
            {
                s_OnScreenAnimationOutBegin.Invoke(aScreen.m_RData, aScreen.m_UIScreen);
            }

            yield return aScreen.m_UIScreen.StartOutro();

            if (aDestroyScreen)
            {
                DestroyScreen(aScreen);
            }
        }

        private void DestroyScreen(ScreenInfos aScreen)
        {
            // Marked before removal, while the entry is still in its layer list.
            aScreen.m_IsDestroying = true;

            // Set previous Camera enabled if this one has broken the switch
            if (aScreen.m_HideOther && !aScreen.m_IsHidden)
            {
                // Find the index of the screen we are removing
                int index = m_CurrentScreens[aScreen.m_Layer.m_LayerID].IndexOf(aScreen);
                // Starts from the screen just below the one being removed.
                index--;

                // Find the next Screen that has HideOther (top-down the stack) and set all of its screens to Enable, if we find it
                // PLEASE NOTE : That's not foolproof.
                for (; index >= 0; index--)
                {
                    // Re-enables hidden screens going down and stops right after unhiding one that
                    // has its own hide-other, since it still hides the screens below it. Example:
                    // [A hidden, B hide-other hidden, C hidden, D hide-other visible]; removing D
                    // unhides C, then B, and stops, so A stays hidden. Screens that are already
                    // visible are skipped.
                    if (m_CurrentScreens[aScreen.m_Layer.m_LayerID][index].m_IsHidden)
                    {
                        m_CurrentScreens[aScreen.m_Layer.m_LayerID][index].m_IsHidden = false;
                        SetCameraEnabled(m_CurrentScreens[aScreen.m_Layer.m_LayerID][index], true);
                        if (m_CurrentScreens[aScreen.m_Layer.m_LayerID][index].m_HideOther)
                        {
                            break;
                        }
                    }
                }
            }

            // Runs before the removal, because the input rules count the removed screen as still
            // present.
            UpdateInputLayers_OnRemoveScreen(aScreen.m_Layer, aScreen);

            m_CurrentScreens[aScreen.m_Layer.m_LayerID].Remove(aScreen);

            // Only screens that this manager instantiated are destroyed; screens added through
            // AddCamera are only unregistered.
            if (aScreen.m_RData != null)
            {
                UnityEngine.Object.Destroy(aScreen.m_UIScreen.gameObject);
            }
            s_Logger.LogFormat(LogType.Log,aScreen.m_UIScreen,"DestroyScreen - Screen destroyed : {0}", aScreen.m_RData);
            if (s_OnScreenDestroyed != null)
            {
                s_OnScreenDestroyed.Invoke(aScreen.m_RData, aScreen.m_UIScreen);
            }
        }

        #endregion

        #region Previous System

        /// <summary>
        /// Registers the scene to the previous queue.
        /// </summary>
        private void RegisterToPreviousLevel(RData aLevel)
        {
            // Does nothing during a LoadPrevious replay.
            if (m_IsInPreviousProcess)
            {
                return;
            }

            // Levels are matched by name. A new level is appended; a level already present but not
            // last cuts off everything after it; a level already last leaves history unchanged.
            // Example: [S1, L1, S2] plus L1 gives [S1, L1].
            int index = m_PreviousScreens.FindIndex(aS => (aS is RData && ((RData) aS).name == aLevel.name));
            if (index == -1)
            {
                m_PreviousScreens.Add(aLevel);
                return;
            }
            else if (index != m_PreviousScreens.Count - 1)
            {
                m_PreviousScreens.RemoveRange(index + 1, m_PreviousScreens.Count - (index + 1));
            }
        }

        /// <summary>
        /// Records the bottom screen of the layer as the ScreenInfos object itself, whose m_RData
        /// is replayed later; an empty or missing layer records nothing.
        /// </summary>
        private void RegisterToPreviousScreens(Layer aLayer)
        {
            if (m_IsInPreviousProcess)
            {
                return;
            }

            if (!m_CurrentScreens.ContainsKey(aLayer.m_LayerID) || m_CurrentScreens[aLayer.m_LayerID] == null || m_CurrentScreens[aLayer.m_LayerID].Count <= 0)
            {
                return;
            }

            ScreenInfos screenToRegister = m_CurrentScreens[aLayer.m_LayerID][0];
            // Same append-or-truncate rule as for levels, but screens are matched by their RData
            // rather than by name.
            int index = m_PreviousScreens.FindIndex(aS =>
                                                    {
                                                        return aS is ScreenInfos && ((ScreenInfos)aS).m_RData == screenToRegister.m_RData;
                                                    });
            if (index == -1)
            {
                m_PreviousScreens.Add(screenToRegister);
                return;
            }
            else if(index != m_PreviousScreens.Count - 1)
            {
                m_PreviousScreens.RemoveRange(index + 1, m_PreviousScreens.Count - (index + 1));
            }
        }

        public Coroutine LoadPreviousWithoutTransition()
        {
            return LoadPreviousWithoutTransition(null, null);
        }

        public Coroutine LoadPreviousWithoutTransition(object aScreenInfos)
        {
            return LoadPreviousWithoutTransition(aScreenInfos, null);
        }

        public Coroutine LoadPreviousWithoutTransition(object aScreenInfos, Action<UIScreen> aCallback)
        {
            // All LoadPrevious overloads share the queue scheme; the hash is built from a fixed
            // prefix plus the current real time.
            int hash = ("LoadPrevious" + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(LoadPreviousScreenOrScene_Internal(hash, aScreenInfos, aCallback, false));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        public Coroutine LoadPreviousWithTransition ( RData aTransition )
        {
            return LoadPreviousWithTransition ( aTransition, null, null );
        }

        public Coroutine LoadPreviousWithTransition ( RData aTransition, object aScreenInfos )
        {
            return LoadPreviousWithTransition ( aTransition, aScreenInfos, null );
        }

        public Coroutine LoadPreviousWithTransition ( RData aTransition, object aScreenInfos, Action<UIScreen> aCallback )
        {
            m_CurrentTransitionScreen = aTransition;

            int hash = ("LoadPrevious" + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(LoadPreviousScreenOrScene_Internal(hash, aScreenInfos, aCallback, true));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }
        
        public Coroutine LoadPrevious()
        {
            return LoadPrevious(null, null);
        }

        public Coroutine LoadPrevious(object aScreenInfos)
        {
            return LoadPrevious(aScreenInfos, null);
        }

        public Coroutine LoadPrevious(object aScreenInfos, Action<UIScreen> aCallback)
        {
            if(m_UseDefaultTransition)
            {
                m_CurrentTransitionScreen = m_DefaultTransitionScreen;
            }

            int hash = ("LoadPrevious" + Time.realtimeSinceStartup).GetHashCode();
            Coroutine routine = this.StartCoroutineAdvanced(LoadPreviousScreenOrScene_Internal(hash, aScreenInfos, aCallback, m_UseDefaultTransition));
            m_PendingTransitions.Enqueue(new PendingRoutines(hash, routine));

            return routine;
        }

        /// <summary>
        /// Claims the slot like the other wait loops, but without raising OnScreenChangeRequest,
        /// then pops the last history entry and replays it with hash 0, so the nested change
        /// neither waits in the queue nor releases the slot.
        /// </summary>
        private IEnumerator LoadPreviousScreenOrScene_Internal(int aHash, object aScreenInfos, Action<UIScreen> aCallback, bool aUseTransition)
        {
            while (true)
            {
                if (!m_IsInTransition &&
                    m_PendingTransitions.Count > 0 && m_PendingTransitions.Peek().m_RoutineId == aHash)
                {
                    PendingRoutines pending = m_PendingTransitions.Dequeue();
                    TransitionRoutine = pending.m_Routine;
                    m_IsInTransition = true;
                    break;
                }
                if (m_IsInTransition)
                {
                    yield return TransitionRoutine;
                }
                else
                {
                    yield return null;
                }
            }

            // Set before the nested change, because ChangeLevel_Internal records history even for
            // hash 0, and ChangeScreen_Internal uses this flag to report the scene as the old
            // screen.
            m_IsInPreviousProcess = true;

            if (m_PreviousScreens.Count > 0)
            {
                // A ScreenInfos entry is replayed as a screen change using only its RData; the
                // caller's aScreenInfos and aCallback are used, not the original ones. Example:
                // history [S1] with S2 showing pops S1 and shows it, leaving history empty.
                if (m_PreviousScreens[m_PreviousScreens.Count - 1] is ScreenInfos)
                {
                    m_IsInPreviousProcess = true;
                    ScreenInfos screenInfo = m_PreviousScreens[m_PreviousScreens.Count - 1] as ScreenInfos;
                    m_PreviousScreens.RemoveAt(m_PreviousScreens.Count - 1);

                    if (screenInfo != null)
                    {
                        yield return this.StartCoroutineAdvanced(ChangeScreen_Internal(0, screenInfo.m_RData, 
                                                                         aScreenInfos, aCallback, 
                                                                         aUseTransition,
                                                                         false, false ));
                    }
                }
                else if (m_PreviousScreens[m_PreviousScreens.Count - 1] is RData)
                {
                    m_IsInPreviousProcess = true;
                    RData level = m_PreviousScreens[m_PreviousScreens.Count - 1] as RData;
                    m_PreviousScreens.RemoveAt(m_PreviousScreens.Count - 1);

                    yield return this.StartCoroutineAdvanced(ChangeLevel_Internal(0, level, aUseTransition));
                }
            }
            else
            {
                // With empty history it only logs; the slot is still released below.
                Debug.LogError("ScreenManager.LoadPreviousScreen - No Previous screen or scene to load");
            }
            // Cleared on every path, since the nested hash-0 routines leave m_IsInTransition set.
            m_IsInPreviousProcess = false;
            m_IsInTransition = false;
        }

        #endregion

        #region Others Public Methods
        /// <summary>
        /// Updates the screen of the specified camera on the layer (because there is more than one UI in a screen).
        /// </summary>
        public void UpdateScreenCameras(UIScreen aScreen)
        {
            // Used when a screen's camera list changes. It renumbers all depths and reapplies the
            // screen's stored input flag through ChangeScreenInput; the dictionary lookup requires
            // the screen's m_DefaultLayer to already have a list.
            ScreenInfos screenInfos = m_CurrentScreens[aScreen.m_DefaultLayer.m_LayerID].Find(screen => screen.m_UIScreen == aScreen);
            if (screenInfos == null)  // We can be called by the awake of a screen before being added to the list
            {
                return;
            }

            UpdateScreensDepth();
            ChangeScreenInput(screenInfos, screenInfos.m_ReceiveInputs);
        }

        /// <summary>
        /// Checks only the screen's m_DefaultLayer list.
        /// </summary>
        public bool ContainsScreen(UIScreen aScreen)
        {
            return m_CurrentScreens.ContainsKey (aScreen.m_DefaultLayer.m_LayerID ) &&
                   m_CurrentScreens[aScreen.m_DefaultLayer.m_LayerID].Exists(screen => screen.m_UIScreen == aScreen);
        }

        public bool ContainsScreen ( RData aScreen, Layer aLayer )
        {
            return m_CurrentScreens.ContainsKey ( aLayer.m_LayerID ) &&
                   m_CurrentScreens[aLayer.m_LayerID].Exists ( screen => screen.m_RData == aScreen );
        }

        /// <summary>
        /// True if any layer holds a screen created from this RData.
        /// </summary>
        public bool ContainsScreen ( RData aScreen )
        {
            foreach ( KeyValuePair<int, List<ScreenInfos>> layer in m_CurrentScreens )
            {
                if ( layer.Value.Exists ( screen => screen.m_RData == aScreen ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the layer has a list with at least one screen.
        /// </summary>
        public bool IsLayerActive ( Layer aLayer )
        {
            return m_CurrentScreens.ContainsKey ( aLayer.m_LayerID ) && m_CurrentScreens[aLayer.m_LayerID].Count != 0;
        }

        /// <summary>
        /// Returns the first screen with this RData, searching layers in dictionary order; null if
        /// none.
        /// </summary>
        public UIScreen GetScreen ( RData aScreen )
        {
            foreach ( KeyValuePair<int, List<ScreenInfos>> layer in m_CurrentScreens )
            {
                ScreenInfos result = layer.Value.Find ( screen => screen.m_RData == aScreen );
                if ( result != null )
                {
                    return result.m_UIScreen;
                }
            }
            return null;
        }

        public UIScreen GetScreen ( RData aScreen, Layer aLayer )
        {
            if ( !m_CurrentScreens.ContainsKey ( aLayer.m_LayerID ) )
            {
                return null;
            }
            ScreenInfos result = m_CurrentScreens[aLayer.m_LayerID].Find ( screen => screen.m_RData == aScreen );

            if ( result == null )
            {
                return null;
            }
            return result.m_UIScreen;
        }

        #endregion

        #region Private camera functions

        /// <summary>
        /// Updates all the camera depths in the stack. This is necessary to make sure they will always sorted correctly.
        /// </summary>
        private void UpdateScreensDepth()
        {
            // Walks the configured layers in order and each layer's list from bottom to top,
            // giving every camera the next depth. Example with base 10: layer 0 holds A (1 camera)
            // and layer 1 holds B (2 cameras) then C (1), so A gets 10, B gets 11 and 12, and C
            // gets 13. Layers created on demand outside the configuration are not visited.
            int depth = m_BaseCameraDepth;
            foreach (LayerInfos layer in m_Layer)
            {
                if (m_CurrentScreens.ContainsKey(layer.LayerId))
                {
                    foreach (ScreenInfos screen in m_CurrentScreens[layer.LayerId])
                    {
						// Puts the screens far away from the view for the positionning of the rendering target
						if(screen.m_RData != null)
                        {
                            // Uses the depth reached so far, so with 300 units per step A at depth
                            // 10 sits at (3300, 3300, 0) and B at depth 11 at (3600, 3600, 0).
                            screen.m_UIScreen.transform.position = new Vector3 ( ( depth + 1 ) * 300, ( depth + 1 ) * 300, 0 );
                        }

                        // A screen without cameras is still positioned but takes no depth, so the
                        // next screen reuses the same value.
                        if(screen.m_UIScreen.m_ScreenCameras.Count == 0 ) 
                        {
                            s_Logger.LogFormat(LogType.Error,screen.m_UIScreen,"The screen {0} doesn't have a camera in its camera list.", screen.m_RData);
                        }

                        foreach (Camera screenCamera in screen.m_UIScreen.m_ScreenCameras)
                        {
                            screenCamera.depth = depth++;
                        }
                    }
                }

            }
        }
        #endregion

        #region Private input layer functions
        /// <summary>
        /// Make sure that the newly added screen input is properly handled when blocking inputs is required.
        /// </summary>
        private void UpdateInputLayers_OnAddScreen ( Layer aLayer, ScreenInfos aScreen, int aInsertPosition )
        {
            // With no configured layers, input is left untouched.
            if ( m_Layer.Count == 0 )
            {
                Debug.LogWarning ( string.Format ( "{0}::UpdateInputLayers_OnAddScreen() - No Layer defined in this project.", typeof ( ScreenManager ).Name ) );
                return;
            }

            bool allowInput = true;

            // A layer missing from the configuration is skipped, so the new screen's input flag
            // keeps its current value.
            int layerIndex = m_Layer.FindIndex ( aL => aL.LayerId == aLayer.m_LayerID );
            if ( layerIndex == -1 )
            {
                Debug.LogWarning ( string.Format ( "{0}::UpdateInputLayers_OnAddScreen() - Layer with ID {1} wasn't found", typeof ( ScreenManager ).Name, aLayer.m_LayerID ) );
                return;
            }

            // Any later configured layer that blocks input and holds at least one screen mutes
            // this whole layer; the new screen then gets false below.
            for ( int i = layerIndex + 1; i < m_Layer.Count; i++ )
            {
                if ( m_Layer[i].m_BlockInputs && m_CurrentScreens.ContainsKey ( m_Layer[i].LayerId ) && m_CurrentScreens[m_Layer[i].LayerId].Count > 0)
                {
                    allowInput = false;
                    break;
                }
            }

            if ( allowInput ) // Only need that last index to mute/unmute inputs
            {
                // The first screen on a blocking layer mutes the layers before it, from the
                // nearest one down: only the top screen of a top-only layer, or every screen
                // otherwise, stopping after the first lower blocking layer that holds screens,
                // since that layer already muted the ones below it. Empty layers are passed over,
                // whatever their blocking flag.
                if ( m_Layer[layerIndex].m_BlockInputs && m_CurrentScreens[aLayer.m_LayerID].Count <= 1 )
                {
                    for ( int i = layerIndex - 1; i >= 0; i-- )
                    {
                        if (m_CurrentScreens.ContainsKey(m_Layer[i].LayerId) && m_CurrentScreens[m_Layer[i].LayerId].Count > 0)
                        {
                            for (int j = m_CurrentScreens[m_Layer[i].LayerId].Count - 1; j >= 0; j--)
                            {
                                ChangeScreenInput ( m_CurrentScreens[m_Layer[i].LayerId][j], false );

                                if ( m_Layer[i].m_InputOnTopOnly )
                                {
                                    break;
                                }
                            }

                            if (m_Layer[i].m_BlockInputs)
                            {
                                break;
                            }
                        }
                    }
                }
                else if ( m_Layer[layerIndex].m_InputOnTopOnly && m_CurrentScreens[aLayer.m_LayerID].Count > 1 && m_CurrentScreens[aLayer.m_LayerID].Count - 1 == aInsertPosition )
                {
                    ChangeScreenInput ( m_CurrentScreens[aLayer.m_LayerID][aInsertPosition - 1], false );
                }


                // The new screen gets input unless its layer is top-only and it was not inserted
                // at the top. Example: a list of 3 with the screen at index 2 gives true, at index
                // 1 gives false. The check skips a screen that has no UIScreen yet.
                if ( aScreen.m_UIScreen )
                {
                    ChangeScreenInput ( aScreen, !m_Layer[layerIndex].m_InputOnTopOnly || m_CurrentScreens[aLayer.m_LayerID].Count - 1 == aInsertPosition );
                }
            }
            else
            {
                if ( aScreen.m_UIScreen )
                {
                    ChangeScreenInput ( aScreen, false );
                }
            }
            
        }

        /// <summary>
        /// Make sure that closing a screen will always succeed at letting the previously present screen receive the screen inputs when needed
        /// </summary>
        /// <param name="aLayer"></param>
        /// <param name="aScreen"></param>
        private void UpdateInputLayers_OnRemoveScreen(Layer aLayer, ScreenInfos aScreen)
        {
            // A screen that had no input has nothing to hand back, and its own flag is already
            // false.
            if ( !aScreen.m_ReceiveInputs )
            {
                return;
            }

            // On a top-only layer with other screens, removing the top one gives input to the one
            // below it. Example: [A, B, C] with C removed gives B input.
            int layerIndex = m_Layer.FindIndex ( aL => aL.LayerId == aLayer.m_LayerID );
            // If there is only one, and we are not removing it, we need to allow inputs on the top of the stack
            if (m_CurrentScreens[aLayer.m_LayerID].Count > 1 && m_Layer[layerIndex].m_InputOnTopOnly)
            {
                int index = m_CurrentScreens[aLayer.m_LayerID].FindIndex ( aS => aS == aScreen );
                if ( index == m_CurrentScreens[aLayer.m_LayerID].Count - 1 )
                {
                    ChangeScreenInput(m_CurrentScreens[aLayer.m_LayerID][index - 1], true);
                }
            }
            else if (m_CurrentScreens[aLayer.m_LayerID].Count == 1 && m_Layer[layerIndex].m_BlockInputs)
            {
                for (int i = layerIndex - 1; i >= 0; i--)
                {
                    if (m_CurrentScreens.ContainsKey(m_Layer[i].LayerId))
                    {
                        for (int j = m_CurrentScreens[m_Layer[i].LayerId].Count - 1; j >= 0; j--)
                        {
                            ChangeScreenInput(m_CurrentScreens[m_Layer[i].LayerId][j], true);

                            if (m_Layer[i].m_InputOnTopOnly)
                            {
                                break;
                            }
                        }
                    }

                    if (m_Layer[i].m_BlockInputs && m_CurrentScreens.ContainsKey(m_Layer[i].LayerId) && m_CurrentScreens[m_Layer[i].LayerId] != null && m_CurrentScreens[m_Layer[i].LayerId].Count > 0)
                    {
                        break;
                    }
                }
            }

            // The removed screen's own flag is always cleared.
            ChangeScreenInput(aScreen, false);
        }

        /// <summary>
        /// Changes the states of the camera to either allow or refuse inputs.
        /// </summary>
        protected virtual void ChangeScreenInput ( ScreenInfos aScreen, bool aAllowInput )
        {
            // The base version only stores the flag; m_ReceiveInputs is what
            // UpdateInputLayers_OnRemoveScreen, UpdateScreenCameras and RestoreScreenCamerasInputs
            // read back, and overrides can apply it to the cameras.
            aScreen.m_ReceiveInputs = aAllowInput;
        }

		/// <summary>
		/// Restores the screen cameras inputs.
		/// </summary>
		public  void RestoreScreenCamerasInputs ( UIScreen aScreen )
		{
			// Pushes the stored flag back through the virtual ChangeScreenInput, so an override
			// can reapply it after something else has changed the cameras; unregistered screens
			// are ignored.
			ScreenInfos screenInfos = m_CurrentScreens[aScreen.m_DefaultLayer.m_LayerID].Find ( screen => screen.m_UIScreen == aScreen );
			if ( screenInfos != null )
			{
                ChangeScreenInput(screenInfos, screenInfos.m_ReceiveInputs);
			}
			
		
		}
        #endregion

        #endregion

        /// <summary>
        /// Turning cameras on never overrides a screen marked hidden; null entries are logged and
        /// skipped.
        /// </summary>
        private static void SetCameraEnabled(ScreenInfos aScreen, bool aEnabled)
        {
            foreach (Camera camera in aScreen.m_UIScreen.m_ScreenCameras)
            {
                if (camera != null)
                {
                    camera.enabled = aEnabled && !aScreen.m_IsHidden;
                }
                else
                {
                    s_Logger.LogWarning("There is a null camera on this UIScreen Object : " + aScreen.m_UIScreen, aScreen.m_UIScreen);
                }
            }
        }

		#region Private Classes

        /// <summary>
        /// This Class represents a layer as a ScreenManager sees it, but we need a class here because it's a Concept and
        /// we want an instance not an integer.
        /// After defining layers you should forget the properties of this class as we are only using it as an ID instead of 
        /// an integer.
        /// </summary>
        [Serializable]
        public class Layer
        {
            
            /// <summary>
            /// The only identity a Layer has; the code always compares layers by this value, never
            /// by reference.
            /// </summary>
            public int m_LayerID;

            /// <summary>
            /// Leaves the ID at 0.
            /// </summary>
            public Layer ( )
            {
            }

            public Layer ( int aLayerId )
            {
                this.m_LayerID = aLayerId;
            }
            

            /// <summary>
            /// Builds "(id;name)" from the live configuration, or "(id;null)" when the ID is not
            /// configured. Example: ID 3 named Popup gives "[Layer: m_LayerID=(3;Popup)]". Reading
            /// Instance here logs an error when no manager exists, and the name part is then
            /// omitted.
            /// </summary>
            public override string ToString()
            {
                string toString = string.Format("({0}",m_LayerID);
                if(Instance != null )
                {
                    if(Instance.m_Layer != null)
                    {
                        LayerInfos layerInfos = Instance.m_Layer.Find(aL => aL.LayerId == m_LayerID);
                        if(layerInfos != null)
                        {
                            toString += ";" + layerInfos.m_LayerName;
                        }
                        else
                        {
                            toString += ";null";
                        }
                    }
                }
                toString += ")";
                return string.Format("[Layer: m_LayerID={1}]", m_LayerID, toString);
            }
        }

        /// <summary>
        /// Per-screen record kept in m_CurrentScreens and in history; it is protected so that
        /// subclasses overriding ChangeScreenInput or OnScreenFinishedLoading can read it.
        /// </summary>
        protected class ScreenInfos
		{
            /// <summary>
            /// Set by DestroyScreen before the entry is removed.
            /// </summary>
            public bool m_IsDestroying;
            
            /// <summary>
            /// Null for screens registered through AddCamera, which is how the code tells those
            /// screens apart.
            /// </summary>
            public readonly RData m_RData;
            /// <summary>
            /// Can be null until ShowScreen_Internal fills it in from the screen's m_DefaultLayer.
            /// </summary>
            public Layer m_Layer;
	        /// <summary>
	        /// Sorting key within a layer; higher values sit higher in the stack.
	        /// </summary>
	        public int m_Priority;
            /// <summary>
            /// When set, the screens below this one are hidden on insertion and shown again on
            /// removal.
            /// </summary>
            public bool m_HideOther;
            /// <summary>
            /// Current input state written by ChangeScreenInput.
            /// </summary>
            public bool m_ReceiveInputs;
            /// <summary>
            /// Keeps the cameras off even when SetCameraEnabled is asked to turn them on.
            /// </summary>
            public bool m_IsHidden;
            /// <summary>
            /// Null until ShowScreen_Internal instantiates the prefab, or given directly by
            /// AddCamera.
            /// </summary>
            public UIScreen m_UIScreen;
            /// <summary>
            /// Passed to UIScreen.InitInfos when not null.
            /// </summary>
            public object m_ScreenInfos;
			/// <summary>
			/// Per-call callback, run after insertion and before the global OnScreenLoaded.
			/// </summary>
			public Action<UIScreen> m_OnScreenLoaded;

			/// <summary>
			/// m_ReceiveInputs and m_IsHidden start false; the input rules set the first when the
			/// screen is inserted.
			/// </summary>
			public ScreenInfos(RData aRData, Layer aLayer, UIScreen aScreen, int aPriority, bool aHideOther, object aScreenInfos, Action<UIScreen> aOnScreenLoaded)
            {
                m_RData = aRData;
                m_Layer = aLayer;
                m_Priority = aPriority;
                m_HideOther = aHideOther;
                m_ScreenInfos = aScreenInfos;
                m_UIScreen = aScreen;
				m_OnScreenLoaded = aOnScreenLoaded;
            }
		}

        /// <summary>
        /// Queue entry pairing a request's hash with its coroutine; once claimed, the coroutine
        /// becomes TransitionRoutine for later requests to wait on.
        /// </summary>
        private class PendingRoutines
        {
            public readonly int m_RoutineId;
            public readonly Coroutine m_Routine;

            public PendingRoutines(int aHash, Coroutine aRoutine)
            {
                m_RoutineId = aHash;
                m_Routine = aRoutine;
            }
        }

		#endregion
    }
}
