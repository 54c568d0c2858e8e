/*
 * Gives the rock thrower its own visual reference type, adding nothing to the inherited one.
 */
using UnityEngine;

public class PebblerRockthrowerVisualReference : DynamiteScurrierVisualReference {

}
