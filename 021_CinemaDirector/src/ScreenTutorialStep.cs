using BelmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A step on a screen: once the monitored screen is loaded, its dialog is shown and its button
/// (found by name) is marked; a click on it completes the step.
/// </summary>
public class ScreenTutorialStep : AbstractTutorialStep
{
    public EScreen m_MonitoredScreen;
    public string m_ButtonName;
    public TutorialArrowScreen.ArrowOrientation m_ArrowOrientation = TutorialArrowScreen.ArrowOrientation.Down;
    public float m_ArrowOffset;

    protected Button mTutorialButton;
    protected UnityAction mTutorialButtonListener;

    public override EScreen CurrentMonitoredScreen
    {
        get { return m_MonitoredScreen; }
    }

    public override void Begin(bool aReset = false)
    {
        base.Begin(aReset);
        ScreenManager.OnScreenLoaded += OnNewUILoaded;
        RData vScreenData = EScreenMap.Value[m_MonitoredScreen].m_Screen;
        UIScreen vScreen = ScreenManager.Instance.GetScreen(vScreenData);
        if (vScreen != null)
        {
            OnNewUILoaded(vScreenData, vScreen);
        }
    }

    protected virtual void OnNewUILoaded(RData aScreenData, UIScreen aScreen)
    {
        if (aScreenData == EScreenMap.Value[m_MonitoredScreen].m_Screen)
        {
            ScreenManager.OnScreenLoaded -= OnNewUILoaded;
            if (mDialogList != null && mDialogList.Count > 0)
            {
                ShowDialog();
            }
            DoSetupButtonTrigger();
        }
    }

    /// <summary>
    /// Finds the button in the monitored screen, listens to it and marks it; false when the screen
    /// or the button is not there.
    /// </summary>
    protected virtual bool DoSetupButtonTrigger()
    {
        UIScreen vScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[m_MonitoredScreen].m_Screen);
        Transform vButton = vScreen == null ? null : vScreen.transform.FindChildByName(m_ButtonName);
        mTutorialButton = vButton == null ? null : vButton.GetComponent<Button>();
        if (mTutorialButton == null)
        {
            return false;
        }
        mTutorialButtonListener = OnTutorialButtonClick;
        mTutorialButton.onClick.AddListener(mTutorialButtonListener);
        Camera vCamera = vScreen.m_ScreenCameras != null && vScreen.m_ScreenCameras.Count > 0 ? vScreen.m_ScreenCameras[0] : null;
        MonoSingleton<TutorialManager>.Instance.ShowTutorialArrowAndTouchScreenMarker(vButton, vCamera, m_ArrowOrientation, m_ArrowOffset);
        return true;
    }

    public virtual void OnTutorialButtonClick()
    {
        mTutorialButton.onClick.RemoveListener(mTutorialButtonListener);
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        MonoSingleton<DialogManager>.Instance.HideDialog();
        ValidateCompletion();
    }

    /// <summary>
    /// The step's goal is reached.
    /// </summary>
    protected void ValidateCompletion()
    {
        Complete();
    }

    protected override void OnDialogCompleted()
    {
    }

    public override void Complete()
    {
        ScreenManager.OnScreenLoaded -= OnNewUILoaded;
        base.Complete();
    }
}
