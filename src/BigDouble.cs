using System;
using System.Globalization;

/// <summary>
/// The game's number for money: mantis * 10^exponent, with mantis in [1, 10) (0 for zero), so it
/// grows past double's range. While both sides fit in a double the arithmetic runs on plain
/// doubles, so prices stay as exact as the double tables they come from.
/// </summary>
[Serializable]
public struct BigDouble : IFormattable, IComparable<BigDouble>
{
    public double mantis;
    public long exponent;

    /// <summary>
    /// Adds to the variable it is called on.
    /// </summary>
    public void Add(BigDouble value)
    {
        this = this + value;
    }

    /// <summary>
    /// Normalizes value * 10^exponent, keeping 15 significant digits, so a number of up to 15
    /// digits between 1e-8 and 1e36 (prices, whole amounts, cents) comes back as the same double.
    /// </summary>
    static BigDouble Create(double value, long exponent)
    {
        if (value == 0)
        {
            return default(BigDouble);
        }
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            throw new OverflowException("BigDouble needs a finite number");
        }
        long shift = (long)Math.Floor(Math.Log10(Math.Abs(value)));
        double m = Math.Round(Scale(value, -shift), 14);
        // Log10 can be one off next to a power of ten, and the rounding can reach 10.
        if (Math.Abs(m) < 1)
        {
            m = Math.Round(Scale(value, -(--shift)), 14);
        }
        if (Math.Abs(m) >= 10)
        {
            m = Math.Round(Scale(value, -(++shift)), 14);
        }
        BigDouble result;
        result.mantis = m;
        result.exponent = exponent + shift;
        return result;
    }

    /// <summary>
    /// value * 10^power, dividing by an exact power of ten where it can.
    /// </summary>
    static double Scale(double value, long power)
    {
        if (power > 300)
        {
            return value * 1e300 * Math.Pow(10, power - 300);
        }
        if (power < -300)
        {
            return value / 1e300 / Math.Pow(10, -power - 300);
        }
        return power >= 0 ? value * Math.Pow(10, power) : value / Math.Pow(10, -power);
    }

    /// <summary>
    /// The 15 digits as a whole number, scaled once, so the double is the nearest to the digits.
    /// </summary>
    double ToDouble()
    {
        return Scale(Math.Round(mantis * 1e14), exponent - 14);
    }

    // Beyond this a value no longer fits in a double, and the mantissas are used instead.
    static bool InRange(long exponent)
    {
        return Math.Abs(exponent) <= 290;
    }

    public static implicit operator BigDouble(double value)
    {
        return Create(value, 0);
    }

    public static BigDouble operator -(BigDouble value)
    {
        value.mantis = -value.mantis;
        return value;
    }

    public static BigDouble operator +(BigDouble a, BigDouble b)
    {
        if (a.mantis == 0 || b.mantis == 0)
        {
            return a.mantis == 0 ? b : a;
        }
        if (InRange(a.exponent) && InRange(b.exponent))
        {
            return Create(a.ToDouble() + b.ToDouble(), 0);
        }
        if (a.exponent < b.exponent)
        {
            BigDouble swap = a;
            a = b;
            b = swap;
        }
        // A part more than 17 digits smaller does not show in a double's mantissa.
        long difference = a.exponent - b.exponent;
        return difference > 17 ? a : Create(a.mantis + Scale(b.mantis, -difference), a.exponent);
    }

    public static BigDouble operator -(BigDouble a, BigDouble b)
    {
        return a + -b;
    }

    public static BigDouble operator *(BigDouble a, BigDouble b)
    {
        if (InRange(a.exponent) && InRange(b.exponent) && InRange(a.exponent + b.exponent))
        {
            return Create(a.ToDouble() * b.ToDouble(), 0);
        }
        return Create(a.mantis * b.mantis, a.exponent + b.exponent);
    }

    public static BigDouble operator /(BigDouble a, BigDouble b)
    {
        if (b.mantis == 0)
        {
            throw new DivideByZeroException();
        }
        if (InRange(a.exponent) && InRange(b.exponent) && InRange(a.exponent - b.exponent))
        {
            return Create(a.ToDouble() / b.ToDouble(), 0);
        }
        return Create(a.mantis / b.mantis, a.exponent - b.exponent);
    }

    // The double overloads let int, float and double (and the anti-cheat ints, which convert to
    // int) sit on either side.
    public static BigDouble operator +(BigDouble a, double b) { return a + (BigDouble)b; }
    public static BigDouble operator +(double a, BigDouble b) { return (BigDouble)a + b; }
    public static BigDouble operator -(BigDouble a, double b) { return a - (BigDouble)b; }
    public static BigDouble operator -(double a, BigDouble b) { return (BigDouble)a - b; }
    public static BigDouble operator *(BigDouble a, double b) { return a * (BigDouble)b; }
    public static BigDouble operator *(double a, BigDouble b) { return (BigDouble)a * b; }
    public static BigDouble operator /(BigDouble a, double b) { return a / (BigDouble)b; }
    public static BigDouble operator /(double a, BigDouble b) { return (BigDouble)a / b; }

    public int CompareTo(BigDouble other)
    {
        BigDouble a = Create(mantis, exponent);
        BigDouble b = Create(other.mantis, other.exponent);
        int sign = Math.Sign(a.mantis);
        if (sign != Math.Sign(b.mantis))
        {
            return sign.CompareTo(Math.Sign(b.mantis));
        }
        if (a.exponent != b.exponent)
        {
            return a.exponent.CompareTo(b.exponent) * sign;
        }
        return a.mantis.CompareTo(b.mantis);
    }

    public static bool operator <(BigDouble a, BigDouble b) { return a.CompareTo(b) < 0; }
    public static bool operator >(BigDouble a, BigDouble b) { return a.CompareTo(b) > 0; }
    public static bool operator <=(BigDouble a, BigDouble b) { return a.CompareTo(b) <= 0; }
    public static bool operator >=(BigDouble a, BigDouble b) { return a.CompareTo(b) >= 0; }
    public static bool operator ==(BigDouble a, BigDouble b) { return a.CompareTo(b) == 0; }
    public static bool operator !=(BigDouble a, BigDouble b) { return a.CompareTo(b) != 0; }

    public override bool Equals(object obj)
    {
        return obj is BigDouble && CompareTo((BigDouble)obj) == 0;
    }

    public override int GetHashCode()
    {
        BigDouble value = Create(mantis, exponent);
        return value.mantis.GetHashCode() ^ value.exponent.GetHashCode();
    }

    public override string ToString()
    {
        return ToString(null, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Short notation: below 1000 the number itself with at most two decimals (950, 2.5), then two
    /// decimals and a suffix per three digits: K, M, B, T, then aa, ab, ... zz, baa, ...
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        IFormatProvider provider = formatProvider ?? CultureInfo.InvariantCulture;
        BigDouble value = Create(mantis, exponent);
        if (value.exponent < 3)
        {
            return value.ToDouble().ToString("0.##", provider);
        }
        long group = value.exponent / 3;
        double shown = Math.Round(Scale(Math.Abs(value.mantis), value.exponent - group * 3), 2);
        if (shown >= 1000)
        {
            shown /= 1000;
            group++;
        }
        return (value.mantis < 0 ? "-" : "") + shown.ToString("0.00", provider) + Suffix(group);
    }

    static string Suffix(long group)
    {
        switch (group)
        {
            case 1: return "K";
            case 2: return "M";
            case 3: return "B";
            case 4: return "T";
        }
        long letter = group - 5;
        string suffix = "";
        do
        {
            suffix = (char)('a' + letter % 26) + suffix;
            letter /= 26;
        }
        while (letter > 0);
        return suffix.PadLeft(2, 'a');
    }
}
