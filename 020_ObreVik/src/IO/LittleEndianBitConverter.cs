/*
 * Supplies the little-endian byte order for the shared EndianBitConverter base: values are written
 * least significant byte first and read back from the last byte toward the first.
 */
namespace ObreVik.IO
{
    /// <summary>
    /// Converter which uses the little-endian convention in byte arrays.
    /// </summary>
    public sealed class LittleEndianBitConverter : EndianBitConverter
    {
        public sealed override bool IsLittleEndian()
        {
            return true;
        }
        public sealed override Endianness Endianness { get { return Endianness.LittleEndian; } }

        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            for (int i = 0; i < bytes; i++)
            {
                // Value 0x0102 with bytes 2 writes buffer[index]=0x02, then buffer[index+1]=0x01.
                buffer[i + index] = (byte)(value & 0xff);
                value = value >> 8;
            }

        }

        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                // Reads backward from the last byte, so it becomes most significant: bytes
                // 0x02,0x01 give (0x01<<8)|0x02 = 0x0102.
                ret = (ret << 8) | buffer[startIndex + bytesToConvert - 1 - i];
            }
            return ret;
        }
    }
}
