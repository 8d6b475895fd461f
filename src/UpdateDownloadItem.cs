/*
 * Provides a dialog for editing one download item: its description and the ordered list of URL
 * steps shown in a SourceGrid. The constructor wraps the item in an UpdateDownloadItemController
 * and creates one shared set of cell controllers, and OnLoad then builds the grid through Init.
 * Grid row 0 is the header, and rows 1 to n hold UrlSteps in list order, with each step stored in
 * the Tag of its column 2 cell. Every cell handler finds its row from the grid's active position,
 * reads the UrlStep from that Tag and writes edits straight back to it. Closing without Cancel
 * stores the description and saves the item through PlugIn.DownloadItemList.
 */
using System; using System.Drawing; using System.Windows.Forms; using System.ComponentModel; using System.Collections.Generic; using System.IO; using System.Text.RegularExpressions; using System.Text; using System.Net; using System.Web; using SourceGrid; using DevAge.Drawing; using QualaTra; using QualaTra.DataManipulation; using QualaTra.Structs;
using SrcCell = SourceGrid.Cells;
using AzGrid;

namespace QualaTra.ValmeDex
{
	public class UpdateDownloadItem : Form, IGridAddUrl
	{
		/// <summary>
		/// Holds the item being edited. Every handler reads and changes Item.UrlSteps through it,
		/// so the list and the grid rows have to be kept in step.
		/// </summary>
		UpdateDownloadItemController DownloadItemController;
		/// <summary>
		/// Set only by the Cancel button. While it stays false, OnClosing treats any close,
		/// including the window's close box, as a save.
		/// </summary>
		bool CancelClicked;
		ButtonController parametersController;
		/// <summary>
		/// Each controller below is created once and attached to the matching cell of every row. A
		/// handler therefore cannot tell rows apart by its sender and uses
		/// grdUrls.Selection.ActivePosition instead.
		/// </summary>
		SrcCell.Controllers.CustomEvents moveUpController;
		SrcCell.Controllers.CustomEvents deleteController;
		SrcCell.Controllers.CustomEvents copyController;
		SrcCell.Controllers.CustomEvents selectController;
		SrcCell.Controllers.CustomEvents urlController;
		SrcCell.Controllers.CustomEvents contentTypeController;
		SrcCell.Controllers.Button contentSettingsController;
		SrcCell.Controllers.Button urlSettingsController;
		SrcCell.Controllers.CustomEvents symbolFieldController;
		/// <summary>
		/// One view instance is shared by all URL and content type cells, and another by all image
		/// cells.
		/// </summary>
		SrcCell.Views.Cell editableView;
		SrcCell.Views.Cell imageView;
		IContainer components;
		Button btnDetectionTest;
		SourceGrid.Grid grdUrls;
		TableLayoutPanel panelUrls;
		HeaderToolStrip toolStripUrls;
		ToolStripLabel toolStripLabel2;
		ToolStripSeparator toolStripSeparator1;
		ToolStripButton toolStripSignalAddUrl;
		Button btnShow;
		Button btnOK;
		Button btnCancel;
		TableLayoutPanel tableLayoutPanel1;
		Panel panel1;
		GroupBox groupBox1;
		TextBox textBox1;
		Button btnDownloadSettings;
		Button btnOffsets;
		Button btnDownloaderHelp;
		 public UpdateDownloadItem(DownloadItem item)
		{
		InitializeComponent();
		CancelClicked = false;
		// The controller is created before the grid is filled because Init, which runs later from
		// OnLoad, reads the steps from DownloadItemController.Item.
		DownloadItemController = new UpdateDownloadItemController(this, item);
		textBox1.Text = item.Description;
		editableView = new SrcCell.Views.Cell();
		editableView.BackColor = Color.WhiteSmoke;
		imageView = new SrcCell.Views.Cell();
		imageView.ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
		parametersController = new ButtonController(grdUrls, this);
		moveUpController = new SrcCell.Controllers.CustomEvents();
		moveUpController.Click += new EventHandler(MoveUpClick);
		copyController = new SrcCell.Controllers.CustomEvents();
		copyController.Click += new EventHandler(CopyClick);
		deleteController = new SrcCell.Controllers.CustomEvents();
		deleteController.Click += new EventHandler(DeleteClick);
		selectController = new SrcCell.Controllers.CustomEvents();
		selectController.Click += new EventHandler(SelectClick);
		urlController = new SrcCell.Controllers.CustomEvents();
		urlController.EditEnded += new EventHandler(UrlEditEnded);
		contentTypeController = new SrcCell.Controllers.CustomEvents();
		contentTypeController.EditEnded += new EventHandler(ContentTypeEditEnded);
		contentSettingsController = new SrcCell.Controllers.Button();
		contentSettingsController.Executed += new EventHandler(ContentSettingsExecuted);
		urlSettingsController = new SrcCell.Controllers.Button();
		urlSettingsController.Executed += new EventHandler(UrlSettingsExecuted);
		symbolFieldController = new SrcCell.Controllers.CustomEvents();
		symbolFieldController.EditEnded += new EventHandler(SymbolFieldEditEnded);
		
		}
		 /// <summary>
		 /// Replacing the controller changes which item every later handler and OnClosing work on.
		 /// </summary>
		 public UpdateDownloadItemController Controller
		{
		get{ return DownloadItemController; }
		set{ DownloadItemController = value; }
		}

