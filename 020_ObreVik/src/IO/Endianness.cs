namespace ObreVik.IO
{
    /// <summary>
    /// Byte order used by an EndianBitConverter.
    /// </summary>
    public enum Endianness
    {
        LittleEndian,
        BigEndian
    }
}
