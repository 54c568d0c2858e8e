using UnityEngine;
using BelmeZa;

public class ChickenPowerData : PowerData
{
}
