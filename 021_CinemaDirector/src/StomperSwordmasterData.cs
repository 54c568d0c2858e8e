/*
 * Stomper swordmaster data, the same fields as lava bladedancer data.
 */
using UnityEngine;

public class StomperSwordmasterData : LavaBladedancerData
{
}
