/*
 * Fire tornado settings: the burn FX asset and whether non-spinning enemies are skipped.
 */
using UnityEngine;
using BelmeZa;

public class FireTornadoData : AbstractTornadoData
{
    public RData m_BlastBurnFX;
    public bool m_RespectImmunity = true;
}
