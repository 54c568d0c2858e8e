/*
 * Tuning values for the shark attack: flat and attack-power damage, delays before searching and
 * after attacking, enemy detection range, spawn distance, the target type killed outright (SMALL
 * by default), FX references and sound names.
 */
using BelmeZa;

public class SharkAttackData : PowerData
{
    public int m_FlatDamage = 100;
    public float m_RatioDamage = 10.0f;
    public float m_WaitBeforeSearchingDelay = 1.2f;
    public float m_WaitAfterAttackDelay = 0.7f;
    public float m_DetectEnemyRange = 2.8f;
    public float m_SpawningDistance = 5f;
    public ETargetType m_TargetToInstantKill = ETargetType.SMALL;
    public RData m_ActivateFx;
    public RData m_GenericCastingFx;

    //SFX
    public string m_AppearSfxLinkage = "SharkAttack_Appear";
    public string m_HitSfxLinkage = "SharkAttack_Hit";
    public string m_LoopingSfxLinkage = "SharkAttack_Loop";
}
