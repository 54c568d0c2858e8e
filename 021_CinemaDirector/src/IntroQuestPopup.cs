/*
 * Popup that shows a localized quest-introduction title and description and closes through Hide or
 * the back button, then invokes an Action the caller supplied. InitInfos stores that Action. Awake
 * fills the texts and registers Hide for the back button. Hide and OnDestroy both unregister it.
 */
using System;
using BelmeZa;
using TMPro;

public class IntroQuestPopup : UIScreen
{
    public TextMeshProUGUI m_Title;
    public TextMeshProUGUI m_Description;
    private Action m_Callback;

#region Constants
    private const string TITLE_LOC = "Quest/IntroductionPopup/Title";
    private const string DESC_LOC = "Quest/IntroductionPopup/Desc";
#endregion

    public override void InitInfos(object aInfos)
    {
        // The infos object must be an Action or null; any other type throws InvalidCastException
        // here.
        m_Callback = (Action)aInfos;
        base.InitInfos(aInfos);
    }

    public void Awake()
    {
        m_Title.text = I2.Loc.LocalizationManager.GetTermTranslation(TITLE_LOC);
        m_Description.text = I2.Loc.LocalizationManager.GetTermTranslation(DESC_LOC);

        MonoSingleton<InputManager>.Instance.RegisterBackButton(Hide);
    }

    public void Hide()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);

        if (m_Callback != null)
        {
            m_Callback();
        }
    }

    void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(Hide);
        base.OnDestroy();
    }
}
