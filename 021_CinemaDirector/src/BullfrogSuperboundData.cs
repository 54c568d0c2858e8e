using UnityEngine;
using BelmeZa;

public class BullfrogSuperboundData : PowerData
{
}
