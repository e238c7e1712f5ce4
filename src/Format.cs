/*
 * printf-style formatting over a block of 8-byte argument slots, with no culture applied.
 * pdc_vxprintf walks the format and, for each conversion, parses flags, width, precision and size
 * letters. It takes each value from the next slot and pads the pieces to the width, while
 * pdc_int_digits and pdc_float_digits produce the digit strings. The text is encoded as Latin-1,
 * one byte per char, before it is written or copied.
 */
using System;
using System.Globalization;
using System.Text;

internal partial class Module1
{
    // The formatter behind plop_pdc_vfprintf, vsprintf and vsnprintf: the printf conversions, with
    // args pointing to consecutive 8-byte argument slots. Output goes to the file, or into buf
    // within the limit of its kind, zero-terminated. Returns the length of the whole output.
    static unsafe int pdc_vxprintf(pdc_core_s* pdc, int flags, pdc_limitkind lk, sbyte* buf, ulong size, pdc_file_s* sfp, sbyte* format, sbyte* args)
    {
        var o = new StringBuilder();
        long* ap = (long*)args;

        for (byte* f = (byte*)format; *f != 0; f++)
        {
            // A byte other than %, or the second % of %%, is copied as it stands. After the test,
            // f sits on the byte following the %.
            if (*f != '%' || *++f == '%')
            {
                o.Append((char)*f);
                continue;
            }

            string fl = "";
            // Flags may come in any order and repeat; "%-05d" gives fl "-0".
            while (*f != 0 && "-+ #0".IndexOf((char)*f) >= 0)
            {
                fl += (char)*f++;
            }

            int width = 0, prec = -1;
            // A * width takes the next slot, and a negative value means left-justify.
            if (*f == '*')
            {
                width = (int)*ap++;
                f++;
                if (width < 0)
                {
                    fl += "-";
                    width = -width;
                }
            }

            while (*f >= '0' && *f <= '9')
            {
                width = width * 10 + *f++ - '0';
            }

            // A lone . means precision 0, and a * takes it from the next slot. A negative
            // precision acts as if none were given.
            if (*f == '.')
            {
                prec = 0;
                if (*++f == '*')
                {
                    prec = (int)*ap++;
                    f++;
                }

                while (*f >= '0' && *f <= '9')
                {
                    prec = prec * 10 + *f++ - '0';
                }
            }

            int size_mod = 0;
            // l adds 1 and h subtracts 1, so ll reads 64 bits like l, and hh reads 16 bits like h.
            for (; *f == 'l' || *f == 'h'; f++)
            {
                size_mod += *f == 'l' ? 1 : -1;
            }

            char c = (char)*f;
            string sign = "", prefix = "", digits;
            bool numeric = true;
            switch (c)
            {
                case 'd':
                case 'i':
                    // Without l only the low 32 bits are used, as an int.
                    long v = size_mod > 0 ? *ap : size_mod < 0 ? (short)*ap : (int)*ap;
                    ap++;
                    sign = v < 0 ? "-" : fl.Contains('+') ? "+" : fl.Contains(' ') ? " " : "";
                    // The magnitude is built as -(v + 1) + 1 in ulong, so long.MinValue needs no
                    // negation in long. Example: -5 gives 4 + 1 = 5.
                    digits = pdc_int_digits(v < 0 ? (ulong)(-(v + 1)) + 1 : (ulong)v, 10, prec, false);
                    break;
                case 'u':
                case 'x':
                case 'X':
                case 'o':
                    ulong u = size_mod > 0 ? (ulong)*ap : size_mod < 0 ? (ushort)*ap : (uint)*ap;
                    ap++;
                    digits = pdc_int_digits(u, c == 'o' ? 8 : c == 'u' ? 10 : 16, prec, c == 'X');
                    if (fl.Contains('#') && u != 0)
                    {
                        // With #, a nonzero hex value gets 0x or 0X. An octal value gets a leading
                        // 0 only when its digits don't already start with one, as a precision may
                        // have added one.
                        prefix = c == 'x' ? "0x" : c == 'X' ? "0X" : c == 'o' && digits[0] != '0' ? "0" : "";
                    }

                    break;
                case 'p':
                    prefix = "0x";
                    digits = pdc_int_digits((ulong)*ap++, 16, prec, false);
                    break;
                case 'f':
                case 'F':
                case 'e':
                case 'E':
                case 'g':
                case 'G':
                    double d = *(double*)ap++;
                    // -0.0 keeps its minus sign.
                    sign = d < 0 || (d == 0 && double.IsNegative(d)) ? "-" : fl.Contains('+') ? "+" : fl.Contains(' ') ? " " : "";
                    digits = pdc_float_digits(Math.Abs(d), char.ToLower(c), prec < 0 ? 6 : prec, fl.Contains('#'));
                    digits = char.IsUpper(c) ? digits.ToUpper() : digits;
                    // The precision was spent on the digits, so it no longer blocks zero padding
                    // below.
                    prec = -1;
                    break;
                case 'c':
                    numeric = false;
                    // The character is the low byte of the slot.
                    digits = ((char)(byte)*ap++).ToString();
                    break;
                case 's':
                    numeric = false;
                    sbyte* s = (sbyte*)*ap++;
                    // A null pointer prints "(null)", and a precision cuts the text to that many
                    // chars.
                    digits = s == null ? "(null)" : Encoding.Latin1.GetString((byte*)s, (int)pdc_strlen(s));
                    if (prec >= 0 && prec < digits.Length)
                    {
                        digits = digits.Substring(0, prec);
                    }

                    break;
                default:
                    // Not a conversion: written as it stands.
                    o.Append('%').Append(fl).Append((char)*f);
                    // When % is the format's last byte, the appended zero char is removed and f
                    // steps back, so the loop's own test sees the terminator.
                    if (*f == 0)
                    {
                        f--;
                        o.Length--;
                    }

                    continue;
            }

            // Example: %05d of -42 gives "-0042", %-5d gives "-42  " and %5d gives "  -42".
            int pad = width - sign.Length - prefix.Length - digits.Length;
            if (pad <= 0)
            {
                o.Append(sign).Append(prefix).Append(digits);
            }
            else if (fl.Contains('-'))
            {
                o.Append(sign).Append(prefix).Append(digits).Append(' ', pad);
            }
            else if (fl.Contains('0') && numeric && prec < 0)
            {
                // Zeros go between the sign or prefix and the digits. Strings and chars, and
                // numbers with a precision, take leading spaces instead.
                o.Append(sign).Append(prefix).Append('0', pad).Append(digits);
            }
            else
            {
                o.Append(' ', pad).Append(sign).Append(prefix).Append(digits);
            }
        }

        // Each char becomes one byte; chars above U+00FF become '?'.
        byte[] bytes = Encoding.Latin1.GetBytes(o.ToString());
        if (sfp != null)
        {
            fixed (byte* p = bytes)
            {
                plop_pdc_fwrite(p, 1, (ulong)bytes.Length, sfp);
            }
        }
        else if (buf != null)
        {
            // With no limit, the whole text and its zero are copied. Otherwise at most size - 1
            // bytes plus the zero are copied, and size 0 writes nothing. The full length is
            // returned either way, so a result not below size means the text was cut.
            ulong limit = lk == pdc_limitkind.pdc_limit_none ? (ulong)bytes.Length + 1 : size;
            if (limit > 0)
            {
                int n = (int)Math.Min((ulong)bytes.Length, limit - 1);
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, (nint)buf, n);
                buf[n] = 0;
            }
        }

