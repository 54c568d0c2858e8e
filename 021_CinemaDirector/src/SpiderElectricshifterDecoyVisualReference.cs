/*
 * Electric decoy visuals, inheriting the fire decoy's explosion anchor unchanged.
 */
using BelmeZa;
using UnityEngine;

public class SpiderElectricshifterDecoyVisualReference : SpiderFireshifterDecoyVisualReference
{
}
