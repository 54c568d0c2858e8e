/*
 * Holds the serialized, Inspector-editable settings for a power made of a warning sign, two small
 * booms and one large boom, each with its own sound name, effect, timing, damage, radius and
 * camera shake.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class DeviousDemolitionData : PowerData {
    /// <summary>
    /// These string defaults only seed new instances; values saved with an asset replace them.
    /// </summary>
    public string m_AppearSFX = "AppearSFX";
    public RData m_SignFX;
    public string m_FirstBoomSFX = "FirstBoomSFX";
    public RData m_SmallBoomFX;
    public string m_SecondBoomSFX = "SecondBoomSFX";
    public string m_ThirdBoomSFX = "ThirdBoomSFX";
    public RData m_LargeBoomFX;

    public float m_WarningDuration;
    public float m_DelayBeforeExplosion;
    public float m_SmallBoomDuration;
    public float m_SmallBoomFadeoutDuration;
    public float m_LargeBoomDuration;
    public float m_LargeBoomFadeoutDuration;
    public float m_FirstBoomDistance;
    public float m_SecondBoomDistance;
    public float m_DelayBetweenSmallBooms;
    public float m_DelayBeforeLargeBoom;
    public float m_DelayBeforeLargeBoomShake;
    public int m_SmallBoomDamage;
    public float m_SmallBoomAP;
    public float m_SmallBoomRadius;
    /// <summary>
    /// The Header attribute only adds a label above this field in the Unity Inspector.
    /// </summary>
    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = 0.5f;
    public int m_LargeBoomDamage;
    public float m_LargeBoomAP;
    public float m_LargeBoomRadius;
    public CamShake m_SmallBoomShake;
    public CamShake m_LargeBoomShake;
    public RData m_AuraFX;
    public List<FXColor> m_ForbiddenFXColors;
}
