/*
 * Reuses the kamikaze goblin visual reference unchanged and adds no members of its own.
 */
using UnityEngine;
using BelmeZa;

public class HomingGravellerVisualReference : KamikazeGoblinVisualReference 
{

}
