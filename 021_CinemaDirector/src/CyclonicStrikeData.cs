using UnityEngine;
using BelmeZa;

public class CyclonicStrikeData : PowerData
{
}