		void SymbolFieldEditEnded(object sender, EventArgs e)
		{
		// Rows below 1 are the header or no active cell, and neither has a UrlStep behind it. The
		// same guard opens every row handler.
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		((UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag).SymbolField = grdUrls[grdUrls.Selection.ActivePosition.Row, 6].DisplayText;
		}

		void ContentSettingsExecuted(object sender, EventArgs e)
		{
		// Only reached through the Selection button that Init or ContentTypeEditEnded puts in
		// column 4 when the content type is not Nothing.
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		{
		UrlStep urlStep = (UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag;
		if (urlStep.ContentType != ContentType.Nothing)
		{
		CSV_Settings settings = new CSV_Settings(DownloadItemController.Item, urlStep); 
		try
		{
		// A form shown with ShowDialog is not disposed when it closes, so the finally block
		// disposes it. The other settings dialogs follow the same pattern.
		settings.ShowDialog();
		}
		finally
		{
			if (null != settings) { settings.Dispose(); }
		}
		}
		}
		}
		
		void UrlSettingsExecuted(object sender, EventArgs e)
		{
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		{
		URLSettings settings = new URLSettings((UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag); 
		try
		{
		settings.ShowDialog();
		}
		finally
		{
			if (null != settings) { settings.Dispose(); }
		}
		}
		}
		
		void ContentTypeEditEnded(object sender, EventArgs e)
		{
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		{
		UrlStep urlStep = (UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag;
		// Column 3 holds the enum name chosen in the combo box, whose items come from
		// Enum.GetNames. Parse turns the name back into the value, so a name that is not a
		// ContentType member would throw here.
		ContentType contentType = (ContentType)Enum.Parse(typeof(ContentType),  (String)grdUrls[grdUrls.Selection.ActivePosition.Row, 3].Value);
		// Choosing the type the step already has leaves its settings and the column 4 cell
		// unchanged.
		if (urlStep.ContentType != contentType)
		{
		urlStep.ContentType = contentType;
		if (urlStep.ContentType == ContentType.Nothing)
		{
		urlStep.Settings = null;
		// Replacing the button with an empty cell also drops its contentSettingsController, so
		// ContentSettingsExecuted cannot be reached for a Nothing row.
		grdUrls[grdUrls.Selection.ActivePosition.Row, 4] = new SrcCell.Cell(string.Empty);
		grdUrls.Invalidate();

		}
		else
		{
		// Any change to a type other than Nothing starts from new AsciiSettings, so settings made
		// earlier for another type are lost.
		urlStep.Settings = new AsciiSettings();

		grdUrls[grdUrls.Selection.ActivePosition.Row, 4] = new SrcCell.Button(StringTable.Selection);
		grdUrls[grdUrls.Selection.ActivePosition.Row, 4].AddController(contentSettingsController);
		grdUrls.Invalidate();
		}

		}
		}
		}
		
		void UrlEditEnded(object sender, EventArgs e)
		{
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		((UrlStep)this.grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag).Url = (String)grdUrls[grdUrls.Selection.ActivePosition.Row, 1].Value;
		}
		
		void SelectClick(object sender, EventArgs e)
		{
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		((UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag).IsSelected = (Boolean)grdUrls[grdUrls.Selection.ActivePosition.Row, 0].Value;
		}
		
		void DeleteClick(object sender, EventArgs e)
		{
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		{
		if (
		MessageBox.Show(StringTable.DeleteUrlQuestion, StringTable.Attention, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
	 == DialogResult.Yes)
		{
		UrlStep urlStep = (UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag;
		// The step is removed from the list first, then its grid row, so the rows below shift up
		// with it and stay aligned with the list.
		DownloadItemController.Item.UrlSteps.Remove(urlStep);
		grdUrls.Rows.Remove(grdUrls.Selection.ActivePosition.Row);
		}
		}
		}
		
		void MoveUpClick(object sender, EventArgs e)
		{
		if (grdUrls.Selection.ActivePosition.Row < 1) return;
		if (grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag is UrlStep)
		{
		UrlStep urlStep = (UrlStep)grdUrls[grdUrls.Selection.ActivePosition.Row, 2].Tag;
		int index = DownloadItemController.Item.UrlSteps.IndexOf(urlStep);
		// Index 0 is already first. Otherwise the step is swapped with its predecessor, for
		// example list index 2 goes to 1, and grid row 3 moves to row 2.
		if (index > 0)
		{
		DownloadItemController.Item.UrlSteps.Remove(urlStep);
		DownloadItemController.Item.UrlSteps.Insert(index - 1, urlStep);
		if (grdUrls.Selection.ActivePosition.Row > 1)
		grdUrls.Rows.Move(grdUrls.Selection.ActivePosition.Row, grdUrls.Selection.ActivePosition.Row - 1);
		}
		}
		}
		
		void CopyClick(object sender, EventArgs e)
		{
		int currRow = grdUrls.Selection.ActivePosition.Row;
		// The || chain stops at the first true test, so the confirmation box appears only for a
		// real step row.
		if (currRow < 1
	 || !(grdUrls[currRow, 2].Tag is UrlStep)
	 || MessageBox.Show(StringTable.CopyUrlQuestion, StringTable.Attention, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes
	 ) return;
		// The copy is a separate UrlStep, so later edits to the copy or the original do not affect
		// each other.
		UrlStep newUrlStep = (UrlStep)General.GetClone(grdUrls[currRow, 2].Tag);
		// Grid row r matches list index r - 1. Inserting the clone at index r - 1 and at grid row
		// r puts it above the original, which moves down one row. With r = 2, the clone takes
		// index 1 and row 2, and the original moves to index 2 and row 3.
		DownloadItemController.Item.UrlSteps.Insert(currRow - 1, newUrlStep);
		GridAddUrl(newUrlStep, currRow);
		}
		
		protected override void OnLoad(EventArgs e)
		{
		base.OnLoad(e);
		Init();
		}
		
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
		base.OnClosing(e);
		// If Cancel was pressed, nothing on the item is written back by this method, although
		// edits already made to its UrlSteps stay in place.
		if(!CancelClicked)
		{
		DownloadItemController.Item.Description = textBox1.Text;
		// An item with a name is updated in place. An item without one gets a save-as dialog, and
		// declining that dialog sets e.Cancel so the form stays open.
		if(DownloadItemController.Item.Name != null && DownloadItemController.Item.Name != string.Empty)
		PlugIn.DownloadItemList.UpdateItem(DownloadItemController.Item);
		else
		{
		// Turns a null name into an empty string before the save-as dialog receives the item.
		DownloadItemController.Item.Name = string.Empty;
		if(!PlugIn.DownloadItemList.ShowDialogBoxSaveItemAs(DownloadItemController.Item))
		e.Cancel = true;
		}
		}
		}
		
		void btnDetectionTest_Click(object sender, EventArgs e)
		{
		// The window is modeless and receives this form, so the user can keep editing while it is
		// open.
		Detection f = new Detection(this, DownloadItemController.Item);
		f.Show();
		}
		
		/// <summary>
		/// Rebuilds the grid from Item.UrlSteps. With 3 steps, RowsCount becomes 4: the header plus
		/// rows 1 to 3. Columns are 0 selected, 1 URL, 2 parameters (the Tag holder), 3 content
		/// type, 4 content settings, 5 URL settings, 6 symbol, and 7 to 9 move up, copy and delete.
		/// </summary>
		void Init()
		{
		grdUrls.RowsCount = DownloadItemController.Item.UrlSteps.Count + 1;
		grdUrls.ColumnsCount = 10;
		grdUrls.FixedRows = 1;
		grdUrls.Selection.Border = new RectangleBorder();


		grdUrls[0, 0] = new SrcCell.ColumnHeader(StringTable.Availability);
		// Removing the sortable controller stops header clicks from sorting rows, which would
		// break the row-to-list-index mapping every handler relies on.
		grdUrls[0, 0].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[0].Width = 50;
		grdUrls.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 1] = new SrcCell.ColumnHeader(StringTable.Url);
		grdUrls[0, 1].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[1].Width = 200;
		// Only the URL column may stretch, so StretchToFit at the end gives it any spare width.
		grdUrls.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.EnableStretch;

		grdUrls[0, 2] = new SrcCell.ColumnHeader(StringTable.Parameters);
		grdUrls[0, 2].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[2].Width = 100;
		grdUrls.Columns[2].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 3] = new SrcCell.ColumnHeader(StringTable.ContentType);
		grdUrls[0, 3].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[3].Width = 120;
		grdUrls.Columns[3].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 4] = new SrcCell.ColumnHeader(StringTable.Selection);
		grdUrls[0, 4].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[4].Width = 80;
		grdUrls.Columns[4].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 5] = new SrcCell.ColumnHeader(StringTable.UrlSettings);
		grdUrls[0, 5].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[5].Width = 80;
		grdUrls.Columns[5].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 6] = new SrcCell.ColumnHeader(StringTable.Symbol);
		grdUrls[0, 6].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[6].Width = 100;
		grdUrls.Columns[6].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 7] = new SrcCell.ColumnHeader(StringTable.Up);
		grdUrls[0, 7].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[7].Width = 40;
		grdUrls.Columns[7].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 8] = new SrcCell.ColumnHeader(StringTable.Copy);
		grdUrls[0, 8].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[8].Width = 40;
		grdUrls.Columns[8].AutoSizeMode = SourceGrid.AutoSizeMode.None;

		grdUrls[0, 9] = new SrcCell.ColumnHeader(StringTable.Delete);
		grdUrls[0, 9].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls.Columns[9].Width = 40;
		grdUrls.Columns[9].AutoSizeMode = SourceGrid.AutoSizeMode.None;
		
		grdUrls[0, 0].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);
		grdUrls[0, 1].RemoveController(SourceGrid.Cells.Controllers.SortableHeader.Default);

