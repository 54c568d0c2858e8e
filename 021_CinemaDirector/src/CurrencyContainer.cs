/// <summary>
/// One currency of the wallet, kept as a total earned and a total spent. The stored amount is the
/// difference.
/// </summary>
public class CurrencyContainer
{
    public uint EarnedCurrency;
    public uint SpentCurrency;

    public int GetStoredCurrency()
    {
        return (int)EarnedCurrency - (int)SpentCurrency;
    }

    /// <summary>
    /// Returns the stored amount after the add.
    /// </summary>
    public int AddCurrency(int aValue)
    {
        EarnedCurrency += (uint)aValue;
        return GetStoredCurrency();
    }

    /// <summary>
    /// Returns the stored amount after the debit. The caller checks CanDebitCurrency first.
    /// </summary>
    public int DebitCurrency(int aValue)
    {
        SpentCurrency += (uint)aValue;
        return GetStoredCurrency();
    }

    public bool CanDebitCurrency(int aValue)
    {
        return GetStoredCurrency() >= aValue;
    }
}
