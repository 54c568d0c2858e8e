using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Permet de garder une liste de référence de toutes les pièces pour un chevalier et en garder ensuite une version active
/// Chaque chevalier aura un prefab distinct avec ses pièces qui seront déjà assignées
/// </summary>
public class VehiculeReference : MonoBehaviour
{
    /// <summary>
    /// Read by index order in VehiculeBuildFollowMouse, where the first active part with a
    /// hand-start override wins.
    /// </summary>
    public List<VehiculeSkinnedMeshData> PartsData;
}
