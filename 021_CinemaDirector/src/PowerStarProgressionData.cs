using System;

/// <summary>
/// Power progression entry of old saves.
/// </summary>
[Serializable]
public class PowerStarProgressionData : PowerProgressionData
{
}
