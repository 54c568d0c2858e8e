/*
 * Builds uGUI hierarchies from code, creating canvases, images, buttons, labels, scroll views,
 * scrollbars, input fields and toggles as new GameObjects under a given transform. Many builders
 * stretch child RectTransforms over their parent by setting anchors and zeroing offsets, the same
 * step SnapToAnchorBounds exposes. Compound widgets reuse the smaller builders, then wire the
 * results into the widget's fields: buttons and input fields call CreateLabel, and scroll views
 * call CreateScrollerMask and CreateScrollbar. Several builders put their objects on the layer
 * named UI through SetLayerOnChildren.
 */
namespace BelmeZa
{
    using BelmeZa.Extension.Unity;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class UGuiFactory
    {
        /// <summary>
        /// Image that reports pointer drags as per-event deltas. Each delta is the previous
        /// position minus the current one, so it points against the pointer's motion: moving from
        /// (100, 50) to (110, 50) reports (-10, 0).
        /// </summary>
        public class SimpleDraggable : Image, IDragHandler, IBeginDragHandler
        {
            /// <summary>
            /// Receives each drag delta; while null, drags only update the stored position.
            /// </summary>
            public System.Action<Vector2> m_OnDeltaPositionChanged;

            private Vector2 m_PreviousPosition;

            /// <summary>
            /// Seeds the previous position so the first OnDrag delta is measured from where the
            /// drag started.
            /// </summary>
            public void OnBeginDrag(PointerEventData aEventData)
            {
                this.m_PreviousPosition = aEventData.position;
            }

            public void OnDrag(PointerEventData aEventData)
            {
                if (this.m_OnDeltaPositionChanged != null)
                {
                    this.m_OnDeltaPositionChanged(this.m_PreviousPosition - aEventData.position);
                }

                // Stored after the callback so the next delta covers only the movement since this
                // event.
                this.m_PreviousPosition = aEventData.position;
            }
        }

        /// <summary>
        /// Creates base canvas with its own component
        /// </summary>
        public static GameObject CreateBaseCanvas(string aCanvasName, int aSortOrder)
        {
            // The canvas sits on a child named Canvas under the returned root, with a CanvasScaler
            // and a GraphicRaycaster so it scales and receives pointer input. It draws as a
            // screen-space overlay, and aSortOrder orders it against other canvases, with higher
            // values drawn on top.
            var goRoot = new GameObject(aCanvasName);
            var goCanvas = new GameObject(
                "Canvas",
                new[] { typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster) });
            goCanvas.transform.SetParent(goRoot.transform);
            var canvas = goCanvas.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = aSortOrder;
            // Called once the Canvas child is attached, so it runs on the finished hierarchy.
            goRoot.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);

