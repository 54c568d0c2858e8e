/*
 * Stomper rager visual reference, identical to the lava berserker's.
 */
using UnityEngine;

public class StomperRagerVisualReference : LavaBerserkerVisualReference
{
}
