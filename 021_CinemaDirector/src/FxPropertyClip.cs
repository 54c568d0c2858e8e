/*
 * Holds a list of FxProperty entries along with the material and shader they were taken from, with
 * lookup and insert-or-replace by property name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FxPropertyClip : ScriptableObject
{
    public List<FxProperty> fxPropertys;
    public Material         referenceMaterial;
    public Shader           referenceShader;

    public FxPropertyClip()
    {
        fxPropertys = new List<FxProperty>();
    }

    public FxPropertyClip(FxPropertyClip aFxPropertyClip)
    {
        // Copies the list but not the FxProperty objects in it, so both clips share and edit the
        // same entries.
        fxPropertys = new List<FxProperty>(aFxPropertyClip.fxPropertys);

        referenceMaterial = aFxPropertyClip.referenceMaterial;
        referenceShader = aFxPropertyClip.referenceShader;
    }

    public FxProperty GetProperty(string aName)
    {
        for (int i = 0; i < fxPropertys.Count; ++i)
        {
            if (fxPropertys[i].name == aName)
            {
                return fxPropertys[i];
            }
        }
        return null;
    }

    public void SetProperty(string aName, FxProperty aFxProperty)
    {
        for (int i = 0; i < fxPropertys.Count; ++i)
        {
            // Matches on the incoming property's own name. The first match is replaced; if none
            // matches, the property is appended.
            if (fxPropertys[i].name == aFxProperty.name)
            {
                fxPropertys[i] = aFxProperty;
                return;
            }
        }
        fxPropertys.Add(aFxProperty);
    }
}
