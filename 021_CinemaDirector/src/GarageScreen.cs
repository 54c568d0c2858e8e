/*
 * Hosts the two garage sub-screens, the menu and the interaction part, and keeps exactly one of
 * them active at a time. Switching raises OnNewGarageScreenPartShown with the new part. The shared
 * back button forwards to whichever part is current, so one of the Activate methods must run
 * before it is pressed. Camera transitions reported by GarageManager toggle a configurable set of
 * buttons and, when they end, fire a one-shot callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GarageScreen : BelmeZa.UIScreen
{
    [HideInInspector]
    private AbstractGarageScreenPart m_CurrentGarageScreenPart;
    public AbstractGarageScreenPart CurrentGarageScreenPart
    {
        get { return m_CurrentGarageScreenPart; }
        // The event is raised only through this setter, so assigning the field directly would skip
        // its listeners.
        private set
        {
            m_CurrentGarageScreenPart = value;
            if(OnNewGarageScreenPartShown != null)
            {
                OnNewGarageScreenPartShown.Invoke(value);
            }
        }
    }

    public GarageMenuScreenPart m_MenuPart = null;
    public GarageInteractionScreenPart m_InteractionPart = null;
    public ButtonIgloo m_BackButton = null;

    public event Action<AbstractGarageScreenPart> OnNewGarageScreenPartShown;

    /// <summary>
    /// This is a one-shot callback: it is invoked at the end of the next camera transition and then
    /// cleared, so it must be set again for each transition.
    /// </summary>
    public Action m_CallbackOnCameraTransitionDone = null;
    public List<ButtonIgloo> m_ButtonsToToggleInteractable = new List<ButtonIgloo>();

    protected void Start()
    {
        GarageManager.Instance.OnCameraTransitionStart += OnCameraTransitionStart;
        GarageManager.Instance.OnCameraTransitionEnded += OnCameraTransitionEnded;
    }

    protected void OnDestroy()
    {
        if (GarageManager.IsInstantiated)
        {
            GarageManager.Instance.OnCameraTransitionStart -= OnCameraTransitionStart;
            GarageManager.Instance.OnCameraTransitionEnded -= OnCameraTransitionEnded;
        }

        base.OnDestroy();
    }

    public void ActivateMenu()
    {
        m_MenuPart.gameObject.SetActive(true);
        m_InteractionPart.gameObject.SetActive(false);
        CurrentGarageScreenPart = m_MenuPart;
    }

    public void ActivateInteraction()
    {
        m_MenuPart.gameObject.SetActive(false);
        m_InteractionPart.gameObject.SetActive(true);
        CurrentGarageScreenPart = m_InteractionPart;
    }

    public void BackButtonClick()
    {
        m_CurrentGarageScreenPart.BackButtonClick();
    }

    private void OnCameraTransitionStart()
    {
        ToggleButtons(false);
    }

    private void OnCameraTransitionEnded()
    {
        ToggleButtons(true);

        if (m_CallbackOnCameraTransitionDone != null)
        {
            m_CallbackOnCameraTransitionDone.Invoke();
            m_CallbackOnCameraTransitionDone = null;
        }
    }

    private void ToggleButtons(bool aState)
    {
        for (int i = 0; i < m_ButtonsToToggleInteractable.Count; ++i)
        {
            m_ButtonsToToggleInteractable[i].interactable = aState;
        }
    }
}
