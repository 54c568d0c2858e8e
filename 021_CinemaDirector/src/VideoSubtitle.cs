/// <summary>
/// Plain data for one subtitle cue: a silent gap, then a display time, both in milliseconds as
/// VideoSubtitles times them, and the text.
/// </summary>
public class VideoSubtitle
{
    public float m_EmptyDuration;
    public float m_SpeakDuration;
    public string m_Text;

    public VideoSubtitle(float aEmptyDuration = 0f, float aSpeakDuration = 0f, string aText = "Hello world!")
    {
        m_EmptyDuration = aEmptyDuration;
        m_SpeakDuration = aSpeakDuration;
        m_Text = aText;
    }
}
