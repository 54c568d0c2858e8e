/*
 * Holds inspector references to an Animator and a SimpleFollow; it has no logic of its own.
 */
using UnityEngine;

public class ThunderingThrashHead : BelmeZa.UnityBehaviour
{
    public Animator m_Animator;
    public SimpleFollow m_Follow;
}
