/*
 * Supplies the big-endian byte order for the shared EndianBitConverter base: values are written
 * most significant byte first and read back by shifting each byte in from the left.
 */
namespace ObreVik.IO
{
    /// <summary>
    /// Converter which uses the big-endian convention in byte arrays.
    /// </summary>
    public sealed class BigEndianBitConverter : EndianBitConverter
    {
        public sealed override bool IsLittleEndian()
        {
            return false;
        }
        public sealed override Endianness Endianness { get { return Endianness.BigEndian; } }

        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            // The least significant byte goes to the last slot, e.g. value 0x0102 with bytes 2 and
            // index 0 writes buffer[1]=0x02, then buffer[0]=0x01.
            int pos = index + bytes - 1;
            for (int i = 0; i < bytes; i++)
            {
                buffer[pos - i] = (byte)(value & 0xff);
                value = value >> 8;
            }
        }

        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                // Earlier bytes end up more significant: bytes 0x01,0x02 give (0x01<<8)|0x02 =
                // 0x0102, with no sign extension.
                ret = (ret << 8) | buffer[startIndex + i];
            }
            return ret;
        }
    }
}
