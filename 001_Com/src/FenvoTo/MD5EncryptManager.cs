/*
 * Hashes strings with MD5 or SHA1 into hex text. HashPasswordForStoringInConfigFile UTF-8 encodes
 * the input, picks the algorithm by a case-insensitive format name and passes the digest to
 * ByteArrayToHexString, which writes uppercase hex through a 16-character lookup table built once
 * and kept in a static field. Encrypt lowercases that MD5 hex and may cut it to 16 characters;
 * DESEncryptManager calls the hash method to derive its key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Com.FenvoTo
{
    public  sealed class MD5EncryptManager
    {

        /// <summary>
        /// md5加密
        /// </summary>
        /// <param name="source"></param>
        /// <param name="mode">加密模式，32位或16位</param>
        /// <returns></returns>
        public static string Encrypt(string source,MD5EncryptType mode)
        {
            // Null or empty input is returned unchanged instead of hashed.
            if (string.IsNullOrEmpty(source))
                return source;
            else
            {
                string md5 =   MD5EncryptManager.HashPasswordForStoringInConfigFile(source, "MD5").ToLower();
                // The 16-character form is characters 8 to 23 of the 32-character hash, i.e.
                // digest bytes 4 to 11.
                return mode == MD5EncryptType.十六位 ? md5.Substring(8, 16) : md5;
            }
        }


        public static string HashPasswordForStoringInConfigFile(string password, string passwordFormat)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            if (passwordFormat == null)
            {
                throw new ArgumentNullException("passwordFormat");
            }

            //hash the plain text string into a byte array
            HashAlgorithm hashAlgorithm;
            // The comparison ignores case, so "MD5", "md5" and "Md5" all match; any other name
            // returns an empty string, not an exception.
            if (String.Equals(passwordFormat, "sha1", StringComparison.CurrentCultureIgnoreCase))
            {
                hashAlgorithm = SHA1.Create();
            }
            else if (String.Equals(passwordFormat, "md5", StringComparison.CurrentCultureIgnoreCase))
            {
                hashAlgorithm = MD5.Create();
            }
            else
            {
                return string.Empty;
            }

            //Hash and then hex encode
            return ByteArrayToHexString(hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(password)), 0);
        }


        /// <summary>
        /// Hex digit table, filled on first use and reused afterwards; concurrent first calls may
        /// each build an identical table.
        /// </summary>
        private static char[] s_acharval = null;

        internal static unsafe string ByteArrayToHexString(byte[] buf, int iLen)
        {
            char[] acharval = s_acharval;

            if (acharval == null)
            {
                acharval = new char[16];
                int i = acharval.Length;

                // i runs from 15 down to 0: 0-9 map to '0'-'9' (0x30+i) and 10-15 to 'A'-'F'
                // (0x41+i-10), so output is uppercase.
                while (--i >= 0)
                {
                    if (i < 10)
                    {
                        acharval[i] = (char)(0x30 + i);
                    }
                    else
                    {
                        acharval[i] = (char)(0x41 + (i - 10));
                    }
                }
                s_acharval = acharval;
            }

            if (buf == null)
            {
                return null;
            }

            // iLen 0 means the whole buffer; the call in this file always passes 0.
            if (iLen == 0)
            {
                iLen = buf.Length;
            }

            // Each byte becomes two characters, so a 16-byte MD5 digest gives 32 and a 20-byte
            // SHA1 digest gives 40.
            char[] achHex = new char[iLen * 2];

            fixed (char* ach = achHex)
            {
                fixed (char* pachval = acharval)
                {
                    fixed (byte* ab = buf)
                    {
                        char* pach = ach;
                        byte* pb = ab;

                        // High nibble first, then low: byte 0x3C writes '3' then 'C'.
                        while (--iLen >= 0)
                        {
                            *pach = pachval[((*pb) & 0xF0) >> 4];
                            pach++;
                            *pach = pachval[(*pb) & 0x0F];
                            pach++;
                            pb++;
                        }
                    }
                }
            }
            return new string(achHex);
        }
    }
}
