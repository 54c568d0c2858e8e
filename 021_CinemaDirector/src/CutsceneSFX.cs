/// <summary>
/// A sound a cutscene plays by index; looping sounds are faded out when the cutscene ends.
/// </summary>
[System.Serializable]
public class CutsceneSFX
{
    public string m_SoundsToPlay;
    public bool m_IsLooping;
}
