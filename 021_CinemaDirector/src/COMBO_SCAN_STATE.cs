/// <summary>
/// States of the shield scanner, in the order of a scan.
/// </summary>
public enum COMBO_SCAN_STATE
{
    Empty,
    IntroAnimation,
    Presentation,
    ReadyToScan,
    Scanning,
    WaitingForScanResult,
    Evaluation,
    DisplayUnlockedPower,
    SingleScanFinished,
    ShieldNotAvailable,
    TransitionToFight,
    FightMode
}
