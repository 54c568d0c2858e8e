/*
 * Serializable EPower holder whose constructor presets m_EnumValue from the given power.
 */
using UnityEngine;
using System;

[Serializable]
public class EPowerSelector : EnumSelector<EPower>
{
    public EPowerSelector(EPower aPower)
    {
        m_EnumValue = aPower;
    }
}
