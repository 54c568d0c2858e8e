/// <summary>
/// Device aspect ratios, width to height, with None as 0 and 16:9 as 4.
/// </summary>
public enum EDeviceAspectRatio
{
    None,
    Ratio_4_3,
    Ratio_3_2,
    Ratio_16_10,
    Ratio_16_9,
}
