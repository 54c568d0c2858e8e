using BelmeZa;

/// <summary>
/// Tuning of the Daring Deliverance power.
/// </summary>
public class DaringDeliveranceData : PowerData
{
    public RData m_Fx;
}
