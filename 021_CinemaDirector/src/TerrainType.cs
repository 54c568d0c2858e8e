/*
 * Lists terrain kinds; Count comes last and equals the number before it (3).
 */
using UnityEngine;

public enum TerrainType
{
	Mud = 0,
	Water,
    Grass,
	Count
}
