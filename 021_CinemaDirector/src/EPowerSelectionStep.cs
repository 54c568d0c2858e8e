/// <summary>
/// Power-selection tutorial steps, valued 0 to 6 in declaration order.
/// </summary>
public enum EPowerSelectionStep
{
  DialogMerlokPowerSelectIntro,
  DialogMerlokPowerSelectClickPower,
  ClickFirstPower,
  ClickSecondSlot,
  ClickSecondPower,
  ClickThirdSlot,
  ClickOK,
}
