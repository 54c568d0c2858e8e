/*
 * A popup screen takes a positional object array holding title, description, confirm callback,
 * visible button ids, back action, close callback and optional labels for the update and logout
 * buttons. InitInfos fills the texts, shows only the requested child buttons, and registers one
 * back-button handler with InputManager based on the back action. Each click handler removes that
 * same handler through RemoveBack before hiding the screen through the screen manager.
 */
using UnityEngine;
using System;
using TMPro;
using BelmeZa;

public class GenericPopupInfo : UIScreen
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;

    public GenericPopupButton[] m_ButtonList;
    public EButtonId m_BackAction;

    protected Action mCallback = null;
    protected Action m_CloseCallback = null;

    protected const int TUTORIAL_STEP_TO_BLOCK = 0;

    public override void InitInfos(object a_Infos)
    {
        // Only indices 0 and 1 are required; each later entry is read only when Length reaches it.
        // For example, a 4-entry array sets the callback and buttons, leaves the back action as
        // CANCEL and sets no close callback.
        object[] infosList = (object[])a_Infos;

        Title.text = (string)infosList[0];
        Description.text = (string)infosList[1];
        mCallback = (infosList.Length > 2) ? (Action)infosList[2] : null;
        ActivateButtons((infosList.Length > 3) ? (EButtonId[])infosList[3] : null);
        InitBack((infosList.Length > 4) ? (EButtonId)infosList[4] : EButtonId.CANCEL);
        m_CloseCallback = (infosList.Length > 5) ? (Action)infosList[5] : null;
        // Index 6 relabels every UPDATE button, and index 7 relabels LOGOUT buttons only when that
        // index exists.
        if (infosList.Length > 6)
        {
            for (int i = 0; i < m_ButtonList.Length; i++)
            {
                if (m_ButtonList[i].m_Id == EButtonId.UPDATE)
                {
                    m_ButtonList[i].m_ButtonText.text = (string)infosList[6];
                }
                else if (m_ButtonList[i].m_Id == EButtonId.LOGOUT && infosList.Length > 7)
                {
                    m_ButtonList[i].m_ButtonText.text = (string)infosList[7];
                }
            }
        }
    }

    /// <summary>
    /// A button is shown only when its m_Id appears in the list. A null list hides every button.
    /// For example, {CONFIRM, CANCEL} over buttons CLOSE, CONFIRM and CANCEL shows the last two.
    /// </summary>
    protected void ActivateButtons(EButtonId[] a_ButtonIdList)
    {
        if (a_ButtonIdList == null)
        {
            a_ButtonIdList = new EButtonId[0];
        }

        int buttOffset = m_ButtonList.Length;
        int buttInfosOffset = a_ButtonIdList.Length;

        for (int i = 0; i < buttOffset; i++)
        {
            bool bIsToActivate = false;
            for (int j = 0; j < buttInfosOffset; j++)
            {
                if (m_ButtonList[i].m_Id == a_ButtonIdList[j])
                {
                    bIsToActivate = true;
                    break;
                }
            }

            m_ButtonList[i].gameObject.SetActive(bIsToActivate);
        }
    }

    /// <summary>
    /// The stored m_BackAction decides which handler is registered, and RemoveBack later reads it
    /// again. Ids without a case, such as SMALL_BLUE_RETRY, register nothing.
    /// </summary>
    protected void InitBack(EButtonId a_BackAction)
    {
        m_BackAction = a_BackAction;

        switch (m_BackAction)
        {
            case EButtonId.RESUME:
            case EButtonId.CONFIRM:
            case EButtonId.LOGIN:
            case EButtonId.BIG_RETRY:
            case EButtonId.UPDATE:
                InputManager.Instance.RegisterBackButton(OKButtonClick);
                break;

            case EButtonId.SMALL_RETRY:
                InputManager.Instance.RegisterBackButton(OnSmallRetryClick);
                break;

            case EButtonId.CANCEL:
            case EButtonId.BACK:
                InputManager.Instance.RegisterBackButton(CancelButtonClick);
                break;

            case EButtonId.CLOSE:
                InputManager.Instance.RegisterBackButton(CloseButtonClick);
                break;

            case EButtonId.QUIT:
            case EButtonId.LOGOUT:
                InputManager.Instance.RegisterBackButton(OnQuitButtonClick);
                break;
        }
    }

    /// <summary>
    /// This switch mirrors InitBack, so the handler removed is the one that was registered.
    /// m_BackAction must not change between the two calls.
    /// </summary>
    private void RemoveBack()
    {
        switch (m_BackAction)
        {
            case EButtonId.RESUME:
            case EButtonId.CONFIRM:
            case EButtonId.LOGIN:
            case EButtonId.BIG_RETRY:
            case EButtonId.UPDATE:
                InputManager.Instance.UnregisterBackButton(OKButtonClick);
                break;

            case EButtonId.SMALL_RETRY:
                InputManager.Instance.UnregisterBackButton(OnSmallRetryClick);            
                break;

            case EButtonId.CANCEL:
            case EButtonId.BACK:
                InputManager.Instance.UnregisterBackButton(CancelButtonClick);
                break;

            case EButtonId.CLOSE:
                InputManager.Instance.UnregisterBackButton(CloseButtonClick);
                break;

            case EButtonId.QUIT:
            case EButtonId.LOGOUT:
                InputManager.Instance.UnregisterBackButton(OnQuitButtonClick);
                break;
        }
    }

    void OnBackButtonPressed()
    {

    }

    [ContextMenu("PopulateButtonList")]
    public void PopulateButtonList()
    {
        m_ButtonList = null;
        // With the default overload, only active child buttons are collected.
        m_ButtonList = GetComponentsInChildren<GenericPopupButton>();
    }

    /// <summary>
    /// Cancel runs no callback. When combat is paused, it restores timeScale to 1 and notifies
    /// CombatManager before hiding.
    /// </summary>
    public void CancelButtonClick()
    {
        RemoveBack();
        if (CombatManager.Instance.IsGamePaused())
        {
            Time.timeScale = 1.0f;
            CombatManager.Instance.OnGameResumed();
        }
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }

    /// <summary>
    /// The confirm callback runs before CombatManager's coroutines are stopped and the screen is
    /// hidden.
    /// </summary>
    public void OKButtonClick()
    {
        RemoveBack();
        if (mCallback != null)
        {
            mCallback();
        }
        CombatManager.Instance.StopAllCoroutines();
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }
    /// <summary>
    /// Unlike the other handlers, the close callback runs before the back handler is removed.
    /// </summary>
    public void CloseButtonClick()
    {
        if (m_CloseCallback != null)
        {
            m_CloseCallback();
        }
        RemoveBack();
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }

    public void OnSmallRetryClick()
    {
        // The back registration made for SMALL_RETRY is removed before hiding.
        RemoveBack();
        if (mCallback != null)
        {
            mCallback();
        }
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }

    /// <summary>
    /// The back handler is removed and the application quits without hiding the screen.
    /// </summary>
    public void OnQuitButtonClick()
    {
        RemoveBack();
        Application.Quit();
    }

    public void OnBackgroundClick()
    {
    }

    protected void OnDestroy()
    {
        // RemoveBack uses InputManager.Instance, so both it and base.OnDestroy run only when
        // IsInstantiated is true.
        if (InputManager.IsInstantiated)
        {
            RemoveBack();
            base.OnDestroy();
        }
    }

    /// <summary>
    /// Each GenericPopupButton's m_Id is compared against these values, both for visibility and for
    /// choosing the back handler.
    /// </summary>
    public enum EButtonId
    {
        CLOSE = 0,

        RESUME = 1,
        CONFIRM = 2,

        CANCEL = 3,
        SMALL_RETRY = 4,
        LOGIN = 5,
        BIG_RETRY = 6,
        QUIT = 7,
        BACK = 8,
        UPDATE = 9,
        LOGOUT = 10,
        SMALL_BLUE_RETRY = 11,

    }
}
