/*
 * Derives an AES key and IV from a key string once, in the constructor, then encrypts UTF-8 text
 * to bytes and back with those fixed values.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace common
{
    /// <summary>
    /// 文字列暗号化クラス（AES、鍵とIVは暗号化キー文字列から作る）
    /// The same string always gives the same bytes, so stored strings can be searched for.
    /// </summary>
    public class clsCryptString
    {
        private readonly byte[] byteKey;
        private readonly byte[] byteIV;

        public clsCryptString(string sCryptKey)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, so AES runs with a 256-bit key; a null key string is
                // hashed as an empty one.
                byteKey = sha.ComputeHash(Encoding.UTF8.GetBytes(sCryptKey ?? ""));
            }
            using (MD5 md5 = MD5.Create())
            {
                // MD5 of the key gives exactly 16 bytes, which is the AES block size an IV needs.
                byteIV = md5.ComputeHash(byteKey);
            }
        }

        /// <summary>文字列を暗号化する</summary>
        public byte[] EncryptString(string s)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(byteKey, byteIV))
            {
                byte[] bytePlain = Encoding.UTF8.GetBytes(s ?? "");
                // Aes.Create defaults to CBC with PKCS7 padding, so the output rounds up to a
                // multiple of 16 bytes, and an empty string still gives 16.
                return encryptor.TransformFinalBlock(bytePlain, 0, bytePlain.Length);
            }
        }

        /// <summary>暗号化されたバイト列を文字列に戻す</summary>
        public string DecryptBytes(byte[] b)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(byteKey, byteIV))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(b, 0, b.Length));
            }
        }
    }
}