            return goRoot;
        }

        /// <summary>
        /// Method used to create a UI GameObejct component that could be used to position/size objects in an OnGUI manner (relative screen position, no pivot access).
        /// </summary>
        public static RectTransform CreateGuide(string aGuideName, Transform aParent)
        {
            // Here we handle the layout for UI widgets.
            var goGuide = new GameObject(aGuideName);

            var rectTransform = goGuide.AddComponent<RectTransform>();
            // SetParent with one argument keeps the world position, rotation and scale, so under a
            // scaled canvas the local values change to compensate.
            rectTransform.SetParent(aParent);

            return rectTransform;
        }

        /// <summary>
        /// Quick function to create an image (2D only). Used to mimic default OnGUI widgets.
        /// </summary>
        public static Image CreateImage2D(string aObjectName, Transform aParent, Sprite aSprite, Material aMaterial)
        {
            // Adding Image also adds the RectTransform it requires, so the returned image can be
            // laid out right away.
            var goImage = new GameObject(aObjectName);
            goImage.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);
            goImage.transform.SetParent(aParent);
            var image = goImage.AddComponent<Image>();
            image.sprite = aSprite;
            image.material = aMaterial;

            return image;
        }

        /// <summary>
        /// Same steps as CreateImage2D but with SimpleDraggable, so the caller can set
        /// m_OnDeltaPositionChanged on the result to receive drags.
        /// </summary>
        public static SimpleDraggable CreateSimpleDraggable(string aObjectName, Transform aParent, Sprite aSprite, Material aMaterial)
        {
            var goDraggable = new GameObject(aObjectName);
            goDraggable.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);
            goDraggable.transform.SetParent(aParent);
            var draggable = goDraggable.AddComponent<SimpleDraggable>();
            draggable.sprite = aSprite;
            draggable.material = aMaterial;

            return draggable;
        }

        /// <summary>
        /// Quick function to create a text button.
        /// Text Centered and sized to max.
        /// Could have been a prefab, but my programmer spirit couldn't resist.
        /// </summary>
        public static Button CreateButtonWithLabel(string aButtonName, string aLabelText, int aFontSize, Transform aParent, Sprite aSprite, Material aMaterial)
        {
            var goButton = new GameObject(aButtonName);
            goButton.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);
            var button = goButton.AddComponent<Button>();
            var image = goButton.AddComponent<Image>();
            // As the button's targetGraphic, the image is what the button's color transitions
            // tint.
            button.targetGraphic = image;
            image.sprite = aSprite;
            image.material = aMaterial;

            // Re-parenting
            var text = CreateLabel("ButtonLabel", aLabelText, aFontSize, button.transform);
            var rectTransform = text.rectTransform;

            // Re-design for center/max fit
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            // With anchors at the button's corners, zero offsets make the label exactly the
            // button's size; CreateLabel already centers its text and turns on best fit.
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            goButton.transform.SetParent(aParent);

            return button;
        }

        /// <summary>
        /// Create a UI label (centered)
        /// </summary>
        public static Text CreateLabel(string aLabelName, string aLabelText, int aFontSize, Transform aParent)
        {
            // The text is black, centered and uses best fit. Its font is the built-in Arial from
            // GetBuiltinResource, and the as cast leaves the font null if that lookup returns
            // anything other than a Font.
            var goLabel = new GameObject(aLabelName);
            goLabel.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);
            var text = goLabel.AddComponent<Text>();

            goLabel.transform.SetParent(aParent);

            text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            text.fontSize = aFontSize;
            text.color = Color.black;
            text.alignment = TextAnchor.MiddleCenter;
            text.text = aLabelText;
            text.resizeTextForBestFit = true;

            return text;
        }

        /// <summary>
        /// Returns the ScrollRect on a new object under aParent. The viewport fills that object,
        /// and each enabled scrollbar is stretched over a 5% strip of it: the horizontal one along
        /// the bottom and the vertical one along the right edge. The two overlap in the
        /// bottom-right corner when both are on. Scrollbars are created after the viewport, so they
        /// draw over its edges.
        /// </summary>
        public static ScrollRect CreateScrollView(string aScrollViewName, Sprite aSprite, Material aMaterial, Transform aParent, bool aIsHorizontal = true, bool aIsVertical = true)
        {
            var goScrollview = new GameObject(aScrollViewName);
            goScrollview.transform.SetParent(aParent);

            var scrollView = goScrollview.AddComponent<ScrollRect>();
            scrollView.viewport = CreateScrollerMask(aSprite, aMaterial, goScrollview.transform);
            // Relies on CreateScrollerMask adding Content as the viewport's first child.
            scrollView.content = scrollView.viewport.GetChild(0).GetComponent<RectTransform>();
            scrollView.horizontal = aIsHorizontal;

            if (aIsHorizontal)
            {
                scrollView.horizontalScrollbar = CreateScrollbar("ScrollbarHorizontal",aSprite, aMaterial, Scrollbar.Direction.LeftToRight, goScrollview.transform);
                scrollView.horizontalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
                var rectTransform = scrollView.horizontalScrollbar.GetComponent<RectTransform>();
                rectTransform.anchorMin = new Vector2(0, 0);
                rectTransform.anchorMax = new Vector2(1, 0.05f);
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
            }

            scrollView.vertical = aIsVertical;

            if (aIsVertical)
            {
                scrollView.verticalScrollbar = CreateScrollbar("ScrollbarVertical", aSprite, aMaterial, Scrollbar.Direction.BottomToTop, goScrollview.transform);
                scrollView.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
                var rectTransform = scrollView.verticalScrollbar.GetComponent<RectTransform>();
                rectTransform.anchorMin = new Vector2(0.95f, 0f);
                rectTransform.anchorMax = new Vector2(1f, 1f);
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
            }

            // Called last so it runs once the viewport, content and scrollbars exist.
            goScrollview.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);

            return scrollView;
        }

        /// <summary>
        /// The viewport is a grey Image that fills its parent and carries a Mask, which clips
        /// children to that image. Content is anchored to the viewport's top edge and stretched
        /// across its width, with its pivot at top-center and zero height, so it grows downward
        /// from the top once the caller gives it a height.
        /// </summary>
        private static RectTransform CreateScrollerMask(Sprite aSprite, Material aMaterial, Transform aParent)
        {
            var goMask = new GameObject("Viewport");
            var image = goMask.AddComponent<Image>();
            image.material = aMaterial;
            image.sprite = aSprite;
            image.color = new Color(0.3f, 0.3f, 0.3f);
            RectTransform maskRectTransform = goMask.GetComponent<RectTransform>();
            maskRectTransform.SetParent(aParent);
            maskRectTransform.anchorMin = new Vector2(0, 0);
            maskRectTransform.anchorMax = new Vector2(1, 1);
            maskRectTransform.offsetMin = Vector2.zero;
            maskRectTransform.offsetMax = Vector2.zero;
            goMask.AddComponent<Mask>();

            var goContent = new GameObject("Content");
            var contentRectTransform = goContent.AddComponent<RectTransform>();
            contentRectTransform.SetParent(maskRectTransform);
            contentRectTransform.anchorMin = new Vector2(0, 1);
            contentRectTransform.anchorMax = new Vector2(1, 1);
            contentRectTransform.offsetMin = Vector2.zero;
            contentRectTransform.offsetMax = Vector2.zero;
            contentRectTransform.pivot = new Vector2(0.5f, 1);

            // Returns the viewport rather than the content to match ScrollRect.viewport; callers
            // reach the content through the viewport's first child.
            return maskRectTransform;
        }

        /// <summary>
        /// Builds a grey background Image on the scrollbar, a SlidingArea that fills it, and a
        /// handle Image inside that area, named aScrollbarName like the scrollbar. The handle is
        /// stretched over the area here, but once it is the handleRect, the Scrollbar sets its
        /// anchors from its value and size.
        /// </summary>
        public static Scrollbar CreateScrollbar(string aScrollbarName, Sprite aSprite, Material aMaterial, Scrollbar.Direction aDirection, Transform aParent)
        {
            var goScrollbar= new GameObject(aScrollbarName);
            goScrollbar.transform.SetParent(aParent);
            var image = goScrollbar.AddComponent<Image>();
            image.sprite = aSprite;
            image.material = aMaterial;
            image.color = new Color(0.5f, 0.5f, 0.5f);
            var scrollbar = goScrollbar.AddComponent<Scrollbar>();
            scrollbar.direction = aDirection;

            var goSlidingArea = new GameObject("SlidingArea");
            var slidingAreaRectTransform = goSlidingArea.AddComponent<RectTransform>();
            slidingAreaRectTransform.SetParent(goScrollbar.transform);
            slidingAreaRectTransform.anchorMin = new Vector2(0,0);
            slidingAreaRectTransform.anchorMax = new Vector2(1,1);
            slidingAreaRectTransform.offsetMin = Vector2.zero;
            slidingAreaRectTransform.offsetMax = Vector2.zero;

            var goHandle = new GameObject(aScrollbarName);
            var handleImage = goHandle.AddComponent<Image>();
            handleImage.material = aMaterial;
            var handleRectTransform = goHandle.GetComponent<RectTransform>();
            handleRectTransform.SetParent(slidingAreaRectTransform);
            handleRectTransform.anchorMin = new Vector2(0,0);
            handleRectTransform.anchorMax = new Vector2(1,1);
            handleRectTransform.offsetMin = Vector2.zero;
            handleRectTransform.offsetMax = Vector2.zero;
            handleImage.sprite = aSprite;
            // The handle, not the background, is the targetGraphic, so color transitions apply to
            // the handle.
            scrollbar.targetGraphic = handleImage;
            scrollbar.handleRect = handleRectTransform;
            goScrollbar.SetLayerOnChildren(LayerMask.NameToLayer("UI"), true);

            return scrollbar;
        }

        /// <summary>
        /// The field's Image is its targetGraphic. The placeholder and text labels are both inset
        /// 1% of the field on every side, have rich text off and keep CreateLabel's black,
        /// centered, best-fit settings. The text is created after the placeholder, so it draws
        /// above it.
        /// </summary>
        public static InputField CreateInputField(string aInputFieldName, int aFontSize, Sprite aSprite, Material aMaterial, Transform aParent)
        {
            var goInputField = new GameObject(aInputFieldName);
            goInputField.transform.SetParent(aParent);
            var inputField = goInputField.AddComponent<InputField>();
            var image = goInputField.AddComponent<Image>();
            image.material = aMaterial;
            image.sprite = aSprite;

            var placeholder = CreateLabel("Placeholder", "Enter value...", aFontSize, goInputField.transform);
            placeholder.supportRichText = false;
            var rectTransform = placeholder.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.01f, 0.01f);
            rectTransform.anchorMax = new Vector2(0.99f, 0.99f);
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            var text = CreateLabel("Text", "", aFontSize, goInputField.transform);
            text.supportRichText = false;
            var textRectTransform = text.GetComponent<RectTransform>();
            textRectTransform.anchorMin = new Vector2(0.01f, 0.01f);
            textRectTransform.anchorMax = new Vector2(0.99f, 0.99f);
            textRectTransform.offsetMin = Vector2.zero;
            textRectTransform.offsetMax = Vector2.zero;

            inputField.targetGraphic = image;
            inputField.textComponent = text;
            inputField.placeholder = placeholder;

            return inputField;
        }

        /// <summary>
        /// The background fills the toggle and is the targetGraphic for transitions. The check mark
        /// is a black Image inset 20% inside the background, and it is the graphic the Toggle shows
        /// or hides with its on state.
        /// </summary>
        public static Toggle CreateToggle(string aToggleName, Sprite aSprite, Material aMaterial, Transform aParent)
        {
            // create parent gameobject with Toggle component
            var goToggle = new GameObject(aToggleName);
            goToggle.transform.SetParent(aParent);
            var toggle = goToggle.AddComponent<Toggle>();

            // create background with Image component 
            var goBackground = new GameObject("Background");
            var backgroundImage = goBackground.AddComponent<Image>();
            backgroundImage.material = aMaterial;
            var backgroundRectTransform = backgroundImage.GetComponent<RectTransform>();
            backgroundRectTransform.SetParent(goToggle.transform);
            backgroundRectTransform.anchorMin = new Vector2(0, 0);
            backgroundRectTransform.anchorMax = new Vector2(1, 1);
            backgroundRectTransform.offsetMin = Vector2.zero;
            backgroundRectTransform.offsetMax = Vector2.zero;
            backgroundImage.sprite = aSprite;

            // create check mark with Image component 
            var goCheckMark = new GameObject("CheckMark");
            var checkmarkImage = goCheckMark.AddComponent<Image>();
            checkmarkImage.material = aMaterial;
            var checkMarkRectTransform = checkmarkImage.GetComponent<RectTransform>();
            checkMarkRectTransform.SetParent(backgroundRectTransform);
            checkMarkRectTransform.anchorMin = new Vector2(0.2f, 0.2f);
            checkMarkRectTransform.anchorMax = new Vector2(0.8f, 0.8f);
            checkMarkRectTransform.offsetMin = Vector2.zero;
            checkMarkRectTransform.offsetMax = Vector2.zero;
            checkmarkImage.sprite = aSprite;
            checkmarkImage.color = Color.black;

            // Set toggle required components
            toggle.targetGraphic = backgroundImage;
            toggle.graphic = checkmarkImage;

            return toggle;
        }

        /// <summary>
        /// Zero offsets leave no margin, so aTransform covers exactly the part of its parent
        /// between the two anchors: anchors (0, 0) and (1, 0.05) give a full-width strip along the
        /// bottom 5%.
        /// </summary>
        public static void SnapToAnchorBounds(RectTransform aTransform, Vector2 aAnchorMin, Vector2 aAnchorMax)
        {
            aTransform.anchorMin = aAnchorMin;
            aTransform.anchorMax = aAnchorMax;
            aTransform.offsetMin = Vector2.zero;
            aTransform.offsetMax = Vector2.zero;
        }
    }
}
