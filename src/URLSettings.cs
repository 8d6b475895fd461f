/*
 * Edits one URL step in a fixed dialog. The controls are filled from the step when the dialog is
 * built, and the step is written only when OK is pressed. The script text and its DLLs are held in
 * fields in between, so the URL script dialog can change them while Cancel still leaves the step
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// The options of one URL step: how its fields are posted, its request headers, whether it
    /// runs once, the choices of its symbol field and its URL script. OK writes them to the step.
    /// </summary>
    public class URLSettings : Form
    {
        readonly UrlStep m_urlStep;
        string m_scriptText;
        ExternalDlls m_scriptDlls;
        readonly CheckBox m_post = new CheckBox();
        readonly TextBox m_encoding = new TextBox();
        readonly TextBox m_headers = new TextBox();
        readonly CheckBox m_once = new CheckBox();
        readonly TextBox m_symbolFields = new TextBox();

        public URLSettings(UrlStep urlStep)
        {
            m_urlStep = urlStep;
            m_scriptText = urlStep.ScriptText;
            m_scriptDlls = urlStep.ScriptDlls;
            DialogLayout.SetFixedDialog(this, "URL settings", new Size(460, 400));
            StartPosition = FormStartPosition.CenterParent;

            m_post.Text = "Post the fields with the encoding:";
            m_post.SetBounds(8, 8, 320, 20);
            // A null encoding means the fields are not posted; any non-null value, even an empty
            // one, ticks the box.
            m_post.Checked = urlStep.EncodingTypeForPostMethod != null;
            m_encoding.SetBounds(330, 8, 120, 20);
            m_encoding.Text = urlStep.EncodingTypeForPostMethod ?? string.Empty;
            DialogLayout.AddLabel(this, "Request headers (one \"Name: value\" a line):", 8, 38, 440);
            m_headers.SetBounds(8, 56, 442, 100);
            m_headers.Multiline = true;
            m_headers.ScrollBars = ScrollBars.Vertical;
            // Line ends are converted to the platform's newline so text with bare \n endings still
            // shows one header per line. For example, "A: 1\nB: 2" shows as two lines.
            m_headers.Text = (urlStep.RequestHeaders ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            m_once.Text = "Execute this URL once (not once per field value)";
            m_once.SetBounds(8, 164, 440, 20);
            m_once.Checked = urlStep.ExecuteURLOnce;
            DialogLayout.AddLabel(this, "Choices of the symbol field (one a line):", 8, 192, 440);
            m_symbolFields.SetBounds(8, 210, 442, 110);
            m_symbolFields.Multiline = true;
            m_symbolFields.ScrollBars = ScrollBars.Vertical;
            m_symbolFields.Lines = urlStep.SymbolFields.ToArray();
            Controls.AddRange(new Control[] { m_post, m_encoding, m_headers, m_once, m_symbolFields });

            DialogLayout.AddButton(this, "URL script...", 8, 330, 100, OnScript);
            DialogLayout.AddButton(this, "OK", 294, 368, 75, OnOK);
            // Setting DialogResult closes the modal dialog; OnOK does the same after writing the
            // step.
            DialogLayout.AddButton(this, "Cancel", 375, 368, 75, delegate { DialogResult = DialogResult.Cancel; });
        }

        void OnScript(object sender, EventArgs e)
        {
            using (URLScriptForm form = new URLScriptForm(m_scriptText, m_scriptDlls))
            {
                // The edited script is kept only when that dialog returns OK, and it reaches the
                // step only if this dialog's OK follows.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    m_scriptText = form.ScriptText;
                    m_scriptDlls = form.ExtDlls;
                }
            }
        }

        /// <summary>
        /// The symbol choices are changed in place: the grid's symbol combo lists this same list.
        /// </summary>
        void OnOK(object sender, EventArgs e)
        {
            // Ticking the box with an empty encoding stores an empty string, which still counts as
            // posting when the dialog is opened again.
            m_urlStep.EncodingTypeForPostMethod = m_post.Checked ? m_encoding.Text.Trim() : null;
            // Saved as typed, with the platform's newline between lines.
            m_urlStep.RequestHeaders = m_headers.Text;
            m_urlStep.ExecuteURLOnce = m_once.Checked;
            m_urlStep.SymbolFields.Clear();
            // Each line is trimmed and blank lines are dropped; duplicates are kept, in order.
            foreach (string line in m_symbolFields.Lines)
            {
                if (line.Trim().Length > 0)
                    m_urlStep.SymbolFields.Add(line.Trim());
            }
            m_urlStep.ScriptDlls = m_scriptDlls;
            m_urlStep.ScriptText = m_scriptText;
            DialogResult = DialogResult.OK;
        }
    }
}