		int j = 1;
		foreach (UrlStep urlStep in DownloadItemController.Item.UrlSteps)
		{
		grdUrls[j, 0] = new SrcCell.CheckBox(string.Empty, urlStep.IsSelected);
		grdUrls[j, 0].AddController(selectController);

		grdUrls[j, 1] = new SrcCell.Cell(urlStep.Url, typeof(System.String));
		grdUrls[j, 1].View = editableView;
		grdUrls[j, 1].AddController(urlController);

		// The button text puts the parameter count before the edit label, so 2 URL fields produce
		// "2" followed by StringTable.Edit.
		grdUrls[j, 2] = new SrcCell.Button(urlStep.UrlFields.Count.ToString() +  StringTable.Edit);
		grdUrls[j, 2].AddController(parametersController);
		// The handlers find the row's UrlStep only through this Tag.
		grdUrls[j, 2].Tag = urlStep;

		grdUrls[j, 3] = new SrcCell.Cell(urlStep.ContentType.ToString(), new SourceGrid.Cells.Editors.ComboBox(typeof(System.String), Enum.GetNames(typeof(ContentType)), true));
		grdUrls[j, 3].AddController(contentTypeController);
		grdUrls[j, 3].View = editableView;

		// The settings button appears only for content types other than Nothing.
		// ContentTypeEditEnded keeps this rule when the type changes later.
		if (urlStep.ContentType != ContentType.Nothing)
		{
		grdUrls[j, 4] = new SrcCell.Button(StringTable.Selection);
		grdUrls[j, 4].AddController(contentSettingsController);
		}
		else
		{
		grdUrls[j, 4] = new SrcCell.Cell(string.Empty);
		}
		grdUrls[j, 5] = new SrcCell.Button(StringTable.UrlSettings);
		grdUrls[j, 5].AddController(urlSettingsController);

		grdUrls[j, 6] = new SrcCell.Cell(urlStep.SymbolField, new SourceGrid.Cells.Editors.ComboBox(typeof(System.String), urlStep.SymbolFields, false));
		grdUrls[j, 6].AddController(symbolFieldController);

		grdUrls[j, 7] = new SrcCell.Image(AzResources.MoveUpImage);
		// Image cells get no editor mode, so a click goes to their click controller and does not
		// start an edit.
		grdUrls[j, 7].Editor.EditableMode = EditableMode.None;
		grdUrls[j, 7].View = imageView;
		grdUrls[j, 7].AddController(moveUpController);
		grdUrls[j, 8] = new SrcCell.Image(AzResources.CopyImage);
		grdUrls[j, 8].Editor.EditableMode = EditableMode.None;
		grdUrls[j, 8].View = imageView;
		grdUrls[j, 8].AddController(copyController);
		grdUrls[j, 9] = new SrcCell.Image(AzResources.DeleteImage);
		grdUrls[j, 9].Editor.EditableMode = EditableMode.None;
		grdUrls[j, 9].View = imageView;
		grdUrls[j, 9].AddController(deleteController);
		j++;
		}
		grdUrls.AutoStretchColumnsToFitWidth = true;
		grdUrls.Columns.StretchToFit();
		}

