/// <summary>
/// Pop-up kinds with fixed values 0 to 3, where 0 means not from a pop-up.
/// </summary>
public enum EPopUpType{
  NotFromAPopUp = 0,
  DoubleXpPopUp = 1,
  EnableRank = 2,
  AxlReward = 3
}
