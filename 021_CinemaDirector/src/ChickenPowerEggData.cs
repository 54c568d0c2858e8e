using UnityEngine;
using BelmeZa;

public class ChickenPowerEggData
{
}
