// Stand-in for the maker's common library (URLDESOperClass), written from this program's calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace common
{
    /// <summary>
    /// 下载地址的 DES 加解密。密钥与向量固定，同一地址总是得到同一密文，数据库中的记录按密文查找。
    /// </summary>
    public class URLDESOperClass
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Dl7#kQ2v");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("u9$Rm4xT");

        /// <summary>
        /// 加密为 Base64 文本
        /// </summary>
        public string EncryptString(string text)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (ICryptoTransform encryptor = des.CreateEncryptor(Key, IV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// 解密；不是本类加密的文本时为空
        /// </summary>
        public string DecryptString(string text)
        {
            try
            {
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                using (ICryptoTransform decryptor = des.CreateDecryptor(Key, IV))
                {
                    byte[] cipher = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
