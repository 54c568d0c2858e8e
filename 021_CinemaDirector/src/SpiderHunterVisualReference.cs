/*
 * Hunter visual reference, with nothing added to the spider fighter's.
 */
using UnityEngine;

public class SpiderHunterVisualReference : SpiderFighterVisualReference
{
}
