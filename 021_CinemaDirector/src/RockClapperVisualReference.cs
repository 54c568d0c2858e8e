/*
 * Visual references for the rock clapper, unchanged from MagmaClapperVisualReference.
 */
using BelmeZa;
using UnityEngine;

public class RockClapperVisualReference : MagmaClapperVisualReference
{

}