		/// <summary>
		/// A new step with an empty URL is appended to the list and shown as the last grid row.
		/// </summary>
		void toolStripSignalAddUrl_Click(object sender, EventArgs e)
		{
		UrlStep newUrlStep = new UrlStep(string.Empty);
		DownloadItemController.Item.UrlSteps.Add(newUrlStep);
		GridAddUrl(newUrlStep);
		}

		public void GridAddUrl(UrlStep urlStep)
		{
		// Rows.Count is one past the last step row. With a header and 3 steps the new row becomes
		// row 4, matching list index 3 after Add.
		GridAddUrl(urlStep, grdUrls.Rows.Count);
		}

		/// <summary>
		/// Inserts a row at index and fills it exactly as Init fills a row. The caller must already
		/// have placed urlStep at list index index - 1 to keep rows and list aligned.
		/// </summary>
		public void GridAddUrl(UrlStep urlStep, int index)
		{
		grdUrls.Rows.Insert(index);
		int i = index;
		grdUrls[i, 0] = new SrcCell.CheckBox(string.Empty, urlStep.IsSelected);
		grdUrls[i, 0].AddController(selectController);

		grdUrls[i, 1] = new SrcCell.Cell(urlStep.Url, typeof(System.String));
		grdUrls[i, 1].View = editableView;
		grdUrls[i, 1].AddController(urlController);

		grdUrls[i, 2] = new SrcCell.Button(urlStep.UrlFields.Count.ToString() + StringTable.Edit);
		grdUrls[i, 2].AddController(parametersController);
		grdUrls[i, 2].Tag = urlStep;

		grdUrls[i, 3] = new SrcCell.Cell(urlStep.ContentType.ToString(), new SourceGrid.Cells.Editors.ComboBox(typeof(System.String), Enum.GetNames(typeof(ContentType)), true));
		grdUrls[i, 3].AddController(contentTypeController);
		grdUrls[i, 3].View = editableView;
		if (urlStep.ContentType != ContentType.Nothing)
		{
		grdUrls[i, 4] = new SrcCell.Button(StringTable.Selection);
		grdUrls[i, 4].AddController(contentSettingsController);
		}
		else
		{
		grdUrls[i, 4] = new SrcCell.Cell(string.Empty);
		}
		grdUrls[i, 5] = new SrcCell.Button(StringTable.UrlSettings);
		grdUrls[i, 5].AddController(urlSettingsController);

		grdUrls[i, 6] = new SrcCell.Cell(urlStep.SymbolField, new SourceGrid.Cells.Editors.ComboBox(typeof(System.String), urlStep.SymbolFields, false));
		grdUrls[i, 6].AddController(symbolFieldController);

		grdUrls[i, 7] = new SrcCell.Image(AzResources.MoveUpImage);
		grdUrls[i, 7].Editor.EditableMode = EditableMode.None;
		grdUrls[i, 7].View = imageView;
		grdUrls[i, 7].AddController(moveUpController);
		grdUrls[i, 8] = new SrcCell.Image(AzResources.CopyImage);
		grdUrls[i, 8].Editor.EditableMode = EditableMode.None;
		grdUrls[i, 8].View = imageView;
		grdUrls[i, 8].AddController(copyController);
		grdUrls[i, 9] = new SrcCell.Image(AzResources.DeleteImage);
		grdUrls[i, 9].Editor.EditableMode = EditableMode.None;
		grdUrls[i, 9].View = imageView;
		grdUrls[i, 9].AddController(deleteController);
		}

