/*
 * Wraps one AES cipher in ECB mode with PKCS7 padding, built once from a UTF-8 key string, and
 * gives text round-trips: AESEncrypt UTF-8 encodes, encrypts and returns Base64, and AESDecrypt
 * undoes those steps in reverse. GenerateAESKey turns any input into a 32-character lowercase hex
 * string suitable as the constructor's key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GeneralBehaviour
{
    public class AESUtility
    {
        private ICryptoTransform encryptor;
        private ICryptoTransform decryptor;
        public AESUtility(string key)
        {
            var aes = Aes.Create();
            // The key's UTF-8 byte length must be 16, 24 or 32 or this setter throws; a string
            // from GenerateAESKey gives 32 bytes, so AES-256.
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.ECB;

            // Both transforms are created once here and reused by every later encrypt and decrypt
            // call.
            encryptor = aes.CreateEncryptor();
            decryptor = aes.CreateDecryptor();
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="encryptStr">明文字符串</param>
        /// <returns>Base64编码的密文</returns>
        public string AESEncrypt(string encryptStr)
        {
            var strBytes = Encoding.UTF8.GetBytes(encryptStr);
            var result = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            return Convert.ToBase64String(result, 0, result.Length);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="encryptStr">Base64编码的密文</param>
        /// <returns>返回解密后的字符串</returns>
        public string AESDecrypt(string encryptStr)
        {
            // Text that is not valid Base64 throws a FormatException before any decryption
            // happens.
            var strBytes = Convert.FromBase64String(encryptStr);
            var result = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            return Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// 根据输入的字符串（deviceId）生成固定长度的AES key
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <returns>32位十六进制字符串</returns>
        public static string GenerateAESKey(string input)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = sha256.ComputeHash(inputBytes);
                StringBuilder sb = new StringBuilder();
                // Only the first 16 of the 32 hash bytes are kept; each becomes two hex digits, so
                // the result is always 32 characters.
                for (int i = 0; i < 16; i++)
                {
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
