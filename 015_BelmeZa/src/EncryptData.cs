using System.IO;
using System.Security.Cryptography;

namespace BelmeZa
{
	/// <summary>
	/// Encrypts save data with AES and a fixed key; the output starts with the random IV.
	/// Decrypting data that was not encrypted this way throws.
	/// </summary>
	public static class EncryptData
	{
		private static readonly byte[] KEY = SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("BelmeZa.EncryptData"));

		/// <summary>
		/// Encrypts the whole stream, from its start when it can seek.
		/// </summary>
		public static byte[] Encrypt(Stream aStream)
		{
			if (aStream.CanSeek)
			{
				aStream.Seek(0, SeekOrigin.Begin);
			}
			using (Aes lAes = Aes.Create())
			using (MemoryStream lOut = new MemoryStream())
			{
				lAes.Key = KEY;
				lOut.Write(lAes.IV, 0, lAes.IV.Length);
				using (CryptoStream lCrypto = new CryptoStream(lOut, lAes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					aStream.CopyTo(lCrypto);
				}
				return lOut.ToArray();
			}
		}

		/// <summary>
		/// Decrypts from the stream's current position to its end.
		/// </summary>
		public static byte[] Decrypt(Stream aStream)
		{
			using (Aes lAes = Aes.Create())
			using (MemoryStream lOut = new MemoryStream())
			{
				byte[] lIV = new byte[lAes.BlockSize / 8];
				if (aStream.Read(lIV, 0, lIV.Length) != lIV.Length)
				{
					throw new CryptographicException("Data too short");
				}
				lAes.Key = KEY;
				lAes.IV = lIV;
				using (CryptoStream lCrypto = new CryptoStream(aStream, lAes.CreateDecryptor(), CryptoStreamMode.Read))
				{
					lCrypto.CopyTo(lOut);
				}
				return lOut.ToArray();
			}
		}
	}
}
