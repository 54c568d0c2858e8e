/*
 * Stomper barbarian: a lava gladiator with no changes of its own.
 */
using UnityEngine;
using BelmeZa;

public class StomperBarbarian : LavaGladiator
{
}
