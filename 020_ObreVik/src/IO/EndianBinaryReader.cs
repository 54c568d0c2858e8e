/*
 * Decodes 16-bit and 32-bit integers and 32-bit floats from a stream in little-endian order. Each
 * override takes exactly its byte count through ReadExactly and passes that array to the
 * LittleEndianBitConverter built in the constructor.
 */
using System.IO;

namespace ObreVik.IO
{
    /// <summary>
    /// BinaryReader whose multi-byte values are read little-endian through an EndianBitConverter.
    /// </summary>
    public class EndianBinaryReader : BinaryReader
    {
        private readonly EndianBitConverter m_Converter;

        public EndianBinaryReader(Stream aStream) : base(aStream)
        {
            m_Converter = new LittleEndianBitConverter();
        }

        /// <summary>
        /// ReadBytes returns a shorter array at the end of the stream instead of failing. Throwing
        /// here stops a truncated value from being decoded, and any bytes it did read stay
        /// consumed.
        /// </summary>
        private byte[] ReadExactly(int aCount)
        {
            byte[] lBytes = ReadBytes(aCount);
            if (lBytes.Length < aCount)
                throw new EndOfStreamException();
            return lBytes;
        }

        public override short ReadInt16() { return m_Converter.ToInt16(ReadExactly(2), 0); }
        public override ushort ReadUInt16() { return m_Converter.ToUInt16(ReadExactly(2), 0); }
        public override uint ReadUInt32() { return m_Converter.ToUInt32(ReadExactly(4), 0); }
        public override float ReadSingle() { return m_Converter.ToSingle(ReadExactly(4), 0); }
    }
}
