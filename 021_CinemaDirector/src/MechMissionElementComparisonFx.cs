/*
 * Drives an element orb effect on the material in m_Material. It swaps the material's main texture
 * for one chosen by element, animates the "_Dissolve" shader float from 0 to 1 over a given time,
 * and recolours an attached FXStartColor. SetTexture releases the previous texture reference
 * through SpriteResourcesManager before it adds a new one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;


public class MechMissionElementComparisonFx : MonoBehaviour
{
	public Material m_Material;

    const string TEXTURE_PATH = "Elements/Textures/";
    const string TEXTURE_FILE = "Orb";

    public void SetTexture(EElement aElement)
    {
        // Unload current texture, get the new one and set it
        UnloadTexture();
        string newTexturePath = GetElementName(aElement);
        m_Material.mainTexture = SpriteResourcesManager.InstanceOrCreate.AddTextureReference(newTexturePath);
    }

    public void UnloadTexture()
    {
		if(m_Material.mainTexture != null)
		{
            SpriteResourcesManager.InstanceOrCreate.DeleteReference(m_Material.mainTexture);
            m_Material.mainTexture = null;
        }
    }

    public void DisolveAnimation(float aTimer)
    {
        StartCoroutine(Disolve(aTimer));
    }

    IEnumerator Disolve(float aTimer)
    {
        float timer = 0.0f;
        while (timer < aTimer)
        {
            // The percent is taken before the timer advances, so the first frame sets 0 and the
            // loop ends just below 1; the line after the loop sets exactly 1. An aTimer of zero or
            // less skips the loop and jumps straight to 1.
            float percent = timer / aTimer;
            timer += Time.deltaTime;
            m_Material.SetFloat("_Dissolve", percent);
            yield return null;
        }
        m_Material.SetFloat("_Dissolve", 1.0f);
    }

    public void ClearDisolve()
    {
        m_Material.SetFloat("_Dissolve", 0.0f);
    }

    public void SetTrailColor(Color aColor)
    {
        FXStartColor startColor = GetComponent<FXStartColor>();
        if (startColor != null)
        {
            for (int i = 0; i < startColor.m_FxColor.Count; i++)
            {
                startColor.SetColor((FX_COLOR_INDEX)i, aColor);
            }
        }
    }

	string GetElementName(EElement aElement)
	{
		// For example, an enum value named WATER gives "Elements/Textures/WaterOrb".
		return TEXTURE_PATH + UppercaseFirst(aElement.ToString()) + TEXTURE_FILE;
	}

	string UppercaseFirst(string aString)
	{
		if (string.IsNullOrEmpty(aString))
		{
			return string.Empty;
		}

		// Only the first letter stays upper case, so "ICE" and "ice" both become "Ice".
		return char.ToUpper(aString[0]) + aString.Substring(1).ToLower();
	}
}
