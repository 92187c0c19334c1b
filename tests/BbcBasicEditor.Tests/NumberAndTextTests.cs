/*
 * Checks that Real converts a decimal to its nine-byte form and back, and that GetReal refuses
 * null or too-short input. Also checks how BbcBasicEncoding maps characters in both directions.
 */
using System;
using DrateNia.BbcBasicEditor;
using TexasInstruments.Types;
using Xunit;

namespace BbcBasicEditor.Tests
{
    public class NumberAndTextTests
    {
        [Theory]
        [InlineData("123.45", new byte[] { 0x00, 0x82, 0x12, 0x34, 0x50, 0, 0, 0, 0 })]
        [InlineData("-0.005", new byte[] { 0x80, 0x7D, 0x50, 0, 0, 0, 0, 0, 0 })]
        [InlineData("0", new byte[] { 0x00, 0x80, 0, 0, 0, 0, 0, 0, 0 })]
        public void RealsConvertToAndFromTheirNineBytes(string value, byte[] bytes)
        {
            decimal number = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

            Assert.Equal(bytes, ((Real)number).GetBytes());
            // The same nine bytes must decode to exactly the decimal they came from.
            Assert.Equal(number, (decimal)Real.GetReal(bytes));
        }

        [Fact]
        public void RealsRefuseBadInput()
        {
            Assert.Throws<ArgumentNullException>(() => Real.GetReal(null));
            Assert.Throws<ArgumentException>(() => Real.GetReal(new byte[8]));
        }

        [Fact]
        public void EncodesTextAsBbcBasicBytes()
        {
            var encoding = new BbcBasicEncoding();

            // é has no BBC BASIC byte and becomes 0x3F, a question mark, while £ and the backtick
            // take the bytes shown. Decoding 0xF1 likewise gives a question mark.
            Assert.Equal(new byte[] { 0x41, 0x60, 0x27, 0x3F }, encoding.GetBytes("A£`é"));
            Assert.Equal("A£?", encoding.GetString(new byte[] { 0x41, 0x60, 0xF1 }));
        }
    }
}
