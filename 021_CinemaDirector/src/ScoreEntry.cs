using UnityEngine;

/// <summary>
/// Holds a rank and a list of times for one score; a board entry also names its player, the
/// powers used and the time in milliseconds.
/// </summary>
public class ScoreEntry{
    public int m_Rank;
    public int[] m_Times;
    public int m_Score;
    public string m_Username;
    public EPower[] m_Powers;

    public ScoreEntry() {

    }
}
