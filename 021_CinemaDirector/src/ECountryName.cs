/// <summary>
/// Country of the account, for the power scan analytics; shares its values with ECountryCode and
/// is grouped in tiers of ten.
/// </summary>
public enum ECountryName
{
	Country_Unkown = 0
}
