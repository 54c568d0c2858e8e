using UnityEngine;
using BelmeZa;

public class BoomerangData : PowerData
{
}
