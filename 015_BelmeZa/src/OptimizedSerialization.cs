/*
 * A compact binary format over BinaryWriter and BinaryReader. OptzSerializer<T> handles single
 * values. The collection and dictionary variants write a count and then their items, and
 * OptzDictionary holds the shared dictionary loop with pluggable key and value handlers, including
 * ones for types that serialize themselves. The stream records no types, so reads must follow the
 * same order and type arguments as the writes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OptimizedSerialization
{
	/// <summary>
	/// A class written and read by itself; it needs a parameterless constructor (may be private).
	/// </summary>
	public interface IOptzSerializable
	{
		void Write(BinaryWriter aWriter);
		void Read(BinaryReader aReader);
	}

	/// <summary>
	/// Binary form of a single value: int, long, bool, string (null kept) and byte[] (null kept).
	/// </summary>
	public static class OptzSerializer<T>
	{
		public static void Write(BinaryWriter aWriter, T aValue)
		{
			object lValue = aValue;
			// Boxed once, then unboxed by the matching branch. Any other T, such as float or
			// short, throws NotSupportedException when written.
			if (typeof(T) == typeof(int)) aWriter.Write((int)lValue);
			else if (typeof(T) == typeof(long)) aWriter.Write((long)lValue);
			else if (typeof(T) == typeof(bool)) aWriter.Write((bool)lValue);
			else if (typeof(T) == typeof(string))
			{
				// A leading flag keeps null apart from "": null writes only false, while "" writes
				// true followed by an empty length-prefixed string.
				aWriter.Write(lValue != null);
				if (lValue != null) aWriter.Write((string)lValue);
			}
			else if (typeof(T) == typeof(byte[]))
			{
				byte[] lBytes = (byte[])lValue;
				// A length of -1 marks null. {1, 2} becomes the Int32 2 (little-endian) followed
				// by the bytes 1 and 2.
				aWriter.Write(lBytes == null ? -1 : lBytes.Length);
				if (lBytes != null) aWriter.Write(lBytes);
			}
			else throw new NotSupportedException("OptzSerializer: " + typeof(T));
		}

		public static void Read(BinaryReader aReader, out T aValue)
		{
			object lValue;
			if (typeof(T) == typeof(int)) lValue = aReader.ReadInt32();
			else if (typeof(T) == typeof(long)) lValue = aReader.ReadInt64();
			else if (typeof(T) == typeof(bool)) lValue = aReader.ReadBoolean();
			else if (typeof(T) == typeof(string)) lValue = aReader.ReadBoolean() ? aReader.ReadString() : null;
			else if (typeof(T) == typeof(byte[]))
			{
				int lLength = aReader.ReadInt32();
				// Any negative length reads as null, not only -1.
				lValue = lLength < 0 ? null : ReadBytes(aReader, lLength);
			}
			else throw new NotSupportedException("OptzSerializer: " + typeof(T));
			aValue = (T)lValue;
		}

		private static byte[] ReadBytes(BinaryReader aReader, int aLength)
		{
			byte[] lBytes = aReader.ReadBytes(aLength);
			// BinaryReader.ReadBytes returns a shorter array at end of stream, and that is turned
			// into an exception instead of a cut-off value.
			if (lBytes.Length != aLength) throw new EndOfStreamException();
			return lBytes;
		}
	}

	/// <summary>
	/// A collection: count (-1 for null), then each item.
	/// </summary>
	public static class OptzSerializer<C, T> where C : class, ICollection<T>, new()
	{
		public static void Write(BinaryWriter aWriter, C aCollection)
		{
			// A null collection writes -1, and an empty one writes 0, so the two read back
			// differently.
			OptzSerializer<int>.Write(aWriter, aCollection == null ? -1 : aCollection.Count);
			if (aCollection == null) return;
			foreach (T lItem in aCollection) OptzSerializer<T>.Write(aWriter, lItem);
		}

		public static void Read(BinaryReader aReader, out C aCollection)
		{
			int lCount;
			OptzSerializer<int>.Read(aReader, out lCount);
			// For a negative count the loop never runs, so null comes back without touching the
			// stream further.
			aCollection = lCount < 0 ? null : new C();
			for (int i = 0; i < lCount; i++)
			{
				T lItem;
				OptzSerializer<T>.Read(aReader, out lItem);
				aCollection.Add(lItem);
			}
		}
	}

	/// <summary>
	/// A dictionary of plain keys and values: count (-1 for null), then key and value pairs.
	/// </summary>
	public static class OptzSerializer<D, K, V> where D : class, IDictionary<K, V>, new()
	{
		public static void Write(BinaryWriter aWriter, D aDictionary)
		{
			// The per-type Write and Read methods are passed as the key and value handlers.
			OptzDictionary.Write<K, V>(aWriter, aDictionary, OptzSerializer<K>.Write, OptzSerializer<V>.Write);
		}

		public static void Read(BinaryReader aReader, out D aDictionary)
		{
			aDictionary = OptzDictionary.Read<D, K, V>(aReader, OptzSerializer<K>.Read, OptzSerializer<V>.Read);
		}
	}

	/// <summary>
	/// A dictionary whose values write and read themselves.
	/// </summary>
	public static class OptzSerializerClassValue<D, K, V> where D : class, IDictionary<K, V>, new() where V : IOptzSerializable
	{
		public static void Write(BinaryWriter aWriter, D aDictionary)
		{
			// The values write themselves, while the keys use the plain-value format.
			OptzDictionary.Write<K, V>(aWriter, aDictionary, OptzSerializer<K>.Write, OptzDictionary.WriteClass);
		}

		public static void Read(BinaryReader aReader, out D aDictionary)
		{
			aDictionary = OptzDictionary.Read<D, K, V>(aReader, OptzSerializer<K>.Read, OptzDictionary.ReadClass);
		}
	}

	/// <summary>
	/// A dictionary whose keys write and read themselves.
	/// </summary>
	public static class OptzSerializerClassKey<D, K, V> where D : class, IDictionary<K, V>, new() where K : IOptzSerializable
	{
		public static void Write(BinaryWriter aWriter, D aDictionary)
		{
			OptzDictionary.Write<K, V>(aWriter, aDictionary, OptzDictionary.WriteClass, OptzSerializer<V>.Write);
		}

		public static void Read(BinaryReader aReader, out D aDictionary)
		{
			aDictionary = OptzDictionary.Read<D, K, V>(aReader, OptzDictionary.ReadClass, OptzSerializer<V>.Read);
		}
	}

	internal delegate void OptzRead<T>(BinaryReader aReader, out T aValue);

	internal static class OptzDictionary
	{
		public static void Write<K, V>(BinaryWriter aWriter, IDictionary<K, V> aDictionary, Action<BinaryWriter, K> aWriteKey, Action<BinaryWriter, V> aWriteValue)
		{
			OptzSerializer<int>.Write(aWriter, aDictionary == null ? -1 : aDictionary.Count);
			if (aDictionary == null) return;
			foreach (KeyValuePair<K, V> lPair in aDictionary)
			{
				aWriteKey(aWriter, lPair.Key);
				aWriteValue(aWriter, lPair.Value);
			}
		}

		public static D Read<D, K, V>(BinaryReader aReader, OptzRead<K> aReadKey, OptzRead<V> aReadValue) where D : class, IDictionary<K, V>, new()
		{
			int lCount;
			OptzSerializer<int>.Read(aReader, out lCount);
			D lDictionary = lCount < 0 ? null : new D();
			for (int i = 0; i < lCount; i++)
			{
				K lKey;
				V lValue;
				aReadKey(aReader, out lKey);
				aReadValue(aReader, out lValue);
				// Add throws ArgumentException if the stream holds a repeated key.
				lDictionary.Add(lKey, lValue);
			}
			return lDictionary;
		}

		public static void WriteClass<T>(BinaryWriter aWriter, T aValue) where T : IOptzSerializable
		{
			// A null reference has no Write to call, so a null self-writing key or value cannot be
			// written.
			aValue.Write(aWriter);
		}

		public static void ReadClass<T>(BinaryReader aReader, out T aValue) where T : IOptzSerializable
		{
			// Passing true allows a non-public parameterless constructor, such as RData's private
			// one. The object is created first and then fills itself from the stream.
			aValue = (T)Activator.CreateInstance(typeof(T), true);
			aValue.Read(aReader);
		}
	}
}
