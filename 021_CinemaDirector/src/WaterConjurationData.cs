/*
 * Inspector-tuned values for the water conjuration: FX assets, appear sound, and vortex pull
 * strength.
 */
using UnityEngine;

public class WaterConjurationData : ConjurationPhaseData
{
    public BelmeZa.RData m_GenericMechCastFX;
    public BelmeZa.RData m_VortexFX;
    public BelmeZa.RData m_WaterTrailFX;
    public string m_AppearSFX = "ConjurWaterAppear_SFX";

    /// <summary>
    /// Distance per second that pulled enemies move toward the vortex.
    /// </summary>
    public float m_VortexAttractionStrength;
}
