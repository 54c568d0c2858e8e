/// <summary>
/// A navigation entry: a screen and the parameters it was shown with.
/// </summary>
public class ScreenInfo
{
    private readonly EScreen m_ScreenType;
    private readonly object[] m_ScreenParams;

    public ScreenInfo(EScreen aScreenType, object[] aScreenParams = null)
    {
        m_ScreenType = aScreenType;
        m_ScreenParams = aScreenParams;
    }

    public EScreen ScreenType
    {
        get { return m_ScreenType; }
    }

    public object[] ScreenParams
    {
        get { return m_ScreenParams; }
    }
}
