/*
 * Checks the number rules the game depends on: BigDouble's arithmetic, ordering, short-notation
 * text and JSON round trip, and the AES helper that encrypts and decrypts text.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// 1e300 × 1e300 is 1e600, far beyond double's range near 1.8e308, so only the mantissa and
    /// exponent pair can hold it.
    /// </summary>
    static readonly BigDouble Huge = (BigDouble)1e300 * 1e300;

    [Fact]
    public void BigDoubleArithmetic()
    {
        // A default BigDouble acts as zero.
        BigDouble none = default(BigDouble);
        Assert.Equal((BigDouble)5, none + 5);
        // Plain doubles give 0.30000000000000004 for this sum, yet the BigDouble result must
        // compare equal to 0.3.
        Assert.Equal((BigDouble)0.3, (BigDouble)0.1 + 0.2);
        Assert.Equal((BigDouble)1234.75, (BigDouble)1234.5 + 0.25);
        BigDouble debt = (BigDouble)5 - 8;
        Assert.True(debt.mantis < 0);
        Assert.Equal((BigDouble)(-3), debt);
        Assert.Equal((BigDouble)21, 7 * (BigDouble)3);
        Assert.Equal((BigDouble)0.25, 1 / (BigDouble)4);
        Assert.Equal(4 * Math.Pow(1.07, 25), TestGame.Value((BigDouble)4 * Math.Pow(1.07, 25)), 12);
        BigDouble total = 10;
        total.Add(2.5);
        Assert.Equal((BigDouble)12.5, total);
        // Division by zero must throw rather than yield infinity.
        Assert.Throws<DivideByZeroException>(() => total / 0);

        Assert.Equal(600, Huge.exponent);
        // 1e600 plus itself keeps exponent 600, with mantissa 2.
        Assert.Equal(2, (Huge + Huge).mantis, 12);
        // Adding 1 to 1e600 falls below the precision and changes nothing.
        Assert.Equal(Huge, Huge + 1);
        Assert.Equal(default(BigDouble), Huge - Huge);
        Assert.Equal((BigDouble)1e300, Huge / 1e300);
        // 1 / (1e600 × 1e300) is 1e-900, below the smallest double, yet the exponent still carries
        // it.
        Assert.Equal(-900, (1 / (Huge * 1e300)).exponent);
    }

    [Fact]
    public void BigDoubleComparison()
    {
        Assert.True((BigDouble)2 > 1);
        Assert.True((BigDouble)(-100) < -2);
        // Among negatives the larger magnitude is smaller: -3 < -2.
        Assert.True((BigDouble)(-3) < -2);
        Assert.True((BigDouble)0 < 0.5 && (BigDouble)0 > -0.5);
        Assert.True(Huge > 1e300 && -Huge < -1e300);
        Assert.True((BigDouble)1000 == 1e3 && (BigDouble)1000 <= 1e3 && (BigDouble)1000 >= 1e3);
        Assert.False((BigDouble)999.99 >= 1000);
        // A mantissa of 25 with exponent 0, outside the usual single-digit form, must still equal
        // 25.
        Assert.True(new BigDouble { mantis = 25, exponent = 0 } == 25);
    }

    [Fact]
    public void BigDoubleShortNotation()
    {
        var culture = CultureInfo.GetCultureInfo("en-US");
        Assert.Equal("950", ((BigDouble)950).ToString());
        Assert.Equal("2.5", ((BigDouble)2.5).ToString());
        Assert.Equal("1.25K", string.Format(culture, "{0}", (BigDouble)1250));
        Assert.Equal("1.25K", ((BigDouble)1250).ToString());
        Assert.Equal("-1.50K", ((BigDouble)(-1500)).ToString());
        Assert.Equal("3.40M", ((BigDouble)3.4e6).ToString());
        // 999999 would round to 1000.00K, so it moves up to the next suffix as 1.00M.
        Assert.Equal("1.00M", ((BigDouble)999999).ToString());
        Assert.Equal("7.00B", ((BigDouble)7e9).ToString());
        Assert.Equal("12.00T", ((BigDouble)1.2e13).ToString());
        // Past T the suffix has two letters, starting at aa for 1e15 and moving one letter for
        // each factor of 1000: ab is 1e18, az 1e90, ba 1e93.
        Assert.Equal("1.00aa", ((BigDouble)1e15).ToString());
        Assert.Equal("1.00ab", ((BigDouble)1e18).ToString());
        Assert.Equal("1.00ba", ((BigDouble)1e93).ToString());
        // 1e600 is (600 - 15) / 3 = 195 steps past aa, and 195 = 7 × 26 + 13 gives h, then n.
        Assert.Equal("1.00hn", Huge.ToString());
    }

    [Fact]
    public void BigDoubleSaveRoundTrip()
    {
        foreach (BigDouble value in new[] { default(BigDouble), 1234.5, -42, 4 * Math.Pow(1.07, 25), Huge })
        {
            // Zero, a negative, a compounded value and a value past double's range must all
            // survive a JSON write and read with an equal value and equal text.
            BigDouble loaded = JsonConvert.DeserializeObject<BigDouble>(JsonConvert.SerializeObject(value));
            Assert.Equal(value, loaded);
            Assert.Equal(value.ToString(), loaded.ToString());
        }
    }

    [Fact]
    public void AesRoundTripAndRefusalOfForeignText()
    {
        string text = "{\"balance\":{\"mantis\":1.5,\"exponent\":3},\"name\":\"Äpfel €\"}";
        string saved = AES.Encrypt(text);
        Assert.NotEqual(text, saved);
        // Two encryptions of the same text must differ, while the first still decrypts back to the
        // original, including its non-ASCII characters.
        Assert.NotEqual(saved, AES.Encrypt(text));
        Assert.Equal(text, AES.Decrypt(saved));

        byte[] bytes = Convert.FromBase64String(saved);
        // Flipping one bit of the encrypted bytes must make decryption fail rather than return
        // altered text.
        bytes[20] ^= 1;
        Assert.ThrowsAny<Exception>(() => AES.Decrypt(Convert.ToBase64String(bytes)));
        // Plain text, a buffer of zero bytes and a short string must each be refused.
        Assert.ThrowsAny<Exception>(() => AES.Decrypt(text));
        Assert.ThrowsAny<Exception>(() => AES.Decrypt(Convert.ToBase64String(new byte[80])));
        Assert.ThrowsAny<Exception>(() => AES.Decrypt("AAAA"));
    }
}
