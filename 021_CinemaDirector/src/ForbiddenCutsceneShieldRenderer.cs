/*
 * Puts the shield texture of a forbidden power onto one material slot of a renderer. On Start it
 * reads the power from the current mission of CombatTransitionManager and passes it to Init. Init
 * looks up the power's data and starts a coroutine that loads the texture, assigns it, then
 * disposes the loader.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class ForbiddenCutsceneShieldRenderer : MonoBehaviour
{
    public Renderer m_ForbiddenShieldRenderer = null;
    public int m_ForbiddenRendererIndex = 0;

	// Use this for initialization
	void Start ()
    {
        // Without a transition manager there is no mission to read, so the renderer keeps its
        // texture. Init can still be called directly.
        if (!CombatTransitionManager.IsInstantiated)
            return;

        Init(CombatTransitionManager.Instance.CurrentMissionData.m_ForbiddenPower);
	}

    public void Init(EForbiddenPower aForbiddenPower)
    {
        if (m_ForbiddenShieldRenderer)
        {
            GenericPowerData lgenericPowerData = EForbiddenPowerMap.GetForbiddenPowerData(aForbiddenPower);
            if (lgenericPowerData)
            {
                StartCoroutine(ShowPowerTexture(lgenericPowerData.PowerShieldTexture));
            }
        }
    }

    IEnumerator ShowPowerTexture(RData aTexture)
    {
        yield return aTexture.Load();
        // If the loaded asset is not a Texture2D, the cast gives null and the material is left
        // without a main texture.
        ChangeShieldTexture(aTexture.target as Texture2D);
        aTexture.Dispose();
    }

    public void ChangeShieldTexture(Texture2D aNewTexture)
    {
        m_ForbiddenShieldRenderer.materials[m_ForbiddenRendererIndex].mainTexture = aNewTexture;
    }
}
