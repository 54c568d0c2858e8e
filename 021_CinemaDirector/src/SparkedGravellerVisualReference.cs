/*
 * Adds nothing to the fiery goblin visual reference it extends.
 */
using UnityEngine;

public class SparkedGravellerVisualReference : FieryGoblinVisualReference
{}
