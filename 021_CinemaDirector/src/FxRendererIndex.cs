/*
 * Ties one material slot of a renderer to the material it held when captured. An effect can put a
 * plain or cloned material into that slot and later restore the captured one. FromRenderer and
 * FromRendererList make one entry per slot, and every swap goes through sharedMaterials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FxRendererIndex
{
    public Renderer renderer;
    public int index;
    private Material previousMaterial;
    private Material instanceMaterial;

    public FxRendererIndex(Renderer aRenderer, int aIndex)
    {
        renderer = aRenderer;
        index = aIndex;
        StorePreviousMaterial();
    }

    private void Assign(Material aMaterial)
    {
        if (renderer != null)
        {
            // sharedMaterials returns a copy of the array, so the changed slot takes effect only
            // when the whole array is assigned back.
            Material[] materials = renderer.sharedMaterials;
            materials[index] = aMaterial;
            renderer.sharedMaterials = materials;
        }
    }

    /// <summary>
    /// Calling this again captures whatever material is in the slot now as the one RevertMaterial
    /// restores.
    /// </summary>
    public void StorePreviousMaterial()
    {
        previousMaterial = renderer.sharedMaterials[index];
    }

    public void AssignWithoutInstantiate(Material aMaterial)
    {
        instanceMaterial = aMaterial;
        Assign(instanceMaterial);
    }

    public void AssignWithInstantiate(Material aMaterial)
    {
        // Cloning gives the effect its own material to animate without changing the asset that
        // other renderers use.
        instanceMaterial = UnityEngine.Object.Instantiate(aMaterial) as Material;
        Assign(instanceMaterial);
    }

    public void AssignWithInstantiateSelf()
    {
        instanceMaterial = UnityEngine.Object.Instantiate(previousMaterial) as Material;
        Assign(instanceMaterial);
    }

    public void RevertMaterial()
    {
        Assign(previousMaterial);
    }

    public Material GetPreviousMaterial()
    {
        return previousMaterial;
    }

    public Material GetInstanceMaterial()
    {
        return instanceMaterial;
    }

    public static List<FxRendererIndex> FromRendererList(List<Renderer> aRenderers)
    {
        List<FxRendererIndex> fxRendererIndexs = new List<FxRendererIndex>();
        foreach (Renderer rend in aRenderers)
        {
            // A null renderer yields null and is skipped. Renderers with 2 and 3 slots give five
            // entries.
            List<FxRendererIndex> rendererIndexs = FromRenderer(rend);
            if (rendererIndexs != null)
            {
                fxRendererIndexs.AddRange(rendererIndexs);
            }
        }
        return fxRendererIndexs;
    }

    public static List<FxRendererIndex> FromRenderer(Renderer aRenderer)
    {
        if (aRenderer == null)
        {
            return null;
        }
        List<FxRendererIndex> fxRendererIndex = new List<FxRendererIndex>();
        for (int index = 0; index < aRenderer.sharedMaterials.Length; index++)
        {
            FxRendererIndex newFxRendererIndex = new FxRendererIndex(aRenderer, index);
            fxRendererIndex.Add(newFxRendererIndex);
        }
        return fxRendererIndex;
    }
}
