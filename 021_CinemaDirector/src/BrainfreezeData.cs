using UnityEngine;
using BelmeZa;

public class BrainfreezeData : PowerData
{
}
