/*
 * Adds the large aura effect that StormbringerBouldron shows once spawning ends.
 */
using BelmeZa;

public class StormbringerBouldronData : FirestarterBloblinData
{
    public RData m_ElectricAuraLargeFX;
}
