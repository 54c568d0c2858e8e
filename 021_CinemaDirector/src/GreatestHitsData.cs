/*
 * Intro FX and wait time before GreatestHitsPower replays another power.
 */
using UnityEngine;
using BelmeZa;

public class GreatestHitsData : PowerData
{

    public RData m_GreatestHitsFX;

    public float m_MusicFXDuration = 2.0f;
}
