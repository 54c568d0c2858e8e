using UnityEngine;
using BelmeZa;

public class CrocTearsData : PowerData
{
}
