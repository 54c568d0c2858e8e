/*
 * Enemy data holding the death effect that UnluckySquirebot.SetupEnemy spawns.
 */
using BelmeZa;
using UnityEngine;

public class UnluckySquirebotData : EnemyData
{
    public RData m_DeathFX;

}
