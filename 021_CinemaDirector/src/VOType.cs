/// <summary>
/// Four named values numbered zero to three, with PowerVO as zero and as the default of an unset
/// field.
/// </summary>
public enum VOType
{
	PowerVO,
	DialogVO,
	QuoteVO,
	SecondaryQueued
}
