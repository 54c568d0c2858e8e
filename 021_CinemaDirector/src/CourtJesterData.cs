/*
 * Holds the tuning for the court jester power. This includes effect resources and start colors for
 * the casting effect, damage and attack-power values, and the blast range. It also has the
 * dynamite flight time and arc height, and sound names.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class CourtJesterData : PowerData
{
    [RLink("CourtJesterFX")]
    public RData m_CastingFX;

    public List< FXColor > m_Colors;

    [RLink("JestroCarpet")]
    public RData m_CarpetFX;

    [RLink("JestroMain")]
    public RData m_JestroFX;

    [RLink("JestroCastingPuff")]
    public RData m_CastingPuffFX;

    [RLink("SurpriseBoxFX")]
    public RData m_SurpriseBoxFX;

    [RLink("JestroDynamite")]
    public RData m_DynamiteFX;

    [RLink("JestroDynamiteExplosion")]
    public RData m_DynamiteExplosionFX;

    public float m_JesterStartOffset;
    public int m_FlatBaseDamage;
    public float m_AP;
    public float m_Range;
    /// <summary>
    /// CourtJesterDynamite flies for this many seconds, and CourtJesterPower waits the same time
    /// before each explosion.
    /// </summary>
    public float m_DynamiteDuration;
    public float m_BendingParam;

    public string m_AppearSFX;
    public string m_BoxAppearSFX;
    public string m_BoxMusicSFX;
    public string m_DynamiteLaunchSFX;
    public string m_ExplodeSFX;
    public string m_JestroAppearSFX;
    public string m_JestroDisappearSFX;
}
