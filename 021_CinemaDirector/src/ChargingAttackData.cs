using UnityEngine;
using BelmeZa;

public class ChargingAttackData : PowerData
{
}
