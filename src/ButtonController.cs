/*
 * Opens a DetectPostFieldsEditor at the cursor when a grid button cell tagged with a UrlStep is
 * clicked, and writes its result back when that editor is disposed. Column 2 carries the step as
 * its tag and shows a field count. Column 6 holds a combo box of the step's symbol fields, whose
 * edits reach the step through one shared CustomEvents controller.
 */
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    public class ButtonController : SourceGrid.Cells.Controllers.Button
    {
        SourceGrid.Grid grid;
        Form parentForm;

        /// <summary>
        /// One instance serves every symbol cell this class builds, so its handler finds the row
        /// from the grid's active position rather than from the cell.
        /// </summary>
        CustomEvents symbolEvents;
        public ButtonController(SourceGrid.Grid grid, Form parentForm)
        {
            this.grid = grid;
            this.parentForm = parentForm;
            symbolEvents = new CustomEvents();
            symbolEvents.EditEnded += new EventHandler(OnSymbolEditEnded);
        }

        void OnSymbolEditEnded(object o, EventArgs e)
        {
            // Rows below 1 are ignored; the step is read from column 2 of the active row and its
            // SymbolField taken from that row's column 6 text.
            if (grid.Selection.ActivePosition.Row >= 1)
            {
                if (grid[grid.Selection.ActivePosition.Row, 2].Tag is UrlStep)
                {
                    (grid[grid.Selection.ActivePosition.Row, 2].Tag as UrlStep).SymbolField = grid[grid.Selection.ActivePosition.Row,6].DisplayText;
                }
            }
        }

        public override void OnExecuted(SourceGrid.CellContext sender, EventArgs e)
        {
            base.OnExecuted(sender, e);
            // Only cells tagged with a UrlStep open the editor. Each editor keeps its own step, so
            // several editors may be open at once.
            if (grid[sender.Position.Row, sender.Position.Column].Tag is UrlStep)
            {
                UrlStep urlStep = grid[sender.Position.Row, sender.Position.Column].Tag as UrlStep;

                DetectPostFieldsEditor editor = new DetectPostFieldsEditor(urlStep,parentForm);
                editor.StartPosition = FormStartPosition.Manual;
                editor.Location = Cursor.Position;
                editor.Show();
                editor.Disposed += delegate { OnEditorDisposed(editor, urlStep); };
            }
        }

        void OnEditorDisposed(DetectPostFieldsEditor editor, UrlStep urlStep)
        {
            // The step's row is found when the editor closes: rows may have moved or gone since.
            int row = 1;
            while (row < grid.RowsCount && grid[row, 2].Tag != urlStep)
                row++;
            if (row < grid.RowsCount)
            {
                // Only UrlFields is copied from the editor's step; every other value on the stored
                // step is left unchanged.
                urlStep.UrlFields = editor.GetUrlStep().UrlFields;

                grid[row, 2].Value = urlStep.UrlFields.Count.ToString() + " field(s)";

                //Symbol
                List<string> symbolFields = urlStep.SymbolFields;
                // The cell is rebuilt so the combo box lists the step's current symbols; a new
                // cell carries no controllers, so symbolEvents must be added again below.
                grid[row, 6] = new SourceGrid.Cells.Cell(urlStep.SymbolField,
                new SourceGrid.Cells.Editors.ComboBox(typeof(string), symbolFields, false));
                grid[row, 6].AddController(symbolEvents);

                grid.Invalidate();

            }
        }
    }
}
