using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace TexasInstruments.Types
{
    /// <summary>
    /// A type used by TI to represent real numbers.
    /// </summary>
    public struct Real
    {
        private decimal Value;

        /// <summary>
        /// Converts a Real to a decimal.
        /// </summary>
        public static explicit operator decimal(Real value)
        {
            return value.Value;
        }

        /// <summary>
        /// Converts a decimal to a Real.
        /// </summary>
        public static explicit operator Real(decimal value)
        {
            return new Real(value);
        }

        /// <summary>
        /// Converts a Real to a double.
        /// </summary>
        public static explicit operator double(Real value)
        {
            return (double)value.Value;
        }

        /// <summary>
        /// Converts a double to a Real.
        /// </summary>
        public static explicit operator Real(double value)
        {
            return new Real((decimal)value);
        }

        /// <summary>
        /// Initialises a Real from a decimal.
        /// </summary>
        public Real(Decimal value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Initialises a Real from a double.
        /// </summary>
        public Real(Double value) : this((Decimal)value) { }

        /// <summary>
        /// Gets the bytes for this Real.
        /// </summary>
        public Byte[] GetBytes()
        {
            return GetBytes(this);
        }

        /// <summary>
        /// Gets the bytes for the specified Real.
        /// </summary>
        public static Byte[] GetBytes(Real value)
        {
            // Layout: byte 0 holds the sign, byte 1 the power of ten of the first digit plus 0x80,
            // and bytes 2 to 8 hold 14 BCD digits. For example, 123.45 gives 00 82 12 34 50 00 00
            // 00 00.
            Byte[] data = new Byte[9];

            // Sign first.
            data[0] = (Byte)(value.Value < 0 ? 0x80 : 0x00);

            // Zero has a zero mantissa and an unbiased exponent of zero.
            if (value.Value == 0)
            {
                data[1] = 0x80;
                return data;
            }

            // Fraction and exponent.
            Decimal fraction = Math.Abs(value.Value);
            // Starting at -1, the first loop leaves e as the power of ten of the leading digit.
            // For 123.45 it ends at 0.12345 with e = 2.
            Int32 e = -1;

            while (Math.Truncate(fraction) != 0)
            {
                fraction /= 10;
                e++;
            }

            // Only runs for values below 0.1. For 0.005 it ends at 0.5 with e = -3.
            while (Math.Truncate(fraction * 10) == 0)
            {
                fraction *= 10;
                e--;
            }

            // The exponent must fit the byte as 0x80 plus e.
            if (e < -128 || e > 127)
                throw new ArgumentOutOfRangeException();

            data[1] = (Byte)(128 + e);

            // Mantissa next.
            Byte[] numberData = System.Text.Encoding.ASCII.GetBytes(fraction.ToString(CultureInfo.InvariantCulture).Substring(2).PadRight(14, '0'));

            // Convert to bytes.
            Byte[] realData = Array.ConvertAll(numberData, b => (Byte)((b >= 48 && b <= 57) ? b - 48 : 0));

            // Pack the digits into BCD.
            for (int i = 0; i < 7; i++)
            {
                // Two digits per byte, the first in the high nibble.
                data[i + 2] = (Byte)(((realData[i * 2] & 0x0F) << 4) | ((realData[i * 2 + 1]) & 0x0F));
            }

            return data;
        }

        /// <summary>
        /// Converts a byte array to a Real.
        /// </summary>
        /// <param name="data">The byte array representing this Real.</param>
        /// <returns>A Real.</returns>
        public static Real GetReal(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException();

            if (data.Length != 9)
                throw new ArgumentException();

            Decimal d = 0;

            for (int i = 0; i < 7; i++)
            {
                // Reads from byte 8 backwards, so the digits build a 14-digit integer. For 123.45
                // that is 12345000000000.
                d += (Decimal)(Math.Pow(10, i * 2) * ((data[8 - i] & 0x0F)));
                d += (Decimal)(Math.Pow(10, i * 2 + 1) * ((data[8 - i] & 0xF0) >> 4));
            }

            // Scales by 10^(exponent - 13). For 0x82 that is 10^-11, giving 123.45.
            d *= (Decimal)Math.Pow(10, (data[1] - 0x80 - 14 + 1));
            // Only the top bit of the sign byte is tested.
            if ((data[0] & 0x80) != 0) d *= -1;
            return new Real(d);
        }

        /// <summary>
        /// Returns a string representation of the Real.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
