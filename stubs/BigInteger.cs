// Stand-in for the third-party BigInteger class that RSAEncryptManager uses (no registry serves it).
// Only the members RSAEncryptManager calls; the arithmetic is handed on to System.Numerics.BigInteger.
using System;
using System.Globalization;
using System.Linq;

namespace Com.FenvoTo
{
    public class BigInteger
    {
        private readonly System.Numerics.BigInteger value;

        private BigInteger(System.Numerics.BigInteger value)
        {
            this.value = value;
        }

        /// <summary>Unsigned, big-endian bytes.</summary>
        public BigInteger(byte[] bytes)
            : this(new System.Numerics.BigInteger(bytes.Reverse().Concat(new byte[] { 0 }).ToArray()))
        {
        }

        /// <summary>Digits in the given radix; only 16 is used.</summary>
        public BigInteger(string digits, int radix)
            : this(System.Numerics.BigInteger.Parse("0" + digits, NumberStyles.AllowHexSpecifier))
        {
            if (radix != 16)
                throw new ArgumentException("radix");
        }

        public BigInteger modPow(BigInteger exp, BigInteger n)
        {
            return new BigInteger(System.Numerics.BigInteger.ModPow(value, exp.value, n.value));
        }

        /// <summary>Upper-case hex digits without leading zeros.</summary>
        public string ToHexString()
        {
            string hex = value.ToString("X").TrimStart('0');
            return hex.Length == 0 ? "0" : hex;
        }

        /// <summary>Unsigned, big-endian bytes without leading zeros.</summary>
        public byte[] getBytes()
        {
            byte[] bytes = value.ToByteArray().Reverse().SkipWhile(b => b == 0).ToArray();
            return bytes.Length == 0 ? new byte[] { 0 } : bytes;
        }
    }
}
