/*
 * ScriptableObject asset of tuning values for the sonar ping, the stud hologram, the tutorial
 * delay, stud spawn weights per zone, stud colours and the fortrex camera shake; it holds data
 * only.
 */
using UnityEngine;

public class SonarData : ScriptableObject
{
    [Tooltip("Cooldown between each sonar ping, in seconds")]
    public float m_SonarCooldown = 3f;
    [Tooltip("Duration of Sonar fx")]
    public float m_SonarDuration = 3f;
    [Tooltip("Size of Sonar ping")]
    public int m_SonarSize = 80;

    [Tooltip("Duration of wich we see the holowgram of the stud when not in range")]
    public float m_StudHolowgramDuration = 5f;

    [Tooltip("Tuto appears after X seconds")]
    public int m_TutoNoInputDelay = 15;


    //Order -> Red,Blue,White,Green,Yellow,Bronze,Silver,Gold
    [Header("Red,Blue,White,Green,Yellow,Bronze,Silver,Gold")]
    public int[] m_KnightoniaSpawnChance = { 20, 20, 20, 20, 20, 00, 00, 00 };
    /// <summary>
    /// Each zone array has eight entries in the header's colour order, and each row sums to 100:
    /// for example Aurumville is 5 × 10 + 50 and Rockland is 5 × 2 + 20 + 20 + 50.
    /// </summary>
    public int[] m_AurumvilleSpawnChance = { 10, 10, 10, 10, 10, 50, 00, 00 };
    public int[] m_WastelandSpawnChance = { 05, 05, 05, 05, 05, 25, 50, 00 };
    public int[] m_RocklandSpawnChance = { 02, 02, 02, 02, 02, 20, 20, 50 };

    [Header("Stud Color")]
    public Color m_RedColor = new Color(1f,0f,0f);
    public Color m_GreenColor = new Color(0f, 1f, 0f);
    public Color m_BlueColor = new Color(0f, 0f, 1f);
    public Color m_WhiteColor = new Color(1f, 1f, 1f);
    public Color m_YellowColor = new Color(1f, 1f, 0f);
    public Color m_GoldColor = new Color(1f, 1f, 0.5f);
    public Color m_SilverColor = new Color(0.8f, 0.8f, 0.8f);
    public Color m_BronzeColor = new Color(0.5f, 0.3f, 0.1f);

    [Header("fortrexShakeValues")]
    public float m_FortrexShakeDuration = 0.3f;
    public float m_FortrexShakeIntensity = 10.0f;
    public float m_FortrexShakeDamping = 0.97f;
}
