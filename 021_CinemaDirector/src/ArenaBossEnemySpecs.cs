using BelmeZa;

/// <summary>
/// One featured boss of the weekly arena rotation, with its weaknesses and its screen art.
/// </summary>
[System.Serializable]
public class ArenaBossEnemySpecs
{
    public EEnemy m_Enemy;
    public EElement[] m_Weaknesses;
    public EPower m_MerlokPowerWeakness = EPower.NONE;
    public RData m_ImageFG_SD;
    public RData m_ImageBG_SD;
    public RData m_ImageFG_HD;
    public RData m_ImageBG_HD;
}
