using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Shared design data of a knight or an enemy; the controller class added to the character is named
/// by m_CharacterClassName.
/// </summary>
public class CharacterData : ScriptableObject
{
    public string m_CharacterClassName;
    public ETargetType TargetType;
    public EHitStrength HitStrengthResistance;
    public float MoveForce;
    public List<RData> SoundBankToLoad = new List<RData>();

    public Type CharacterScriptClass
    {
        get { return Type.GetType(m_CharacterClassName); }
    }
}
