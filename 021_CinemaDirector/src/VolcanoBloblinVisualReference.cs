/*
 * Scene anchors for the breath: mouth object, fire bone and glow position.
 */
using UnityEngine;
using BelmeZa;

public class VolcanoBloblinVisualReference : FirestarterBloblinVisualReference
{
    public GameObject m_FireBreathMouth;
    public Transform m_FireBreathFireBone;
    public Transform m_GlowPos;
}
