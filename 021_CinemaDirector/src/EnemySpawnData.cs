#if UNITY_EDITOR
#define TO_STRING
#endif // #define UNITY_EDITOR

using System;
using UnityEngine;

[Serializable]
public class EnemySpawnData
{                                       //NE PAS REORDERER OU AJOUTER AU MILIEU, LA SERIALISATION OPTIMISE PREND LES VALEURS DANS L'ORDRE
    public EEnemy Enemy;
    public int SpawnPointToUse;
    public bool IsElite;
    public float EliteHealthBonusPercent;
    public float EliteAttackBonusPercent;
    public float EliteSizeBonusPercent;
    public bool m_StoneArmor;
    public bool m_RegeneratingArmor;
    public float m_EliteDamageReductionPercentMultiplier = 1.0f;
}
