/// <summary>
/// A navigation entry: a level and the screen that was open in it (may be null).
/// </summary>
public class LevelInfo
{
    private readonly EScene m_Level;
    private readonly ScreenInfo m_OpenedScreenInfo;

    public LevelInfo(EScene aLevel, ScreenInfo aOpenedScreenInfo)
    {
        m_Level = aLevel;
        m_OpenedScreenInfo = aOpenedScreenInfo;
    }

    public EScene Level
    {
        get { return m_Level; }
    }

    public ScreenInfo OpenedScreenInfo
    {
        get { return m_OpenedScreenInfo; }
    }
}
