/*
 * Shows or hides a notification icon depending on whether any of its steps is active in
 * NotifIconManager. It re-checks when a screen loads, when a listed button is clicked, when a
 * matching blueprint is spent, and on enable when its only step is ClickComboSaved. A screen load
 * can delay the check by m_FrameUpdateDelay frames through the m_FrameUpdate countdown in Update.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotifIcon : MonoBehaviour
{
    /// <summary>
    /// Number of frames to wait after a screen load before updating; 0 updates immediately.
    /// </summary>
    public int m_FrameUpdateDelay = 0;
    public List<ENotifIconStep> m_Step = null;
    public List<ButtonIgloo> m_ResetStatusOnClickBtn = null;
    public ButtonIgloo m_RelatedBtn = null;
    public EScreen[] m_NoUpdateScreen = null;

    private int m_FrameUpdate = 0;
    public bool m_CanRemoveFlow = true;

    private List<UnityAction> m_BtnListener = new List<UnityAction>();

    private void Awake()
    {
        Register();
    }

    private void OnEnable()
    {
        if (m_Step.Count == 1 && m_Step[0] == ENotifIconStep.ClickComboSaved)
        {
            CheckUpdateStatus();
        }
    }

    public void SetStep(ENotifIconStep aStep)
    {
        m_Step.Clear();
        m_Step.Add(aStep);
    }

    public void UpdateStatus()
    {
        // An icon tied to a button that is not interactable is always hidden.
        if (m_RelatedBtn != null && !m_RelatedBtn.interactable)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(NotifIconManager.Instance.CheckAnyStepActive(m_Step, m_CanRemoveFlow));
    }

    public void UpdateStatus(bool aCanRemoveFlow)
    {
        if (m_RelatedBtn != null && !m_RelatedBtn.interactable)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(NotifIconManager.Instance.CheckAnyStepActive(m_Step, aCanRemoveFlow));
    }

    void Register()
    {
        ScreenManager.OnScreenLoaded += OnUILoaded;

        InventoryManager.Instance.OnBluePrintSpent += OnBlueprintSpent;

        for (int i = 0; i < m_ResetStatusOnClickBtn.Count; ++i)
        {
            // The method group binds to the parameterless UpdateStatus. Each delegate is stored so
            // OnDestroy removes the same one, at the same index.
            m_BtnListener.Add(UpdateStatus);
            m_ResetStatusOnClickBtn[i].onClick.AddListener(m_BtnListener[m_BtnListener.Count - 1]);
        }
    }

    void Update()
    {
        if (m_FrameUpdate > 0)
        {
            --m_FrameUpdate;
            // CheckUpdateStatus acts only once the counter reaches zero, so with a delay of 2 the
            // update happens on the second frame.
            CheckUpdateStatus();
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < m_ResetStatusOnClickBtn.Count; ++i)
        {
            m_ResetStatusOnClickBtn[i].onClick.RemoveListener(m_BtnListener[i]);
        }

        m_BtnListener.Clear();

        InventoryManager.Instance.OnBluePrintSpent -= OnBlueprintSpent;

        ScreenManager.OnScreenLoaded -= OnUILoaded;
    }

    protected virtual void OnUILoaded(RData aScreenData, UIScreen aScreen)
    {
        for (int i = 0; i < m_NoUpdateScreen.Length; ++i)
        {
            // Loading any screen listed in m_NoUpdateScreen leaves the icon unchanged.
            if (aScreenData == EScreenMap.Value[m_NoUpdateScreen[i]].m_Screen)
            {
                return;
            }
        }

        m_FrameUpdate = m_FrameUpdateDelay;
        CheckUpdateStatus();
    }

    void OnBlueprintSpent(Blueprint aBlueprint)
    {
        // Ignored when the icon is inactive or the spent blueprint is a vehicle.
        if (!gameObject.activeSelf || aBlueprint.m_BlueprintType == EBlueprintType.Vehicle)
        {
            return;
        }

        for (int i = 0; i < m_Step.Count; ++i)
        {
            NotifIconStep tData = NotifIconManager.Instance.GetStepData(m_Step[i]);

            Blueprint tDataBlueprint = tData.m_Blueprint.target as Blueprint;
            if (tDataBlueprint != aBlueprint)
            {
                continue;
            }

            // Only the first step tied to the spent blueprint decides visibility.
            gameObject.SetActive(NotifIconManager.Instance.CheckStepActive(m_Step[i], m_CanRemoveFlow));
            break;
        }
    }

    void CheckUpdateStatus()
    {
        if (m_FrameUpdate > 0)
            return;
        UpdateStatus(m_CanRemoveFlow);
    }
}
