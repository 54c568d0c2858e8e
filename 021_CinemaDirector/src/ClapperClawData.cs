using UnityEngine;
using BelmeZa;

public class ClapperClawData : PowerData
{
}
