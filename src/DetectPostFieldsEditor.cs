using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Edits the fields of a URL step on a copy of it: name, value and type of each field, and
    /// the symbols of a Symbol field, the dates of a Date field or the values of a Custom field.
    /// Not modal: once the window is gone, GetUrlStep() gives the edited copy after OK and the
    /// step as it was given otherwise.
    /// </summary>
    public class DetectPostFieldsEditor : Form
    {
        readonly UrlStep m_urlStep;
        readonly UrlStep m_copy;
        UrlStep m_result;
        UrlParamInfo m_field;
        readonly ListView m_list = new ListView();
        readonly TextBox m_name = new TextBox();
        readonly TextBox m_value = new TextBox();
        readonly ComboBox m_type = new ComboBox();
        readonly Label m_valuesLabel = new Label();
        readonly TextBox m_values = new TextBox();
        readonly CreateDates m_dates = new CreateDates();

        public DetectPostFieldsEditor(UrlStep urlStep, Form owner)
        {
            m_urlStep = urlStep;
            m_copy = (UrlStep)General.GetClone(urlStep);
            Owner = owner;
            DialogLayout.SetFixedDialog(this, "Fields", new Size(690, 400));

            m_list.SetBounds(8, 8, 200, 340);
            m_list.View = View.Details;
            m_list.Columns.Add("Field", 180);
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            m_list.MultiSelect = false;
            foreach (UrlParamInfo field in m_copy.UrlFields)
                m_list.Items.Add(field.Field).Tag = field;
            m_list.SelectedIndexChanged += delegate { ShowField(m_list.SelectedItems.Count == 0 ? null : (UrlParamInfo)m_list.SelectedItems[0].Tag); };
            DialogLayout.AddButton(this, "Add", 8, 356, 75, OnAdd);
            DialogLayout.AddButton(this, "Remove", 88, 356, 75, OnRemove);

            DialogLayout.AddLabel(this, "Name", 220, 11, 75);
            m_name.SetBounds(300, 8, 200, 20);
            m_name.TextChanged += OnNameChanged;
            DialogLayout.AddLabel(this, "Value", 220, 37, 75);
            m_value.SetBounds(300, 34, 200, 20);
            m_value.TextChanged += OnValueChanged;
            DialogLayout.AddLabel(this, "Type", 220, 63, 75);
            m_type.SetBounds(300, 60, 120, 21);
            m_type.DropDownStyle = ComboBoxStyle.DropDownList;
            m_type.Items.AddRange(Enum.GetNames(typeof(UrlParamInfoType)));
            m_type.SelectedIndexChanged += OnTypeChanged;

            m_dates.Location = new Point(220, 96);
            m_valuesLabel.SetBounds(220, 96, 300, 16);
            m_values.SetBounds(220, 114, 300, 234);
            m_values.Multiline = true;
            m_values.ScrollBars = ScrollBars.Vertical;
            m_values.TextChanged += OnValuesChanged;
            Controls.AddRange(new Control[] { m_list, m_name, m_value, m_type, m_dates, m_valuesLabel, m_values });
            // Under Mono a click moves no focus between the text boxes of a window shown beside a
            // modal one.
            foreach (TextBox box in new TextBox[] { m_name, m_value, m_values })
                box.MouseDown += delegate(object o, MouseEventArgs e) { ((Control)o).Focus(); };

            DialogLayout.AddButton(this, "OK", 530, 368, 75, OnOK);
            DialogLayout.AddButton(this, "Cancel", 610, 368, 75, delegate { Close(); });
            ShowField(null);
        }

        /// <summary>The edited copy after OK, else the step as it was given.</summary>
        public UrlStep GetUrlStep()
        {
            return m_result ?? m_urlStep;
        }

        /// <summary>Puts a field in the edit boxes; the boxes write back once m_field is set.</summary>
        void ShowField(UrlParamInfo field)
        {
            m_field = null;
            m_name.Text = field == null ? string.Empty : field.Field;
            m_value.Text = field == null ? string.Empty : field.Valeur;
            m_values.Lines = field == null || field.Type == UrlParamInfoType.Date ? new string[0] : field.GetElements(m_copy).ToArray();
            m_type.SelectedItem = field == null ? null : field.Type.ToString();
            m_field = field;
            OnTypeChanged(this, EventArgs.Empty);
        }

        void OnAdd(object sender, EventArgs e)
        {
            UrlParamInfo field = new UrlParamInfo("field" + (m_copy.UrlFields.Count + 1), string.Empty, UrlParamInfoType.Nothing);
            m_copy.UrlFields.Add(field);
            ListViewItem item = m_list.Items.Add(field.Field);
            item.Tag = field;
            item.Selected = true;
        }

        void OnRemove(object sender, EventArgs e)
        {
            if (m_list.SelectedItems.Count == 0)
                return;
            ListViewItem item = m_list.SelectedItems[0];
            m_copy.UrlFields.Remove((UrlParamInfo)item.Tag);
            m_list.Items.Remove(item);
            ShowField(null);
        }

        void OnNameChanged(object sender, EventArgs e)
        {
            if (m_field == null)
                return;
            m_field.Field = m_name.Text;
            m_list.SelectedItems[0].Text = m_name.Text;
        }

        void OnValueChanged(object sender, EventArgs e)
        {
            if (m_field == null)
                return;
            m_field.Valeur = m_value.Text;
            m_field.Valeur2 = m_value.Text;
        }

        /// <summary>Shows the dates of a Date field, or the list of a Symbol or Custom field.</summary>
        void OnTypeChanged(object sender, EventArgs e)
        {
            m_dates.Visible = false;
            m_values.Visible = false;
            m_valuesLabel.Visible = false;
            if (m_field == null || m_type.SelectedItem == null)
                return;
            m_field.Type = (UrlParamInfoType)Enum.Parse(typeof(UrlParamInfoType), (string)m_type.SelectedItem);
            if (m_field.Type == UrlParamInfoType.Date)
            {
                if (!(m_field.Data is CreateDatesSettings))
                    m_field.Data = new CreateDatesSettings();
                m_dates.Settings = (CreateDatesSettings)m_field.Data;
                m_dates.Visible = true;
            }
            else if (m_field.Type == UrlParamInfoType.Symbol || m_field.Type == UrlParamInfoType.Custom)
            {
                m_valuesLabel.Text = m_field.Type == UrlParamInfoType.Symbol ? "Symbols (one a line)" : "Values (one a line)";
                m_values.Visible = true;
                m_valuesLabel.Visible = true;
            }
            OnValuesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A Symbol field keeps its symbols as one custom list filter, a Custom field its values as
        /// a list of strings; a Date field keeps its date settings, and other fields nothing.
        /// </summary>
        void OnValuesChanged(object sender, EventArgs e)
        {
            if (m_field == null || m_field.Type == UrlParamInfoType.Date)
                return;
            List<string> values = new List<string>();
            foreach (string line in m_values.Lines)
            {
                if (line.Trim().Length > 0)
                    values.Add(line.Trim());
            }
            if (m_field.Type == UrlParamInfoType.Symbol)
                m_field.Data = new List<FilterItem>(new FilterItem[] { new FilterItemCustomList(true, values) });
            else if (m_field.Type == UrlParamInfoType.Custom)
                m_field.Data = values;
            else
                m_field.Data = null;
        }

        void OnOK(object sender, EventArgs e)
        {
            m_result = m_copy;
            Close();
        }
    }
}
