/*
 * Warden visual reference, the same samplers as the spider guard's.
 */
using UnityEngine;

public class SpiderWardenVisualReference : SpiderGuardVisualReference
{
}
