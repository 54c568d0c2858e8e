/*
 * Serializable pair of RData values for a main and an emissive texture.
 */
using BelmeZa;

[System.Serializable]
public class EquipmentTextureInfo
{
    public RData m_TextureMain;
    public RData m_TextureEmissive;
}
