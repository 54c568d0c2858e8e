using UnityEngine;
using BelmeZa;

public class CloningData : PowerData
{
}
