/*
 * Checks the hashing, DES, Base64 and RSA helpers against fixed inputs and expected outputs. Some
 * DES calls take their key from the deskey setting, so settings are written and cleared around
 * them.
 */
using System;
using Com.FenvoTo;
using Xunit;

public class EncryptionTests
{
    [Fact]
    public void TextIsHashedEncryptedAndEncoded()
    {
        Assert.Equal("e49ca0fea2733077b4c4b53e34ff8ddf", EncryptorManager.MD5Encrypt("点菜abc"));
        // The 16-character form is the middle of the 32-character hash, characters 8 to 23.
        Assert.Equal("a2733077b4c4b53e", EncryptorManager.MD5Encrypt("点菜abc", MD5EncryptType.十六位));
        Assert.Equal("", EncryptorManager.MD5Encrypt(""));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptorManager.Getmd5("abc", 32));
        Assert.Equal("3cd24fb0d6963f7d", EncryptorManager.Getmd5("abc", 16));
        // SHA1 comes back as upper-case hex, and an algorithm name it does not know gives an empty
        // string.
        Assert.Equal("A98DD75BD4EA27CA8DCDFD604F907E06161E6CFE", MD5EncryptManager.HashPasswordForStoringInConfigFile("abc", "SHA1"));
        Assert.Equal("", MD5EncryptManager.HashPasswordForStoringInConfigFile("abc", "crc"));

        TestSettings.Clear();
        // Without a deskey setting and without an explicit key, DESEncrypt throws.
        Assert.Throws<ArgumentException>(() => EncryptorManager.DESEncrypt("会员卡 8888"));
        TestSettings.Write("{\"deskey\":\"k0\"}");
        byte[] des = EncryptorManager.DESEncrypt("会员卡 8888");
        Assert.Equal("会员卡 8888", EncryptorManager.DESDecrypt(des, "k0"));
        TestSettings.Clear();
        Assert.Equal("会员卡 8888", EncryptorManager.DESDecrypt(EncryptorManager.DESEncrypt("会员卡 8888", "k1"), "k1"));
        // The same text under key k1 gives different bytes from key k0.
        Assert.NotEqual(des, EncryptorManager.DESEncrypt("会员卡 8888", "k1"));
        // Empty text encrypts to an empty array, and a null array decrypts to an empty string.
        Assert.Empty(EncryptorManager.DESEncrypt(""));
        Assert.Equal("", EncryptorManager.DESDecrypt(null));

        Assert.Equal("ssvDtDEyMw==", EncryptorManager.EncodeBase64("菜么123"));
        Assert.Equal("菜么123", EncryptorManager.DecodeBase64("ssvDtDEyMw=="));
        Assert.Equal("菜么123", StringTool.DecodeBase64(StringTool.EncodeBase64("菜么123")));
        Assert.Equal("", EncryptorManager.DecodeBase64(null));
        // Text that is not valid Base64 is returned unchanged by both decoders.
        Assert.Equal("会员#1", EncryptorManager.DecodeBase64("会员#1"));
        Assert.Equal("会员#1", StringTool.DecodeBase64("会员#1"));
    }

    [Fact]
    public void RsaEncryptsEachBlockWithThePublicKey()
    {
        // c = m^e mod n with the key's first part as e and its second as n, m the bytes of "abc".
        Assert.Equal("84BFCF81B3EF0D71FCD8C55126ABED8DF3F78E4E7F5F3039E9C41A6C51076F5ACF1A76DFBE56B7A70C72F6855FF2A59429E3EEC9F81DD752BC9E2D329B228684D6F8974640C544392DCC718BD8818C9667E8D59C73B5E3979EC4B671B9FAB878C2CEE9B224FD41A5A5BE2FDBD105ADF511D31D810EE2981FF1DDF04A2674FD66",
            EncryptorManager.RSAEncrypt("abc"));
        // Sixty-five ASCII characters split into two blocks, joined by '@'.
        Assert.Equal(2, EncryptorManager.RSAEncrypt(new string('a', 65)).Split('@').Length);
        // Multibyte text goes 32 characters a block, so each block stays below the 1024-bit modulus.
        Assert.Equal(2, EncryptorManager.RSAEncrypt(new string('菜', 64)).Split('@').Length);
        // Null input gives null, not an empty string.
        Assert.Null(EncryptorManager.RSAEncrypt(null));
        // Without a private key the text comes back unchanged.
        Assert.Equal("84BF", EncryptorManager.RSADecrypt("84BF"));
    }
}
