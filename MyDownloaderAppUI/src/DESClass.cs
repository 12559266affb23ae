/*
 * Encrypts a string with DES, using the provider's default CBC mode and PKCS7 padding, and returns
 * Base64. The text is taken as UTF-8. The key and IV are taken as ASCII and must come to exactly 8
 * bytes, or setting them throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// DES 加密（CBC，8 字节的密钥和向量），结果为 Base64
    /// </summary>
    public class DESClass
    {
        public static string EncryptString(string text, string key, string iv)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream stream = new MemoryStream())
            {
                des.Key = Encoding.ASCII.GetBytes(key);
                des.IV = Encoding.ASCII.GetBytes(iv);
                using (CryptoStream cryptoStream = new CryptoStream(stream, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    cryptoStream.Write(data, 0, data.Length);
                }
                // The CryptoStream was disposed first, which writes the final padded block before
                // the buffer is read.
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
