/*
 * Turns bytes into integers and floats in a byte order that the subclass chooses. Each public
 * method asks FromBytes for a long built from 2 or 4 bytes at startIndex and narrows it with a
 * cast that keeps only the low bits, so two bytes giving 0xFFFF come out of ToInt16 as -1.
 */
using System;

namespace ObreVik.IO
{
    /// <summary>
    /// Base of the little- and big-endian converters: the subclasses give the byte order.
    /// </summary>
    public abstract class EndianBitConverter
    {
        public abstract bool IsLittleEndian();
        public abstract Endianness Endianness { get; }

        protected abstract void CopyBytesImpl(long value, int bytes, byte[] buffer, int index);
        protected abstract long FromBytes(byte[] buffer, int startIndex, int bytesToConvert);

        public short ToInt16(byte[] value, int startIndex)
        {
            return (short)FromBytes(value, startIndex, 2);
        }

        public ushort ToUInt16(byte[] value, int startIndex)
        {
            return (ushort)FromBytes(value, startIndex, 2);
        }

        public uint ToUInt32(byte[] value, int startIndex)
        {
            return (uint)FromBytes(value, startIndex, 4);
        }

        public float ToSingle(byte[] value, int startIndex)
        {
            // The four bytes' value is reused as a float's bit pattern and is not converted
            // numerically. GetBytes and ToSingle both use the platform's byte order, so the round
            // trip only reinterprets the bits.
            return BitConverter.ToSingle(BitConverter.GetBytes((int)FromBytes(value, startIndex, 4)), 0);
        }
    }
}
