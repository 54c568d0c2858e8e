/*
 * Stomper barbarian data, the same fields as lava gladiator data.
 */
using UnityEngine;

public class StomperBarbarianData : LavaGladiatorData
{
}
