using UnityEngine;
using BelmeZa;

public class ArenaCombatController : MonoSingleton<ArenaCombatController>
{
}
