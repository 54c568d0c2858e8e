/*
 * Plain data holder pairing a level with an unlocked tier for each of three parts.
 */
using UnityEngine;
using BelmeZa;

public class KnightVehicleProgression
{
	public uint Part1Level;
	public uint Part1UnlockedTier;


	public uint Part2Level;
	public uint Part2UnlockedTier;

	public uint Part3Level;
	public uint Part3UnlockedTier;
}
