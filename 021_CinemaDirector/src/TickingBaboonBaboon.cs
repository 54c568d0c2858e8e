/*
 * Holds scene references to the baboon's animator and its bomb attach point.
 */
using UnityEngine;
using BelmeZa;

public class TickingBaboonBaboon : MonoBehaviour
{
    public Animator m_Animator = null;
    public Transform m_BombTransform = null;
}
