using UnityEngine;
using BelmeZa;

public class BeastMasterData : EnemyData
{
}
