using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DrateNia.BbcBasicEditor.Properties;

namespace DrateNia.BbcBasicEditor
{
    /// <summary>
    /// The editor's main window.
    /// </summary>
    public partial class MainInterface : Form
    {
        /// <summary>
        /// The file being edited, or null for a new program.
        /// </summary>
        private string fileName;

        // The values last entered, offered again the next time they are asked for.
        private string findText = "";
        private string replaceText = "";
        private string renumberStart = "10";
        private string renumberStep = "10";

        public MainInterface()
        {
            InitializeComponent();

            Settings settings = Settings.Default;
            editor.Font = new Font(settings.FontFamily, settings.FontSize, settings.FontStyle);
            editor.WordWrap = wordWrapToolStripMenuItem.Checked = settings.WordWrap;
            Size = settings.LayoutSize;
            // -1000, -1000 leaves the position to the system.
            if (settings.LayoutPosition != new Point(-1000, -1000))
            {
                StartPosition = FormStartPosition.Manual;
                Location = settings.LayoutPosition;
            }

            string[] args = Program.CommandLineArguments;
            if (args.Length > 0)
            {
                Try(() => OpenFile(args[0]));
            }
        }

        /// <summary>
        /// Loads a file into the editor: a TI group file, a tokenised .bbc file or plain text.
        /// </summary>
        internal void OpenFile(string path)
        {
            string text;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".8xp":
                case ".8xv":
                case ".83p":
                case ".82p":
                    text = BbcBasicFile.FromFile(path).GetDataAsString();
                    break;
                case ".bbc":
                    text = new BbcBasicFile { Data = File.ReadAllBytes(path) }.GetDataAsString();
                    break;
                default:
                    text = File.ReadAllText(path);
                    break;
            }

            editor.Text = text;
            fileName = path;
        }

        /// <summary>
        /// Saves the editor's program in the format the file's extension names.
        /// </summary>
        internal void SaveFile(string path)
        {
            BbcBasicFile file = new BbcBasicFile { Name = Path.GetFileNameWithoutExtension(path) };
            file.SetDataFromString(editor.Text);
            file.Save(path);
            fileName = path;
        }

        /// <summary>
        /// Writes the program as an HTML page styled by the ExportHtmlStyle setting.
        /// </summary>
        internal void ExportHtml(string path)
        {
            string code = Tokeniser.Detokenise(Tokeniser.Tokenise(editor.Text), Tokeniser.DetokeniserSettings.Html);
            File.WriteAllText(path, "<!DOCTYPE html>" + Environment.NewLine +
                "<html><head><meta charset=\"utf-8\"><style>" + Settings.Default.ExportHtmlStyle + "</style></head><body>" + Environment.NewLine +
                "<div class=\"code\">" + Environment.NewLine + code + Environment.NewLine + "</div>" + Environment.NewLine +
                "</body></html>" + Environment.NewLine);
        }

        /// <summary>
        /// Selects the next match after the caret; returns false when there is none.
        /// </summary>
        internal bool FindNext(string text)
        {
            int index = editor.Text.IndexOf(text, editor.SelectionStart + editor.SelectionLength, StringComparison.Ordinal);
            if (index < 0) return false;
            editor.Select(index, text.Length);
            editor.ScrollToCaret();
            return true;
        }

        /// <summary>
        /// Replaces every match; returns how many there were.
        /// </summary>
        internal int ReplaceAll(string text, string replacement)
        {
            int count = 0;
            editor.Select(0, 0);
            for (; FindNext(text); count++)
            {
                editor.SelectedText = replacement;
            }

            return count;
        }

        /// <summary>
        /// Renumbers the program. When Tokeniser.Renumber throws, the text stays as it was.
        /// </summary>
        internal void Renumber(int start, int step)
        {
            byte[] program = Tokeniser.Tokenise(editor.Text);
            Tokeniser.Renumber(program, start, step);
            editor.Text = Tokeniser.Detokenise(program);
        }

        /// <summary>
        /// Shows the editor in a font and keeps it in the settings.
        /// </summary>
        internal void ApplyFont(Font font)
        {
            editor.Font = font;
            Settings.Default.FontFamily = font.FontFamily.Name;
            Settings.Default.FontSize = font.Size;
            Settings.Default.FontStyle = font.Style;
        }

