using UnityEngine;
using BelmeZa;

public class BeastMasterVehicleData : EnemyData
{
}
