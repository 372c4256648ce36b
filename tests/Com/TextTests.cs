/*
 * Pins the string and number conversions of StringTool, Formatter and CommonTool to exact expected
 * values, case by case. The cases cover rounding at a given precision, Chinese numerals and money
 * words, hex text, timestamps and object copies.
 */
using System;
using System.Collections.Generic;
using Com.FenvoTo;
using Xunit;

public class TextTests
{
    [Fact]
    public void StringToolConvertsTextAndNumbers()
    {
        // Each Chinese character comes out as two bytes and each ASCII character as one, at two
        // hex digits per byte: 点 is B5E3 and A is 41.
        Assert.Equal("B5E3B2CB41", StringTool.ToHex16String("点菜A"));
        Assert.Equal("点菜A", StringTool.Hex16ToString("B5E3B2CB41"));
        Assert.Equal("0AB5E3", StringTool.ToHex16String("\n点"));
        Assert.Equal("\n点", StringTool.Hex16ToString(StringTool.ToHex16String("\n点")));
        // An odd count of digits is accepted: 41 gives A, and the lone 4 gives the byte 04.
        Assert.Equal("A\u0004", StringTool.Hex16ToString("414"));
        // Non-hex digits raise ArgumentException instead of giving empty text.
        Assert.Throws<ArgumentException>(() => StringTool.Hex16ToString("ZZ"));
        // Digits next to 号桌 and 位 turn into Chinese numerals, as 11 becomes 一十一, while the amount
        // in 共10元 stays in digits.
        Assert.Equal("三号桌一点五", StringTool.ConvertNumToChinese("3号桌1.5"));
        Assert.Equal("共10元", StringTool.ConvertNumToChinese("共10元"));
        Assert.Equal("一号桌一十一位", StringTool.ConvertNumToChinese("1号桌11位"));
        Assert.Equal("二十五", StringTool.NumberToChinese(25));
        Assert.Equal("一千二百三十四", StringTool.NumberToChinese(1234));
        // A zero inside a number reads as 零 and trailing zeros vanish, so 1000 is 一千; 10 keeps its
        // leading 一.
        Assert.Equal("一百零五", StringTool.NumberToChinese(105));
        Assert.Equal("一十", StringTool.NumberToChinese(10));
        Assert.Equal("一千", StringTool.NumberToChinese(1000));
        Assert.Equal("壹仟贰佰叁拾肆元伍角", StringTool.ConvertToMoney(1234.5m));
        Assert.Equal("壹仟零伍元伍角", StringTool.ConvertToMoney(1005.5m));
        // Only positive whole numbers pass: leading zeros are allowed, but 0 and a sign are not.
        Assert.True(StringTool.IsInt("007"));
        Assert.False(StringTool.IsInt("0"));
        Assert.False(StringTool.IsInt("-1"));
        Assert.Equal("abc", StringTool.FilterSpecialCharacters("a'\"<b>\\/\t\r\nc"));
        Assert.Equal("abc", StringTool.ReplaceSpecialCh("a/b\\c"));
        Assert.Equal("", StringTool.ReplaceSpecialCh(null));
    }

    [Fact]
    public void FormatterKeepsThePrecisionItIsGiven()
    {
        // A value with a fraction keeps the given places (1.5 gives 1.50), a value that rounds to
        // a whole number drops them (1.001 gives 1), and -0.001 gives 0, not -0.
        Assert.Equal("1.50", Formatter.DecimalFormatter(1.5m, 2));
        Assert.Equal("1", Formatter.DecimalFormatter(1.001m, 2));
        Assert.Equal("0", Formatter.DecimalFormatter(-0.001m, 2));
        Assert.Equal("2.5", Formatter.DecimalFormatter(2.499, 1));
        Assert.Equal("3", Formatter.DecimalFormatter(3.0));
        Assert.Equal("3.10", Formatter.DecimalFormatter(3.1m));
        Assert.Equal("0.00", Formatter.DecimalMoneyFormatter(-0.001m));
        Assert.Equal("1.25", Formatter.DecimalMoneyFormatter(1.25f));
        // Rounds to two places by default, so 1.2449 gives 1.24; with three places it gives 1.245.
        Assert.Equal(1.24m, Formatter.ParseFormattedFloatNum(1.2449m));
        Assert.Equal(1.245m, Formatter.ParseFormattedFloatNum(1.2449m, 3));
        Assert.Equal("1.235", Formatter.GetSpecialUnitFormatter(1.2345m));
        Assert.Equal("2", Formatter.GetSpecialUnitFormatter(2m));
        Assert.Equal("2.50", Formatter.GetUnitFormatter(2.5m, "份"));
        Assert.True(Formatter.IsWeightUnit("kg"));
        Assert.False(Formatter.IsSetWeightPrecision("kg"));
    }

    [Fact]
    public void CommonToolConvertsValues()
    {
        Assert.Equal("B5E30A", CommonTool.To16("点\n"));
        Assert.Equal("点\n", CommonTool.To32(CommonTool.To16("点\n")));
        Assert.Equal("点菜", CommonTool.To32("B5E3B2CB"));
        // With mode 1, 2.345 rounds half up to 2.35. With mode 2 it goes down to 2.34, and -2.345
        // goes to -2.35, that is, towards negative infinity.
        Assert.Equal(2.35m, CommonTool.HandleNum(2.345m, 2, 1));
        Assert.Equal(2.34m, CommonTool.HandleNum(2.345m, 2, 2));
        Assert.Equal(-2.35m, CommonTool.HandleNum(-2.345m, 2, 2));
        Assert.True(CommonTool.ConvertToBool(" true "));
        Assert.True(CommonTool.ConvertToBool(1));
        Assert.False(CommonTool.ConvertToBool("yes"));
        Assert.False(CommonTool.ConvertToBool(null));
        Assert.Equal("ab!中文-1", CommonTool.CharacterRemoval("a b!中文-1@"));
        Assert.Equal("", CommonTool.CharacterRemoval("!!"));
        Assert.Equal("ab", CommonTool.ReplaceSpecialCh("'a<b>\""));
        Assert.True(CommonTool.IsWeightUnit("g"));
        Assert.False(CommonTool.IsWeightUnit("份"));
        Assert.True(CommonTool.IsSetWeightPrecision("斤"));
        Assert.False(CommonTool.IsSetWeightPrecision("kg"));
        Assert.Equal(32, CommonTool.GetGuid().Length);

        var time = new DateTime(2026, 12, 13, 10, 0, 0, 250);
        string stamp = CommonTool.GetTimeStamp(time);
        // The stamp is in milliseconds: the value for one second earlier plus 1000 equals it, and
        // reading it back restores the 250 ms.
        Assert.Equal(CommonTool.ConvertDateTimeToInt(time.AddSeconds(-1)) + 1000, long.Parse(stamp));
        Assert.Equal(time, CommonTool.ConvertStringToDateTime(stamp));

        var values = new Dictionary<string, object> { { "a", 1 }, { "b", null } }.ToNameValueCollection();
        Assert.Equal("1", values["a"]);
        // A null value stays null instead of becoming text.
        Assert.Null(values["b"]);
        var copy = (Dictionary<string, object>)CommonTool.CloneObject(new Dictionary<string, object> { { "k", new List<int> { 1 } } });
        // The copy still holds the nested list with its single 1.
        Assert.Equal(new List<int> { 1 }, copy["k"]);
        Assert.Null(CommonTool.CloneObject(null));
        var list = new List<string> { "x" };
        Assert.NotSame(list, CommonTool.Clone(list));
        Assert.Equal(list, CommonTool.Clone(list));
    }
}
