/*
 * Provides static entry points for hashing, encryption and Base64 text encoding. The MD5, RSA and
 * DES methods pass their arguments straight to MD5EncryptManager, RSAEncryptManager and
 * DESEncryptManager and return those results. Getmd5 hashes through FormsAuthentication instead.
 * The Base64 pair works on GB18030 bytes and returns its input unchanged when conversion fails, so
 * a caller cannot tell from the result alone whether any conversion took place.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;

namespace Com.FenvoTo
{
    /// <summary>
    /// 加解密处理总管理类
    /// </summary>
    public class EncryptorManager
    {
        #region MD5加解密

        /// <summary>
        /// 默认采用32位MD5进行加密处理
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string source)
        {
            // The default mode is MD5EncryptType.三十二位. The two-argument overload lets the caller
            // pick another mode.
            return MD5EncryptManager.Encrypt(source, MD5EncryptType.三十二位);
        }


        /// <summary>
        /// 采用指定加密模式进行加密处理
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string source, MD5EncryptType mode)
        {
            return MD5EncryptManager.Encrypt(source, mode);
        }

        public static string Getmd5(string str, int code)
        {
            // HashPasswordForStoringInConfigFile returns the MD5 digest as 32 upper-case hex
            // characters, so the next step lower-cases it to give one stable form.
            string md5Password = FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
            md5Password = md5Password.ToLower();
            // Only code 16 shortens the hash: Substring(8, 16) keeps hex characters 8 through 23,
            // the middle half of the 32. Any other code returns all 32 characters.
            md5Password = code == 16 ? md5Password.Substring(8, 16) : md5Password;
            return md5Password;
        }
        #endregion MD5加解密

        /// <summary>
        /// 进行RSA解密
        /// </summary>
        /// <param name="encryptString"></param>
        /// <returns></returns>
        public static string RSADecrypt(string encryptString)
        {
            return RSAEncryptManager.DecryptString(encryptString);
        }

        /// <summary>
        /// 进行RSA加密
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string RSAEncrypt(string source)
        {
            return RSAEncryptManager.EncryptString(source);
        }

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="source"></param>
        /// <param name="key">指定当前加密使用的密钥</param>
        /// <returns></returns>
        public static byte[] DESEncrypt(string source, string key = "")
        {
            return DESEncryptManager.Encrypt(source, key);
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="inputByteArray"></param>
        /// <param name="key">指定当前解密使用的密钥</param>
        /// <returns></returns>
        public static string DESDecrypt(byte[] inputByteArray, string key = "")
        {
            return DESEncryptManager.Decrypt(inputByteArray, key);
        }

        /// <summary>
        /// BASE64编码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string EncodeBase64(string code)
        {
            string encode = "";
            // The text becomes GB18030 bytes before encoding, so DecodeBase64 must use the same
            // encoding to recover it. This call sits outside the try, so a null code throws
            // instead of falling back.
            byte[] bytes = Encoding.GetEncoding("GB18030").GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                // If encoding fails, the original text is returned as it is.
                encode = code;
            }

            return encode;
        }

        /// <summary>
        /// Base64解码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string DecodeBase64(string code)
        {
            string decode = "";
            // Null or empty input yields an empty string, and no decoding is attempted.
            if (string.IsNullOrEmpty(code))
                return decode;
            try
            {
                byte[] bytes = Convert.FromBase64String(code);
                decode = Encoding.GetEncoding("GB18030").GetString(bytes);
            }
            catch
            {
                // Input that is not valid Base64 comes back unchanged instead of throwing.
                decode = code;
            }

            return decode;
        }
    }
}
