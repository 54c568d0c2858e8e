using UnityEngine;
using System.Collections.Generic;

public class IceConjurationData : ConjurationPhaseData
{    
    /// <summary>
    /// Seconds each frozen enemy stays paralysed.
    /// </summary>
    public float m_FreezeDuration;
    public float m_FadeOutTime;

    //Color determines what parts of the Material will be affected by SetFxColor
    //which mostly stands for the power color
    public List<FXColor> m_Colors = new List<FXColor>();

    public BelmeZa.RData m_GenericFreezeFX;
    public BelmeZa.RData m_CastFX;    
    public BelmeZa.RData m_ConjurFX;
}