		void btnShow_Click(object sender, EventArgs e)
		{
		DetectionTest f = new DetectionTest(DownloadItemController.Item);
		f.Show();
		}

		void ShowDownloadWorker(object sender, EventArgs e)
		{
		// Opens a modeless DownloadWorkerForm for the current item.
		DownloadWorkerForm f = new DownloadWorkerForm(DownloadItemController.Item);
		f.Show();
		}

		void btnOK_Click(object sender, EventArgs e)
		{
		// Setting DialogResult closes a modal form, which runs OnClosing with CancelClicked false
		// and so saves the item.
		DialogResult = DialogResult.OK;
		}
		
		void btnCancel_Click(object sender, EventArgs e)
		{
		// The flag must be set before DialogResult, because setting DialogResult starts the close
		// and OnClosing reads the flag.
		CancelClicked = true;
		DialogResult = DialogResult.Cancel;
		}

		void btnDownloadSettings_Click(object sender, EventArgs e)
		{
		DownloadSettings frm = new DownloadSettings(DownloadItemController.Item);
		try
		{
		frm.ShowDialog();
		}finally{if(null != frm){ frm.Dispose(); }
		}
		}
		void btnOffsets_Click(object sender, EventArgs e)
		{
		// Unlike the other dialogs, this one receives only the item's Settings object.
		OffsetDates frm = new OffsetDates(DownloadItemController.Item.Settings);
		try
		{
		frm.ShowDialog();
		}finally{if(null != frm){ frm.Dispose(); }
		}
		}
		void btnDownloaderHelp_Click(object sender, EventArgs e)
		{
			DownloaderHelp dlg = new DownloaderHelp();
			try
			{
				dlg.ShowDialog();
			}
			finally
			{
				if (null != dlg) { dlg.Dispose(); }
			}
		}

