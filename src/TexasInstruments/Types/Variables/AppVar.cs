using System;
using System.Collections.Generic;
using System.Text;

namespace TexasInstruments.Types.Variables
{
    /// <summary>
    /// Represents an AppVar.
    /// </summary>
    public class AppVar : Variable
    {
        /// <summary>
        /// Gets or sets the name of the appvar.
        /// </summary>
        public String Name
        {
            get
            {
                // Trailing NULs are trimmed and the leading type byte is dropped, so the header
                // must hold at least one byte.
                return Encoding.ASCII.GetString(RawHeader).TrimEnd('\0').Substring(1);
            }
            set
            {
                // The name is padded and then cut to exactly 8 bytes after the placeholder byte.
                // For example, "LONGNAME12" is stored as "LONGNAME" in a 9-byte header.
                Byte[] bytes = Encoding.ASCII.GetBytes("\0" + value.PadRight(9, '\0').Remove(8));
                bytes[0] = 0x15;
                RawHeader = bytes;
            }
        }

        /// <summary>
        /// Gets or sets a byte[] containing the data in this appvar.
        /// </summary>
        public Byte[] Data
        {
            get
            {
                // Assumes RawData holds at least the two-byte length prefix. The prefix is not
                // checked against the real length.
                Byte[] newData = new Byte[RawData.Length - 2];
                Array.Copy(RawData, 2, newData, 0, newData.Length);
                return newData;
            }
            set
            {
                Byte[] newData = new Byte[value.Length + 2];
                Array.Copy(value, 0, newData, 2, value.Length);
                // Little-endian 16-bit length. For example, 300 bytes gives 0x2C, 0x01, and
                // lengths above 65535 wrap.
                newData[0] = (Byte)value.Length;
                newData[1] = (Byte)(value.Length >> 8);
                RawData = newData;
            }
        }
    }
}
