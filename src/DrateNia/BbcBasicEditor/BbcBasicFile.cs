using System;
using System.Linq;
using System.IO;
using TexasInstruments.Types;
using TexasInstruments.Types.Variables;

namespace DrateNia.BbcBasicEditor
{
    /// <summary>
    /// Represents a file used directly by BBC BASIC.
    /// </summary>
    public class BbcBasicFile
    {
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the file's attributes.
        /// </summary>
        public FileAttributes Attributes { get; set; }

        /// <summary>
        /// Gets or sets the program's data.
        /// </summary>
        public Byte[] Data { get; set; }

        /// <summary>
        /// Gets or sets the load address of the file.
        /// Only used in files supporting machine code.
        /// </summary>
        public UInt32 LoadAddress { get; set; }

        /// <summary>
        /// Gets or sets the execution address of the file.
        /// Only used in files supporting machine code.
        /// </summary>
        public UInt32 ExecutionAddress { get; set; }

        /// <summary>
        /// Sets the raw data of the file as a BASIC program.
        /// </summary>
        /// <param name="s">A BASIC program to be tokenised.</param>
        public void SetDataFromString(String s)
        {
            // Lines are split only on '\n'. A '\r' from CRLF text stays at the end of each line
            // and is passed to the tokeniser.
            Data = Tokeniser.Tokenise(s.Split('\n'));
        }

        /// <summary>
        /// Gets the raw data of the file as a BASIC program.
        /// </summary>
        /// <returns>The detokenised BASIC program represented by this file.</returns>
        public String GetDataAsString()
        {
            // Any failure while detokenising, whatever its type, is reported as one
            // InvalidDataException, and the original exception is not kept.
            try
            {
                return Tokeniser.Detokenise(Data);
            }
            catch
            {
                throw new InvalidDataException("Invalid BBC BASIC program.");
            }
        }

        /// <summary>
        /// A model selects a TI group file; a null model writes Data unchanged. variableType is
        /// only read when a model is given.
        /// </summary>
        void Save(Stream stream, CalculatorModel? model, Type variableType)
        {
            // If we are saving to a TI format...
            if (model.HasValue)
            {
                Byte[] bytes;

                // Save the tokenised data to memory.
                using (BinaryWriter bw = new BinaryWriter(new MemoryStream()))
                {
                    // Null Data is written as an empty array, so a variable is still produced.
                    bw.Write(Data ?? new Byte[0]);
                    bytes = (bw.BaseStream as MemoryStream).ToArray();
                }

                // Create a variable.
                Variable variable;
                // Any type other than AppVar is saved as a protected program.
                if (variableType == typeof(AppVar))
                {
                    variable = new AppVar { Name = Name, Data = bytes, Model = model.Value };

                }
                else
                {
                    variable = new ProtectedProgram { Name = Name, Data = bytes, Model = model.Value };
                }

                // Save the variable to a file group.
                GroupFile file = new GroupFile(model.Value);
                file.Variables.Add(variable);
                file.Save(stream);
            }
            else
            {
                // Dump it raw.
                if (Data != null)
                {
                    // Null Data writes nothing, leaving an empty file.
                    stream.Write(Data, 0, Data.Length);
                }
            }
        }

        /// <summary>
        /// Saves the file to the disk in the correct format.
        /// </summary>
        /// <param name="filename">The filename to save to.</param>
        public void Save(String filename)
        {
            // The file is created, and an existing one truncated, before the extension is
            // examined. A failure in GetDataAsString therefore leaves it empty.
            using (FileStream stream = File.Create(filename))
            {
                CalculatorModel? model = null;
                Type variableType = typeof(ProtectedProgram);

                // The extension match ignores case, so ".8XP" is saved as ".8xp" is.
                switch (Path.GetExtension(filename).ToLowerInvariant())
                {
                    case ".8xp":
                        model = CalculatorModel.TI83Plus;
                        break;
                    case ".8xv":
                        // Same model as .8xp; only the variable type differs.
                        model = CalculatorModel.TI83Plus;
                        variableType = typeof(AppVar);
                        break;
                    case ".83p":
                        model = CalculatorModel.TI83;
                        break;
                    case ".82p":
                        model = CalculatorModel.TI82;
                        break;
                    // The model stays null, so the tokenised bytes are written raw.
                    case ".bbc":
                        break;
                    default:
                        // Every other extension, including .txt and none, gets detokenised text.
                        // Disposing the writer also closes the stream, and the return skips the
                        // binary save.
                        using (StreamWriter sw = new StreamWriter(stream))
                        {
                            sw.Write(GetDataAsString());
                            return;
                        }
                }

                Save(stream, model, variableType);
            }
        }

        /// <summary>
        /// Instantiates a new BbcBasic file.
        /// </summary>
        public BbcBasicFile()
        {
            // Starts empty rather than null, so GetDataAsString and Save work on a new file.
            Data = new Byte[0];
        }

        /// <summary>
        /// Gets a BBC BASIC file from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>A BBC BASIC file.</returns>
        public static BbcBasicFile FromStream(Stream stream)
        {
            // Create a file.
            BbcBasicFile bbcBasicFile = new BbcBasicFile();

            // Try a BBC BASIC program, protected program or AppVar.
            GroupFile file = GroupFile.FromStream(stream);
            // The first variable whose header type byte is 5, 6 or 0x15 is used and any later ones
            // are ignored. A file with no such variable throws.
            foreach (var variable in file.Variables)
            {
                // If this is a program, protected program or AppVar...
                if (variable.RawHeader.Length > 0 &&
                    (variable.RawHeader[0] == 5 || variable.RawHeader[0] == 6 || variable.RawHeader[0] == 0x15))
                {
                    // Load the file. An AppVar's data has the same 2-byte length before the program.
                    ProtectedProgram pp = new ProtectedProgram();
                    pp.RawHeader = variable.RawHeader;
                    pp.RawData = variable.RawData;

                    // Cache it.
                    bbcBasicFile.Name = pp.Name;
                    bbcBasicFile.Data = pp.Data;

                    // And return it.
                    return bbcBasicFile;
                }
            }

            // None of the variables in the file could be processed as BBC BASIC files.
            throw new InvalidDataException("No usable BBC BASIC file found.");
        }

        /// <summary>
        /// Gets a BBC BASIC file from a file.
        /// </summary>
        /// <param name="filename">The filename to open.</param>
        /// <returns>A BBC BASIC file.</returns>
        public static BbcBasicFile FromFile(String filename)
        {
            using (FileStream stream = File.OpenRead(filename))
            {
                return FromStream(stream);
            }
        }

        /// <summary>
        /// Describes file attributes for a BBC BASIC file.
        /// </summary>
        [Flags]
        public enum FileAttributes
        {
            None                    = 0,
            NotReadableByYou        = 1 << 0,
            NotWritableByYou        = 1 << 1,
            NotExecutableByYou      = 1 << 2,
            NotDeletableByYou       = 1 << 3,
            NotReadableByOthers     = 1 << 4,
            NotWritableByOthers     = 1 << 5,
            NotExecutableByOthers   = 1 << 6,
            NotDeletableByOthers    = 1 << 7
        }
    }
}
