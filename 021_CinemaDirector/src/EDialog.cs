/// <summary>
/// Gaps at 4, 5 and 8 keep the later values fixed; DialogMerlokPowerSelectClickPower is 11.
/// </summary>
public enum EDialog
{
    DialogMerlokMission1Wave2,
    DialogMerlokFortrexMenu,
    DialogMerlokPowerIntro,
    DialogMerlokClickBack,
    DialogAvaScanVideo = 6,
    DialogAvaRealScan,
    DialogMerlokThirdPower = 9,
    DialogMerlokPowerSelectIntro,
    DialogMerlokPowerSelectClickPower,
}
