using UnityEngine;

// Don't forget to update OndDestroy
public class MacyMechVisualReference : MechVisualReference
{
}
