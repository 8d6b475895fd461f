// Stand-in for the SourceGrid grid library (not available): a small working replacement of the
// members this plug-in uses. This file holds the cells, their views, controllers and editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid.Cells
{
    /// <summary>
    /// A cell: a value shown as text (or as a picture when the value is an Image), a view for
    /// its colours, an editor and the controllers that hear its clicks and edits.
    /// </summary>
    public class Cell
    {
        internal readonly List<Controllers.ControllerBase> controllers = new List<Controllers.ControllerBase>();

        /// <summary>
        /// A read-only cell.
        /// </summary>
        public Cell(object value)
            : this(value, new Editors.EditorBase(null, EditableMode.None))
        {
        }

        /// <summary>
        /// A cell edited in a text box; the text is converted to the given type.
        /// </summary>
        public Cell(object value, Type type)
            : this(value, new Editors.EditorBase(type, EditableMode.Default))
        {
        }

        public Cell(object value, Editors.EditorBase editor)
        {
            Value = value;
            Editor = editor;
            View = new Views.Cell();
            ColumnSpan = 1;
        }

        public object Value { get; set; }

        public object Tag { get; set; }

        public string DisplayText
        {
            get { return Value == null || Value is System.Drawing.Image ? string.Empty : Value.ToString(); }
        }

        public Views.Cell View { get; set; }

        public Editors.EditorBase Editor { get; }

        /// <summary>
        /// Kept as set; the grid draws every cell in its own column.
        /// </summary>
        public int ColumnSpan { get; set; }

        public void AddController(Controllers.ControllerBase controller)
        {
            if (!controllers.Contains(controller))
            {
                controllers.Add(controller);
            }
        }

        public void RemoveController(Controllers.ControllerBase controller)
        {
            controllers.Remove(controller);
        }

        internal bool IsEditable
        {
            get { return Editor != null && Editor.EditableMode != EditableMode.None; }
        }

        internal virtual Color DefaultBackColor
        {
            get { return Color.Empty; }
        }

        internal virtual void Draw(Graphics g, Rectangle bounds, Font font, Color foreColor)
        {
            Views.Cell view = View ?? new Views.Cell();
            System.Drawing.Image image = Value as System.Drawing.Image;
            if (image != null)
            {
                int x = view.ImageAlignment == DevAge.Drawing.ContentAlignment.MiddleCenter
                    ? bounds.X + (bounds.Width - image.Width) / 2
                    : bounds.X + 2;
                g.DrawImage(image, x, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
                return;
            }
            DrawText(g, DisplayText, Rectangle.Inflate(bounds, -2, 0), font, foreColor, view.TextAlign);
        }

        internal static void DrawText(Graphics g, string text, Rectangle bounds, Font font, Color color, DevAge.Drawing.ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            flags |= alignment == DevAge.Drawing.ContentAlignment.MiddleCenter ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
            TextRenderer.DrawText(g, text, font, bounds, color, flags);
        }
    }

    /// <summary>
    /// A header cell: read-only, drawn raised, carrying the sortable-header controller.
    /// </summary>
    public class ColumnHeader : Cell
    {
        public ColumnHeader(object value)
            : base(value)
        {
            AddController(Controllers.SortableHeader.Default);
        }

        internal override Color DefaultBackColor
        {
            get { return SystemColors.Control; }
        }

        internal override void Draw(Graphics g, Rectangle bounds, Font font, Color foreColor)
        {
            ControlPaint.DrawBorder3D(g, bounds, Border3DStyle.RaisedInner);
            base.Draw(g, bounds, font, foreColor);
        }
    }

    /// <summary>
    /// A check box cell; its Value is a bool that a click (or the space bar) toggles.
    /// </summary>
    public class CheckBox : Cell
    {
        readonly string caption;

        public CheckBox(string caption, bool checkedValue)
            : base(checkedValue, new Editors.EditorBase(typeof(bool), EditableMode.Default))
        {
            this.caption = caption ?? string.Empty;
        }

        internal override void Draw(Graphics g, Rectangle bounds, Font font, Color foreColor)
        {
            const int size = 13;
            int x = caption.Length == 0 ? bounds.X + (bounds.Width - size) / 2 : bounds.X + 3;
            Rectangle box = new Rectangle(x, bounds.Y + (bounds.Height - size) / 2, size, size);
            ButtonState state = ButtonState.Flat | (Value is bool && (bool)Value ? ButtonState.Checked : ButtonState.Normal);
            ControlPaint.DrawCheckBox(g, box, state);
            if (caption.Length > 0)
            {
                DrawText(g, caption, Rectangle.FromLTRB(box.Right + 3, bounds.Top, bounds.Right, bounds.Bottom), font, foreColor, DevAge.Drawing.ContentAlignment.MiddleLeft);
            }
        }
    }

    /// <summary>
    /// A push button cell; a click runs the Executed event of its Button controllers.
    /// </summary>
    public class Button : Cell
    {
        public Button(object value)
            : base(value)
        {
            View = new Views.Button();
        }

        internal override Color DefaultBackColor
        {
            get { return SystemColors.Control; }
        }

        internal override void Draw(Graphics g, Rectangle bounds, Font font, Color foreColor)
        {
            ControlPaint.DrawButton(g, Rectangle.Inflate(bounds, -1, -1), ButtonState.Normal);
            Views.Cell view = View ?? new Views.Button();
            DrawText(g, DisplayText, Rectangle.Inflate(bounds, -3, 0), font, SystemColors.ControlText, view.TextAlign);
        }
    }

    /// <summary>
    /// A cell showing a picture.
    /// </summary>
    public class Image : Cell
    {
        public Image(System.Drawing.Image image)
            : base(image)
        {
        }
    }
}

namespace SourceGrid.Cells.Views
{
    /// <summary>
    /// How a cell looks. An empty BackColor leaves the grid's own colour.
    /// </summary>
    public class Cell
    {
        internal DevAge.Drawing.ContentAlignment TextAlign = DevAge.Drawing.ContentAlignment.MiddleLeft;

        public Color BackColor { get; set; }

        public DevAge.Drawing.ContentAlignment ImageAlignment { get; set; } = DevAge.Drawing.ContentAlignment.MiddleLeft;
    }

    /// <summary>
    /// The look of a button cell; its text is centred unless told otherwise.
    /// </summary>
    public class Button : Cell
    {
        public Button()
        {
            TextAlign = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        public DevAge.Drawing.ContentAlignment TextAlignment
        {
            get { return TextAlign; }
            set { TextAlign = value; }
        }
    }
}

namespace SourceGrid.Cells.Controllers
{
    /// <summary>
    /// Something a cell tells about its clicks and finished edits. The sender is always the
    /// CellContext of the cell, and the grid's Selection.ActivePosition is that cell.
    /// </summary>
    public abstract class ControllerBase
    {
        internal virtual void OnClick(CellContext context)
        {
        }

        internal virtual void OnEditEnded(CellContext context)
        {
        }
    }

    /// <summary>
    /// Raises Click after a click (a check box has toggled by then) and EditEnded after an edit
    /// has been written into the cell's Value.
    /// </summary>
    public class CustomEvents : ControllerBase
    {
        public event EventHandler Click;

        public event EventHandler EditEnded;

        internal override void OnClick(CellContext context)
        {
            Click?.Invoke(context, EventArgs.Empty);
        }

        internal override void OnEditEnded(CellContext context)
        {
            EditEnded?.Invoke(context, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Runs OnExecuted, which raises Executed, when its cell is clicked.
    /// </summary>
    public class Button : ControllerBase
    {
        public event EventHandler Executed;

        public virtual void OnExecuted(CellContext sender, EventArgs e)
        {
            Executed?.Invoke(sender, e);
        }

        internal override void OnClick(CellContext context)
        {
            OnExecuted(context, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The controller every column header starts with. This grid does not sort, so it does
    /// nothing.
    /// </summary>
    public class SortableHeader : ControllerBase
    {
        public static readonly SortableHeader Default = new SortableHeader();

        SortableHeader()
        {
        }
    }
}

namespace SourceGrid.Cells.Editors
{
    /// <summary>
    /// Edits a cell in a text box over it and converts the text to the cell's type.
    /// </summary>
    public class EditorBase
    {
        internal readonly Type ValueType;

        internal EditorBase(Type valueType, EditableMode editableMode)
        {
            ValueType = valueType;
            EditableMode = editableMode;
        }

        public EditableMode EditableMode { get; set; }

        internal virtual Control CreateControl(Cell cell, char? firstChar)
        {
            EditTextBox textBox = new EditTextBox();
            textBox.Text = firstChar.HasValue ? firstChar.Value.ToString() : cell.DisplayText;
            return textBox;
        }

        internal virtual bool GetValue(Control control, out object value)
        {
            return ConvertText(control.Text, out value);
        }

        internal bool ConvertText(string text, out object value)
        {
            value = text;
            if (ValueType == null || ValueType == typeof(string))
            {
                return true;
            }
            try
            {
                value = TypeDescriptor.GetConverter(ValueType).ConvertFromString(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lets Enter and Escape reach the grid's key handler instead of the form's buttons.
        /// </summary>
        internal class EditTextBox : TextBox
        {
            protected override bool IsInputKey(Keys keyData)
            {
                return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
            }
        }
    }

    /// <summary>
    /// Edits a cell with a drop-down list of values. When exclusive, only a listed value can be
    /// picked; otherwise any text can be typed too.
    /// </summary>
    public class ComboBox : EditorBase
    {
        readonly ICollection standardValues;
        readonly bool exclusive;

        public ComboBox(Type valueType, ICollection standardValues, bool standardValuesExclusive)
            : base(valueType, EditableMode.Default)
        {
            this.standardValues = standardValues;
            exclusive = standardValuesExclusive;
        }

        internal override Control CreateControl(Cell cell, char? firstChar)
        {
            EditComboBox combo = new EditComboBox();
            combo.DropDownStyle = exclusive ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            if (standardValues != null)
            {
                foreach (object item in standardValues)
                {
                    combo.Items.Add(item);
                    if (item != null && item.ToString() == cell.DisplayText)
                    {
                        combo.SelectedIndex = combo.Items.Count - 1;
                    }
                }
            }
            if (!exclusive)
            {
                combo.Text = firstChar.HasValue ? firstChar.Value.ToString() : cell.DisplayText;
            }
            return combo;
        }

        internal override bool GetValue(Control control, out object value)
        {
            System.Windows.Forms.ComboBox combo = (System.Windows.Forms.ComboBox)control;
            if (!exclusive)
            {
                return ConvertText(combo.Text, out value);
            }
            value = combo.SelectedItem;
            if (value == null)
            {
                return false;
            }
            if (ValueType == null || ValueType.IsInstanceOfType(value))
            {
                return true;
            }
            return ConvertText(value.ToString(), out value);
        }

        internal class EditComboBox : System.Windows.Forms.ComboBox
        {
            protected override bool IsInputKey(Keys keyData)
            {
                return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
            }
        }
    }
}