		protected override void Dispose(bool disposing)
		{
		// The components container is disposed only on an explicit Dispose call.
		if (disposing && (components != null))
		{
		components.Dispose();
		}
		base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds a three-row layout: the URL toolbar and grid fill the spare height, the
		/// description box is fixed at 159 pixels, and the button bar at 29 pixels. Texts come from
		/// StringTable, and the add button's image and the form icon come from the form's
		/// resources.
		/// </summary>
		void InitializeComponent()
		{
		ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateDownloadItem));
		this.btnDetectionTest = new System.Windows.Forms.Button();
		this.grdUrls = new SourceGrid.Grid();
		this.panelUrls = new System.Windows.Forms.TableLayoutPanel();
		this.toolStripUrls = new HeaderToolStrip();
		this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
		this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripSignalAddUrl = new System.Windows.Forms.ToolStripButton();
		this.btnShow = new System.Windows.Forms.Button();
		this.btnOK = new System.Windows.Forms.Button();
		this.btnCancel = new System.Windows.Forms.Button();
		this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.panel1 = new System.Windows.Forms.Panel();
		this.btnDownloaderHelp = new System.Windows.Forms.Button();
		this.btnOffsets = new System.Windows.Forms.Button();
		this.btnDownloadSettings = new System.Windows.Forms.Button();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.textBox1 = new System.Windows.Forms.TextBox();
		this.panelUrls.SuspendLayout();
		this.toolStripUrls.SuspendLayout();
		this.tableLayoutPanel1.SuspendLayout();
		this.panel1.SuspendLayout();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// btnDetectionTest
		// 
		this.btnDetectionTest.Location = new System.Drawing.Point(84, 0);
		this.btnDetectionTest.Name = "btnDetectionTest";
		this.btnDetectionTest.Size = new System.Drawing.Size(109, 23);
		this.btnDetectionTest.TabIndex = 1;
		this.btnDetectionTest.Text = StringTable.DetectionTest;
		this.btnDetectionTest.UseVisualStyleBackColor = true;
		this.btnDetectionTest.Click += new System.EventHandler(this.btnDetectionTest_Click);
		// 
		// grdUrls
		// 
		this.grdUrls.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.grdUrls.Dock = System.Windows.Forms.DockStyle.Fill;
		this.grdUrls.Location = new System.Drawing.Point(3, 26);
		this.grdUrls.Name = "grdUrls";
		this.grdUrls.OptimizeMode = CellOptimizeMode.ForRows;
		this.grdUrls.SelectionMode = SourceGrid.GridSelectionMode.Cell;
		this.grdUrls.Size = new System.Drawing.Size(987, 191);
		this.grdUrls.TabIndex = 2;
		this.grdUrls.TabStop = true;
		this.grdUrls.ToolTipText = string.Empty;
		// 
		// panelUrls
		// 
		this.panelUrls.ColumnCount = 1;
		this.panelUrls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.panelUrls.Controls.Add(this.grdUrls, 0, 1);
		this.panelUrls.Controls.Add(this.toolStripUrls, 0, 0);
		this.panelUrls.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panelUrls.Location = new System.Drawing.Point(3, 3);
		this.panelUrls.Name = "panelUrls";
		this.panelUrls.RowCount = 2;
		this.panelUrls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
		this.panelUrls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.panelUrls.Size = new System.Drawing.Size(993, 220);
		this.panelUrls.TabIndex = 3;
		// 
		// toolStripUrls
		// 
		this.toolStripUrls.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
		this.toolStripUrls.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
		this.toolStripLabel2,
		this.toolStripSeparator1,
		this.toolStripSignalAddUrl});
		this.toolStripUrls.Location = new System.Drawing.Point(0, 0);
		this.toolStripUrls.Name = "toolStripUrls";
		this.toolStripUrls.Size = new System.Drawing.Size(993, 23);
		this.toolStripUrls.TabIndex = 3;
		this.toolStripUrls.Text = "toolStripUrls";
		// 
		// toolStripLabel2
		// 
		this.toolStripLabel2.Font = new System.Drawing.Font(StringTable.ToolStripFontName, 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.toolStripLabel2.ForeColor = System.Drawing.SystemColors.AppWorkspace;
		this.toolStripLabel2.Name = "toolStripLabel2";
		this.toolStripLabel2.Size = new System.Drawing.Size(97, 20);
		this.toolStripLabel2.Text = StringTable.Urls;
		// 
		// toolStripSeparator1
		// 
		this.toolStripSeparator1.Name = "toolStripSeparator1";
		this.toolStripSeparator1.Size = new System.Drawing.Size(6, 23);
		// 
		// toolStripSignalAddUrl
		// 
		this.toolStripSignalAddUrl.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
		this.toolStripSignalAddUrl.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
		this.toolStripSignalAddUrl.Font = new System.Drawing.Font(StringTable.ToolStripFontName, 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.toolStripSignalAddUrl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
		this.toolStripSignalAddUrl.Image = ((System.Drawing.Image)(resources.GetObject("toolAdd.Image")));
		this.toolStripSignalAddUrl.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripSignalAddUrl.Name = "toolStripSignalAddUrl";
		this.toolStripSignalAddUrl.Size = new System.Drawing.Size(52, 20);
		this.toolStripSignalAddUrl.Text = StringTable.Add;
		this.toolStripSignalAddUrl.Click += new System.EventHandler(this.toolStripSignalAddUrl_Click);
		// 
		// btnShow
		// 
		this.btnShow.Location = new System.Drawing.Point(3, 0);
		this.btnShow.Name = "btnShow";
		this.btnShow.Size = new System.Drawing.Size(75, 23);
		this.btnShow.TabIndex = 4;
		this.btnShow.Text = StringTable.Show;
		this.btnShow.UseVisualStyleBackColor = true;
		this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
		// 
		// btnOK
		// 
		this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnOK.Location = new System.Drawing.Point(836, 0);
		this.btnOK.Name = "btnOK";
		this.btnOK.Size = new System.Drawing.Size(75, 23);
		this.btnOK.TabIndex = 5;
		this.btnOK.Text = StringTable.OK;
		this.btnOK.UseVisualStyleBackColor = true;
		this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
		// 
		// btnCancel
		// 
		this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnCancel.Location = new System.Drawing.Point(917, 0);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(75, 23);
		this.btnCancel.TabIndex = 6;
		this.btnCancel.Text = StringTable.Cancel;
		this.btnCancel.UseVisualStyleBackColor = true;
		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
		// 
		// tableLayoutPanel1
		// 
		this.tableLayoutPanel1.ColumnCount = 1;
		this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tableLayoutPanel1.Controls.Add(this.panelUrls, 0, 0);
		this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
		this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 1);
		this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		this.tableLayoutPanel1.RowCount = 3;
		this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 159F));
		this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
		this.tableLayoutPanel1.Size = new System.Drawing.Size(999, 414);
		this.tableLayoutPanel1.TabIndex = 7;
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.btnDownloaderHelp);
		this.panel1.Controls.Add(this.btnOffsets);
		this.panel1.Controls.Add(this.btnDownloadSettings);
		this.panel1.Controls.Add(this.btnOK);
		this.panel1.Controls.Add(this.btnShow);
		this.panel1.Controls.Add(this.btnCancel);
		this.panel1.Controls.Add(this.btnDetectionTest);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel1.Location = new System.Drawing.Point(3, 388);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(993, 23);
		this.panel1.TabIndex = 0;
		// 
		// btnDownloaderHelp
		// 
		this.btnDownloaderHelp.Image = AzResources.HelpImage;
		this.btnDownloaderHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
		this.btnDownloaderHelp.Location = new System.Drawing.Point(405, 0);
		this.btnDownloaderHelp.Name = "btnDownloaderHelp";
		this.btnDownloaderHelp.Size = new System.Drawing.Size(56, 23);
		this.btnDownloaderHelp.TabIndex = 9;
		this.btnDownloaderHelp.Text = StringTable.Help;
		this.btnDownloaderHelp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.btnDownloaderHelp.UseVisualStyleBackColor = true;
		this.btnDownloaderHelp.Click += new System.EventHandler(this.btnDownloaderHelp_Click);
		// 
		// btnOffsets
		// 
		this.btnOffsets.Location = new System.Drawing.Point(321, 0);
		this.btnOffsets.Name = "btnOffsets";
		this.btnOffsets.Size = new System.Drawing.Size(78, 23);
		this.btnOffsets.TabIndex = 8;
		this.btnOffsets.Text = StringTable.Offsets;
		this.btnOffsets.UseVisualStyleBackColor = true;
		this.btnOffsets.Click += new System.EventHandler(this.btnOffsets_Click);
		// 
		// btnDownloadSettings
		// 
		this.btnDownloadSettings.Location = new System.Drawing.Point(199, 0);
		this.btnDownloadSettings.Name = "btnDownloadSettings";
		this.btnDownloadSettings.Size = new System.Drawing.Size(116, 23);
		this.btnDownloadSettings.TabIndex = 7;
		this.btnDownloadSettings.Text = StringTable.DownloadSettings;
		this.btnDownloadSettings.UseVisualStyleBackColor = true;
		this.btnDownloadSettings.Click += new System.EventHandler(this.btnDownloadSettings_Click);
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.textBox1);
		this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.groupBox1.Location = new System.Drawing.Point(3, 229);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(993, 153);
		this.groupBox1.TabIndex = 4;
		this.groupBox1.TabStop = false;
		this.groupBox1.Text = StringTable.Description;
		// 
		// textBox1
		// 
		this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.textBox1.Location = new System.Drawing.Point(3, 16);
		this.textBox1.Multiline = true;
		this.textBox1.Name = "textBox1";
		this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		this.textBox1.Size = new System.Drawing.Size(987, 134);
		this.textBox1.TabIndex = 7;
		// 
		// UpdateDownloadItem
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(999, 414);
		this.Controls.Add(this.tableLayoutPanel1);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(881, 390);
		this.Name = "UpdateDownloadItem";
		this.Text = StringTable.UpdateDownloadItem;
		this.panelUrls.ResumeLayout(false);
		this.panelUrls.PerformLayout();
		this.toolStripUrls.ResumeLayout(false);
		this.toolStripUrls.PerformLayout();
		this.tableLayoutPanel1.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		this.ResumeLayout(false);
		}
	}
}
