using BelmeZa;

/// Data specific for Sparking Boulders...
public class SparkingBouldronData : LavaBloblinData
{
    /// <summary>
    /// Aura FX played on the bouldron after it spawns.
    /// </summary>
    public RData m_ElectricAuraLargeFX;
}
