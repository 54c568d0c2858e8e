/*
 * Holds inspector references to the wrench's glow particle systems, mesh and animator, with no
 * behaviour of its own.
 */
using System;
using UnityEngine;
using ObreVik;
using BelmeZa;
using Random = UnityEngine.Random;

public class SqueezeWrench : UnityBehaviour
{
    #region inspector variables
    public ParticleSystem m_FloorGlow = null;
    public ParticleSystem m_PointGlow = null;
    public ParticleSystem m_CircuitsGlow = null;
    
    public SkinnedMeshRenderer m_WrenchMesh = null;
    
    public Animator m_Animator = null;
    #endregion
}
