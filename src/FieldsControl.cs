/*
 * A Windows Forms user control that lists, in a three-column grid, each database name and field
 * name found in a download item's URL step column settings, and gives every non-date field a
 * button that opens a new chart with a pane for that field. GetFields turns the item into a map
 * from database name to distinct field names. LoadData lays out the header and one row per pair.
 * The button view and controller built in the constructor are shared by every button cell, and the
 * controller's Executed handler reads the ticker and field back from columns 0 and 1 of the
 * clicked row.
 */
using System;
using System.Collections.Generic;

namespace QualaTra.ValmeDex
{
  public class FieldsControl : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// One view instance centers the button text and is reused by every button cell, so changing it
    /// restyles all of them.
    /// </summary>
    private SourceGrid.Cells.Views.Button m_buttonView;
    /// <summary>
    /// A single controller is attached to every button cell; the clicked cell is identified through
    /// the sender passed to Executed.
    /// </summary>
    private SourceGrid.Cells.Controllers.Button m_buttonController;
    private System.ComponentModel.IContainer components;
    private SourceGrid.Grid m_grd;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label label2;

    #region Constructor
    public FieldsControl()
    {
      InitializeComponent();
      m_buttonView = new SourceGrid.Cells.Views.Button();
      m_buttonView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
      m_buttonController = new SourceGrid.Cells.Controllers.Button();
      // Subscribed once here, so the button cells added later in LoadData all route to
      // ShowInChart_Executed.
      m_buttonController.Executed += ShowInChart_Executed;
    }
    #endregion Constructor

    #region AddDownloadInstruction
    /// <summary>
    /// The sender is the clicked cell's context. Its row index is used to read that row's ticker
    /// and field text from the grid, and those two values build the script instruction for the new
    /// pane.
    /// </summary>
    private void ShowInChart_Executed(object sender, System.EventArgs e)
    {
      SourceGrid.CellContext context = (SourceGrid.CellContext)sender;
      int row = context.Position.Row;
      string ticker = m_grd[row, 0].Value.ToString();
      string field = m_grd[row, 1].Value.ToString();
      string instruction = string.Empty;

      // The returned chart's windowId is needed below to place the pane in this new chart.
      QualaTra.Structs.ChartProperties chart = PlugIn.Instance.Host.AddNewChart(null,
        "GR_",
        "tmpGraph");

      // The case-insensitive "[CustomURLScript]" ticker produces a single database call that
      // passes the field twice. Any other ticker produces two lines; for example, ticker "ABC" and
      // field "Close" give .WithTicker("ABC", "Close"), then a tab and .WithDatabase_Data("Close",
      // ...).
      if (string.Compare(ticker, "[CustomURLScript]", StringComparison.InvariantCultureIgnoreCase) == 0)
      {
        instruction = ".WithDatabase_Data(\"" + field + "\", \"" + field + "\", (Period)Parent.DataManager.DataBasePeriod)";
      }
      else
      {
        instruction = ".WithTicker(\"" + ticker + "\", \"" + field + "\")" + Environment.NewLine;
        instruction += "\t.WithDatabase_Data(\"" + field + "\", (Period)Parent.DataManager.DataBasePeriod)";
      }

      PlugIn.Instance.Host.AddNewPane(chart.windowId, 0, field, instruction);
    }

