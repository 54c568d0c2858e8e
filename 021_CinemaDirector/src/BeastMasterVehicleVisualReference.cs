using UnityEngine;
using BelmeZa;

public class BeastMasterVehicleVisualReference : EnemyVisualReference
{
}
