/*
 * Adds a melee landing effect and its hit colours to the Bloblin data.
 */
using System.Collections.Generic;
using BelmeZa;
 
public class BouldronData : BloblinData
{
    public RData m_MeleeAttackFX;
    public List<FXColor> m_HitFXColors;
}
