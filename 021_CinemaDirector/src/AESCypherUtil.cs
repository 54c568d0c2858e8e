using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7) with a key and an IV derived from two pass phrases (SHA-256 and MD5).
/// </summary>
public class AESCypherUtil
{
    private readonly byte[] m_Key;
    private readonly byte[] m_IV;

    public AESCypherUtil(string aKeyPhrase, string aIVPhrase)
    {
        using (SHA256 vSha = SHA256.Create())
        {
            m_Key = vSha.ComputeHash(Encoding.UTF8.GetBytes(aKeyPhrase));
        }
        using (MD5 vMd5 = MD5.Create())
        {
            m_IV = vMd5.ComputeHash(Encoding.UTF8.GetBytes(aIVPhrase));
        }
    }

    /// <summary>
    /// Decrypts Base64 text to UTF-8 text; throws when the text was not encrypted with this key.
    /// </summary>
    public string DecryptBase64String(string aBase64Text)
    {
        byte[] vData = Convert.FromBase64String(aBase64Text);
        using (Aes vAes = Aes.Create())
        using (ICryptoTransform vDecryptor = vAes.CreateDecryptor(m_Key, m_IV))
        {
            return Encoding.UTF8.GetString(vDecryptor.TransformFinalBlock(vData, 0, vData.Length));
        }
    }
}
