using System;

/// <summary>
/// What a toast shows: sprite, title and description (an empty one is hidden), the panel to use,
/// how long it stays, and who is told when it has gone.
/// </summary>
public class GeneralToastData
{
    public enum EUiIndexPointer
    {
        Default,
        Quest,
        Zone,
        Sonar,
        Shop
    }

    public string m_SpriteName;
    public string m_TitleText;
    public string m_DescriptionText;
    public EUiIndexPointer m_UiIndexPointer;
    public float m_DisplayTimeMaximum;
    public Action<GeneralToast> m_RemoveCallback;
}
