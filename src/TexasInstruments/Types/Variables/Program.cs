#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;


#endregion

namespace TexasInstruments.Types.Variables
{
    /// <summary>
    /// Represents a calculator program.
    /// </summary>
    public class Program : Variable
    {
        /// <summary>
        /// Gets the ID byte of the calculator program.
        /// </summary>
        protected virtual byte ObjectType
        {
            get { return 0x5; }
        }

        /// <summary>
        /// Gets or sets the name of the calculator program.
        /// </summary>
        public string Name
        {
            get
            {
                // The header's first byte is the type ID, so it is skipped; trailing NUL padding
                // is trimmed first.
                return Encoding.ASCII.GetString(RawHeader).TrimEnd('\0').Substring(1);
            }
            set
            {
                // Pads to nine then removes from index 8, so names are cut or padded to exactly
                // eight bytes, giving a nine-byte header.
                byte[] data = Encoding.ASCII.GetBytes("\0" + value.PadRight(9, '\0').Remove(8));
                data[0] = ObjectType;
                RawHeader = data;
            }
        }

        /// <summary>
        /// Gets or sets the data stored within the calculator program.
        /// </summary>
        public byte[] Data
        {
            get
            {
                // The first two bytes of RawData are the length prefix and are not part of the
                // program body.
                byte[] returnData = new byte[RawData.Length - 2];
                Array.Copy(RawData, 2, returnData, 0, returnData.Length);
                return returnData;
            }
            set
            {
                byte[] data = new byte[value.Length + 2];
                Array.Copy(value, 0, data, 2, value.Length);

                // Length is stored little-endian in two bytes; a 300-byte body gives 0x2C, 0x01.
                // Lengths over 65535 are truncated.
                data[0] = (byte)value.Length;
                data[1] = (byte)(value.Length >> 8);

                RawData = data;
            }
        }
    }
}
