/*
 * Drives MainInterface through its public methods and menu items. The tests cover opening a file
 * named on the command line, saving and opening every format, and failing to open without losing
 * text. They also cover the editing commands, HTML export, find and replace, renumbering,
 * procedure listing, and font, word wrap and window bounds carrying over into a new window.
 * Parallel runs are turned off for the whole assembly because these tests share the static command
 * line arguments and Settings.Default. Each test gets a fresh window and temporary folder, and
 * both are disposed afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrateNia.BbcBasicEditor;
using DrateNia.BbcBasicEditor.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BbcBasicEditor.Tests
{
    /// <summary>
    /// Drives the main window under Xvfb, with the work each dialog hands on done directly.
    /// </summary>
    public class MainInterfaceTests : IDisposable
    {
        const string Source = "10 PROCgo\n20 END\n30 DEF PROCgo\n40 GOTO 20";
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly MainInterface form;
        /// <summary>
        /// The window's only RichTextBox, found once in the constructor.
        /// </summary>
        readonly RichTextBox editor;

        public MainInterfaceTests()
        {
            Directory.CreateDirectory(folder);
            form = Start();
            editor = EditorOf(form);
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Creates the window as Program.Main does, with its command line arguments set first.
        /// </summary>
        static MainInterface Start(params string[] args)
        {
            // The property is static, so the target is null, and the value stays set for every
            // later window. Calling Start with no arguments leaves an empty array, so an earlier
            // test's file is not opened again.
            typeof(DrateNia.BbcBasicEditor.Program).GetProperty("CommandLineArguments").SetValue(null, args);
            return new MainInterface();
        }

        static RichTextBox EditorOf(Form form)
        {
            // Single throws unless the form holds exactly one RichTextBox.
            return form.Controls.OfType<RichTextBox>().Single();
        }

        void Click(string item)
        {
            // Looks through the drop-down items of every top-level menu for the given control
            // name. Single throws if none or several match, and PerformClick runs the same handler
            // a user's click would.
            form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(menu => menu.DropDownItems.OfType<ToolStripItem>())
                .Single(command => command.Name == item).PerformClick();
        }

        string PathOf(string name)
        {
            return Path.Combine(folder, name);
        }

        [Fact]
        public void OpensTheFileNamedOnTheCommandLine()
        {
            var file = new BbcBasicFile { Name = "GO" };
            file.SetDataFromString(Source);
            file.Save(PathOf("GO.8xp"));

            using (MainInterface started = Start(PathOf("GO.8xp")))
            {
                // The editor shows the detokenised program with its padded line numbers, not
                // Source as written.
                Assert.Equal(Tokeniser.Detokenise(file.Data), EditorOf(started).Text);
            }
        }

        [Fact]
        public void SavesAndOpensEachKindOfFile()
        {
            foreach (string name in new[] { "GO.8xp", "GO.8xv", "GO.83p", "GO.82p", "GO.bbc", "GO.txt" })
            {
                // Clearing the editor between saving and opening proves that opening filled it
                // again. Every format, plain text included, must come back in the detokenised
                // layout.
                editor.Text = Source;
                form.SaveFile(PathOf(name));
                editor.Text = "";
                form.OpenFile(PathOf(name));
                Assert.Equal(Tokeniser.Detokenise(Tokeniser.Tokenise(Source)), editor.Text);
            }

            // An extension with no BBC BASIC meaning is opened as plain text, word for word.
            File.WriteAllText(PathOf("notes.md"), "plain words");
            form.OpenFile(PathOf("notes.md"));
            Assert.Equal("plain words", editor.Text);
        }

        [Fact]
        public void KeepsTheTextWhenAFileFailsToOpen()
        {
            editor.Text = Source;
            File.WriteAllText(PathOf("bad.8xp"), "not a calculator file");

            // The exception reaches the caller, and the editor must still hold the text it had
            // before.
            Assert.Throws<InvalidDataException>(() => form.OpenFile(PathOf("bad.8xp")));
            Assert.Equal(Source, editor.Text);
        }

        [Fact]
        public void NewEmptiesTheEditor()
        {
            editor.Text = Source;
            Click("newToolStripMenuItem");
            Assert.Equal("", editor.Text);
        }

        [Fact]
        public void ExportsHtml()
        {
            editor.Text = Source;
            form.ExportHtml(PathOf("GO.html"));

            string html = File.ReadAllText(PathOf("GO.html"));
            // The style rule carries the editor's font size, and each program line becomes its own
            // div inside the code div.
            Assert.Contains("<style>div.code { font-size: 8.25pt;", html);
            Assert.Contains("<div class=\"code\">" + Environment.NewLine + "<div class=\"line\">", html);
            Assert.Contains("<span class=\"keyword\">GOTO</span> 20</div>", html);
        }

        [Fact]
        public void UndoesRedoesCutsAndPastes()
        {
            editor.Text = "10 PRINT";
            editor.Select(editor.TextLength, 0);
            // Typing " 1" at the end creates the step that Undo removes and Redo restores.
            editor.SelectedText = " 1";
            Click("undoToolStripMenuItem");
            Assert.Equal("10 PRINT", editor.Text);
            Click("redoToolStripMenuItem");
            Assert.Equal("10 PRINT 1", editor.Text);

            editor.Select(0, 3);
            // Cutting "10 " leaves "PRINT 1", and pasting it at the end gives "PRINT 110 ".
            // Copying "PRINT" and pasting it at the start then gives the last text.
            Click("cutToolStripMenuItem");
            Assert.Equal("PRINT 1", editor.Text);
            editor.Select(editor.TextLength, 0);
            Click("pasteToolStripMenuItem");
            Assert.Equal("PRINT 110 ", editor.Text);
            editor.Select(0, 5);
            Click("copyToolStripMenuItem");
            editor.Select(0, 0);
            Click("pasteToolStripMenuItem");
            Assert.Equal("PRINTPRINT 110 ", editor.Text);
        }

        [Fact]
        public void FindsAfterTheCaretAndReplaces()
        {
            editor.Text = Source;
            // Searching starts at the caret, which is at 0 here. The first match is the call at
            // index 3 and the second is the name after "DEF ". A third search returns false rather
            // than wrapping round.
            Assert.True(form.FindNext("PROCgo"));
            Assert.Equal(3, editor.SelectionStart);
            Assert.True(form.FindNext("PROCgo"));
            Assert.Equal(Source.IndexOf("DEF") + 4, editor.SelectionStart);
            Assert.False(form.FindNext("PROCgo"));

            // ReplaceAll returns how many matches it replaced.
            Assert.Equal(2, form.ReplaceAll("PROCgo", "PROCrun"));
            Assert.Equal(Source.Replace("PROCgo", "PROCrun"), editor.Text);
        }

        [Fact]
        public void RenumbersOrShowsWhyNot()
        {
            editor.Text = Source;
            form.Renumber(100, 5);
            Assert.Equal("  100 PROCgo", editor.Lines[0]);
            Assert.Equal("  115 GOTO 105", editor.Lines[3]);

            editor.Text = "10 GOTO 999";
            Assert.Throws<InvalidDataException>(() => form.Renumber(10, 10));
            Assert.Equal("10 GOTO 999", editor.Text);
        }

        [Fact]
        public void KeepsFontWordWrapAndLayout()
        {
            form.ApplyFont(new Font(FontFamily.GenericMonospace, 12, FontStyle.Bold));
            Click("wordWrapToolStripMenuItem");
            // Word wrap's starting value comes from saved settings, so the toggled value is
            // recorded rather than assumed.
            bool wrap = editor.WordWrap;
            form.Show();
            form.Bounds = new Rectangle(20, 30, 500, 300);
            form.Close();
            // As the next run does, read the settings that closing the window saved.
            Settings.Default.Reload();

            // The new window must take its font, wrap, size and location from the saved settings.
            // The saved open-dialog filter must begin with the all-supported-files entry.
            using (MainInterface again = Start())
            {
                Assert.Equal(FontFamily.GenericMonospace.Name, EditorOf(again).Font.FontFamily.Name);
                Assert.Equal(12, EditorOf(again).Font.Size);
                Assert.Equal(FontStyle.Bold, EditorOf(again).Font.Style);
                Assert.Equal(wrap, EditorOf(again).WordWrap);
                Assert.Equal(wrap, Settings.Default.WordWrap);
                Assert.Equal(new Size(500, 300), again.Size);
                Assert.Equal(new Point(20, 30), again.Location);
                Assert.StartsWith("All Supported Files|", Settings.Default.DialogOpenFilter);
            }
        }

        [Fact]
        public void ListsProceduresAndGoesToTheirDefinition()
        {
            editor.Text = Source;
            // PROCgo appears both in a call and in its definition but is listed only once.
            Assert.Equal(new[] { "PROCgo" }, form.ListProcedures());

            form.GoToDefinition("PROCgo");
            // The line index is zero-based, so 2 is the "30 DEF PROCgo" line.
            Assert.Equal(2, editor.GetLineFromCharIndex(editor.SelectionStart));
        }
    }
}
