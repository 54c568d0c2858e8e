using UnityEngine;
using BelmeZa;

public class BladeOfBraveryData : PowerData
{
}
