/*
 * Converts BBC BASIC programs between plain text and the tokenised byte form. In that form each
 * keyword is one byte from 0x80 to 0xFF, each line is a length byte, a little-endian line number,
 * the tokenised text and 0x0D, and the program ends with 0, 0xFF, 0xFF. The static constructor
 * builds the keyword tables once. Tokenise looks keywords up by text, longest first, and
 * Detokenise looks them up by token to rebuild the text with markup and block indentation taken
 * from DetokeniserSettings. Line numbers after keywords such as GOTO and THEN are stored as a 0x8D
 * token plus three encoded bytes; Renumber rewrites these in place after renumbering the lines.
 * GetProceduresAndFunctions scans the same byte form for DEF FN and DEF PROC names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;

namespace DrateNia.BbcBasicEditor
{
    public static class Tokeniser
    {
        /// <summary>
        /// One entry of the keyword tables: the token byte, its text, the change it makes to block
        /// depth (FOR and REPEAT add 1, NEXT and UNTIL subtract 1), whether it gets the special
        /// markup, and the flags that steer tokenising.
        /// </summary>
        private struct Keyword
        {
            byte token;
            string text;
            int indent;
            bool isSpecial;
            KeywordFlags flags;

            public byte Token { get { return token; } set { token = value; } }
            public string Text { get { return text; } set { text = value; } }
            public int Indent { get { return indent; } set { indent = value; } }
            public bool IsSpecial { get { return isSpecial; } set { isSpecial = value; } }
            public KeywordFlags Flags { get { return flags; } set { flags = value; } }

            /// <summary>
            /// Text is what a keyword shows when turned into a string.
            /// </summary>
            public override string ToString()
            {
                return this.Text;
            }
        }

        /// <summary>
        /// Start and Middle set the tokeniser state after the keyword; a keyword with neither
        /// leaves the state as it was.
        /// </summary>
        [Flags]
        enum KeywordFlags : byte
        {
            None = 0x00,

            Conditional = 0x01, // valid as x in IF x THEN
            Middle = 0x02, // valid in middle of a line (Risc OS colour coding)
            Start = 0x04, // valid at start of a line (Risc OS colour coding)

            FnProc = 0x08, // is a FN x or PROC x construct (Risc OS colour coding)
            LineNumber = 0x10, // followed by a line number
            Remark = 0x20, // like REM, where everything else is ignored until EOL

            PseudoVariable = 0x40 // like PAGE, which has assignment semantics
        }

        /// <summary>
        /// Maps keyword text to the first table entry with that text, so PTR, PAGE, TIME, LOMEM and
        /// HIMEM map to their 0x8F to 0x93 forms; $LINE$ is left out.
        /// </summary>
        static Dictionary<string, Keyword> StringToKeywordMap;
        /// <summary>
        /// Holds one entry per token from 0x80 to 0xFF, including 0x8D and the second forms 0xCF to
        /// 0xD3, so Detokenise finds a keyword for every byte of 0x80 or more.
        /// </summary>
        static Dictionary<byte, Keyword> TokenToKeywordMap;
        /// <summary>
        /// Distinct keyword texts sorted by falling length, so at any position the longest keyword
        /// wins: ENDPROC before END, INKEY$ before INKEY. Two different texts of equal length
        /// cannot both start the same text, so their order among themselves does not matter.
        /// </summary>
        static List<string> KeywordStringsLongestFirst;
        /// <summary>
        /// Gives a positive result when b is longer, which sorts longer strings first; equal
        /// lengths compare as equal.
        /// </summary>
        static Comparison<string> LongestFirstComparison = delegate(string a, string b) { return b.Length - a.Length; };
        /// <summary>
        /// Keywords that have no token and stay as plain letters in the byte form; only Detokenise
        /// uses them, for markup and indentation. Their Token, Flags and IsSpecial stay at default
        /// values.
        /// </summary>
        static List<Keyword> ExtendedKeywords;

        /// <summary>
        /// Runs once before any static member is used and fills all four tables, which Tokenise,
        /// Detokenise and GetTokenNames read.
        /// </summary>
        static Tokeniser()
        {
            // Each anonymous entry gives token, text, flags, depth change and special marker. PTR,
            // PAGE, TIME, LOMEM and HIMEM appear twice; the first form, 0x40 lower, carries
            // PseudoVariable and is the one Tokenise finds by text.
            var keywordStrings = new[] {
                new { Token = 0x80, Keyword = "AND", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x81, Keyword = "DIV", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x82, Keyword = "EOR", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x83, Keyword = "MOD", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x84, Keyword = "OR", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x85, Keyword = "ERROR", Flags = KeywordFlags.Start, Indent = 0, IsSpecial = false },
                new { Token = 0x86, Keyword = "LINE", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x87, Keyword = "OFF", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x88, Keyword = "STEP", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x89, Keyword = "SPC", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x8A, Keyword = "TAB(", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x8B, Keyword = "ELSE", Flags = KeywordFlags.Start | KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0x8C, Keyword = "THEN", Flags = KeywordFlags.Start | KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0x8D, Keyword = "$LINE$", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x8E, Keyword = "OPENIN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x8F, Keyword = "PTR", Flags = KeywordFlags.Conditional | KeywordFlags.Middle | KeywordFlags.PseudoVariable, Indent = 0, IsSpecial = false },
                new { Token = 0x90, Keyword = "PAGE", Flags = KeywordFlags.Conditional | KeywordFlags.Middle | KeywordFlags.PseudoVariable, Indent = 0, IsSpecial = false },
                new { Token = 0x91, Keyword = "TIME", Flags = KeywordFlags.Conditional | KeywordFlags.Middle | KeywordFlags.PseudoVariable, Indent = 0, IsSpecial = false },
                new { Token = 0x92, Keyword = "LOMEM", Flags = KeywordFlags.Conditional | KeywordFlags.Middle | KeywordFlags.PseudoVariable, Indent = 0, IsSpecial = false },
                new { Token = 0x93, Keyword = "HIMEM", Flags = KeywordFlags.Conditional | KeywordFlags.Middle | KeywordFlags.PseudoVariable, Indent = 0, IsSpecial = false },
                new { Token = 0x94, Keyword = "ABS", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x95, Keyword = "ACS", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x96, Keyword = "ADVAL", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x97, Keyword = "ASC", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x98, Keyword = "ASN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x99, Keyword = "ATN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x9A, Keyword = "BGET", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0x9B, Keyword = "COS", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x9C, Keyword = "COUNT", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0x9D, Keyword = "DEG", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0x9E, Keyword = "ERL", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0x9F, Keyword = "ERR", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xA0, Keyword = "EVAL", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xA1, Keyword = "EXP", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xA2, Keyword = "EXT", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xA3, Keyword = "FALSE", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xA4, Keyword = "FN", Flags = KeywordFlags.FnProc, Indent = 0, IsSpecial = false },
                new { Token = 0xA5, Keyword = "GET", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xA6, Keyword = "INKEY", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xA7, Keyword = "INSTR", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xA8, Keyword = "INT", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xA9, Keyword = "LEN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xAA, Keyword = "LN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xAB, Keyword = "LOG", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xAC, Keyword = "NOT", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xAD, Keyword = "OPENUP", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xAE, Keyword = "OPENOUT", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xAF, Keyword = "PI", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xB0, Keyword = "POINT(", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB1, Keyword = "POS", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xB2, Keyword = "RAD", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB3, Keyword = "RND", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xB4, Keyword = "SGN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB5, Keyword = "SIN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB6, Keyword = "SQR", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB7, Keyword = "TAN", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB8, Keyword = "TO", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xB9, Keyword = "TRUE", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xBA, Keyword = "USR", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xBB, Keyword = "VAL", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xBC, Keyword = "VPOS", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xBD, Keyword = "CHR$", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xBE, Keyword = "GET$", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xBF, Keyword = "INKEY$", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xC0, Keyword = "LEFT$(", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xC1, Keyword = "MID$(", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xC2, Keyword = "RIGHT$(", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xC3, Keyword = "STR$", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xC4, Keyword = "STRING$(", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xC5, Keyword = "EOF", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xC6, Keyword = "AUTO", Flags = KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xC7, Keyword = "DELETE", Flags = KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xC8, Keyword = "LOAD", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xC9, Keyword = "LIST", Flags = KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xCA, Keyword = "NEW", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xCB, Keyword = "OLD", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xCC, Keyword = "RENUMBER", Flags = KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xCD, Keyword = "SAVE", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xCE, Keyword = "PUT", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xCF, Keyword = "PTR", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xD0, Keyword = "PAGE", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xD1, Keyword = "TIME", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xD2, Keyword = "LOMEM", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xD3, Keyword = "HIMEM", Flags = KeywordFlags.None, Indent = 0, IsSpecial = false },
                new { Token = 0xD4, Keyword = "SOUND", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xD5, Keyword = "BPUT", Flags = KeywordFlags.Conditional | KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xD6, Keyword = "CALL", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xD7, Keyword = "CHAIN", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xD8, Keyword = "CLEAR", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xD9, Keyword = "CLOSE", Flags = KeywordFlags.Conditional | KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xDA, Keyword = "CLG", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xDB, Keyword = "CLS", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xDC, Keyword = "DATA", Flags = KeywordFlags.Remark, Indent = 0, IsSpecial = false },
                new { Token = 0xDD, Keyword = "DEF", Flags = KeywordFlags.None, Indent = 0, IsSpecial = true },
                new { Token = 0xDE, Keyword = "DIM", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xDF, Keyword = "DRAW", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xE0, Keyword = "END", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xE1, Keyword = "ENDPROC", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xE2, Keyword = "ENVELOPE", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xE3, Keyword = "FOR", Flags = KeywordFlags.Middle, Indent = 1, IsSpecial = false },
                new { Token = 0xE4, Keyword = "GOSUB", Flags = KeywordFlags.Middle | KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xE5, Keyword = "GOTO", Flags = KeywordFlags.Middle | KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xE6, Keyword = "GCOL", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xE7, Keyword = "IF", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xE8, Keyword = "INPUT", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xE9, Keyword = "LET", Flags = KeywordFlags.Start, Indent = 0, IsSpecial = false },
                new { Token = 0xEA, Keyword = "LOCAL", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xEB, Keyword = "MODE", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xEC, Keyword = "MOVE", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xED, Keyword = "NEXT", Flags = KeywordFlags.Middle, Indent = -1, IsSpecial = false },
                new { Token = 0xEE, Keyword = "ON", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xEF, Keyword = "VDU", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xF0, Keyword = "PLOT", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xF1, Keyword = "PRINT", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xF2, Keyword = "PROC", Flags = KeywordFlags.Middle | KeywordFlags.FnProc, Indent = 0, IsSpecial = false },
                new { Token = 0xF3, Keyword = "READ", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xF4, Keyword = "REM", Flags = KeywordFlags.Remark, Indent = 0, IsSpecial = false },
                new { Token = 0xF5, Keyword = "REPEAT", Flags = KeywordFlags.None, Indent = 1, IsSpecial = false },
                new { Token = 0xF6, Keyword = "REPORT", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xF7, Keyword = "RESTORE", Flags = KeywordFlags.Middle | KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xF8, Keyword = "RETURN", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xF9, Keyword = "RUN", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xFA, Keyword = "STOP", Flags = KeywordFlags.Conditional, Indent = 0, IsSpecial = false },
                new { Token = 0xFB, Keyword = "COLOUR", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xFC, Keyword = "TRACE", Flags = KeywordFlags.Middle | KeywordFlags.LineNumber, Indent = 0, IsSpecial = false },
                new { Token = 0xFD, Keyword = "UNTIL", Flags = KeywordFlags.Middle, Indent = -1, IsSpecial = false },
                new { Token = 0xFE, Keyword = "WIDTH", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false },
                new { Token = 0xFF, Keyword = "OSCLI", Flags = KeywordFlags.Middle, Indent = 0, IsSpecial = false }
            };

            Tokeniser.TokenToKeywordMap = new Dictionary<byte, Keyword>();
            Tokeniser.StringToKeywordMap = new Dictionary<string, Keyword>();
            Tokeniser.KeywordStringsLongestFirst = new List<string>();

            foreach (var entry in keywordStrings)
            {
                var keyword = new Keyword()
                {
                    Token = (byte)entry.Token,
                    Flags = entry.Flags,
                    Indent = entry.Indent,
                    Text = entry.Keyword,
                    IsSpecial = entry.IsSpecial
                };

                // Dictionary.Add throws on a repeated key, so each token byte can appear only once
                // in the list.
                TokenToKeywordMap.Add(keyword.Token, keyword);
                // $LINE$ names the 0x8D line-number token; keeping it out of the text tables means
                // Tokenise never matches it in source text.
                if (keyword.Text != "$LINE$")
                {
                    // Texts that appear twice, such as PTR, are listed once.
                    if (!KeywordStringsLongestFirst.Contains(keyword.Text))
                        KeywordStringsLongestFirst.Add(keyword.Text);

                    // The first entry with a text wins, keeping the 0x8F to 0x93 forms; Tokenise
                    // adds 64 itself to reach 0xCF to 0xD3 at the start of a statement.
                    if (!StringToKeywordMap.ContainsKey(keyword.Text))
                    {
                        StringToKeywordMap.Add(keyword.Text, keyword);
                    }
                }
            }

            KeywordStringsLongestFirst.Sort(LongestFirstComparison);

            // These depth changes feed the same running count as tokens: WHILE adds 1, ENDWHILE
            // and EXIT subtract 1, the rest leave it alone.
            ExtendedKeywords = new List<Keyword>(new[] {
				// Risc OS keywords (these must appear in uppercase).
				new Keyword(){ Indent = 0, Text = "CIRCLE" },
                new Keyword(){ Indent = 0, Text = "RECTANGLE" },
                new Keyword(){ Indent = 0, Text = "ELLIPSE" },
                new Keyword(){ Indent = 0, Text = "FILL" },
                new Keyword(){ Indent = 1, Text = "WHILE" },
                new Keyword(){ Indent = -1, Text = "ENDWHILE" },
                new Keyword(){ Indent = 0, Text = "EXITREPEAT" },
                new Keyword(){ Indent = 0, Text = "EXITWHILE" },
                new Keyword(){ Indent = 0, Text = "EXITFOR" },
                new Keyword(){ Indent = -1, Text = "EXIT" },
                new Keyword(){ Indent = 0, Text = "BY" }
            });
        }

        /// <summary>
        /// Uses the default settings: plain text, two spaces per block level, line numbers
        /// right-aligned in five columns and followed by a space.
        /// </summary>
        public static string Detokenise(byte[] data)
        {
            return Detokenise(data, new DetokeniserSettings());
        }

        /// <summary>
        /// Ampersand is replaced first; done later, it would turn the &amp; of &amp;lt; and
        /// &amp;gt; into &amp;amp;lt; and &amp;amp;gt;. Quote characters are left as they are.
        /// </summary>
        static string HtmlEntities(string s)
        {
            s = s.Replace("&", "&amp;");
            s = s.Replace("<", "&lt;");
            s = s.Replace(">", "&gt;");

            return s;
        }

        /// <summary>
        /// Returns the distinct keyword texts sorted with the default string comparison, without
        /// $LINE$ and with brackets kept, as in TAB(. A new list is sorted so the longest-first
        /// order Tokenise relies on is left alone.
        /// </summary>
        public static IEnumerable<string> GetTokenNames()
        {
            var names = new List<string>(KeywordStringsLongestFirst);
            names.Sort();
            return names;
        }

        /// <summary>
        /// Walks the program line by line until the end marker or the end of the array. Each line's
        /// code is built in lineBuffer first, because the indentation in front of it depends on the
        /// keywords the line contains.
        /// </summary>
        public static string Detokenise(byte[] data, DetokeniserSettings settings)
        {
            var sb = new StringBuilder(data.Length * 4);
            var lineBuffer = new StringBuilder(256);
            var encoding = new BbcBasicEncoding();
            // Running block depth across lines, changed by each keyword's Indent value; it is
            // never reset, so an unmatched NEXT lowers it for the rest of the program.
            int indentLevel = 0;

            // The loop's own i++ steps over the 0x0D that closes each line.
            for (int i = 0; i < data.Length; i++)
            {
                // C# evaluates operands left to right, so the first post-increment reads the low
                // byte and the second the high byte, leaving i on the first byte of the line's
                // text.
                byte lineLength = data[i++];
                int number = data[i++] + data[i++] * 256;
                // Only a zero length together with number 0xFFFF, as Tokenise writes at the end,
                // stops the walk.
                if (lineLength == 0 && number == 0xffff)
                {
                    break;
                }

                // LinePrefix opens each line, ahead of the number padding.
                sb.Append(settings.LinePrefix);

                string numberString = "";
                // Line number 0, which Tokenise stores for a line written without a number, is
                // shown as no number at all.
                if (number != 0) numberString = number.ToString(CultureInfo.InvariantCulture);

                if (settings.IndentLineNumbers)
                {
                    string filler = "".PadRight(5 - numberString.Length, ' ');
                    if (settings.HtmlEntities) filler = filler.Replace(" ", "&nbsp;");
                    sb.Append(filler);
                }

                sb.Append(settings.LineNumberPrefix);
                sb.Append(numberString);
                sb.Append(settings.LineNumberSuffix);

                // Cleared for each line; indentLevelBefore keeps the depth in force when the line
                // began.
                lineBuffer.Length = 0;
                int indentLevelBefore = indentLevel;

                // lineLength counts the length byte, the two number bytes and the closing 0x0D, so
                // lineLength - 4 is the number of text bytes. i and j advance together; branches
                // that take several bytes leave both on the last byte they used, since the loop
                // then adds one to each.
                for (int j = 0; j < lineLength - 4; j++, i++)
                {
                    byte b = data[i];
                    // A quoted string is copied byte for byte with no token lookup, so
                    // keyword-looking text inside it gets only the string markup.
                    if (b == '"')
                    {
                        lineBuffer.Append(settings.StringPrefix);

                        // inside flips at each quote; extra counts the bytes taken after the
                        // opening quote, so i and j can be set back to the closing quote when the
                        // scan stops.
                        bool inside = false;
                        int start = i; // preserve
                        int extra = -1;
                        int startColumn = j; // preserve

                        // Trace for "AB" at i = 10: the quote sets inside, A and B are copied, and
                        // the quote at 13 clears inside and stops with extra at 3, so i becomes 13
                        // and the outer loop moves on to 14. A doubled quote ends this span and
                        // the next quote opens another, so "A""B" shows as two adjacent strings.
                        for (; j < lineLength - 4; j++)
                        {
                            if (data[i] == '"')
                            {
                                inside = !inside;
                            }
                            var ch = encoding.GetString(data, i, 1);
                            lineBuffer.Append(settings.HtmlEntities ? HtmlEntities(ch) : ch);
                            extra++;
                            // Only a closing quote ends the string; without one the scan runs to
                            // the end of the line text.
                            if (!inside) break;
                            i++;
                        }

                        i = start + extra;
                        j = startColumn + extra;
                        lineBuffer.Append(settings.StringSuffix);
                    }
                    else if (j == 0 && b == '*')
                    {
                        // A star command is recognised only as the first byte of the line text;
                        // one after a colon goes through the general branch byte by byte. The
                        // whole rest of the line is copied unchanged.
                        lineBuffer.Append(settings.StarCommandPrefix);
                        for (; j < lineLength - 4; j++, i++)
                        {
                            var ch = encoding.GetString(data, i, 1);
                            lineBuffer.Append(settings.HtmlEntities ? HtmlEntities(ch) : ch);
                        }

                        // The copy leaves i on the 0x0D and j at the text length; stepping both
                        // back lets the loop increments land there, and the outer i++ then skips
                        // the 0x0D. Without this, the next line's length byte would be skipped.
                        i--;
                        j--;
                        lineBuffer.Append(settings.StarCommandSuffix);
                    }
                    else if (b == 0xF4)
                    {
                        // 0xF4 is the REM token; everything after it is comment text copied with
                        // no token lookup.
                        lineBuffer.Append(settings.CommentPrefix);
                        lineBuffer.Append("REM");
                        // Moves past the REM token itself before copying the comment text.
                        i++;
                        j++;
                        for (; j < lineLength - 4; j++, i++)
                        {
                            var ch = encoding.GetString(data, i, 1);
                            lineBuffer.Append(settings.HtmlEntities ? HtmlEntities(ch) : ch);
                        }

                        // Same step back as for star commands, so the outer increments land on the
                        // 0x0D.
                        i--;
                        j--;
                        lineBuffer.Append(settings.CommentSuffix);
                    }
                    else
                    {
                        // is keyword?
                        Keyword keyword;
                        // Every byte from 0x80 up is in the table, so this branch takes all tokens
                        // and the else branch sees only bytes below 0x80.
                        if (Tokeniser.TokenToKeywordMap.TryGetValue(b, out keyword))
                        {
                            // $LINE$ is the 0x8D token: the three bytes after it hold a target
                            // line number, shown as plain digits with no keyword markup.
                            if (keyword.Text == "$LINE$")
                            {
                                // decode line number
                                int destLine = ((data[i + 1] ^ 0x54) & 0x30) << 2 | ((data[i + 1] ^ 0x54) & 0x0C) << 12 | data[i + 2] & 0x3f | (data[i + 3] & 0x3f) << 8;
                                lineBuffer.Append(destLine.ToString(CultureInfo.InvariantCulture));

                                // Leaves i on the last number byte; the loop increment then passes
                                // it.
                                i += 3;
                                j += 3;
                            }
                            else
                            {
                                // DEF is the only table entry with IsSpecial set, so only it gets
                                // the special markup.
                                lineBuffer.Append(keyword.IsSpecial ? settings.SpecialKeywordPrefix : settings.KeywordPrefix);

                                var s = settings.HtmlEntities ? HtmlEntities(keyword.Text) : keyword.Text;
                                // Keywords ending in a bracket, such as TAB( and LEFT$(, are
                                // marked up without it and the bracket follows the suffix: prefix,
                                // TAB, suffix, then (.
                                if (s.EndsWith("("))
                                {
                                    lineBuffer.Append(s.Substring(0, s.Length - 1));
                                }
                                else
                                {
                                    lineBuffer.Append(s);
                                }

                                lineBuffer.Append(keyword.IsSpecial ? settings.SpecialKeywordSuffix : settings.KeywordSuffix);

                                if (s.EndsWith("("))
                                {
                                    lineBuffer.Append("(");
                                }

                                // Block keywords on one line add up, so FOR I=1 TO 3:PRINT I:NEXT
                                // leaves the depth where it was.
                                indentLevel += keyword.Indent;
                            }
                        }
                        else
                        {
                            bool match = false;
                            // Untokenised keywords are matched as raw text at any byte that is not
                            // a token and does not go on a name, as WHILE in NOWHILE does. The
                            // list is searched in order and the first match wins, so EXITREPEAT,
                            // EXITWHILE and EXITFOR must come before EXIT.
                            foreach (var k in ExtendedKeywords)
                            {
                                // Only the byte before the match is tested. The comparison is on
                                // raw bytes, so only uppercase spellings are found.
                                if ((j == 0 || !IsValidInName((char)data[i - 1])) && HasStringAtOffset(data, i, k.Text))
                                {
                                    // keyword holds the default value left by the failed lookup
                                    // above, so IsSpecial is false here and the plain keyword
                                    // markup is used.
                                    lineBuffer.Append(keyword.IsSpecial ? settings.SpecialKeywordPrefix : settings.KeywordPrefix);
                                    lineBuffer.Append(k.Text);
                                    lineBuffer.Append(keyword.IsSpecial ? settings.SpecialKeywordSuffix : settings.KeywordSuffix);

                                    // Moves to the match's last byte and leaves the loop increment
                                    // to step past it: for WHILE, i moves on by four.
                                    int n = encoding.GetByteCount(k.Text) - 1;
                                    i += n;
                                    j += n;

                                    indentLevel += k.Indent;

                                    match = true;
                                    break;
                                }
                            }

                            // Any other byte is copied as one character, escaped when HtmlEntities
                            // is set.
                            if (!match)
                            {
                                var s = encoding.GetString(data, i, 1);
                                lineBuffer.Append(settings.HtmlEntities ? HtmlEntities(s) : s);
                            }
                        }
                    }
                }

                // A line is indented by the smaller of its starting and ending depth, so a line
                // that opens a block sits at the outer level and a line that closes one drops back
                // at once. FOR on one line, a body line, then NEXT gives indents of 0, 1 and 0; a
                // negative depth writes no indent.
                int lineIndentLevel = indentLevel > indentLevelBefore ? indentLevelBefore : indentLevel;
                for (int j = 0; j < lineIndentLevel; j++)
                {
                    sb.Append(settings.IndentString);
                }

                // The indentation goes after the line number and before the code.
                sb.Append(lineBuffer);
                sb.Append(settings.LineSuffix);
            }

            // note that this removes any empty lines after the END. don't care.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Tracks whether the scanner stands at the start of a statement: at the start of a line,
        /// after a colon, or after a keyword flagged Start. It decides whether * begins a star
        /// command and whether PTR, PAGE, TIME, LOMEM and HIMEM take their 0xCF to 0xD3 tokens.
        /// </summary>
        enum TokeniserState
        {
            StartOfStatement,
            MiddleOfStatement
        }

        /// <summary>
        /// Accepts the hexadecimal digits 0 to 9 and A to F, so a keyword written directly against
        /// the constant, as in &amp;FFTHEN, is still tokenised.
        /// </summary>
        static bool IsValidInHexConstant(char c)
        {
            // Only uppercase A to F count, so a lowercase letter ends the constant and is handled
            // by the general branch.
            return (c >= 'A' && c <= 'F') || (c >= '0' && c <= '9');
        }

        /// <summary>
        /// Letters, digits, underscore and @. Used for FN and PROC names, for the byte before an
        /// untokenised keyword, and to set allowKeyword.
        /// </summary>
        static bool IsValidInName(char c)
        {
            return (c >= 'A' && c <= 'Z') ||
                (c >= 'a' && c <= 'z') ||
                (c >= '0' && c <= '9') ||
                c == '_' || c == '@';
        }

        /// <summary>
        /// Digits, whitespace and commas, so a list such as 10, 20 after LIST is read as one run.
        /// </summary>
        static bool IsValidInLineNumberList(char c)
        {
            return (c >= '0' && c <= '9') ||
                Char.IsWhiteSpace(c) || c == ',';
        }

        static byte[] ToEncodedLineNumber(ushort line)
        {
            return new byte[] { 
                (byte)0x8D, 
                (byte)(((line & 0b11000000) >> 2 | (line & 0b1100000000000000) >> 12) ^ 0x54), 
                (byte)((line & 0b111111) | 0b1000000), 
                (byte)(((line >> 8) & 0b111111) | 0b1000000) };
        }

        /// <summary>
        /// Reverses ToEncodedLineNumber from the token at offset and the three bytes after it;
        /// throws InvalidDataException if the byte at offset is not 0x8D.
        /// </summary>
        static ushort DecodeLineNumber(byte[] program, int offset)
        {
            if (program[offset] != 0x8d) throw new InvalidDataException("Not a valid line number.");
            return (ushort)(((program[offset + 1] ^ 0x54) & 0x30) << 2 | ((program[offset + 1] ^ 0x54) & 0x0C) << 12 | program[offset + 2] & 0x3f | (program[offset + 3] & 0x3f) << 8);
        }

        /// <summary>
        /// Compares the BbcBasicEncoding bytes of str with the program from offset. It returns
        /// false unless at least one byte of the array lies past the match, a byte that the 0x0D
        /// ending each line provides.
        /// </summary>
        static bool HasStringAtOffset(byte[] program, int offset, string str)
        {
            var bytes = new BbcBasicEncoding().GetBytes(str);
            if ((offset + bytes.Length) >= program.Length) return false;
            for (int i = 0; i < bytes.Length; i++)
            {
                if (program[i + offset] != bytes[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Splitting on newline alone also handles CRLF text, because the array overload trims each
        /// line and so drops the carriage return.
        /// </summary>
        public static byte[] Tokenise(string s)
        {
            return Tokenise(s.Split('\n'));
        }

        /// <summary>
        /// Builds the byte form one source line at a time with a small character scanner. Quoted
        /// strings, hex constants and star commands are copied as they are, and elsewhere the
        /// longest keyword at each position becomes its token.
        /// </summary>
        public static byte[] Tokenise(string[] lines)
        {
            List<byte> output = new List<byte>(lines.Length * 128);
            StringBuilder sbLineNumber = new StringBuilder(6);
            var encoding = new BbcBasicEncoding();

            foreach (var line in lines)
            {
                // Blank and whitespace-only lines produce no bytes, so they are lost in the
                // tokenised program.
                if (String.IsNullOrEmpty(line)) continue;
                string s = line.Trim();
                if (String.IsNullOrEmpty(s)) continue;

                // find line number
                sbLineNumber.Length = 0;
                int j = 0;
                // Collects the leading digits; a line whose text starts with no digit gets number
                // 0.
                for (; j < s.Length && Char.IsDigit(s[j]); j++)
                {
                    sbLineNumber.Append(s[j]);
                }

                // ushort.Parse throws OverflowException above 65535, so a line such as 70000 PRINT
                // ends the whole call.
                ushort lineNumber = sbLineNumber.Length != 0 ? ushort.Parse(sbLineNumber.ToString(), CultureInfo.InvariantCulture) : (ushort)0;
                // Spaces between number and code are dropped, so 10   PRINT and 10 PRINT tokenise
                // the same.
                s = s.Substring(j).TrimStart();

                // Holds only this line's text bytes; the header and 0x0D are added when the line
                // is done, once its length is known.
                var data = new List<byte>(256);


                // line logic

                TokeniserState state = TokeniserState.StartOfStatement;
                // The scanner peeks at the next character to choose a branch, and each branch
                // dequeues only what it consumes.
                Queue<char> queue = new Queue<char>(s);
                // When true, keyword matching is skipped at the next character. It is set after a
                // name character that is not a digit, or a conditional keyword kept as part of a
                // name, so keywords are not found inside a name that is already going, like TO in
                // "XTO" or TIME in "RUNTIME". After a digit they are still found, as in "1TO".
                bool allowKeyword = false;
                while (queue.Count > 0)
                {
                    char c = queue.Peek();
                    if (c == '&')
                    {
                        // & starts a hex constant: it and the hex digits after it are copied with
                        // no keyword lookup, so in &ABS the A and B belong to the constant and ABS
                        // is never tokenised.
                        allowKeyword = false;
                        // hexadecimal constant (e.g. &1FF)
                        data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                        while (queue.Count > 0)
                        {
                            if (!IsValidInHexConstant(queue.Peek()))
                            {
                                break;
                            }
                            data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                        }
                    }
                    else if (c == '"')
                    {
                        // A quoted string is copied including both quotes; with no closing quote,
                        // the rest of the line is taken as string text.
                        allowKeyword = false;
                        // quoted string
                        data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                        while (queue.Count > 0)
                        {
                            char c2;
                            data.Add(BbcBasicEncoding.CharToByte(c2 = queue.Dequeue()));
                            if (c2 == '"')
                            {
                                break;
                            }
                        }
                    }
                    else if (c == ':')
                    {
                        allowKeyword = false;
                        // start of statement
                        data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                        // A colon starts a new statement, which allows star commands and the 0xCF
                        // to 0xD3 pseudo-variable tokens again.
                        state = TokeniserState.StartOfStatement;
                    }
                    else if (c == '*')
                    {
                        allowKeyword = false;
                        // star command (must be start of line or after :)
                        data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                        // Only at statement start is the rest of the line a star command copied
                        // raw; elsewhere the * is multiplication and scanning continues with the
                        // next character.
                        if (state == TokeniserState.StartOfStatement)
                        {
                            while (queue.Count > 0)
                            {
                                data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                            }
                        }
                    }
                    else
                    {
                        // The unread part of the line as a string, so keywords can be matched with
                        // StartsWith.
                        string rest = new String(queue.ToArray());
                        bool done = false;

                        // Keyword matching is skipped once, for the character right after a name
                        // character; the single-character path below then decides whether to skip
                        // again.
                        if (allowKeyword)
                        {
                            allowKeyword = false;
                        }
                        else
                        {

                            foreach (var key in KeywordStringsLongestFirst)
                            {
                                // Matching is case-sensitive, so lowercase print stays as letters.
                                if (rest.StartsWith(key))
                                {
                                    var keyword = StringToKeywordMap[key];

                                    bool proceed = true;

                                    // Conditional keywords stay plain text when a letter or digit
                                    // follows, so TRUEX stays a name while TRUE: is tokenised.
                                    // Other keywords are tokenised even when a letter follows:
                                    // TOTAL at a match point becomes the TO token followed by TAL.
                                    if ((keyword.Flags & KeywordFlags.Conditional)!=0)
                                    {
                                        if (rest.Length > keyword.Text.Length && Char.IsLetterOrDigit(rest[keyword.Text.Length])) // TRUE etc.
                                        {
                                            proceed = false;
                                        }
                                    }

                                    if (proceed)
                                    {
                                        // Removes exactly the matched characters from the queue.
                                        for (int k = 0; k < keyword.Text.Length; k++) queue.Dequeue();

                                        byte token = keyword.Token;
                                        // At statement start PTR, PAGE, TIME, LOMEM and HIMEM take
                                        // the token 64 higher: PAGE is 0x90 in PRINT PAGE but 0xD0
                                        // in PAGE=&1900.
                                        if ((keyword.Flags & KeywordFlags.PseudoVariable) != 0)
                                        {
                                            if (state == TokeniserState.StartOfStatement)
                                                token += 64; // transform token.
                                        }

                                        data.Add(token);

                                        // The FN or PROC name that follows is copied raw, so
                                        // keywords inside it, as in PROCTOTAL, are not tokenised.
                                        if ((keyword.Flags & KeywordFlags.FnProc) != 0)
                                        {
                                            while (queue.Count > 0 && IsValidInName(queue.Peek()))
                                            {
                                                data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                                            }
                                        }

                                        // REM and DATA copy the rest of the line unchanged.
                                        if ((keyword.Flags & KeywordFlags.Remark) != 0)
                                        {
                                            while (queue.Count > 0)
                                            {
                                                data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                                            }
                                        }

                                        // Keywords flagged LineNumber, such as GOTO, THEN and
                                        // LIST, read the run of digits, spaces and commas after
                                        // them. Each number becomes an encoded 0x8D sequence and
                                        // each separator is copied, so GOTO 100 gives the GOTO
                                        // token, a space, then 8D 44 64 40.
                                        if ((keyword.Flags & KeywordFlags.LineNumber) != 0)
                                        {
                                            var numberString = new Queue<char>();

                                            while (queue.Count > 0 && IsValidInLineNumberList(queue.Peek()))
                                            {
                                                numberString.Enqueue(queue.Dequeue());
                                            }

                                            ushort? lastNumber = null;
                                            while (numberString.Count>0)
                                            {
                                                char c2 = numberString.Dequeue();
                                                if (c2 >= '0' && c2 <= '9')
                                                {
                                                    // Digits build the number in decimal: 1, 10, then
                                                    // 100.
                                                    lastNumber = (ushort)(((lastNumber??0) * 10) + (ushort)(c2 - '0'));
                                                }
                                                else
                                                {
                                                    // A separator ends the current number, which is
                                                    // written before the separator itself.
                                                    if (lastNumber!=null)
                                                    { 
                                                        data.AddRange(ToEncodedLineNumber(lastNumber.Value));
                                                        lastNumber = null;
                                                    }
                                                    data.Add(BbcBasicEncoding.CharToByte(c2));
                                                }
                                            }
                                            // A number at the end of the run has no separator
                                            // after it, so it is written here.
                                            if (lastNumber != null) data.AddRange(ToEncodedLineNumber(lastNumber.Value));
                                        }

                                        // After THEN, ELSE, ERROR or LET a new statement is taken
                                        // to begin; keywords flagged Middle move past statement
                                        // start; keywords with neither flag leave the state
                                        // unchanged.
                                        if ((keyword.Flags & KeywordFlags.Start) != 0)
                                            state = TokeniserState.StartOfStatement;

                                        if ((keyword.Flags & KeywordFlags.Middle) != 0)
                                            state = TokeniserState.MiddleOfStatement;
                                    }
                                    else
                                    {
                                        // A conditional keyword held back is copied as letters,
                                        // and the next character skips keyword matching so the
                                        // rest of the name is not searched.
                                        for (int k = 0; k < keyword.Text.Length; k++)
                                        {
                                            data.Add(BbcBasicEncoding.CharToByte(queue.Dequeue()));
                                        }
                                        allowKeyword = true;

                                    }
                                    done = true;
                                    break;
                                }
                            }
                        }

                        // No keyword here: the character is copied and the state moves to
                        // mid-statement. allowKeyword is set for a non-digit name character, so
                        // the next character is not tried as a keyword start.
                        if (!done)
                        {
                            var c2 = queue.Dequeue();
                            state = TokeniserState.MiddleOfStatement;

                            // when colon appears, the logic opposite to these assignments is adopted.
                            allowKeyword = ((c2 < '0' || c2 > '9') && IsValidInName(c2));

                            data.Add(BbcBasicEncoding.CharToByte(c2));
                        }
                    }
                }

                // line ends.

                // The length byte counts the data and 4 more, so a line may hold 251 bytes.
                if (data.Count > 251) throw new InvalidDataException(String.Format("Line {0} is too long.", lineNumber));
                // The length counts the data plus the length byte, two number bytes and the 0x0D,
                // so a 251-byte line stores 255, the largest byte value.
                output.Add((byte)(data.Count + 4));
                // Line number in little-endian order, low byte first.
                output.Add((byte)lineNumber);
                output.Add((byte)(lineNumber >> 8));
                output.AddRange(data);
                // 0x0D closes each line.
                output.Add(0xD);
            }

            // End marker: zero length with number 0xFFFF, where Detokenise, Renumber and
            // GetProceduresAndFunctions stop.
            output.Add(0);
            output.Add(0xFF);
            output.Add(0xFF);
            return output.ToArray();
        }

        /// <summary>
        /// Renumbers a program.
        /// </summary>
        public static void Renumber(byte[] program, int start, int step)
        {
            // Both checks run before anything changes, so a bad argument throws with the program
            // untouched.
            if (step < 1) throw new ArgumentException("Step must be greater than zero.", "step");
            if (start < 1) throw new ArgumentException("Starting line number must be greater than zero.", "start");

            // this method doesn't insert any new bytes into the program. it just rewrites the line numbers
            // and flags all goto or gosub constructs that need to be rewritten. this is the case for anything
            // with a line number. so goto, gosub, restore etc.

            // to look these up correctly we must store the old line number followed by the new line number.
            Dictionary<ushort, ushort> transformations = new Dictionary<ushort, ushort>();

            // The work is done on a copy, so a missing line or an overflow leaves the program as
            // it was.
            byte[] original = program;
            program = (byte[])program.Clone();

            // note where we saw a line number. we must enqueue these so they can be looked up later.
            List<KeyValuePair<int, ushort>> substitutions = new List<KeyValuePair<int, ushort>>();

            // checked throws OverflowException when start is above 65535.
            ushort newLineNumber = checked((ushort)start);
            // First pass: give each line its new number and note the position of each 0x8D token.
            // References are rewritten only afterwards, because a GOTO may point to a later line
            // that has not been mapped yet.
            for (int i = 0; i < program.Length; )
            {
                int lineLength = program[i];
                ushort currentLineNumber = program[i + 1];
                currentLineNumber += (ushort)(256 * program[i + 2]);

                if (currentLineNumber == 0xffff && lineLength == 0)
                {
                    break;
                }

                // If two lines carry the same old number, references to it go to the first one's
                // new number.
                if (!transformations.ContainsKey(currentLineNumber))
                {
                    transformations.Add(currentLineNumber, newLineNumber);
                }

                // write the new line number.
                program[i + 1] = (byte)(newLineNumber & 0xff);
                program[i + 2] = (byte)(newLineNumber >> 8);

                try
                {
                    newLineNumber = checked((ushort)(newLineNumber + step));
                }
                catch
                {
                    throw new OverflowException("Line number went out of valid range.");
                }

                // A next number past 65535 or equal to it stops renumbering with an exception, and
                // the caller's program keeps its old numbers.
                if (newLineNumber == 65535) throw new OverflowException("Line number went out valid range.");

                // Scans the line's text bytes, without the 0x0D, for 0x8D tokens, noting each
                // position together with its line's old number for the error message.
                for (int j = 3; j < lineLength - 1; j++)
                {
                    if (program[i + j] == 0x8d) substitutions.Add(new KeyValuePair<int, ushort>(i + j, currentLineNumber));
                }

                // lineLength covers the whole line, header and 0x0D included, so this lands on the
                // next length byte.
                i += lineLength;
            }

            // Second pass: decode each reference, look up its new number and write the re-encoded
            // four bytes over the old ones; the length is unchanged, so no bytes move.
            foreach (var item in substitutions)
            {
                var referencedLine = DecodeLineNumber(program, item.Key);
                if (referencedLine == 65535) continue; // indirect, ignore.
                // A reference to a missing line throws InvalidDataException before the copy back,
                // leaving the caller's array unchanged.
                if (!transformations.ContainsKey(referencedLine))
                    throw new InvalidDataException(String.Format("Line {0} (referenced in line {1}) does not exist.", referencedLine, item.Value));

                var newEncodedNumber = ToEncodedLineNumber(transformations[referencedLine]);
                Array.Copy(newEncodedNumber, 0, program, item.Key, newEncodedNumber.Length);
            }

            // Copies the finished result into the caller's array; this is the only write to it.
            Array.Copy(program, original, program.Length);
        }

        /// <summary>
        /// Returns the names declared with DEF FN and DEF PROC as FNname or PROCname, sorted with
        /// the default string comparison; a name defined twice is listed twice.
        /// </summary>
        public static string[] GetProceduresAndFunctions(byte[] program)
        {
            List<string> names = new List<string>(32);
            var enc = new BbcBasicEncoding();
            for (int i = 0; i < program.Length; )
            {
                int lineLength = program[i];
                ushort lineNumber = program[i + 1];
                lineNumber += (ushort)(256 * program[i + 2]);

                if (lineNumber == 0xffff && lineLength == 0)
                {
                    break;
                }

                // Checks each text byte of the line for the DEF token 0xDD.
                for (int j = 3; j < lineLength; j++)
                {
                    if (program[i + j] == 0xdd)
                    {
                        StringBuilder sb = new StringBuilder(32);
                        // Steps past DEF and any spaces after it, so DEF PROCx and DEFPROCx are
                        // both found.
                        j++;
                        while (j < lineLength && program[i + j] == ' ') j++;
                        string type = null;
                        // 0xA4 is FN and 0xF2 is PROC; a DEF followed by anything else adds no
                        // name. The bound keeps the line's 0x0D out of the test.
                        if (j < lineLength - 1 && (program[i + j] == 0xa4 || program[i + j] == 0xf2))
                        {
                            type = program[i + j] == 0xa4 ? "FN" : "PROC";
                            j++;
                            // The name runs to the first byte that is not a name character, so DEF
                            // PROCdraw(x) gives PROCdraw.
                            for (char c; j < lineLength && IsValidInName(c = enc.GetChars(program, i + j, 1)[0]); j++)
                            {
                                sb.Append(c);
                            }
                        }

                        // A DEF FN or DEF PROC with no name characters after it adds nothing.
                        if (sb.Length > 0)
                        {
                            names.Add(type + sb.ToString());
                        }
                    }
                }

                i += lineLength;
            }

            names.Sort();
            return names.ToArray();
        }

        /// <summary>
        /// Strings written around each part of the output. Properties left null add nothing,
        /// because StringBuilder.Append ignores a null string.
        /// </summary>
        public class DetokeniserSettings
        {
            public string IndentString { get; set; }
            public bool IndentLineNumbers { get; set; }

            public bool HtmlEntities { get; set; }

            public string KeywordPrefix { get; set; }
            public string KeywordSuffix { get; set; }
            public string SpecialKeywordPrefix { get; set; }
            public string SpecialKeywordSuffix { get; set; }
            public string LineNumberPrefix { get; set; }
            public string LineNumberSuffix { get; set; }
            public string LinePrefix { get; set; }
            public string LineSuffix { get; set; }
            public string StringPrefix { get; set; }
            public string StringSuffix { get; set; }
            public string StarCommandPrefix { get; set; }
            public string StarCommandSuffix { get; set; }
            public string CommentPrefix { get; set; }
            public string CommentSuffix { get; set; }

            /// <summary>
            /// Plain-text defaults: two spaces per block level, right-aligned line numbers, a space
            /// after the number and a platform newline after each line.
            /// </summary>
            public DetokeniserSettings()
            {
                this.IndentString = "  ";
                this.IndentLineNumbers = true;
                this.HtmlEntities = false;
                this.LineNumberSuffix = " ";
                this.LineSuffix = Environment.NewLine;
            }

            /// <summary>
            /// Builds a new HTML preset on each read. Each line goes in a div and each part in a
            /// span with a CSS class, with entities escaped and non-breaking spaces used for the
            /// indent and after the number. The padding before numbers becomes &amp;nbsp; because
            /// HtmlEntities is on.
            /// </summary>
            public static DetokeniserSettings Html
            {
                get
                {
                    return new DetokeniserSettings()
                    {
                        HtmlEntities = true,

                        IndentString = "&nbsp;&nbsp;",
                        KeywordPrefix = "<span class=\"keyword\">",
                        KeywordSuffix = "</span>",
                        SpecialKeywordPrefix = "<span class=\"keyword special\">",
                        SpecialKeywordSuffix = "</span>",
                        LineNumberPrefix = "<span class=\"line-number\">",
                        LineNumberSuffix = "</span>&nbsp;",
                        StringPrefix = "<span class=\"string\">",
                        StringSuffix = "</span>",
                        LinePrefix = "<div class=\"line\">",
                        LineSuffix = "</div>" + Environment.NewLine,
                        StarCommandPrefix = "<span class=\"star-command\">",
                        StarCommandSuffix = "</span>",
                        CommentPrefix = "<span class=\"comment\">",
                        CommentSuffix = "</span>"
                    };
                }
            }
        }
    }
}
