/*
 * Tuning asset for the chicken conjuration: birth effect, three sound names and a 10-second stun.
 */
using BelmeZa;

public class ChickenConjurationData : ConjurationPhaseData
{
    public RData m_BirthFX;
    public string m_FallSFX = "ChickenConjurationFall_SFX";
    public string m_RoostSFX = "ChickenRooster_SFX";
    public string m_CrackSFX = "ChickenConjurationCrack_SFX";
    public float m_ParalysisDuration = 10f;
}
