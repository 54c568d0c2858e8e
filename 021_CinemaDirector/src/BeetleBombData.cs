using UnityEngine;
using BelmeZa;

public class BeetleBombData : PowerData
{
}
