/*
 * Lazily loaded map from each EEnemy to its resource reference and enemy data.
 */
using UnityEngine;
using BelmeZa;

public class EEnemyMap : EnumMapper<EEnemy, RData>
{
    private static EEnemyMap m_Mapper = null;

    public static EEnemyMap Value
    {
        get
        {
            // Cached after the first load; a failed cast leaves null, so loading repeats on the
            // next access.
            if (m_Mapper == null)
            {
                m_Mapper = (new RData("2612a6cff205af84090a657025f6ea18").target as EEnemyMap);
            }
            return m_Mapper;
        }
    }

    public static RData GetValue(EEnemy aKey)
    {
        return Value[aKey];
    }

    public static EnemyData GetEnemyData(EEnemy aKey)
    {
        return Value[aKey].target as EnemyData;
    }
}
