using UnityEngine;
using BelmeZa;

public class DarkDropData : PowerData
{
}
