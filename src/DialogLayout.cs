using System;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Lays out the plain fixed-size dialogs of the editor (field editor, URL settings, offsets):
    /// the window itself and its labels and buttons at given places.
    /// </summary>
    internal static class DialogLayout
    {
        internal static void SetFixedDialog(Form form, string text, Size clientSize)
        {
            form.Text = text;
            form.ClientSize = clientSize;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
        }

        internal static Button AddButton(Form form, string text, int x, int y, int width, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, y, width, 23);
            button.Click += click;
            form.Controls.Add(button);
            return button;
        }

        internal static Label AddLabel(Form form, string text, int x, int y, int width)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(x, y, width, 16);
            form.Controls.Add(label);
            return label;
        }
    }
}
