/// <summary>
/// Strength of a combo power, sent by name with the forbidden power mission analytics.
/// </summary>
public enum EComboPowerStrength
{
}
