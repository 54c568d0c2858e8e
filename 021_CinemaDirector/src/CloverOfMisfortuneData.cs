using UnityEngine;
using BelmeZa;

public class CloverOfMisfortuneData : PowerData
{
}
