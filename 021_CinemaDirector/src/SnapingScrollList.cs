/*
 * A list of pooled items that snaps to one item at a time. AddElements fills the controller with
 * pooled elements, optional padding children and one snap position per element. A drag release,
 * the arrow buttons or GoTo pick a target index. Update then animates the controller toward that
 * position along a curve, while the selection follows the nearest position and fires item events,
 * list events and a sound. m_DecelDuration doubles as the animation state: a negative value means
 * idle.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SnapingScrollList : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// OnEndDrag divides the vertical release velocity by this value and rounds the result to
    /// decide how many elements past the nearest one to travel.
    /// </summary>
    public float m_DecelSpeed = 1.0f;
    public float m_ElemHeight = 980.0f;
    public float m_ElemWidth = 550.0f;
    public RectTransform m_Controller;
    public GameObject m_Element;
    public ScrollRect m_ScrollRect;
    /// <summary>
    /// Indexed by the int value of EScrollCause, so it needs one entry per cause.
    /// </summary>
    public float[] m_ScrollDuration;
    public bool m_PaddingElement;
    public AnimationCurve m_Curve;
    public AnimationCurve m_NoScrollCurve;

    public event Action OnHide;
    public event Action OnStartMove;
    public event Action OnDestinationReached;
    public event Action OnSelectedItemChange;

    private Vector2 m_StartPos;
    private Vector2 m_EndPos;
    private List<SnapingScrollListItem> m_Item = new List<SnapingScrollListItem>();
    private List<Vector2> m_ElemPos = new List<Vector2>();
    /// <summary>
    /// -1 means nothing is selected; ClearList and OnDisable reset it to this value.
    /// </summary>
    private int m_SelectedItem = -1;
    private float m_DecelDuration;
    private float m_ElapsedTime;
    private AnimationCurve m_CurrentCurve;

    public ButtonIgloo m_BtnUp;
    public ButtonIgloo m_BtnDown;

    public bool m_ClearListOnDisable = false;

    private const string PADDING_NAME = "Padding";

    private AudioObject m_ElementChangeSFX;

    public List<SnapingScrollListItem> Items
    {
        get { return m_Item; }
    }

    public int SelectedElement
    {
        get { return m_SelectedItem; }
    }

    public void SetSelectedElement(int aElementIndex, bool aInstant)
    {
        if (m_SelectedItem == aElementIndex)
        {
            return;
        }

        // The instant path makes one deselect, one change event and one select. The change event
        // fires before m_SelectedItem updates, so handlers that read SelectedElement still see the
        // old index.
        if (aInstant)
        {
            if (m_SelectedItem != -1)
                m_Item[m_SelectedItem].OnDeselected();

            if (OnSelectedItemChange != null)
                OnSelectedItemChange();

            m_SelectedItem = aElementIndex;

            if (m_Item.Count > m_SelectedItem)
                m_Item[m_SelectedItem].OnSelected();
        }
        else
        {
            // The animated path steps one index at a time, so every item passed gets deselect and
            // select calls and a change event, followed by a single sound. Example: from -1 to 2
            // it visits 0, 1 and 2.
            int tmpSign = Math.Sign(aElementIndex - m_SelectedItem);
            while (m_SelectedItem != aElementIndex)
            {
                if (m_SelectedItem != -1)
                    m_Item[m_SelectedItem].OnDeselected();

                if (OnSelectedItemChange != null)
                    OnSelectedItemChange();

                m_SelectedItem += tmpSign;

                // The count check skips OnSelected for an index past the item list, but the index
                // is still stored.
                if (m_Item.Count > m_SelectedItem)
                    m_Item[m_SelectedItem].OnSelected();
            }

            PlaySelectedItemChangeSound();
        }
    }

    public GameObject GetSelectedElement()
    {
        // Throws when nothing is selected, because the index is then -1.
        return m_Item[SelectedElement].gameObject;
    }

    public GameObject GetElementAtIndex(int aIndex)
    {
        if (aIndex >= m_Item.Count || aIndex < 0)
        {
            return null;
        }

        return m_Item[aIndex].gameObject;
    }

    void Awake()
    {
        m_DecelDuration = -1;

        // A deceleration rate of zero stops the ScrollRect's own inertia after release, leaving
        // the motion to the snap animation in Update.
        m_ScrollRect.decelerationRate = 0.0f;
    }

    void OnDisable() {
        if(m_ClearListOnDisable) {
            m_DecelDuration = -1;
            m_SelectedItem = -1;
            ClearList();
        }
    }

    void Update()
    {
        if (m_DecelDuration < 0)
        {
            return;
        }

        m_ElapsedTime += Time.deltaTime;

        float ratio = m_ElapsedTime / m_DecelDuration;
        // At the end, ratio is clamped to 1 and the duration is set negative. This frame still
        // applies the exact end position, and later frames return early.
        if (ratio >= 1.0f)
        {
            ratio = 1.0f;
            m_DecelDuration = -1;

            if (OnDestinationReached != null)
                OnDestinationReached();

            UpdateArrowState();
        }

        m_Controller.anchoredPosition = Vector2.Lerp(m_StartPos, m_EndPos, m_CurrentCurve.Evaluate(ratio));

        // The selection follows whichever snap position is nearest the controller, so it changes
        // during the animation and not only at the end.
        SetSelectedElement(GetNearestElement(), false);
    }

    private void PlaySelectedItemChangeSound()
    {
        // The completion callback clears this reference.
        m_ElementChangeSFX = GameAudioManager.Instance.Play2DSound("Sliding_Options");

        if (m_ElementChangeSFX != null)
        {
            m_ElementChangeSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => {
                m_ElementChangeSFX = null;
            });
        }
    }

    public void UpdateArrowState()
    {
        // Between the end of the gem tutorial and the end of the equipment tutorial, both arrows
        // stay disabled. Otherwise Up is disabled on the first item and Down on the last.
        if (OnboardingManager.Instance.IsGemTutorialFinish && !OnboardingManager.Instance.IsEquipmentTutorialFinished)
        {
            DeactivateArrow();
        }
        else
        {
            if (m_BtnUp != null)
                m_BtnUp.interactable = !(m_SelectedItem == 0);

            if (m_BtnDown != null)
                m_BtnDown.interactable = !(m_SelectedItem == m_Item.Count - 1);
        }
    }

    private void DeactivateArrow()
    {
        if (m_BtnUp != null)
            m_BtnUp.interactable = false;

        if (m_BtnDown != null)
            m_BtnDown.interactable = false;
    }

    private int GetElemCount()
    {
        // AddElements places one padding child before the elements and one after, so these two are
        // left out of the count.
        int result = m_Controller.childCount;

        if (m_PaddingElement)
        {
            result -= 2;
        }

        return result;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        DeactivateArrow();

        // Stops any running snap so the drag controls the position. The current selection must be
        // a valid index, since its OnStartMove is called.
        m_DecelDuration = -1;

        if (OnStartMove != null)
            OnStartMove();

        m_Item[m_SelectedItem].OnStartMove();
    }

    public void OnEndDrag(PointerEventData data)
    {
        int nearest = GetNearestElement();

        // Example: velocity.y 2400 with m_DecelSpeed 1000 rounds to 2, so from nearest 3 the
        // target is 5, clamped to the last index.
        int upIndex = Mathf.RoundToInt(m_ScrollRect.velocity.y / m_DecelSpeed);

        int elementIndex = Mathf.Clamp(nearest + upIndex, 0, m_ElemPos.Count - 1);
        GoTo(elementIndex, false, EScrollCause.UserScroll);
    }

    public void SelectGemElemUp()
    {
        GoTo(SelectedElement - 1, false, EScrollCause.Arrow);
    }

    public void SelectGemElemDown()
    {
        GoTo(SelectedElement + 1, false, EScrollCause.Arrow);
    }

    //aElement must be INDEX in the list!!
    public void GoTo(int aElement, bool aInstant, EScrollCause aScrollCause = EScrollCause.Other)
    {
        int maxElemCount = GetElemCount();
        if (maxElemCount <= 0)
        {
            return;
        }

        // The index wraps, then clamps. With 4 elements, 5 becomes 1 and 4 becomes 0, so Down on
        // the last item goes to the first. -1 % 4 is -1 in C#, which clamps to 0, so Up on the
        // first item stays there.
        int pos = aElement % maxElemCount;
        aElement = Mathf.Clamp(pos, 0, maxElemCount - 1);

        m_CurrentCurve = (aScrollCause == EScrollCause.UserScroll ? m_Curve : m_NoScrollCurve);

        if (aInstant)
        {
            SetSelectedElement(aElement, true);
            m_Controller.anchoredPosition = m_ElemPos[aElement];
            UpdateArrowState();
        }
        else
        {
            if (OnStartMove != null)
                OnStartMove();

            DeactivateArrow();

            // A user drag has already called OnStartMove in OnBeginDrag. Other causes need a valid
            // current selection here.
            if (aScrollCause != EScrollCause.UserScroll)
            {
                m_Item[m_SelectedItem].OnStartMove();
            }

            m_StartPos = m_Controller.anchoredPosition;
            m_EndPos = m_ElemPos[aElement];
            float duration = m_ScrollDuration[(int)aScrollCause];

            // For Other, the per-step duration is scaled by the distance. Example: 0.2 per step
            // from 1 to 4 gives 0.6 s. A target equal to the selection gives 0, so Update finishes
            // on the next frame.
            if (aScrollCause == EScrollCause.Other)
                duration *= Math.Abs(m_SelectedItem - aElement);

            m_DecelDuration = duration;

            m_ElapsedTime = 0;
        }
    }

    public List<GameObject> AddElements(int aCount, EFX aElementType)
    {
        if (m_PaddingElement)
        {
            AddPadding();
        }

        List<GameObject> newElements = new List<GameObject>();

        for (int i = 0; i < aCount; i++)
        {
            // Elements come from the FX pool, keyed through FXToRDataMapper under the "UISpecific"
            // pool name. Each element should carry a SnapingScrollListItem, or a null is added to
            // m_Item.
            GameObject newElement = FXManager.Instance.GetFromPool(FXToRDataMapper.Value[aElementType], "UISpecific");

            newElement.transform.SetParent(m_Controller);

            newElement.transform.localScale = new Vector3(1, 1, 1);
            newElement.transform.localPosition = Vector3.zero;

            newElements.Add(newElement);

            m_Item.Add(newElement.GetComponent<SnapingScrollListItem>());
        }

        if (m_PaddingElement)
        {
            AddPadding();
        }

        Vector2 controllerPos;

        if (m_ScrollRect.vertical)
        {
            // Vertical example: height 980 and 3 elements give positions y = -980, 0 and 980,
            // centered on zero.
            controllerPos = new Vector2(0, (aCount - 1) * (-m_ElemHeight / 2));

            for (int i = 0; i < aCount; i++)
            {
                m_ElemPos.Add(controllerPos + new Vector2(0, (m_ElemHeight) * i));
            }
        }
        else
        {
            // Horizontal example: width 550 and 3 elements give positions x = 275, -275 and -825.
            controllerPos = new Vector2(m_ElemWidth / 2, 0);

            for (int i = 0; i < aCount; i++)
            {
                m_ElemPos.Add(controllerPos - new Vector2((m_ElemWidth) * i, 0));
            }
        }

        return newElements;
    }

    private void AddPadding()
    {
        // ClearList finds padding children again by this name.
        GameObject newElement = new GameObject(PADDING_NAME, typeof(RectTransform));

        newElement.transform.SetParent(m_Controller);

        newElement.transform.localScale = new Vector3(1, 1, 1);
        newElement.transform.localScale = Vector3.zero;

        LayoutElement layoutElem = newElement.AddComponent<LayoutElement>();

        layoutElem.minHeight = m_ElemHeight / 2;
        layoutElem.minHeight = (980f - 30f) / 2;
    }

    public void ClearList()
    {
        for (int i = m_Controller.childCount - 1; i >= 0; i--)
        {
            GameObject child = m_Controller.GetChild(i).gameObject;

            if (child.name == PADDING_NAME)
            {
                // Immediate destruction lowers childCount at once, which GetElemCount reads if the
                // list is refilled in the same frame.
                GameObject.DestroyImmediate(child);
            }
        }

        for (int i = 0; i < m_Item.Count; i++)
        {
            // Items are returned to the pool through their ReturnToPool override rather than being
            // destroyed.
            m_Item[i].ReturnToPool();
        }

        m_ElemPos.Clear();
        m_Item.Clear();

        m_DecelDuration = -1;
        m_SelectedItem = -1;
    }

    private int GetNearestElement()
    {
        float dst = float.MaxValue;
        int nearest = -1;
        for (int i = 0; i < m_ElemPos.Count; i++)
        {
            // Squared distance ranks positions the same way as distance. The strict less-than
            // keeps the lower index on ties, and an empty list returns -1.
            float newDst = (m_Controller.anchoredPosition - m_ElemPos[i]).sqrMagnitude;

            if (newDst < dst)
            {
                dst = newDst;
                nearest = i;
            }
        }

        return nearest;
    }

    public void Hide()
    {
        if (OnHide != null)
            OnHide();
	}

    private void ActivateAllChild()
    {
        gameObject.SetActive(true);
        // Passing true includes inactive children, so the whole hierarchy is switched on.
        Transform[] trans = gameObject.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i].gameObject.SetActive(true);
        }
    }

    private Vector3 GetChildPos(int aIndex)
    {
        return m_Controller.GetChild(aIndex).localPosition;
    }
}
