using UnityEngine;
using BelmeZa;

public class DazzlingLureData : PowerData
{
}
