/*
 * Stormwalker visual reference, with nothing added to the flamewalker's.
 */
using UnityEngine;

public class SpiderStormwalkerVisualReference : SpiderFlamewalkerVisualReference
{
}
