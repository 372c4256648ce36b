/*
 * Generates 1024-bit RSA key pairs as Base64 strings and encrypts or decrypts text with such keys
 * through BigInteger arithmetic. Each key string is one length byte, then an exponent, then the
 * modulus; ComponentKey builds that layout and ResolveKey splits it. EncryptString cuts the text
 * into blocks, passes each block value with the exponent and modulus to modPow, and joins the hex
 * results with '@'; DecryptString splits on '@' and runs the same steps with the other key. The
 * public overloads use the PublicKey or PrivateKey field, and any exception inside the private
 * overloads makes them return their input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
namespace Com.FenvoTo
{
  /// <summary>
  /// Holds the two Base64 strings produced by ComponentKey.
  /// </summary>
  public struct RSAKey
    {
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
    }
    /// <summary>
    /// RSA加密解密
    /// </summary>
    public sealed class RSAEncryptManager
    {
        /// <summary>
        /// 获取RSAKey
        /// </summary>
        /// <returns></returns>
        public static RSAKey GetRASKey()
        {
            //必须设置此属性 否则会报：拒绝访问。
            RSACryptoServiceProvider.UseMachineKeyStore = true;

            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(1024);
            RSAParameters parameters = provider.ExportParameters(true);
            // Turning off persistence and clearing the provider drops the generated key container;
            // the exported parameters already hold every value used below.
            provider.PersistKeyInCsp = false;
            provider.Clear();
            RSAKey key = new RSAKey();
            // The public string packs Exponent with Modulus and the private string packs D with
            // Modulus, so both end with the same modulus bytes.
            key.PublicKey = ComponentKey(parameters.Exponent, parameters.Modulus);
            key.PrivateKey = ComponentKey(parameters.D, parameters.Modulus);
            return key;
        }

        /// <summary>
        /// The length prefix is a single byte, so b1 is limited to 255 bytes; for a 1024-bit key D
        /// is 128 bytes, so the private layout is 1+128+128 bytes before Base64.
        /// </summary>
        private static string ComponentKey(byte[] b1, byte[] b2)
        {
            List<byte> list = new List<byte>();
            //写入真实数据长度
            //这样才能在解析还原数据
            list.Add((byte)b1.Length);
            //拼接公钥
            list.AddRange(b1);
            //拼接密钥
            list.AddRange(b2);
            byte[] last = list.ToArray();
            return Convert.ToBase64String(last);
        }

        /// <summary>
        /// Reverses ComponentKey: all[0] is b1's length, bytes 1 to all[0] go to b1 and every later
        /// byte to b2; a prefix of 3 in 132 bytes gives b1 of 3 and b2 of 128.
        /// </summary>
        private static void ResolveKey(string key, out byte[] b1, out byte[] b2)
        {
            byte[] all = Convert.FromBase64String(key);
            b1 = new byte[all[0]];
            b2 = new byte[all.Length - all[0] - 1];
            int index = 1;
            int weishu = 0;
            int jinzhi = 0;
            for (; index < all.Length; index++)
            {

                if (index <= all[0])
                {
                    b1[weishu++] = all[index];
                    continue;
                }

                b2[jinzhi++] = all[index];

            }
        }

        /// <summary>
        /// Key string in ComponentKey layout, used by the one-argument EncryptString.
        /// </summary>
        public static readonly string PublicKey = "gAVNEOQOjqxzu5Zxf/FMQ5LN3dy/ZLHnKW/ZqdMfTxHBvrIDrighO1pZHCR46MuWWXF7o4hUN1OjD65fvWJDtQ2MgV6tFKx3+Okx8rj/vxi/TOou995XSZOwAumdBLODLfqF2RepkK0d+qF+LnVsvlvmW+pve2HN9XX1gACV31mlvpBnUhSsoEcnBtuaZmttgNEKaz9nZ0uDNr5LrjMp6c+MQkjtGS2lcHvrrIDZ0QyhahCYZkj+hELioZEyZnNCqTcXYORLIdv6p2Zc1vCYTQI1ZujmgQ74+tbgR66ZkuX/Wcep9MZCsbS2dwJmatgTLXPGlNhYvYACUUhFBUyiIDE=";
        /// <summary>
        /// Key string read by the one-argument DecryptString.
        /// </summary>
        public static readonly string PrivateKey = "";
        /// <summary>
        /// 字符串RSA加密
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string EncryptString(string source)
        {
            // Null or empty input is returned as is, before any key parsing.
            if (string.IsNullOrEmpty(source))
                return source;
             return  EncryptString(source, PublicKey);
        }

        /// <summary>
        /// 字符串RSA加密
        /// </summary>
        /// <param name="source"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string EncryptString(string source, string key)
        {
            string result = string.Empty;
            try
            {
                byte[] b1;
                byte[] b2;
                // b1 is the exponent and b2 the modulus, so the local d holds the modulus and n
                // the exponent; passing (n, d) gives the block routine exponent then modulus.
                ResolveKey(key, out b1, out b2);
                BigInteger d = new BigInteger(b2);
                BigInteger n = new BigInteger(b1);
                result = EncryptString(source, n, d);
            }
            catch
            {
                // Any exception, such as from malformed Base64 in the key, makes the method return
                // source unchanged.
                result = source;
            }
            return result;
        }


        /// <summary>
        /// 字符串RSA解密
        /// </summary>
        /// <param name="encryptString"></param>
        /// <returns></returns>
        public static string DecryptString(string encryptString)
        {
            return DecryptString(encryptString, PrivateKey);
        }


        /// <summary>
        /// 字符串RSA解密
        /// </summary>
        /// <param name="encryptString"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string DecryptString(string encryptString, string key)
        {
            string result = string.Empty;
            try
            {
                byte[] b1;
                byte[] b2;
                ResolveKey(key, out b1, out b2);
                // Here b1 (exponent) goes to d and b2 (modulus) to n, and they are passed in that
                // order.
                BigInteger d = new BigInteger(b1);
                BigInteger n = new BigInteger(b2);
                result = DecryptString(encryptString, d, n);
            }
            catch
            {
                // Any exception returns the input text unchanged.
                result = encryptString;
            }
            return result;
        }


        #region 实现RSA加密和解密
        /// <summary>
        /// 用e，n加密
        /// </summary>
        /// <param name="source"></param>
        /// <param name="d"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        private static string EncryptString(string source, BigInteger d, BigInteger n)
        {
            int len = source.Length;//明文长度
            //每块的字节数须小于1024位的模,含多字节字符时每块取32个字符
            int size = Encoding.Default.GetByteCount(source) == len ? 64 : 32;
            int block = 0;// 明文长度除size 的长度
            int bit_len = 0;
            // Ceiling division: 100 characters with size 64 gives block 2.
            if (len % size == 0)
                block = len / size;
            else
                block = len / size + 1;

            string mingwen;
            System.Text.StringBuilder ciphertext = new System.Text.StringBuilder();
            for (int i = 0; i < block; i++)
            {
                // len counts the characters still left, so only the last block can be shorter than
                // size.
                if (len >= size)
                    bit_len = size;
                else
                    bit_len = len;

                // Offsets step by size; the last block takes the remaining bit_len characters.
                mingwen = source.Substring(i * size, bit_len);
                //明文转换为Bytes
                byte[] tmp = Encoding.Default.GetBytes(mingwen);
                //Bytes转换成BigInteger
                BigInteger a = new BigInteger(tmp);

                //计算c=(m^d)%n
                BigInteger bi = a.modPow(d, n);
                // Each result is written as hex followed by '@', and the final '@' is trimmed on
                // return, so two blocks give "hex1@hex2".
                string temp = bi.ToHexString();
                ciphertext.Append(temp).Append("@");

                len -= bit_len;
            }

            return ciphertext.ToString().TrimEnd(new char[] { '@' });
        }

        private static string DecryptString(string encryptString, BigInteger e, BigInteger n)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // RemoveEmptyEntries skips empty pieces, such as those from doubled '@' characters.
            string[] deciphers = encryptString.Split(new []{'@' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < deciphers.Length; i++)
            {
                string deciphertext = deciphers[i];
                // Each piece is parsed as base 16, matching ToHexString on the encrypt side.
                BigInteger bi = new BigInteger(deciphertext, 16);
                BigInteger b2 = bi.modPow(e, n);
                //BigInteger转换成Bytes数组
                var deciph = Encoding.Default.GetString(b2.getBytes());
                sb.Append(deciph);
            }

            return sb.ToString();
        }

        #endregion
    }
}
