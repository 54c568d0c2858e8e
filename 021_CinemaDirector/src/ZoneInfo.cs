/// <summary>
/// Enemy level entry of one zone in ZoneInfoAndRewardAdjustmentsData.
/// </summary>
[System.Serializable]
public class ZoneInfo
{
}
