/*
 * Encrypts a UTF-8 string into DES bytes and decrypts such bytes back into a string. Both
 * directions derive the same 8-byte Key and IV from the caller's key or, when that is null or
 * empty, from the local "deskey" setting. The key text is MD5-hashed to hex through
 * MD5EncryptManager, and its first 8 characters become the ASCII key bytes, so Encrypt and Decrypt
 * need the same key string for a round trip.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;


namespace Com.FenvoTo
{
    /// <summary>
    /// DES加密解密
    /// </summary>
    public sealed class DESEncryptManager
    {
        //密钥,未指定时取设置 deskey
        private static string sKey { get { return Settings.GetLocalSettings("deskey", ""); } }
        /// <summary>
        /// 字符串加密
        /// </summary>
        /// <param name="source"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] Encrypt(string source, string key)
        {
            // Null or empty input gives an empty array without touching any key; Decrypt mirrors
            // this by returning an empty string.
            if (string.IsNullOrEmpty(source))
                return new byte[] { };
            // An explicit key wins, and the setting is read only when key is null or empty; an
            // empty setting as well leads to the exception below.
            key = string.IsNullOrEmpty(key) ? sKey : key;
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("未指定密钥,也未设置 deskey", "key");
            byte[] bytesourcekey = System.Text.Encoding.UTF8.GetBytes(source);
            DESCryptoServiceProvider descryptoserviceprovider = new DESCryptoServiceProvider();
            // The hex hash is 32 characters from 0-9 and A-F, so Substring(0, 8) yields exactly 8
            // ASCII bytes, the 64-bit size DES takes; a hash starting "0123ABCD" gives the bytes
            // of those 8 characters.
            descryptoserviceprovider.Key = System.Text.Encoding.ASCII.GetBytes(
                MD5EncryptManager.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8));
            // The IV is built from the same 8 hash characters, so it equals the key bytes.
            descryptoserviceprovider.IV = ASCIIEncoding.ASCII.GetBytes(
                MD5EncryptManager.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8));

            MemoryStream ms = new MemoryStream();

            CryptoStream cs = new CryptoStream(ms, descryptoserviceprovider.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(bytesourcekey, 0, bytesourcekey.Length);
            // FlushFinalBlock writes the padded last block; reading ms before it would leave out
            // the tail of the ciphertext.
            cs.FlushFinalBlock();
            byte[] retB = ms.ToArray();

            return retB;
        }

        /// <summary>
        /// 字符串解密
        /// </summary>
        /// <param name="inputByteArray"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Decrypt(byte[] inputByteArray, string key)
        {
            if (object.Equals(inputByteArray, null) || inputByteArray.Length == 0)
                return string.Empty;
            key = string.IsNullOrEmpty(key) ? sKey : key;
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("未指定密钥,也未设置 deskey", "key");

            DESCryptoServiceProvider descryptoserviceprovider = new DESCryptoServiceProvider();
            // Key and IV must be derived exactly as in Encrypt; with other bytes the padding check
            // in FlushFinalBlock can throw, or the text comes out wrong.
            descryptoserviceprovider.Key = System.Text.Encoding.ASCII.GetBytes(
                MD5EncryptManager.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8));
            descryptoserviceprovider.IV = System.Text.Encoding.ASCII.GetBytes(
                MD5EncryptManager.HashPasswordForStoringInConfigFile(key, "md5").Substring(0, 8));
            //实例化数据流对象
            MemoryStream ms = new MemoryStream();
            //实例化加密转换流对象
            CryptoStream cs = new CryptoStream(ms, descryptoserviceprovider.CreateDecryptor(), CryptoStreamMode.Write);
            //开始读取数据
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            //将机密流中的数据传入内存中
            cs.FlushFinalBlock();
            //返回得到的数组转成字符串
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());

        }
    }
}
