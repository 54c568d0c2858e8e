/*
 * Lava bladedancer variant whose attack range is fixed at 6 units.
 */
using UnityEngine;
using BelmeZa;

public class StomperSwordmaster : LavaBladedancer
{
    protected override float GetAttackRange()
    {
        return 6.0f;
    }
}
