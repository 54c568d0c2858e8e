using UnityEngine;

/// <summary>
/// Holds a rank and a list of times for one score.
/// </summary>
public class ScoreEntry{
    public int m_Rank;
    public int[] m_Times;

    public ScoreEntry() {

    }
}
