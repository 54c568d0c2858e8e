/*
 * Fighter visuals, inheriting the flamewalker's attack sampler and flame anchor.
 */
using UnityEngine;

public class SpiderFighterVisualReference : SpiderFlamewalkerVisualReference
{
}
