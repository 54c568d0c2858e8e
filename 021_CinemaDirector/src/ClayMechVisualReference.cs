/*
 * Extends MechVisualReference with three public Transform slots and nothing else.
 */
using UnityEngine;

public class ClayMechVisualReference : MechVisualReference
{
    public Transform m_TopShield;
    public Transform m_LeftShield;
    public Transform m_RightShield;
}