        return bytes.Length;
    }

    // At least prec digits; precision 0 writes nothing for 0.
    static string pdc_int_digits(ulong v, int radix, int prec, bool upper)
    {
        // Precision 0 with value 0 gives "", so %.0d of 0 prints nothing. Otherwise digits are
        // zero-extended to prec: 7 with prec 3 gives "007".
        string digits = prec == 0 && v == 0 ? "" : radix == 10 ? v.ToString(CultureInfo.InvariantCulture) : radix == 16 ? v.ToString(upper ? "X" : "x") : Convert.ToString((long)v, 8);
        return prec > digits.Length ? new string('0', prec - digits.Length) + digits : digits;
    }

    // f, e and g of a value that is not negative.
    static string pdc_float_digits(double d, char conv, int prec, bool alt)
    {
        if (double.IsNaN(d) || double.IsInfinity(d))
        {
            return double.IsNaN(d) ? "nan" : "inf";
        }

        if (conv == 'f')
        {
            // f rounds to prec decimals. With # and precision 0 the point stays, as in "3.".
            string r = d.ToString("F" + prec, CultureInfo.InvariantCulture);
            return alt && prec == 0 ? r + "." : r;
        }

        if (conv == 'e')
        {
            // e uses a pattern such as "0.000e+00" for prec 3, so 1500 gives "1.500e+03".
            return d.ToString((prec == 0 ? (alt ? "0." : "0") : "0." + new string('0', prec)) + "e+00", CultureInfo.InvariantCulture);
        }

        // g: e style when the exponent is below -4 or not below the precision, else f style;
        // trailing zeros go unless '#' keeps them.
        int p = prec == 0 ? 1 : prec;
        // Precision counts significant digits, and 0 counts as 1. The exponent is read from the e
        // form. Example: 0.0001234 with p 6 has exponent -4, so f with 6 - 1 + 4 = 9 decimals
        // gives "0.000123400", which is trimmed to "0.0001234".
        string es = pdc_float_digits(d, 'e', p - 1, false);
        int x = int.Parse(es.Substring(es.IndexOf('e') + 1), CultureInfo.InvariantCulture);
        string g = x < -4 || x >= p ? es : pdc_float_digits(d, 'f', p - 1 - x, false);
        if (!alt)
        {
            int e = g.IndexOf('e');
            string mantissa = e < 0 ? g : g.Substring(0, e);
            if (mantissa.Contains('.'))
            {
                mantissa = mantissa.TrimEnd('0').TrimEnd('.');
            }

            g = mantissa + (e < 0 ? "" : g.Substring(e));
        }

        return g;
    }
}
