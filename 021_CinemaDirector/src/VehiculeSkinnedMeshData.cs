/*
 * Plain serializable container grouping skinned mesh renderers with two material lists; it holds
 * no logic.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Lets Unity serialize these public fields when this class is a field of a component.
/// </summary>
[System.Serializable]
public class VehiculeSkinnedMeshData
{
    public List<SkinnedMeshRenderer> m_Mesh;
    public List<Material> m_BuildedMat;
    public List<Material> m_NotBuildedMat;
    public SkinnedMeshRenderer m_UseForHandStartOverride;

    public VehiculeSkinnedMeshData()
    {
    }
}