    /// <summary>
    /// Builds the header and then appends one row per field of each database name, using the map
    /// returned by GetFields.
    /// </summary>
    public void LoadData(DownloadItem item)
    {
      int row;
      bool hasTimeFrame;
      Dictionary<string, List<string>> list = QualaTra.ValmeDex.FieldsControl.GetFields(item, out hasTimeFrame);

      m_grd.SelectionMode = SourceGrid.GridSelectionMode.Row;
      m_grd.Selection.FocusBackColor = System.Drawing.Color.FromArgb(20, System.Drawing.Color.Blue);
      m_grd.Selection.BackColor = System.Drawing.Color.FromArgb(20, System.Drawing.Color.Blue);
      m_grd.Selection.Border = new DevAge.Drawing.RectangleBorder(new DevAge.Drawing.BorderLine(System.Drawing.Color.Gray, 0f));
      m_grd.Selection.EnableMultiSelection = false;

      // Column 0 holds the ticker, column 1 the field and column 2 the button. The
      // ShowInChart_Executed handler depends on this order.
      m_grd.ColumnsCount = 3;
      m_grd.FixedRows = 1;

      m_grd.Rows.Insert(0);

      m_grd[0, 0] = new SourceGrid.Cells.ColumnHeader(" Ticker");
      m_grd.Columns[0].Width = 160;
      m_grd[0, 1] = new SourceGrid.Cells.ColumnHeader("Field");
      m_grd.Columns[1].Width = 160;
      m_grd[0, 2] = new SourceGrid.Cells.ColumnHeader("");
      m_grd.Columns[2].Width = 80;

      foreach (string ticker in list.Keys)
      {
        foreach (string field in list[ticker])
        {
          m_grd.Rows.Insert(m_grd.Rows.Count);
          row = m_grd.Rows.Count - 1;

          m_grd[row, 0] = new SourceGrid.Cells.Cell(ticker);
          m_grd[row, 1] = new SourceGrid.Cells.Cell(field);
          // Date, Time and DateTime fields, matched case-insensitively, get an empty cell and no
          // chart button.
          if (string.Compare(field, "Date", StringComparison.InvariantCultureIgnoreCase) == 0 ||
            string.Compare(field, "Time", StringComparison.InvariantCultureIgnoreCase) == 0 ||
            string.Compare(field, "DateTime", StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            m_grd[row, 2] = new SourceGrid.Cells.Cell(string.Empty);
          }
          else
          {
            m_grd[row, 2] = new SourceGrid.Cells.Button("Show it in Chart");
            m_grd[row, 2].View = m_buttonView;
            m_grd[row, 2].AddController(m_buttonController);
          }
        }
      }
    }

    /// <summary>
    /// Merges the columns of every URL step into a map from database name to field names, keeping
    /// first-seen order and dropping duplicates per name. hasTimeFrame becomes true if any step's
    /// settings has a non-null TimeFrame. A step with null Settings is read through a new default
    /// AsciiSettings instead.
    /// </summary>
    internal static Dictionary<string, List<string>> GetFields(DownloadItem item, out bool hasTimeFrame)
    {
      hasTimeFrame = false;
      Dictionary<string, List<string>> list = new Dictionary<string, List<string>>();

      foreach (UrlStep urlStep in item.UrlSteps)
      {
        QualaTra.DataManipulation.AsciiSettings settings = urlStep.Settings;
        if (settings == null)
        {
          settings = new QualaTra.DataManipulation.AsciiSettings();
        }

        if (settings.TimeFrame != null)
        {
          hasTimeFrame = true;
        }

        for (int colIndex = 0; colIndex < settings.Columns.Count; colIndex++)
        {
          string dbName = settings.GetDatabaseNameFromColumns(colIndex);
          string fieldName = settings.GetFieldNameFromColumns(colIndex);
          // Columns named "multiple" are skipped, in any letter case. For example, (DB1,Close),
          // (DB1,Close), (DB2,multiple) gives { DB1: [Close] }.
          if (string.Compare(fieldName, "multiple", true) != 0)
          {
            if (list.ContainsKey(dbName))
            {
              if (!list[dbName].Contains(fieldName))
              {
                list[dbName].Add(fieldName);
              }
            }
            else
            {
              List<string> values = new List<string>();
              values.Add(fieldName);
              list.Add(dbName, values);
            }
          }
        }
      }

      return list;
    }
    #endregion AddDownloadInstruction

    #region Components

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Places a 23-pixel label row reading "Created fields" above the grid, which fills the rest of
    /// a single-column table panel.
    /// </summary>
    private void InitializeComponent()
    {
      this.m_grd = new SourceGrid.Grid();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.label2 = new System.Windows.Forms.Label();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();

      this.m_grd.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_grd.Location = new System.Drawing.Point(3, 26);
      this.m_grd.Name = "m_grd";
      this.m_grd.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
      this.m_grd.SelectionMode = SourceGrid.GridSelectionMode.Cell;
      this.m_grd.Size = new System.Drawing.Size(280, 106);
      this.m_grd.TabIndex = 2;
      this.m_grd.TabStop = true;
      this.m_grd.ToolTipText = "";

      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.m_grd, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 2;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(286, 135);
      this.tableLayoutPanel1.TabIndex = 3;

      this.label2.AutoSize = true;
      this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.label2.Location = new System.Drawing.Point(3, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(280, 23);
      this.label2.TabIndex = 3;
      this.label2.Text = "Created fields";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Name = "FieldsControl";
      this.Size = new System.Drawing.Size(286, 135);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion Components

  }
}
