using System;
using System.IO;

namespace TexasInstruments.Types.Variables
{
    /// <summary>
    /// Represents one variable entry of a group file.
    /// </summary>
    public class Variable
    {
        /// <summary>
        /// Gets or sets the entry's header: the type byte, then the name, and any bytes the
        /// model adds after it.
        /// </summary>
        public Byte[] RawHeader { get; set; }

        /// <summary>
        /// Gets or sets the variable's data.
        /// </summary>
        public Byte[] RawData { get; set; }

        /// <summary>
        /// Gets or sets the calculator model the variable belongs to.
        /// </summary>
        public CalculatorModel Model { get; set; }

        /// <summary>
        /// Reads exactly one variable entry from a stream.
        /// </summary>
        public static Variable FromStream(Stream s, CalculatorModel model)
        {
            BinaryReader reader = new BinaryReader(s);
            // The header length counts the data length word and the header bytes after it.
            UInt16 headerLength = reader.ReadUInt16();
            UInt16 dataLength = reader.ReadUInt16();

            Variable variable = new Variable { Model = model };
            variable.RawHeader = reader.ReadBytes(headerLength - 2);
            // The data length is repeated before the data.
            reader.ReadUInt16();
            variable.RawData = reader.ReadBytes(dataLength);
            return variable;
        }

        /// <summary>
        /// Writes the variable as one entry to a stream.
        /// </summary>
        public void Save(Stream stream)
        {
            Byte[] header = RawHeader;
            // The TI-83 Plus adds a version byte and a flag byte after the type and name.
            if (Model == CalculatorModel.TI83Plus && header.Length == 9)
            {
                header = new Byte[11];
                Array.Copy(RawHeader, header, RawHeader.Length);
            }

            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((UInt16)(header.Length + 2));
            writer.Write((UInt16)RawData.Length);
            writer.Write(header);
            writer.Write((UInt16)RawData.Length);
            writer.Write(RawData);
        }
    }
}
