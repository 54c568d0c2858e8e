/*
 * Empty MechVisualReference subclass that adds no slots or behaviour.
 */
using UnityEngine;

public class LanceMechVisualReference : MechVisualReference
{
}
