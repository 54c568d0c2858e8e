/*
 * Tuning for the orb power: orb count, healing fraction per orb, orb prefab, ring center and
 * radius, activation FX and loop sound.
 */
using BelmeZa;
using UnityEngine;
using System;

public class UltraArmourAwesomeSauceData : PowerData
{
    public int OrbCount = 0;
    [Range(0f, 1f)]
    public float HealthPercentByOrb = 0.0f;

    public RData OrbGameObject = null;

    public Vector3 m_RotationCenter = new Vector3(0.0f, 1.0f, 0.0f);
    public float m_RotationRadius = 3.0f;


    //FX
    public RData m_ActivateFX;
    public string m_LoopSfxLinkage = "MagicLoop_Sfx";
}
