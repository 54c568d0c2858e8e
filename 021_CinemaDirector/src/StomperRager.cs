/*
 * Stomper rager: a lava berserker with no changes of its own.
 */
using UnityEngine;
using BelmeZa;

public class StomperRager : LavaBerserker
{
}
