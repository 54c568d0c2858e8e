using UnityEngine;
using BelmeZa;

public class CombatZoneEntrance : MonoBehaviour
{
}
