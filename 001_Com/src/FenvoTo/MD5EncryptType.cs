/*
 * Declares the two MD5 encryption options: 十六位 is value zero and 三十二位 is value one.
 */
using System.Security.Cryptography;

namespace Com.FenvoTo
{
    /// <summary>
    /// MD5加密枚举
    /// </summary>
    public enum MD5EncryptType
    {
        十六位,
        三十二位,
       
    }
}
