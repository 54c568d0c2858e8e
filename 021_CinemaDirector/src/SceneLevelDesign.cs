/*
 * Serializable entry pairing a scene with its level design, ambient sound and Fortrex intro type.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class SceneLevelDesign
{
    public EScene scene;
    public RData leveldesign;
    public EAmbientSounds ambientsound = EAmbientSounds.NONE;
    public EFortrexIntroType m_FortrexIntroType = EFortrexIntroType.RandomBetweenFunnyAndFortrex;
}
