/*
 * Holds three CharacterMaterials sets as serialized fields on a component.
 */
using UnityEngine;

public class AvengingUltraArmorMaterialReference : MonoBehaviour
{
    public CharacterMaterials ClayMaterials;
    public CharacterMaterials AaronMaterials;
    public CharacterMaterials AxlMaterials;
}
