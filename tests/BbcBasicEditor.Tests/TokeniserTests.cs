/*
 * Checks Tokeniser on small programs: the bytes a line tokenises to, plain and HTML detokenising,
 * and FOR...NEXT indentation. It also covers line references, renumbering and its errors, the
 * keyword rules, and the lists of procedures and token names. FirstLine lets the keyword tests
 * compare only the body of the first line.
 */
using System;
using System.IO;
using System.Linq;
using DrateNia.BbcBasicEditor;
using Xunit;

namespace BbcBasicEditor.Tests
{
    public class TokeniserTests
    {
        /// <summary>
        /// The data bytes of the first line of a tokenised program.
        /// </summary>
        static byte[] FirstLine(byte[] program)
        {
            // A tokenised line is a length byte, a two-byte line number, the body and 0x0D. So the
            // body starts at index 3 and is the length minus 4 bytes long; for the program in the
            // next test, length 10 gives F1 20 22 48 49 22.
            return program.Skip(3).Take(program[0] - 4).ToArray();
        }

        [Fact]
        public void TokenisesAndDetokenisesALine()
        {
            byte[] program = Tokeniser.Tokenise("10 PRINT \"HI\"");

            // 10 is the line length and 10, 0 is the line number, low byte first. PRINT becomes
            // the single byte 0xF1, 0x0D ends the line, and 0, 0xFF, 0xFF follow the last line.
            Assert.Equal(new byte[] { 10, 10, 0, 0xF1, 0x20, 0x22, 0x48, 0x49, 0x22, 0x0D, 0, 0xFF, 0xFF }, program);
            // Line numbers are right-aligned in five characters.
            Assert.Equal("   10 PRINT \"HI\"", Tokeniser.Detokenise(program));
        }

        [Fact]
        public void DetokenisesToHtml()
        {
            string html = Tokeniser.Detokenise(Tokeniser.Tokenise("10 DEF PROCa:REM x<y"), Tokeniser.DetokeniserSettings.Html);

            // The spaces around the line number become &nbsp;, the "<" inside the REM is escaped,
            // and DEF carries the extra class "special".
            Assert.Equal("<div class=\"line\">&nbsp;&nbsp;&nbsp;<span class=\"line-number\">10</span>&nbsp;" +
                "<span class=\"keyword special\">DEF</span> <span class=\"keyword\">PROC</span>a:" +
                "<span class=\"comment\">REM x&lt;y</span></div>", html);
        }

        [Fact]
        public void IndentsBlocksBetweenForAndNext()
        {
            string text = Tokeniser.Detokenise(Tokeniser.Tokenise("10 FOR I=1 TO 2\n20 PRINT I\n30 NEXT"));

            // Lines inside the loop get two extra spaces after the number, and NEXT returns to the
            // outer level.
            Assert.Equal(new[] { "   10 FOR I=1 TO 2", "   20   PRINT I", "   30 NEXT" }, text.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void EncodesLineReferencesAndRenumbersThem()
        {
            byte[] program = Tokeniser.Tokenise("5 GOTO 1000\n1000 END");
            // The GOTO target 1000 is not kept as digits but as the byte 0x8D followed by three
            // encoded bytes, which Renumber then rewrites.
            Assert.Equal(new byte[] { 0xE5, 0x20, 0x8D, 0x64, 0x68, 0x43 }, FirstLine(program));

            // Renumber changes the array in place, and the same array is detokenised afterwards.
            Tokeniser.Renumber(program, 100, 20);

            Assert.Equal("  100 GOTO 120" + Environment.NewLine + "  120 END", Tokeniser.Detokenise(program));
        }

        [Fact]
        public void RenumberRefusesAMissingLineAndABadStep()
        {
            var missing = Assert.Throws<InvalidDataException>(() => Tokeniser.Renumber(Tokeniser.Tokenise("10 PRINT\n20 GOTO 100"), 10, 10));
            // The message names both the missing target and the line that refers to it.
            Assert.Equal("Line 100 (referenced in line 20) does not exist.", missing.Message);

            var step = Assert.Throws<ArgumentException>(() => Tokeniser.Renumber(Tokeniser.Tokenise("10 PRINT"), 10, 0));
            // StartsWith is used because an ArgumentException message can carry the parameter name
            // after the text.
            Assert.StartsWith("Step must be greater than zero.", step.Message);

            Assert.Throws<OverflowException>(() => Tokeniser.Renumber(Tokeniser.Tokenise("10 PRINT\n20 PRINT"), 65000, 1000));
        }

        [Fact]
        public void KeywordAfterAHexConstantIsTokenised()
        {
            byte[] line = FirstLine(Tokeniser.Tokenise("10 IF A%=&FFTHEN PRINT \"Y\""));

            // Skipping five bytes passes IF, the space and "A%=". The &FF digits stay as
            // characters, and THEN still becomes the token 0x8C.
            Assert.Equal(new byte[] { 0x26, 0x46, 0x46, 0x8C }, line.Skip(5).Take(4).ToArray());
        }

        [Fact]
        public void TokenisingFollowsTheKeywordRules()
        {
            // A pseudo-variable takes the token 64 higher at the start of a statement.
            Assert.Equal(new byte[] { 0xD0, 0x3D, 0x90 }, FirstLine(Tokeniser.Tokenise("10 PAGE=PAGE")));
            // A conditional keyword followed by a letter is part of a name.
            Assert.Equal(new byte[] { 0x54, 0x52, 0x55, 0x45, 0x58 }, FirstLine(Tokeniser.Tokenise("10 TRUEX")));
            // No keyword is found in the rest of such a name.
            Assert.Equal(new byte[] { 0x52, 0x55, 0x4E, 0x54, 0x49, 0x4D, 0x45 }, FirstLine(Tokeniser.Tokenise("10 RUNTIME")));
            // The name after PROC keeps its letters, and REM takes the rest of the line as it is.
            Assert.Equal(new byte[] { 0xF2, 0x54, 0x4F, 0x50, 0x3A, 0xF4, 0x20, 0x45, 0x4E, 0x44 }, FirstLine(Tokeniser.Tokenise("10 PROCTOP:REM END")));
            // A star command takes the rest of the line.
            Assert.Equal(new byte[] { 0x2A, 0x46, 0x58 }, FirstLine(Tokeniser.Tokenise("10 *FX")));
            // Strings are left untokenised.
            Assert.Equal(new byte[] { 0x22, 0x4F, 0x52, 0x22 }, FirstLine(Tokeniser.Tokenise("10 \"OR\"")));
        }

        [Fact]
        public void ListsProceduresAndFunctionsSorted()
        {
            // DEF x names no procedure or function, so it is left out. PROCz is both defined and
            // called but appears once, and FNa sorts before PROCz.
            byte[] program = Tokeniser.Tokenise("10 DEF PROCz\n20 DEFFNa(x)=x\n30 DEF x\n40 PROCz");

            Assert.Equal(new[] { "FNa", "PROCz" }, Tokeniser.GetProceduresAndFunctions(program));
        }

        [Fact]
        public void ListsTokenNamesOnceInOrder()
        {
            var names = Tokeniser.GetTokenNames().ToList();

            // The names must already be in current-culture order.
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);
            // PAGE has two tokens, as the keyword-rules test shows, yet it must appear only once.
            Assert.Single(names, "PAGE");
            Assert.Contains("TAB(", names);
            Assert.DoesNotContain("$LINE$", names);
        }
    }
}
