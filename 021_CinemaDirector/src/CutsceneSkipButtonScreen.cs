using System;
using BelmeZa;

/// <summary>
/// The skip button shown over a cutscene; it is given the cutscene's skip action.
/// </summary>
public class CutsceneSkipButtonScreen : UIScreen
{
    private Action m_SkipAction;

    public override void InitInfos(object aInfos)
    {
        base.InitInfos(aInfos);
        m_SkipAction = aInfos as Action;
    }

    /// <summary>
    /// The button: skips the cutscene and hides itself.
    /// </summary>
    public void OnSkipClicked()
    {
        Action vSkipAction = m_SkipAction;
        HideCutsceneSkipButton();
        if (vSkipAction != null)
        {
            vSkipAction();
        }
    }

    public void HideCutsceneSkipButton()
    {
        m_SkipAction = null;
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }
}
