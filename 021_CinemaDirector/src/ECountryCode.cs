/// <summary>
/// Country code of the account, parsed from the account configuration; each value matches the
/// ECountryName of the same number. A code not listed here counts as ECountryName.Country_Unkown.
/// </summary>
public enum ECountryCode
{
}
