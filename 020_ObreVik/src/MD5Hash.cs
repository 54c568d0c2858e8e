/*
 * Computes MD5 digests of files, streams or byte arrays as lowercase hex strings and compares
 * inputs by comparing those strings.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObreVik
{
	public class MD5Hash
	{
		public static string GetHash(string aPath)
		{
			// The file is opened for reading and disposed once the digest is taken; File.OpenRead
			// throws if the path is missing.
			using (var stream = File.OpenRead(aPath))
			{
				return GetHash(stream);
			}
		}

		public static string GetHash(Byte[] aBytes)
		{
			byte[] lHash;
			using (var lMd5 = new MD5CryptoServiceProvider())
			{
				lHash = lMd5.ComputeHash(aBytes);
			}
			return ConvertHashToString(lHash);
		}

		public static string GetHash(Stream aStream)
		{
			// A null or unreadable stream gives null instead of a digest, so comparing it with any
			// real digest returns false.
			if ((aStream == null) || (!aStream.CanRead))
			{
				return null;
			}
			byte[] lHash;
			using (var lMd5 = new MD5CryptoServiceProvider())
			{
				// ComputeHash reads from the stream's current position to its end.
				lHash = lMd5.ComputeHash(aStream);
			}
			return ConvertHashToString(lHash);
		}

		public static bool CompareHashToFile(string aMD5, string aPath)
		{
			return aMD5 == GetHash(aPath);
		}

		public static bool CompareHashes(string aPath1, string aPath2)
		{
			return GetHash(aPath1) == GetHash(aPath2);
		}

		public static bool CompareHashes(string aPath, Stream aStream)
		{
			return GetHash(aPath) == GetHash(aStream);
		}

		public static bool CompareHashes(string aPath, byte[] aBytes)
		{
			return GetHash(aPath) == GetHash(aBytes);
		}

		/// <summary>
		/// The second argument is treated as a file path, not as stream content.
		/// </summary>
		public static bool CompareHashes(Stream aStream1, string aStream2)
		{
			return GetHash(aStream1) == GetHash(aStream2);
		}

		public static bool CompareHashes(Stream aStream, byte[] aBytes)
		{
			return GetHash(aStream) == GetHash(aBytes);
		}

		public static bool CompareHashes(byte[] aBytes1, byte[] aBytes2)
		{
			return GetHash(aBytes1) == GetHash(aBytes2);
		}

		private static string ConvertHashToString(byte[] aData)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < aData.Length; i++)
			{
				// Each of the 16 digest bytes becomes two lowercase hex digits, for example 0x0A
				// gives "0a", so the result is 32 characters long.
				sb.Append(aData[i].ToString("x2"));
			}

			return sb.ToString();
		}
	}
}
