/*
 * Saves a one-line BBC BASIC program through BbcBasicFile in each format, chosen by the extension
 * of the saved path, and reads it back. It also checks GroupFile's byte layout, checksum and model
 * handling directly. Each test gets its own random folder under the temporary path. The
 * constructor creates the folder and Dispose removes it with everything in it, so saved files
 * never meet across tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DrateNia.BbcBasicEditor;
using TexasInstruments.Types;
using TexasInstruments.Types.Variables;
using Program = TexasInstruments.Types.Variables.Program;
using Xunit;

namespace BbcBasicEditor.Tests
{
    public class FileFormatTests : IDisposable
    {
        /// <summary>
        /// The three leading spaces match how detokenising pads a line number, so the text read
        /// back compares equal to the text that was set.
        /// </summary>
        const string Text = "   10 PRINT \"HI\"";
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FileFormatTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Only the file name in the path changes between calls; the program name inside the file
        /// is always HELLO.
        /// </summary>
        string Saved(string name)
        {
            var file = new BbcBasicFile { Name = "HELLO" };
            file.SetDataFromString(Text);
            string path = Path.Combine(folder, name);
            file.Save(path);
            return path;
        }

        /// <summary>
        /// Each case gives the signature expected in the first eight bytes and the type byte
        /// expected at offset 59. The upper-case ".8XP" case must be handled like ".8xp".
        /// </summary>
        [Theory]
        [InlineData("HELLO.8xp", "**TI83F*", 5 + 1)]
        [InlineData("HELLO.8xv", "**TI83F*", 0x15)]
        [InlineData("HELLO.83p", "**TI83**", 5 + 1)]
        [InlineData("HELLO.82p", "**TI82**", 5 + 1)]
        [InlineData("GAME.8XP", "**TI83F*", 5 + 1)]
        public void SavesAndOpensGroupFiles(string name, string signature, int type)
        {
            string path = Saved(name);

            byte[] bytes = File.ReadAllBytes(path);
            Assert.Equal(signature, Encoding.ASCII.GetString(bytes, 0, 8));
            // Offset 59 follows from the layout built in ReadsTheShortTI83PlusEntryHeader. Eleven
            // signature bytes, a 42-byte comment and a two-byte length make 55; the entry's
            // two-byte header length and two-byte data length then put its type byte at 59.
            Assert.Equal(type, bytes[59]);
            Assert.Equal(Text, BbcBasicFile.FromFile(path).GetDataAsString());
        }

        [Fact]
        public void SavesRawAndPlainText()
        {
            byte[] raw = File.ReadAllBytes(Saved("HELLO.BBC"));
            // A ".BBC" path gets exactly the tokenised bytes with no calculator header, while
            // ".txt" gets the text unchanged.
            Assert.Equal(Tokeniser.Tokenise(Text), raw);

            Assert.Equal(Text, File.ReadAllText(Saved("HELLO.txt")));
        }

        [Fact]
        public void RefusesFilesWithNoProgram()
        {
            string notCalculator = Path.Combine(folder, "x.8xp");
            File.WriteAllText(notCalculator, "10 PRINT \"HI\"");
            // The ".8xp" extension alone is not enough: plain text under it is refused with this
            // message.
            Assert.Equal("Not a valid calculator file.", Assert.Throws<InvalidDataException>(() => BbcBasicFile.FromFile(notCalculator)).Message);

            var group = new GroupFile(CalculatorModel.TI83Plus);
            // The group is well formed but holds only one variable, whose type byte is 0 and whose
            // data is nine bytes, so it contains no program.
            group.Variables.Add(new Variable { RawHeader = Encoding.ASCII.GetBytes("\0REAL\0\0\0\0"), RawData = new byte[9] });
            var stream = new MemoryStream();
            group.Save(stream);
            // Save leaves the stream at its end, so reading must start again from the first byte.
            stream.Position = 0;
            Assert.Equal("No usable BBC BASIC file found.", Assert.Throws<InvalidDataException>(() => BbcBasicFile.FromStream(stream)).Message);
        }

        [Fact]
        public void InvalidProgramBytesAreReported()
        {
            // The first byte of a tokenised line is its length, so 10 promises a ten-byte line
            // where only two bytes exist. This must surface as InvalidDataException.
            var file = new BbcBasicFile { Data = new byte[] { 10, 10 } };

            Assert.Equal("Invalid BBC BASIC program.", Assert.Throws<InvalidDataException>(() => file.GetDataAsString()).Message);
        }

        [Theory]
        [InlineData(CalculatorModel.TI83Plus, "**TI83F*")]
        [InlineData(CalculatorModel.TI83, "**TI83**")]
        [InlineData(CalculatorModel.TI82, "**TI82**")]
        [InlineData(CalculatorModel.TI73, "**TI73**")]
        [InlineData(CalculatorModel.TI86, "**TI86**")]
        [InlineData(CalculatorModel.TI85, "**TI85**")]
        public void GroupFilesKeepModelVariablesAndChecksum(CalculatorModel model, string signature)
        {
            var group = new GroupFile(model) { Comment = "Two programs" };
            group.Variables.Add(new Program { Name = "A", Data = new byte[] { 0xFF, 0x02 }, Model = model });
            group.Variables.Add(new ProtectedProgram { Name = "BB", Data = new byte[] { 1 }, Model = model });
            var stream = new MemoryStream();
            group.Save(stream);
            byte[] bytes = stream.ToArray();

            Assert.Equal(signature, Encoding.ASCII.GetString(bytes, 0, 8));
            // The 16-bit little-endian length at offset 53 counts everything after the 55-byte
            // header except the final two checksum bytes, hence the 57.
            int length = bytes[53] | bytes[54] << 8;
            Assert.Equal(bytes.Length - 57, length);
            // The checksum is the sum of those data bytes, kept to 16 bits and stored
            // little-endian at the very end.
            int sum = bytes.Skip(55).Take(length).Sum(b => b) & 0xFFFF;
            Assert.Equal(sum, bytes[bytes.Length - 2] | bytes[bytes.Length - 1] << 8);

            stream.Position = 0;
            GroupFile read = GroupFile.FromStream(stream);
            Assert.Equal(model, read.Model);
            Assert.Equal("Two programs", read.Comment);
            Assert.Equal(2, read.Variables.Count);
            // A program's data is stored with its own length first: Data {0xFF, 0x02} comes back
            // as RawData {2, 0, 0xFF, 0x02}.
            Assert.Equal(new byte[] { 2, 0, 0xFF, 0x02 }, read.Variables[0].RawData);
            // 6 is the type byte a ProtectedProgram writes, the same value the .8xp cases above
            // expect at offset 59.
            Assert.Equal(6, read.Variables[1].RawHeader[0]);

            var again = new MemoryStream();
            read.Save(again);
            // Reading and then saving again must reproduce every byte, the comment and checksum
            // included.
            Assert.Equal(bytes, again.ToArray());
        }

        [Fact]
        public void ReadsTheShortTI83PlusEntryHeader()
        {
            // An entry with header length 0x0B: no version or flag byte after the name.
            byte[] entry = { 0x0B, 0, 5, 0, 5, (byte)'A', 0, 0, 0, 0, 0, 0, 0, 5, 0, 3, 0, 1, 2, 3 };
            // The file is the 11-byte signature, 42 comment bytes, the entry length, the entry and
            // two bytes in the checksum position. In the entry, 0x0B counts the data length, type
            // and eight-byte name, and the data is 3, 0 followed by 1, 2, 3.
            byte[] file = Encoding.ASCII.GetBytes("**TI83F*\x1A\x0A\0").Concat(new byte[42])
                .Concat(new byte[] { (byte)entry.Length, 0 }).Concat(entry).Concat(new byte[2]).ToArray();

            GroupFile group = GroupFile.FromStream(new MemoryStream(file));

            // Program parses the name from the raw header and drops the two-byte length from the
            // raw data, giving "A" and {1, 2, 3}.
            var program = new Program { RawHeader = group.Variables.Single().RawHeader, RawData = group.Variables[0].RawData };
            Assert.Equal("A", program.Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, program.Data);
        }

        [Fact]
        public void RefusesAnUnsupportedModel()
        {
            // Setting Model to a value outside the supported models must throw rather than store
            // it.
            Assert.Throws<ArgumentException>(() => new GroupFile(CalculatorModel.TI83).Model = (CalculatorModel)99);
        }
    }
}
