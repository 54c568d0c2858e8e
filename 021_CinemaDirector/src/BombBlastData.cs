using UnityEngine;
using BelmeZa;

public class BombBlastData : PowerData
{
}
