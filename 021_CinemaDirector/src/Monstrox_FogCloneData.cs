/*
 * Enemy data type for the fog clone, with no fields of its own.
 */
using UnityEngine;

public class Monstrox_FogCloneData : EnemyData
{
}
