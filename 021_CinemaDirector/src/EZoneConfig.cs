/*
 * Serializable pair linking an EZone value to an RData scene entry.
 */
using System;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class EZoneConfig
{
    public EZone m_Zone;
    public RData m_Scene;
}
