/*
 * Stomper warrior visual reference, identical to the lava soldier's.
 */
using UnityEngine;

public class StomperWarriorVisualReference : LavaSoldierVisualReference
{
}
