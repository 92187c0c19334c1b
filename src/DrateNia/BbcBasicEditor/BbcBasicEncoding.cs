using System;
using System.Linq;
using System.Text;


namespace DrateNia.BbcBasicEditor
{
    /// <summary>
    /// Provides a single-byte encoding for text used by BBC BASIC.
    /// </summary>
    public class BbcBasicEncoding : Encoding
    {
        /// <summary>
        /// Gets the exact number of bytes produced by encoding a given character array or string segment.
        /// </summary>
        /// <param name="chars">A character array containing the characters to encode.</param>
        /// <param name="index">The index of the first character to encode.</param>
        /// <param name="count">The number of characters to encode.</param>
        /// <returns>The exact number of bytes produced by encoding the specified characters.</returns>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            // Every character maps to exactly one byte, so the count never depends on content. A
            // surrogate pair becomes two bytes.
            return count;
        }

        /// <summary>
        /// Encodes a set of characters from the specified character array into the specified byte array.
        /// </summary>
        /// <param name="chars">The character array containing the set of characters to encode.</param>
        /// <param name="charIndex">The index of the first character to encode.</param>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <param name="bytes">The byte array to contain the resulting sequence of bytes.</param>
        /// <param name="byteIndex">The index at which to start writing the resulting sequence of bytes.</param>
        /// <returns>The actual number of bytes written into <paramref cref="bytes"/>.</returns>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            // Bounds are not checked. The caller must supply room for charCount bytes from
            // byteIndex.
            for (int i = charIndex, j = byteIndex; i < charIndex + charCount; i++, j++)
            {
                bytes[j] = CharToByte(chars[i]);
            }

            return charCount;
        }

        /// <summary>
        /// Converts a character into a single character suitable for TI encodings.
        /// </summary>
        public static Byte CharToByte(Char c)
        {
            switch (c)
            {
                // '£' takes byte 0x60, the ASCII code of '`'. '`' is then moved to 0x27, which
                // decodes as an apostrophe. A backtick therefore never survives a round trip: "`"
                // becomes "'".
                case '£':
                    return 0x60;
                case '`':
                    return 0x27;
                default:
                    // Anything outside 7-bit ASCII, including other accented or currency signs,
                    // becomes '?'.
                    return (c >= 0 && c <= 127) ? (Byte)c : (Byte)'?';
            }
        }

        /// <summary>
        /// Gets the number of characters produced by decoding a sequence of bytes from a specified byte array.
        /// </summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="index">The index of the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>The number of characters produced by decoding the specified sequence of bytes.</returns>
        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            return count;
        }

        /// <summary>
        /// Decodes a sequence of bytes from the specified byte array into the specified character array.
        /// </summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="byteIndex">The index of the first byte to decode.</param>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <param name="chars">The character array to contain the resulting set of characters.</param>
        /// <param name="charIndex">The index at which to start writing the resulting set of characters.</param>
        /// <returns>The actual number of characters written into <paramref cref="chars"/>.</returns>
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            for (int i = byteIndex, j = charIndex; i < byteIndex + byteCount; i++, j++)
            {
                switch (bytes[i])
                {
                    // Only 0x60 is remapped on decode, so it always yields '£' and never '`'.
                    case 0x60:
                        chars[j] = '£';
                        break;
                    default:
                        // Bytes 128 to 255 become '?', so decoding is lossy for them.
                        if (bytes[i] >= 0 && bytes[i] <= 127)
                        {
                            chars[j] = (char)bytes[i];
                        }
                        else
                        {
                            chars[j] = '?';
                        }
                        break;
                }
            }

            return byteCount;
        }

        /// <summary>
        /// Calculates the maximum number of bytes produced by encoding the specified number of characters.
        /// </summary>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <returns>The maximum number of bytes produced by encoding the specified number of characters.</returns>
        public override int GetMaxByteCount(int charCount)
        {
            // With a fixed one-to-one mapping and no state, the maximum equals the exact count.
            return charCount;
        }

        /// <summary>
        /// Calculates the maximum number of characters produced by decoding the specified number of bytes.
        /// </summary>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <returns>The maximum number of characters produced by decoding the specified number of bytes.</returns>
        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount;
        }
    }
}
