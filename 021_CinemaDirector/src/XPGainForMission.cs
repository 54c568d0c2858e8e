/// <summary>
/// XP rates of one mission difficulty, as fractions of the current level's XP span.
/// </summary>
[System.Serializable]
public class XPGainForMission
{
    public float m_MissionCompleted;
    public float m_ChallengeCompleted;
}
