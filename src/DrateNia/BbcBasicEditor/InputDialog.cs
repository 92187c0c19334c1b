/*
 * Builds a fixed-size modal form with one label and text box per prompt, each box prefilled from
 * the matching value. Ask creates the form, shows it over the owner and copies the box texts out
 * before disposing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrateNia.BbcBasicEditor
{
    /// <summary>
    /// Asks the user for one or more values, each beside its prompt.
    /// </summary>
    internal class InputDialog : Form
    {
        private readonly TextBox[] boxes;

        private InputDialog(string title, string[] prompts, string[] values)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Each prompt row takes 30 pixels and the button row 45 more, so two prompts give a
            // height of 105.
            ClientSize = new Size(300, prompts.Length * 30 + 45);

            boxes = new TextBox[prompts.Length];
            for (int i = 0; i < prompts.Length; i++)
            {
                Controls.Add(new Label { Text = prompts[i], AutoSize = true, Location = new Point(10, 13 + i * 30) });
                // Values is indexed by prompt, so it needs at least as many entries as prompts.
                boxes[i] = new TextBox { Text = values[i], Location = new Point(110, 10 + i * 30), Width = 180 };
                Controls.Add(boxes[i]);
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(134, prompts.Length * 30 + 12) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, prompts.Length * 30 + 12) };
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter and Escape then close the dialog with OK and Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Shows the dialog; returns the values entered, or null when it is cancelled.
        /// </summary>
        public static string[] Ask(IWin32Window owner, string title, string[] prompts, params string[] values)
        {
            using (InputDialog dialog = new InputDialog(title, prompts, values))
            {
                // The texts are read before the using block disposes the dialog, in prompt order.
                return dialog.ShowDialog(owner) == DialogResult.OK ? Array.ConvertAll(dialog.boxes, box => box.Text) : null;
            }
        }
    }
}