        /// <summary>
        /// Fills the Procedures menu with the program's procedures and functions.
        /// </summary>
        internal string[] ListProcedures()
        {
            string[] names = Tokeniser.GetProceduresAndFunctions(Tokeniser.Tokenise(editor.Text));
            proceduresToolStripMenuItem.DropDownItems.Clear();
            foreach (string name in names)
            {
                proceduresToolStripMenuItem.DropDownItems.Add(name);
            }

            return names;
        }

        /// <summary>
        /// Moves the caret to the DEF of a procedure or function, such as "PROCmain".
        /// </summary>
        internal void GoToDefinition(string name)
        {
            Match match = Regex.Match(editor.Text, @"DEF\s*" + Regex.Escape(name) + @"(?![\w@])");
            if (match.Success)
            {
                editor.Select(match.Index, 0);
                editor.ScrollToCaret();
                editor.Focus();
            }
        }

        /// <summary>
        /// Runs a command, showing the message of any error it raises.
        /// </summary>
        private void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a file dialog; returns the file chosen, or null.
        /// </summary>
        private string ChooseFile(FileDialog dialog, string filter)
        {
            using (dialog)
            {
                dialog.Filter = filter;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.Clear();
            fileName = null;
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string path = ChooseFile(new OpenFileDialog(), Settings.Default.DialogOpenFilter);
            if (path != null) Try(() => OpenFile(path));
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fileName == null)
                saveAsToolStripMenuItem_Click(sender, e);
            else
                Try(() => SaveFile(fileName));
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string path = ChooseFile(new SaveFileDialog(), Settings.Default.DialogSaveFilter);
            if (path != null) Try(() => SaveFile(path));
        }

        private void exportHtmlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string path = ChooseFile(new SaveFileDialog(), "HTML Files (*.html)|*.html");
            if (path != null) Try(() => ExportHtml(path));
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.Undo();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.Redo();
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.Cut();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.Copy();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.Paste(DataFormats.GetFormat(DataFormats.Text));
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string[] values = InputDialog.Ask(this, "Find", new[] { "Find what:" }, findText);
            if (values == null || values[0].Length == 0) return;
            findText = values[0];
            if (!FindNext(findText)) ShowNotFound();
        }

        private void replaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string[] values = InputDialog.Ask(this, "Replace", new[] { "Find what:", "Replace with:" }, findText, replaceText);
            if (values == null || values[0].Length == 0) return;
            findText = values[0];
            replaceText = values[1];
            if (ReplaceAll(findText, replaceText) == 0) ShowNotFound();
        }

        private void ShowNotFound()
        {
            MessageBox.Show(this, "Cannot find \"" + findText + "\".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void renumberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string[] values = InputDialog.Ask(this, "Renumber", new[] { "Start:", "Step:" }, renumberStart, renumberStep);
            if (values == null) return;
            renumberStart = values[0];
            renumberStep = values[1];
            Try(() => Renumber(int.Parse(renumberStart), int.Parse(renumberStep)));
        }

        private void fontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FontDialog dialog = new FontDialog { Font = editor.Font })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) ApplyFont(dialog.Font);
            }
        }

        private void wordWrapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editor.WordWrap = Settings.Default.WordWrap = wordWrapToolStripMenuItem.Checked;
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Try(() => HtmlHelpViewer.HtmlHelp(Handle, Settings.Default.HelpFile, HtmlHelpViewer.Command.HH_DISPLAY_TOPIC, null));
        }

        private void proceduresToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            Try(() => ListProcedures());
        }

        private void proceduresToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            GoToDefinition(e.ClickedItem.Text);
        }

        private void MainInterface_FormClosed(object sender, FormClosedEventArgs e)
        {
            Settings settings = Settings.Default;
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            settings.LayoutSize = bounds.Size;
            settings.LayoutPosition = bounds.Location;
            // Mono saves a setting that still holds its default as an empty value, which the next
            // run reads in place of the default; setting each one first saves its value.
            foreach (System.Configuration.SettingsProperty property in settings.Properties)
            {
                settings[property.Name] = settings[property.Name];
            }

            settings.Save();
        }
    }
}
