/*
 * Builds and runs an on-screen cheat console with Unity uGUI. SetContent groups the given cheats
 * by category and sorts them, applies the platform size settings once, builds the canvas, top bar,
 * scroll view and selection frame, fills the entry pools, and then shows the first visible
 * category. Section changes step through categories and skip any whose validation returns false.
 * UpdateSectionPage returns all entries to the pools and stacks new ones from the top of the
 * scroll content by using a running bottom offset. Console size and position are static screen
 * fractions that all instances share and that the drag handlers change. Public selection methods
 * let an input component move a highlight frame between top-bar controls and cheat lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa.Extension.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
    public class DisplayUGui : MonoBehaviour, IDisplayCheat
    {
        /// <summary>
        /// Layout for one platform; SetSizeSettings copies the first entry whose platform matches
        /// the running platform into the static size fields.
        /// </summary>
        [Serializable]
        public struct CheatConsolePlatformSettings
        {
            [SerializeField]
            public RuntimePlatform m_RuntimePlatform;

            /// <summary>
            /// Scales font sizes, entry heights and the border width of the selection frame.
            /// </summary>
            public float m_ZoomFactor;

            [Space(5)]
            [Header("Values are in Screen Percentage")]
            public Vector2 m_InitialPosition;

            public float m_CheatConsoleWidth;
            public float m_CheatConsoleHeight;
        }

        /// <summary>
        /// When no entry matches the running platform, the static defaults below stay in effect.
        /// </summary>
        public List<CheatConsolePlatformSettings> m_CheatConsolePlatformSettings;
        /// <summary>
        /// Maps a category name to its cheats; SetContent fills it and sorts each list so that
        /// non-property cheats come first.
        /// </summary>
        private readonly Dictionary<string, List<AbstractCheatManager.MethodCheat>> m_CatMethods = new Dictionary<string, List<AbstractCheatManager.MethodCheat>>();

        /// <summary>
        /// Sorted distinct category names; m_CurrentSectionIndex indexes into this list.
        /// </summary>
        private readonly List<string> m_Category = new List<string>();
        /// <summary>
        /// Optional visibility checks; ShowCategory treats any category not listed here as visible.
        /// </summary>
        private List<AbstractCheatManager.CategoryCheat> m_CategoryValidation = new List<AbstractCheatManager.CategoryCheat>();

        /// <summary>
        /// Starts at -1 so that the first OnSectionChangePressed(1) lands on index 0 or the next
        /// visible category after it.
        /// </summary>
        private int m_CurrentSectionIndex = -1;
        /// <summary>
        /// Static, so platform settings are applied only once; later instances keep the static
        /// sizes, including values changed by dragging.
        /// </summary>
        private static bool s_IsInitalized;
        /// <summary>
        /// Alpha of the 1x1 white texture behind every background image; each Image tints it with
        /// its own color.
        /// </summary>
        public float m_ConsoleTransparency = 0.4f;

        #region ui reference

        private const float SECTION_LABEL_SIZE = 30f;
        private const float MISC_LABEL_SIZE = 10f;
        /// <summary>
        /// Side of the resize handle in pixels; zoom does not scale it.
        /// </summary>
        private const float RESIZE_BUTTON_SIZE = 50.0f;
        private GameObject m_MainParent;
        private Transform m_Canvas;
        private Sprite m_MainSprite;
        private Material m_MainMaterial;
        private Text m_SectionNameLabel;
        private RectTransform m_GuideRect;
        private ScrollRect m_ScrollRect;
        private RectTransform m_ContentRect;
        /// <summary>
        /// Y position of the next free slot in the content, starting at 0 at the top and growing
        /// negative downward; HidePool resets it and PlaceNextCheatEntry lowers it.
        /// </summary>
        private float m_BottomOffset;
        /// <summary>
        /// Read from Screen.height when the object is created, so later resolution changes don't
        /// affect it; for example, at 1080 pixels a separator is 10.8 and a line is 108 before
        /// zoom.
        /// </summary>
        private readonly float m_SeparatorHeight = Screen.height * 0.01f;
        private readonly float m_CheatDisplayHeight = Screen.height * 0.1f;
        /// <summary>
        /// Indexed by ESelectionState so that selection can target top-bar controls; cheat lines
        /// come from m_CheatLineDisplayUsed instead.
        /// </summary>
        private RectTransform[] m_ConsoleComponentTransform;
        /// <summary>
        /// One separator per cheat on the current page, in placement order.
        /// </summary>
        private readonly List<RectTransform> m_CheatSeparatorUsed = new List<RectTransform>();
        /// <summary>
        /// Lines on the current page in placement order, including argument lines;
        /// GetCheatLineDisplay and selection use these indexes.
        /// </summary>
        private readonly List<CheatLineDisplayUGui> m_CheatLineDisplayUsed = new List<CheatLineDisplayUGui>();
        private Image m_SelectionImage;
        private RectTransform m_SelectionImageRectTransform;
        private Color m_SelectedColor, m_IdleColor;
        /// <summary>
        /// Full-canvas rect that AttachKeyboardToConsole parents keyboards under.
        /// </summary>
        private RectTransform m_KeyboardAnchorRectTransform;
        #region pool and menu layout
        // this will be determine the entries layout on the screen
        private List<CheatLineDisplayUGui> m_CheatLineDisplayPool;
        /// <summary>
        /// Works like a stack: items are taken from the end and returned to the end.
        /// </summary>
        private List<RectTransform> m_CheatSeparatorPool;
        #endregion

        #endregion

        /// <summary>
        /// Shared by all instances; the defaults mean full height, 80% width and the top-left
        /// corner.
        /// </summary>
        private static float s_ZoomFactor = 1f;
        private static float s_CheatConsoleHeight = 1f;
        private static float s_CheatConsoleWidth = 0.8f;
        private static Vector2 s_ConsoleAnchor = Vector2.zero;

        /// <summary>
        /// Must run before the other public methods because it builds the UI and the pools; each
        /// call appends to the category map. The pool size is the largest category, so categories
        /// of 3 and 5 cheats give 5 lines and 5 separators, and more are created when argument
        /// lines need them.
        /// </summary>
        public void SetContent(List<AbstractCheatManager.MethodCheat> aMethodes)
        {
            foreach (var method in aMethodes)
            {
                var cat = method.m_Cheat.Category;
                if (!m_Category.Contains(cat))
                {
                    m_Category.Add(cat);
                }

                if (!m_CatMethods.ContainsKey(cat))
                {
                    m_CatMethods.Add(cat, new List<AbstractCheatManager.MethodCheat>());
                }

                m_CatMethods[cat].Add(method);
            }

            // Alphabetical order under the default string comparer; section navigation follows
            // this order.
            m_Category.Sort();
            var max = 0;
            foreach (var methods in m_CatMethods.Values)
            {
                // List.Sort is not stable, so property cheats go after the others, but order
                // within each group may differ from the input order.
                methods.Sort(CompareMethod);
                if (max < methods.Count)
                {
                    max = methods.Count;
                }
            }

            if (!s_IsInitalized)
            {
                SetSizeSettings();
                s_IsInitalized = true;
            }

            // Must exist before CreateTopHud stores the control transforms in it; EselectionCount
            // gives its length.
            m_ConsoleComponentTransform = new RectTransform[(int)ESelectionState.EselectionCount];
            CreateCheatConsoleBaseUi();
            CreateCheatLineDisplayPool(max);
            // Moves from -1 to the first visible category, and because the index changes, this
            // builds that page.
            OnSectionChangePressed(1);
        }

        public void SetCategories(List<AbstractCheatManager.CategoryCheat> aCategories)
        {
            // Replaces the list reference only; the current page is not re-evaluated until the
            // next section change.
            m_CategoryValidation = aCategories;
        }

        /// <summary>
        /// Destroys the whole console hierarchy, not just hiding it, so SetContent has to build a
        /// new one before it can be shown again.
        /// </summary>
        public void HideContent()
        {
            m_MainParent.SetActive(false);
            Destroy(m_MainParent);
        }

        /// <summary>
        /// The hierarchy is created inactive, so nothing appears until this runs.
        /// </summary>
        public void ShowContent()
        {
            m_MainParent.SetActive(true);
        }

        /// <summary>
        /// The loop stops at the first entry that matches Application.platform.
        /// </summary>
        private void SetSizeSettings()
        {
            for (var i = 0; i < m_CheatConsolePlatformSettings.Count; i++)
            {
                if (m_CheatConsolePlatformSettings[i].m_RuntimePlatform == Application.platform)
                {
                    s_ZoomFactor = m_CheatConsolePlatformSettings[i].m_ZoomFactor;
                    s_CheatConsoleHeight = m_CheatConsolePlatformSettings[i].m_CheatConsoleHeight;
                    s_CheatConsoleWidth = m_CheatConsolePlatformSettings[i].m_CheatConsoleWidth;
                    s_ConsoleAnchor = m_CheatConsolePlatformSettings[i].m_InitialPosition;
                    break;
                }
            }
        }

        #region Attach Event and maintain console reference

        /// <summary>
        /// Order matters: the shared sprite and material, the canvas and m_Canvas must exist before
        /// the child builders use them.
        /// </summary>
        private void CreateCheatConsoleBaseUi()
        {
            // One white pixel whose alpha is the console transparency, shared by every background
            // sprite.
            var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.SetPixels(0, 0, 1, 1, new[] { new Color(1f, 1f, 1f, m_ConsoleTransparency) });
            texture.Apply();
            m_MainSprite = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            m_MainMaterial = new Material(Shader.Find("UI/Default"));
            m_MainParent = UGuiFactory.CreateBaseCanvas("CheatConsole", 32767);
            // Everything is parented under the first child of the base canvas.
            m_Canvas = m_MainParent.transform.GetChild(0);

            var lGuideGameObject = new GameObject("ConsoleBg");
            m_GuideRect = lGuideGameObject.AddComponent<RectTransform>();
            m_GuideRect.SetParent(m_Canvas.transform);
            // Converts the top-left fractions to anchors; for example, an anchor of (0.1, 0.2),
            // width 0.8 and height 0.5 give min (0.1, 0.3) and max (0.9, 0.8).
            UGuiFactory.SnapToAnchorBounds(m_GuideRect, new Vector2(s_ConsoleAnchor.x, 1f - s_ConsoleAnchor.y - s_CheatConsoleHeight), new Vector2(s_ConsoleAnchor.x + s_CheatConsoleWidth, 1f - s_ConsoleAnchor.y));
            CreateTopHud(m_GuideRect);
            CreateCheatScrollView(m_GuideRect);
            CreateSelectedImage(m_GuideRect);
            // Built hidden; ShowContent activates it.
            m_MainParent.SetActive(false);
            var lKeyboardAnchor = new GameObject("KeyboardAnchor");
            m_KeyboardAnchorRectTransform = lKeyboardAnchor.AddComponent<RectTransform>();
            m_KeyboardAnchorRectTransform.SetParent(m_Canvas);
            // Stretches the keyboard anchor over the whole canvas.
            UGuiFactory.SnapToAnchorBounds(m_KeyboardAnchorRectTransform, new Vector2(0f, 0f), new Vector2(1f, 1f));
            // Content height is the stacked entry height, which is -m_BottomOffset.
            m_ContentRect.sizeDelta = new Vector2(0f, -m_BottomOffset);
        }

        /// <summary>
        /// Top bar filling the top 10% of the console, split by anchors into previous 0–0.2, label
        /// 0.2–0.5, next 0.5–0.7, refresh 0.7–0.8, move 0.8–0.9 and close 0.9–1.
        /// </summary>
        private void CreateTopHud(RectTransform aParentTransform)
        {
            Image topHudBackGround = UGuiFactory.CreateImage2D("SectionBg", m_Canvas
                                                                , m_MainSprite, m_MainMaterial);
            RectTransform lRectTransform = topHudBackGround.GetComponent<RectTransform>();
            lRectTransform.SetParent(aParentTransform);
            UGuiFactory.SnapToAnchorBounds(lRectTransform, new Vector2(0f, 0.9f), new Vector2(1f, 1f));
            topHudBackGround.color = new Color(0.6f, 0.6f, 0.6f, 1f);

            Button leftButton = UGuiFactory.CreateButtonWithLabel("PreviousSectionButton", "←", (int)(SECTION_LABEL_SIZE * s_ZoomFactor), lRectTransform, m_MainSprite, m_MainMaterial);
            RectTransform lChildrenRectTransform = leftButton.GetComponent<RectTransform>();
            lChildrenRectTransform.SetParent(lRectTransform);
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0f, 0f), new Vector2(0.2f, 1f));
            leftButton.onClick.AddListener(() => { OnSectionChangePressed(-1); });
            m_ConsoleComponentTransform[(int)ESelectionState.EselectionPrevious] = lChildrenRectTransform;

            Button rightButton = UGuiFactory.CreateButtonWithLabel("NextSectionButton", "→", (int)(SECTION_LABEL_SIZE * s_ZoomFactor), lRectTransform, m_MainSprite, m_MainMaterial);
            lChildrenRectTransform = rightButton.GetComponent<RectTransform>();
            lChildrenRectTransform.SetParent(lRectTransform);
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0.5f, 0f), new Vector2(0.7f, 1f));
            rightButton.onClick.AddListener(() => { OnSectionChangePressed(1); });
            m_ConsoleComponentTransform[(int)ESelectionState.EselectionNext] = lChildrenRectTransform;

            Button closeButton = UGuiFactory.CreateButtonWithLabel("CloseButton", "X", (int)(SECTION_LABEL_SIZE * s_ZoomFactor), lRectTransform, m_MainSprite, m_MainMaterial);
            ColorBlock closeColorBlock = closeButton.colors;
            closeColorBlock.normalColor = Color.red;
            closeButton.colors = closeColorBlock;

            lChildrenRectTransform = closeButton.GetComponent<RectTransform>();
            lChildrenRectTransform.SetParent(lRectTransform);
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0.9f, 0f), new Vector2(1f, 1f));
            // Closing goes through the manager singleton instead of calling HideContent directly.
            closeButton.onClick.AddListener(() => { MonoSingleton<AbstractCheatManager>.Instance.HideCheats(); });
            m_ConsoleComponentTransform[(int)ESelectionState.EselectionClose] = lChildrenRectTransform;

            Button refreshButton = UGuiFactory.CreateButtonWithLabel("RefreshButton", "Refresh", (int)(SECTION_LABEL_SIZE * s_ZoomFactor), lRectTransform, m_MainSprite, m_MainMaterial);
            ColorBlock refreshColorBLock = refreshButton.colors;
            refreshColorBLock.normalColor = Color.yellow;
            refreshButton.colors = refreshColorBLock;

            lChildrenRectTransform = refreshButton.GetComponent<RectTransform>();
            lChildrenRectTransform.SetParent(lRectTransform);
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0.7f, 0f), new Vector2(0.8f, 1f));
            // Rebuilds the current category's page from the pools without moving to another
            // category.
            refreshButton.onClick.AddListener(UpdateSectionPage);
            m_ConsoleComponentTransform[(int)ESelectionState.EselectionRefresh] = lChildrenRectTransform;

            m_SectionNameLabel = UGuiFactory.CreateLabel("SectionNameLabel", "Cheats", (int)(SECTION_LABEL_SIZE * s_ZoomFactor), lRectTransform);
            lChildrenRectTransform = m_SectionNameLabel.GetComponent<RectTransform>();
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0.2f, 0f), new Vector2(0.5f, 1f));

            UGuiFactory.SimpleDraggable lSimpleComponentTrigger = UGuiFactory.CreateSimpleDraggable("Repositioner", m_Canvas,
                                                                                                    m_MainSprite, m_MainMaterial);
            lChildrenRectTransform = lSimpleComponentTrigger.GetComponent<RectTransform>();
            lChildrenRectTransform.SetParent(lRectTransform);
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0.8f, 0f), new Vector2(0.9f, 1f));
            lSimpleComponentTrigger.color = Color.green;
            // Drag deltas from this handle go to OnRepositionWindow.
            lSimpleComponentTrigger.m_OnDeltaPositionChanged = OnRepositionWindow;
            m_ConsoleComponentTransform[(int)ESelectionState.EselectionWindow] = lChildrenRectTransform;

            Text lMoveLabel = UGuiFactory.CreateLabel("MoveWindowLabel", "Move\nWindow", (int)(MISC_LABEL_SIZE * s_ZoomFactor), lChildrenRectTransform);
            lChildrenRectTransform = lMoveLabel.GetComponent<RectTransform>();
            UGuiFactory.SnapToAnchorBounds(lChildrenRectTransform, new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f));
        }

        /// <summary>
        /// Scroll view below the top bar, covering anchors 0 to 0.9, with vertical scrolling only
        /// and clamped at its ends.
        /// </summary>
        private void CreateCheatScrollView(RectTransform aParentTransform)
        {
            m_ScrollRect = UGuiFactory.CreateScrollView("CheatScrollView", m_MainSprite, m_MainMaterial, aParentTransform, false, true);
            m_ScrollRect.horizontal = false;
            m_ScrollRect.movementType = ScrollRect.MovementType.Clamped;
            m_ScrollRect.scrollSensitivity = 80f;
            RectTransform lScrollRectTransform = m_ScrollRect.GetComponent<RectTransform>();

            lScrollRectTransform.anchorMin = new Vector2(0f, 0f);
            lScrollRectTransform.anchorMax = new Vector2(1f, 0.9f);
            lScrollRectTransform.offsetMin = Vector2.zero;
            lScrollRectTransform.offsetMax = Vector2.zero;
            // Entries are parented under the child the factory names "Content".
            m_ContentRect = lScrollRectTransform.FindChildByName("Content").GetComponent<RectTransform>();

            UGuiFactory.SimpleDraggable lResize = UGuiFactory.CreateSimpleDraggable("Resizer", m_Canvas, m_MainSprite, m_MainMaterial);
            RectTransform lChildrenRectTransform = lResize.GetComponent<RectTransform>();
            lChildrenRectTransform.SetParent(aParentTransform);
            lChildrenRectTransform.anchorMin = new Vector2(1.0f, 0.0f);
            lChildrenRectTransform.anchorMax = new Vector2(1.0f, 0.0f);
            // Placed at a fixed pixel offset from the console's bottom-right corner, so it follows
            // resizing.
            lChildrenRectTransform.anchoredPosition = new Vector3(25f, 25f);
            lChildrenRectTransform.sizeDelta = new Vector2(RESIZE_BUTTON_SIZE, RESIZE_BUTTON_SIZE);
            lResize.color = Color.green;
            lResize.m_OnDeltaPositionChanged = OnResizeWindow;
            m_ConsoleComponentTransform[(int)ESelectionState.EselectionResize] = lChildrenRectTransform;
            // This label uses a fixed size of 10 instead of the zoomed MISC_LABEL_SIZE.
            Text lResizeLabel = UGuiFactory.CreateLabel("SectionNameLabel", "Resize\nWindow", 10, lChildrenRectTransform);
            UGuiFactory.SnapToAnchorBounds(lResizeLabel.rectTransform, new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f));
        }

        /// <summary>
        /// The selection frame is built only when a CheatControllerInput is on the same object;
        /// otherwise m_SelectionImage stays unset.
        /// </summary>
        private void CreateSelectedImage(RectTransform aParentTransform)
        {
            if (GetComponent<CheatControllerInput>() == null)
                return;
            const int tTextureSize = 16;
            Color[] tPixels = new Color[tTextureSize * tTextureSize];
            Color tTransparentPixel = new Color(1f, 1f, 1f, 0.4f);

            // Border width in pixels; at zoom 1 it is 16/3*1 = 5.33, truncated to 5, and at zoom
            // 0.1 it is 0, which is raised to 1.
            var tBorderSize = (int)(tTextureSize / 3f * s_ZoomFactor);
            tBorderSize = Mathf.Max(1, tBorderSize);
            for (int tXindex = 0; tXindex < tTextureSize; tXindex++)
            {
                for (int tYindex = 0; tYindex < tTextureSize; tYindex++)
                {
                    // Only pixels within tBorderSize of an edge are opaque and the interior is
                    // fully transparent. The pattern is symmetric, so swapping x and y in the index
                    // does not change the texture.
                    tTransparentPixel.a = (tXindex > tBorderSize - 1 && tXindex < tTextureSize - tBorderSize && tYindex > tBorderSize - 1 && tYindex < tTextureSize - tBorderSize) ? 0 : 1.0f;
                    tPixels[tTextureSize * tXindex + tYindex] = tTransparentPixel;
                }
            }

            var texture = new Texture2D(tTextureSize, tTextureSize, TextureFormat.RGBA32, false);
            texture.SetPixels(0, 0, tTextureSize, tTextureSize, tPixels, 0);
            texture.Apply();

            // The 9-slice border is one pixel wider than the opaque band, so the band stays in the
            // unstretched corners and edges; a band of 5 gives a border of 6.
            tBorderSize += 1;
            Sprite tTransparentSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, tTextureSize, tTextureSize), Vector2.zero, 100f, 0, SpriteMeshType.FullRect, new Vector4(tBorderSize, tBorderSize, tBorderSize, tBorderSize));
            // Sliced, so the frame keeps fixed-width edges whatever size the target has.
            m_SelectionImage = UGuiFactory.CreateImage2D("Selection", m_Canvas, tTransparentSprite, m_MainMaterial);
            m_SelectionImage.type = Image.Type.Sliced;
            m_SelectionImageRectTransform = m_SelectionImage.GetComponent<RectTransform>();
            m_SelectionImageRectTransform.SetParent(aParentTransform);
            m_SelectedColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            m_IdleColor = new Color(0.5f, 0.0f, 0.0f, 1.0f);
            m_SelectionImage.color = m_IdleColor;
            // Selection starts on the previous-section button.
            RepositionSelectionImage(ESelectionState.EselectionPrevious, 0);
        }

        /// <summary>
        /// Converts a pixel delta to screen fractions; on 1920x1080 a delta of (-96, 54) adds 0.05
        /// to width and to height. Clamping keeps each size at least 0.05 and keeps the right and
        /// bottom edges on screen.
        /// </summary>
        public void OnResizeWindow(Vector2 aDeltaResize)
        {
            s_CheatConsoleWidth -= aDeltaResize.x / Screen.width;
            s_CheatConsoleWidth = Mathf.Clamp(s_CheatConsoleWidth, 0.05f, 1f - s_ConsoleAnchor.x);
            s_CheatConsoleHeight += aDeltaResize.y / Screen.height;
            s_CheatConsoleHeight = Mathf.Clamp(s_CheatConsoleHeight, 0.05f, 1f - s_ConsoleAnchor.y);

            UGuiFactory.SnapToAnchorBounds(m_GuideRect, new Vector2(s_ConsoleAnchor.x, 1f - s_ConsoleAnchor.y - s_CheatConsoleHeight), new Vector2(s_ConsoleAnchor.x + s_CheatConsoleWidth, 1f - s_ConsoleAnchor.y));
        }

        /// <summary>
        /// Moves the top-left corner by the delta as a screen fraction, then clamps it so the whole
        /// console, at its current size, stays on screen.
        /// </summary>
        public void OnRepositionWindow(Vector2 aDeltaReposition)
        {
            s_ConsoleAnchor.x -= aDeltaReposition.x / Screen.width;
            s_ConsoleAnchor.x = Mathf.Clamp(s_ConsoleAnchor.x, 0f, 1f - s_CheatConsoleWidth);
            s_ConsoleAnchor.y += aDeltaReposition.y / Screen.height;
            s_ConsoleAnchor.y = Mathf.Clamp(s_ConsoleAnchor.y, 0f, 1f - s_CheatConsoleHeight);

            UGuiFactory.SnapToAnchorBounds(m_GuideRect, new Vector2(s_ConsoleAnchor.x, 1f - s_ConsoleAnchor.y - s_CheatConsoleHeight), new Vector2(s_ConsoleAnchor.x + s_CheatConsoleWidth, 1f - s_ConsoleAnchor.y));
        }

        #endregion

        #region Display update

        /// <summary>
        /// Does nothing when there are no categories. With 3 categories, index 2 and direction +1,
        /// it wraps to 0, and if 0 is hidden it goes on to 1. When every category is hidden, it
        /// stops after Count steps.
        /// </summary>
        public void OnSectionChangePressed(int aDirection)
        {
            if (m_Category.Count == 0)
                return;

            int initialSection = m_CurrentSectionIndex;
            int lSteps = 0;
            // Steps in the given direction with wraparound, skipping categories whose validation
            // returns false, and stops after one full cycle.
            do
            {
                m_CurrentSectionIndex += aDirection;
                if (m_CurrentSectionIndex >= m_Category.Count)
                {
                    m_CurrentSectionIndex = 0;
                }
                else if (m_CurrentSectionIndex < 0)
                {
                    m_CurrentSectionIndex = m_Category.Count - 1;
                }
            } while (!ShowCategory(m_Category[m_CurrentSectionIndex]) && ++lSteps < m_Category.Count);

            // The page is rebuilt only when the index actually changed; with a single visible
            // category, pressing next only resets the scroll.
            if (initialSection != m_CurrentSectionIndex)
            {
                UpdateSectionPage();
            }

            // Scrolls so that the first line on the page is visible.
            RepositionScrollRect(0);
        }

        /// <summary>
        /// Each cheat gets a line, then for a plain method cheat one argument line per parameter,
        /// then a separator. A method with two parameters therefore takes three line heights plus
        /// one separator.
        /// </summary>
        public void UpdateSectionPage()
        {
            // we release displays entries from pool
            HidePool();
            m_SectionNameLabel.text = m_Category[m_CurrentSectionIndex];
            for (int i = 0; i < m_CatMethods[m_Category[m_CurrentSectionIndex]].Count; i++)
            {
                var methodCheat = m_CatMethods[m_Category[m_CurrentSectionIndex]][i];
                // Exact type match, so a subclass of CheatKeyCodeAttribute takes the else branch.
                if (methodCheat.m_Cheat.GetType() == typeof(CheatKeyCodeAttribute))
                {
                    var lCheatLineDisplay = GetCheatLineDisplayFromPool();
                    lCheatLineDisplay.CreateShortcutCheatLineDisplay(methodCheat);
                    PlaceNextCheatEntry(lCheatLineDisplay.m_Parent.GetComponent<RectTransform>(), m_CheatDisplayHeight);
                }
                else
                {
                    var lCheatLineDisplay = GetCheatLineDisplayFromPool();
                    if (methodCheat.IsPropertyCheat)
                    {
                        var lCheatArgs = methodCheat.m_Set.GetParameters();
                        // Property cheats use the setter's single parameter type for their input
                        // line.
                        lCheatLineDisplay.CreatePropertyDisplay(methodCheat, lCheatArgs[0].ParameterType);
                    }
                    else
                    {
                        lCheatLineDisplay.CreateButtonCheatLineDisplay(methodCheat);
                    }

                    // The lambda captures this line and this cheat, so each OK button runs its own
                    // cheat.
                    lCheatLineDisplay.m_OkButton.onClick.AddListener(() => OnCheatButtonPressed(lCheatLineDisplay, methodCheat));
                    PlaceNextCheatEntry(lCheatLineDisplay.m_Parent.GetComponent<RectTransform>(), m_CheatDisplayHeight);
                    if (!methodCheat.IsPropertyCheat)
                    {
                        // Runs after the parent line is placed so the argument lines sit directly
                        // below it and link in parameter order.
                        HandleCheatArguments(lCheatLineDisplay, methodCheat);
                    }
                }

                m_CheatSeparatorUsed.Add(GetSeparatorFromPool());
                PlaceNextCheatEntry(m_CheatSeparatorUsed[m_CheatSeparatorUsed.Count - 1], m_SeparatorHeight);
                // Index i is valid because HidePool cleared the list and each iteration adds
                // exactly one separator.
                m_CheatSeparatorUsed[i].gameObject.SetActive(true);
            }
            // Sets content height to the total stacked height so the scroll range covers every
            // entry.
            m_ContentRect.sizeDelta = new Vector2(0f, -m_BottomOffset);
        }

        /// <summary>
        /// Looks up the category by name; the first match invokes its validation as a static
        /// parameterless method and casts the result to bool.
        /// </summary>
        private bool ShowCategory(string aCategory)
        {
            foreach (var lCategory in m_CategoryValidation)
            {
                if (lCategory.m_Category.Name == aCategory)
                {
                    return (bool)lCategory.m_Validation.Invoke(null, null);
                }
            }
            return true;
        }

        /// <summary>
        /// Takes one pooled line per parameter, shows and places it, and adds it to the parent's
        /// linked list, so linked index j matches parameter j.
        /// </summary>
        private void HandleCheatArguments(CheatLineDisplayUGui aParentDisplay, AbstractCheatManager.MethodCheat aMethodCheat)
        {
            var lMethodArgs = aMethodCheat.m_Set.GetParameters();
            for (int j = 0; j < lMethodArgs.Length; j++)
            {
                var lCheatLineDisplay = GetCheatLineDisplayFromPool();
                lCheatLineDisplay.m_Parent.gameObject.SetActive(true);
                PlaceNextCheatEntry(lCheatLineDisplay.m_Parent.GetComponent<RectTransform>(), m_CheatDisplayHeight);
                aParentDisplay.m_LinkedCheatLineDisplay.Add(lCheatLineDisplay);
                lCheatLineDisplay.CreateArgumentsDisplay(aMethodCheat, lMethodArgs[j].ParameterType, lMethodArgs[j].Name, j);
            }
        }

        #region entry hits

        /// <summary>
        /// Fills the cheat's own m_ParameterValue array in place and invokes m_Set statically. A
        /// property cheat reads its value from its own line, a method cheat reads parameter j from
        /// linked line j, and a method with no parameters is invoked with the array as it is.
        /// </summary>
        private void OnCheatButtonPressed(CheatLineDisplayUGui aCheatLineDisplayLine, AbstractCheatManager.MethodCheat aMethodCheat)
        {
            var lMethodParams = aMethodCheat.m_ParameterValue;
            var lMethodArgs = aMethodCheat.m_Set.GetParameters();
            if (aMethodCheat.IsPropertyCheat)
            {
                lMethodParams[0] = aCheatLineDisplayLine.FetchArgument(aMethodCheat);
            }
            else
            {
                if (lMethodArgs.Length > 0)
                {
                    for (int j = 0; j < lMethodArgs.Length; j++)
                    {
                        lMethodParams[j] = aCheatLineDisplayLine.m_LinkedCheatLineDisplay[j].FetchArgument(aMethodCheat);
                    }
                }
            }
            aMethodCheat.m_Set.Invoke(null, lMethodParams);
        }

        #endregion

        #region entry shortcuts

        /// <summary>
        /// Background image under the scroll content, used here for the black separators.
        /// </summary>
        private RectTransform CreateCheatEntryBackground(Color aColor, string aName)
        {
            var lImageUi = UGuiFactory.CreateImage2D(aName, m_ContentRect, m_MainSprite, m_MainMaterial);
            lImageUi.color = aColor;
            return lImageUi.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Stretches the rect across the top of the content and centers it in the next slot. At
        /// zoom 1 with a 108 line, the first line is centered at -54 and the offset becomes -108; a
        /// 10.8 separator then centers at -113.4 and leaves the offset at -118.8.
        /// </summary>
        private void PlaceNextCheatEntry(RectTransform aRect, float aSize)
        {
            aRect.anchorMin = new Vector2(0f, 1f);
            aRect.anchorMax = new Vector2(1f, 1f);
            aRect.anchoredPosition = new Vector3(0f, m_BottomOffset - ((aSize * s_ZoomFactor) / 2f));
            aRect.sizeDelta = new Vector2(0f, aSize * s_ZoomFactor);
            m_BottomOffset -= aSize * s_ZoomFactor;
        }

        #endregion

        #region sorting utils

        /// <summary>
        /// Orders non-property cheats before property cheats and treats all other pairs as equal.
        /// </summary>
        private static int CompareMethod(AbstractCheatManager.MethodCheat aX, AbstractCheatManager.MethodCheat aY)
        {
            if (aX.IsPropertyCheat && !aY.IsPropertyCheat)
            {
                return 1;
            }

            if (!aX.IsPropertyCheat && aY.IsPropertyCheat)
            {
                return -1;
            }

            return 0;
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns null for an index outside the lines on the current page.
        /// </summary>
        public CheatLineDisplayUGui GetCheatLineDisplay(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_CheatLineDisplayUsed.Count)
            {
                return null;
            }
            else
            {
                return m_CheatLineDisplayUsed[aIndex];
            }
        }

        public int GetCheatLineDisplayCount()
        {
            return m_CheatLineDisplayUsed.Count;
        }

        /// <summary>
        /// Content y is the distance scrolled down and line centers are negative, so a line covers
        /// -y ± half a zoomed line height. The visible height is 90% of the console height in
        /// pixels. When the view top is at or below the line top, the view snaps to the line top;
        /// when the view bottom is at or above the line bottom, the view bottom snaps to the line
        /// bottom. For a line centered at -540 with half height 54 and a 972 view at y 0, neither
        /// case applies.
        /// </summary>
        public void RepositionScrollRect(int aSelectedLine)
        {
            RectTransform lSelectedTransform = m_CheatLineDisplayUsed[aSelectedLine].m_BackGround.rectTransform;
            if (m_ContentRect.anchoredPosition.y >= (-lSelectedTransform.anchoredPosition.y) - (m_CheatDisplayHeight * s_ZoomFactor / 2))
            {
                float tNewY = (-lSelectedTransform.anchoredPosition.y) - (m_CheatDisplayHeight * s_ZoomFactor / 2);
                m_ContentRect.anchoredPosition = new Vector2(0f, tNewY);
            }
            else if (m_ContentRect.anchoredPosition.y + (s_CheatConsoleHeight * 0.9f * Screen.height) <= (-lSelectedTransform.anchoredPosition.y) + (m_CheatDisplayHeight * s_ZoomFactor / 2))
            {
                float tNewY = (-lSelectedTransform.anchoredPosition.y) + (m_CheatDisplayHeight * s_ZoomFactor / 2) - (s_CheatConsoleHeight * 0.9f * Screen.height);
                m_ContentRect.anchoredPosition = new Vector2(0f, tNewY);
            }
        }

        public void RevertSelectionColor()
        {
            m_SelectionImage.color = m_IdleColor;
        }

        /// <summary>
        /// Bright red when selected and dark red when idle.
        /// </summary>
        public void ToggleSelectionColor(bool aIsSelected)
        {
            m_SelectionImage.color = aIsSelected ? m_SelectedColor : m_IdleColor;
        }

        /// <summary>
        /// Parents the frame to the target and stretches it to fill it; EselectionCheat targets the
        /// chosen line's highlight component, and every other state uses the stored top-bar
        /// transform.
        /// </summary>
        public void RepositionSelectionImage(ESelectionState aHoveringState, int aSelectedLine)
        {
            m_SelectionImage.enabled = true;
            m_SelectionImageRectTransform.SetParent(aHoveringState == ESelectionState.EselectionCheat ? m_CheatLineDisplayUsed[aSelectedLine].GetComponentToHighlight() : m_ConsoleComponentTransform[(int)aHoveringState]);
            UGuiFactory.SnapToAnchorBounds(m_SelectionImageRectTransform, new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f));
        }

        public void AttachKeyboardToConsole(RectTransform aRectTransform)
        {
            // Uses Unity's object truth test, so a null or destroyed transform is ignored.
            if (aRectTransform)
            {
                aRectTransform.SetParent(m_KeyboardAnchorRectTransform);
                aRectTransform.anchoredPosition = Vector2.zero;
            }
        }

        #region pooling

        /// <summary>
        /// Creates a new separator only when the pool is empty, then takes the last one.
        /// </summary>
        private RectTransform GetSeparatorFromPool()
        {
            if (m_CheatSeparatorPool.Count == 0)
            {
                m_CheatSeparatorPool.Add(CreateCheatEntryBackground(Color.black, "Separator"));
            }

            var tSeparator = m_CheatSeparatorPool[m_CheatSeparatorPool.Count - 1];
            m_CheatSeparatorPool.RemoveAt(m_CheatSeparatorPool.Count - 1);
            return tSeparator;
        }

        private void PoolCheatSeparator(RectTransform aSeparator)
        {
            aSeparator.gameObject.SetActive(false);
            m_CheatSeparatorPool.Add(aSeparator);
        }

        /// <summary>
        /// Takes the last pooled line, or creates one when the pool is empty, and records it as in
        /// use so HidePool can return it later.
        /// </summary>
        private CheatLineDisplayUGui GetCheatLineDisplayFromPool()
        {
            if (m_CheatLineDisplayPool.Count == 0)
            {
                m_CheatLineDisplayPool.Add(new CheatLineDisplayUGui(m_ContentRect, s_ZoomFactor, m_MainSprite, m_MainMaterial));
            }
            var tCheatLineDisplay = m_CheatLineDisplayPool[m_CheatLineDisplayPool.Count - 1];
            m_CheatLineDisplayPool.RemoveAt(m_CheatLineDisplayPool.Count - 1);
            m_CheatLineDisplayUsed.Add(tCheatLineDisplay);
            return tCheatLineDisplay;
        }

        private void PoolCheatLineDisplay(CheatLineDisplayUGui aCheatLineDisplay)
        {
            aCheatLineDisplay.HideCheatLineDisplay();
            m_CheatLineDisplayPool.Add(aCheatLineDisplay);
        }

        /// <summary>
        /// Prefills lines and separators in pairs, hidden, so most pages avoid creating objects.
        /// </summary>
        private void CreateCheatLineDisplayPool(int aPoolSize)
        {
            m_CheatLineDisplayPool = new List<CheatLineDisplayUGui>(aPoolSize);
            m_CheatSeparatorPool = new List<RectTransform>(aPoolSize);

            for (int i = 0; i < aPoolSize; i++)
            {
                m_CheatLineDisplayPool.Add(new CheatLineDisplayUGui(m_ContentRect, s_ZoomFactor, m_MainSprite, m_MainMaterial));
                m_CheatLineDisplayPool[i].m_Parent.SetActive(false);
                m_CheatSeparatorPool.Add(CreateCheatEntryBackground(Color.black, "Separator"));
                m_CheatSeparatorPool[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Resets the layout offset and moves every used line and separator back to their pools.
        /// </summary>
        private void HidePool()
        {
            m_BottomOffset = 0.0f;
            foreach (var lCheatLineDisplay in m_CheatLineDisplayUsed)
            {
                PoolCheatLineDisplay(lCheatLineDisplay);
            }
            m_CheatLineDisplayUsed.Clear();

            foreach (var lSeparator in m_CheatSeparatorUsed)
            {
                PoolCheatSeparator(lSeparator);
            }
            m_CheatSeparatorUsed.Clear();
        }

        #endregion

        /// <summary>
        /// Order gives the indexes into m_ConsoleComponentTransform, and EselectionCount is that
        /// array's length, so new states must go before it.
        /// </summary>
        public enum ESelectionState
        {
            EselectionPrevious,
            EselectionNext,
            EselectionRefresh,
            EselectionWindow,
            EselectionClose,

            EselectionResize,
            EselectionCheat,
            EselectionCount
        };
    }
}
