/// <summary>
/// Tuning of the Cloning power.
/// </summary>
public class CloningData : PowerData
{
    public int m_CloneCount;
    public string m_LoopSfxLinkage;
    public float m_LoopSfxSpawnInDuration;
    public int m_CloneMaxHP;
}
