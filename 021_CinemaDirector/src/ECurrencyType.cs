public enum ECurrencyType
{
    /// <summary>
    /// Only currency defined; Count (3) is one past its value 2.
    /// </summary>
    MemoryBit = 2,
    Count = 3,
}
