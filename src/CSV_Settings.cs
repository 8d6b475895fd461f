/*
 * Runs a wizard dialog that downloads the content for one URL step of a download item, lets the
 * user set the delimited-text import settings, previews them on the fetched text and pre-parses it
 * into a report shown in a grid. OnLoad prepares default settings, wires the worker's callbacks
 * and queues StartDownload on a pool thread. StartDownload resolves the symbol, fetches every
 * earlier step in order and then this step. The worker's callbacks marshal onto the UI thread; the
 * one for this step's page stores the text, fills the preview and enables Next. Leaving the
 * preview page starts ParseContent on another pool thread, and the report it produces is kept for
 * the grid button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QualaTra.ValmeDex.Gui.Wizard;
using QualaTra.DataManipulation;
using QualaTra.DataManipulation.ImportGrid;
using QualaTra.Structs;
namespace QualaTra.ValmeDex
{
public class CSV_Settings : Form
  {
    /// <summary>
    /// Count of Retry answers given by OnErrorBrowsingPage; no shown code resets it, so the limit
    /// covers all errors in the form's lifetime.
    /// </summary>
    private int retryCount;
    /// <summary>
    /// Read in OnBrowsingPageComplete: when true, completed pages are ignored.
    /// </summary>
    private bool cancelled;
    /// <summary>
    /// Created in OnLoad and stopped on close or when this step's page arrives; every callback
    /// handler below is attached to it.
    /// </summary>
    private DownloadContentWorker worker;
    private DownloadItem downloadItem;
    private UrlStep urlStep;
    private IContainer components;
    private Wizard wizard;
    private WizardPage pageDownload;
    private TableLayoutPanel tableDownload;
    private Header headerDownload;
    private WizardPage pageSettings;
    private TableLayoutPanel tableSettings;
    private Header headerSettings;
    private WizardPage pagePreview;
    private TableLayoutPanel tablePreview;
    private Panel panelPreview;
    private Header headerPreview;
    private WizardPage pageResult;
    private TableLayoutPanel tableResult;
    private Header headerResult;
    private Panel panelDownload;
    private ProgressBar progressDownload;
    private Panel panelResult;
    private ProgressBar progressParsing;
    private Label labelLog;
    private TextBox textLog;
    private CsvImport csvImport;
    private Label labelParsing;
    private Label labelInfo2;
    private Label labelInfo1;
    private GroupBox groupRawData;
    private TextBox textRawData;
    private CsvOutput csvOutput;
    private Button buttonShowGrid;
    private TableLayoutPanel tableStatus;
    private Label labelStatus;
    private TextBox textStatus;
    /// <summary>
    /// With the value 2, the first two errors get Retry and the third gets Stop.
    /// </summary>
    private int maxRetries = 2;
    /// <summary>
    /// Raw text of this step's page, written on the UI thread in OnBrowsingPageComplete and split
    /// into lines by SetOutput and ParseContent.
    /// </summary>
    private string downloadedContent = string.Empty;
    private string sourceName = string.Empty;
    /// <summary>
    /// Symbol used for the requests and the parse, set by StartDownload from the symbol field or
    /// the ticker lookup.
    /// </summary>
    private string currentSymbol = string.Empty;
    /// <summary>
    /// Keeps the item and step; the step's Settings object is edited in place through OnLoad and
    /// OnClosing.
    /// </summary>
    public CSV_Settings(DownloadItem item, UrlStep urlStepToLook)
    {
      this.InitializeComponent();
      this.downloadedContent = string.Empty;
      this.downloadItem = item;
      this.urlStep = urlStepToLook;
    }

    /// <summary>
    /// An RSS step with no columns gets a tab separator, a fixed date format and six text columns
    /// in the database named in the DatabaseName dialog; if that dialog is not confirmed the column
    /// list stays empty.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (this.urlStep.Settings == null)
      {
        this.urlStep.Settings = new AsciiSettings();
      }
      if (this.urlStep.Settings.Columns == null || this.urlStep.Settings.Columns.Count == 0)
      {
        this.urlStep.Settings.Columns = this.urlStep.Settings.Columns ?? new List<ColumnSettings>();
        if (this.urlStep.ContentType == ContentType.RSS)
        {
          this.urlStep.Settings.Separator = ColumnSeparator.Tab;
          this.urlStep.Settings.DateType = FileDate.Custom;
          this.urlStep.Settings.DateCustom = "MM/dd/yyyy HH:mm:ss";
          using (DatabaseName databaseName = new DatabaseName())
          {
            if (databaseName.ShowDialog() == DialogResult.OK)
            {
              this.urlStep.Settings.Columns.Add(new ColumnSettings(databaseName.DbName, "Title", string.Empty, DatabaseFieldType.Text, 1));
              this.urlStep.Settings.Columns.Add(new ColumnSettings(databaseName.DbName, "Link", string.Empty, DatabaseFieldType.Text, 1));
              this.urlStep.Settings.Columns.Add(new ColumnSettings(databaseName.DbName, "Date", string.Empty, DatabaseFieldType.Text, 1));
              this.urlStep.Settings.Columns.Add(new ColumnSettings(databaseName.DbName, "Entry", string.Empty, DatabaseFieldType.Text, 1));
              this.urlStep.Settings.Columns.Add(new ColumnSettings(databaseName.DbName, "Modified", string.Empty, DatabaseFieldType.Text, 1));
              this.urlStep.Settings.Columns.Add(new ColumnSettings(databaseName.DbName, "Issued", string.Empty, DatabaseFieldType.Text, 1));
            }
          }
        }
      }
      // Loads the settings into the editor before any page can save them back.
      this.csvImport.LoadData(this.urlStep.Settings);
      // Next stays disabled until OnBrowsingPageComplete has content for this step.
      this.wizard.NextEnabled = false;
      this.pagePreview.ShowFromNext += new EventHandler(this.OnPreviewPageShown);
      this.pagePreview.ShowFromBack += new EventHandler(this.OnPreviewPageShown);
      this.pagePreview.CloseFromNext += new PageEventHandler(this.OnPreviewPageClosing);
      this.worker = new DownloadContentWorker();
      this.worker.BrowsingPageStarted += new BrowsingPageStarted(this.OnBrowsingPageStarted);
      this.worker.BrowsingPageComplete += new BrowsingPageComplete(this.OnBrowsingPageComplete);
      this.worker.ErrorBrowsingPage += new ErrorBrowsingPage(this.OnErrorBrowsingPage);
      this.worker.Stopped += new Stopped(this.OnStopped);
      this.worker.SendError += new SendError(this.OnSendError);
      this.worker.SendEnd += new SendEnd(this.OnSendEnd);
      this.worker.Init(this.downloadItem, this.urlStep);
      this.textStatus.Text = "Click on next to start the download... ";
      // The download runs on a pool thread so the form stays responsive. Its callbacks marshal
      // back to the UI thread themselves. It is queued once the form's handle is complete: under
      // Mono, Load comes before the form knows its thread, and InvokeRequired is false until then.
      this.BeginInvoke(new MethodInvoker(() => ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartDownload))));
    }

    /// <summary>
    /// Runs on a pool thread. Dialogs it needs are shown through Invoke, and each earlier step is
    /// requested before this one so that any state it sets up is in place.
    /// </summary>
    private void StartDownload(object state)
    {
      List<string> args = new List<string>();
      // A literal symbol field, not one of the four ticker names, is the default symbol; a
      // symbol-type URL field below replaces it.
      if (this.urlStep.SymbolField != "Ticker" && this.urlStep.SymbolField != "Ticker 1" && this.urlStep.SymbolField != "Ticker 2" && this.urlStep.SymbolField != "Ticker 3")
        this.currentSymbol = this.urlStep.SymbolField;
      foreach (UrlParamInfo urlField in this.urlStep.UrlFields)
      {
        args.Add(urlField.Valeur);
        // Example: SymbolField "Ticker 2", field value "ABC", ticker found with Name2 "XYZ" gives
        // Valeur2 "XYZ"; a blank Name2 falls back to "ABC", and a literal SymbolField replaces the
        // value outright.
        if (urlField.Type == UrlParamInfoType.Symbol)
        {
          this.currentSymbol = urlField.Valeur;
          bool useSymbolField = false;
          string symbol = this.currentSymbol;
          if (this.currentSymbol != string.Empty)
          {
            TickerStruct ticker = TickerManagement.GetTicker(this.currentSymbol);
            if (ticker != null)
            {
              if (ticker.Name != null)
              {
                if (this.urlStep.SymbolField == "Ticker")
                  symbol = ticker.Name;
                else if (this.urlStep.SymbolField == "Ticker 1")
                  symbol = ticker.Name1;
                else if (this.urlStep.SymbolField == "Ticker 2")
                  symbol = ticker.Name2;
                else if (this.urlStep.SymbolField == "Ticker 3")
                  symbol = ticker.Name3;
                else if (this.urlStep.SymbolField.Trim() != string.Empty)
                {
                  useSymbolField = true;
                }
                string checkedSymbol = symbol ?? string.Empty;
                if (checkedSymbol.Trim() == string.Empty)
                  symbol = this.currentSymbol;
              }
            }
          }
          else if (this.urlStep.SymbolField != "Ticker" && this.urlStep.SymbolField != "Ticker 1" && (this.urlStep.SymbolField != "Ticker 2" && this.urlStep.SymbolField != "Ticker 3"))
            useSymbolField = true;
          if (useSymbolField)
            symbol = this.urlStep.SymbolField;
          urlField.Valeur2 = symbol;
          this.currentSymbol = symbol;
        }
        else
          urlField.Valeur2 = urlField.Valeur;
      }
      // Arguments hold the raw values, not the resolved Valeur2; the step's compiled URL script
      // then runs on this item and reports through scriptError.
      LineItemDownload lineItemDownload = new LineItemDownload(this.urlStep, this.currentSymbol, args, this.urlStep.GetCompleteUrl(this.downloadItem.Settings, this.downloadItem.Settings.StartDate, this.downloadItem.Settings.EndDate));
      string scriptError;
      URLScriptForm.Execute(this.downloadItem, lineItemDownload, this.downloadItem.Settings.StartDate, this.downloadItem.Settings.EndDate, this.urlStep.URLScriptCompiled, out scriptError);
      // The rest depends on Invoke for its dialogs, so it only runs when called off the UI thread
      // with a created handle.
      if (!this.InvokeRequired)
        return;
      try
      {
        if (scriptError != string.Empty && this.InvokeRequired)
          this.Invoke(new MethodInvoker(() => { MessageBox.Show(scriptError, Language.T("Error CallBack"), MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
      }
      catch (InvalidOperationException ex)
      {
      }
      URLPath startPath = null;
      // URL paths produced by the script are offered in a modal selection dialog; without them the
      // step's default path is used, and a null path ends the method.
      if (lineItemDownload.URLPaths.Count > 0)
      {
        try
        {
          if (this.InvokeRequired)
            this.Invoke(new MethodInvoker(() => { using (Settings.SelectURLSettings selectURLSettings = new Settings.SelectURLSettings(lineItemDownload.URLPaths)) { selectURLSettings.ShowDialog(this); startPath = selectURLSettings.SelectedPath; } }));
        }
        catch (InvalidOperationException ex)
        {
        }
      }
      else
        startPath = this.urlStep.GetDefaultDate();
      if (startPath == null)
        return;
      // A default path takes its behavior from the script's single URLPath.
      if (lineItemDownload.URLPaths.Count == 0)
        startPath.behavior = lineItemDownload.URLPath.behavior;
      int stepIndex = -1;
      // The step is found by reference; if it is absent the index stays -1 and no earlier step is
      // fetched.
      for (int i = 0; i < this.downloadItem.UrlSteps.Count; ++i)
      {
        if (this.downloadItem.UrlSteps[i] == this.urlStep)
        {
          stepIndex = i;
          break;
        }
      }
      string previousPage = string.Empty;
      // Example: a step at index 2 first requests steps 0 and 1, and previousPage holds the last
      // URL of the most recent of them whose prepared path is not empty.
      if (stepIndex > 0)
      {
        for (int i = 0; i < stepIndex; ++i)
        {
          URLPath previousUrl = this.downloadItem.UrlSteps[i].GetCompleteUrl(this.downloadItem.Settings, this.downloadItem.Settings.StartDate, this.downloadItem.Settings.EndDate);
          URLPath stepPath = this.downloadItem.UrlSteps[i].PrepareURLPath(previousUrl);
          if (stepPath.Paths.Count > 0)
            previousPage = stepPath.Paths[stepPath.Paths.Count - 1].URL;
          this.worker.GetContent(this.downloadItem.UrlSteps[i], previousPage, null, stepPath, this.currentSymbol, new DateTime(), false, true, false);
        }
      }
      // This step's URL is built from the chosen start path and requested with the previous page
      // handed over.
      URLPath currentUrl = this.urlStep.GetCompleteUrl(this.downloadItem.Settings, startPath, this.downloadItem.Settings.StartDate, this.downloadItem.Settings.EndDate);
      URLPath currentPath = this.urlStep.PrepareURLPath(currentUrl);
      this.worker.GetContent(this.urlStep, previousPage, null, currentPath, this.currentSymbol, new DateTime(), false, true, false);
    }

    /// <summary>
    /// Rebuilds the preview on both forward and back navigation so it reflects the current
    /// settings.
    /// </summary>
    private void OnPreviewPageShown(object sender, EventArgs e)
    {
      this.SetOutput();
    }

    /// <summary>
    /// Settings are read on the UI thread, then passed to the pool thread so ParseContent never
    /// touches the editor; the grid button stays hidden until a report exists.
    /// </summary>
    private void OnPreviewPageClosing(object sender, PageEventArgs e)
    {
      AsciiSettings settings = this.csvImport.SaveData(null, new List<string>(), new List<string>());
      this.textLog.Text = string.Empty;
      this.labelParsing.Visible = true;
      this.progressParsing.Visible = true;
      this.buttonShowGrid.Visible = false;
      ThreadPool.QueueUserWorkItem(new WaitCallback(this.ParseContent), settings);
    }

    private void ParseContent(object settings)
    {
      // Splitting on '\n' alone leaves any '\r' at the end of each line for the parser.
      ParserClass parser = new ParserClass((AsciiSettings) settings);
      parser.PreParseShowProgress += new ASCIIParsingProgressEventHandler(this.OnParsingProgress);
      PrimaryParserReport parserReport = parser.PreParse(new List<FileParserDetails>()
      {
        new FileParserDetails((this.currentSymbol ?? string.Empty), this.urlStep.GetDateDateField, this.sourceName, this.downloadedContent.Split(new char[] { '\n' }))
      }, long.MaxValue);
      try
      {
        if (this.InvokeRequired)
          this.Invoke(new MethodInvoker(() =>
          {
            // The report rides on the button's Tag, where buttonShowGrid_Click reads it.
            this.buttonShowGrid.Tag = parserReport;
            this.buttonShowGrid.Visible = true;
          }));
      }
      catch (InvalidOperationException ex)
      {
      }
    }

    /// <summary>
    /// Re-enters itself on the UI thread when needed; progress after disposal is dropped.
    /// </summary>
    private void OnParsingProgress(object sender, ASCIIParsingProgressEventArgs e)
    {
      if (this.IsDisposed)
        return;
      try
      {
        if (this.InvokeRequired)
        {
          this.Invoke(new ASCIIParsingProgressEventHandler(this.OnParsingProgress), sender, e);
        }
        else
        {
          // Reading Handle creates the window handle if it does not exist yet.
          IntPtr handle = this.Handle;
          this.labelParsing.Text = e.Message;
          if (!double.IsNaN(e.Progress))
            this.progressParsing.Value = (int) Math.Max(0.0, Math.Min(100.0, e.Progress));
          // The label and bar are hidden only on the final progress event.
          if (!e.IsFinish)
            return;
          this.labelParsing.Visible = false;
          this.progressParsing.Visible = false;
        }
      }
      catch (InvalidOperationException ex)
      {
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Closing the form stops the worker so callbacks stop arriving for it. Finish keeps the
      // edited settings on the step.
      if (this.DialogResult == DialogResult.OK)
        this.urlStep.Settings = this.csvImport.SaveData(null, new List<string>(), new List<string>());
      base.OnClosing(e);
      if (this.worker == null)
        return;
      this.worker._StopDownload();
    }

    /// <summary>
    /// Says the download is complete only when the worker's Count is zero; otherwise the label is
    /// left alone.
    /// </summary>
    private void OnSendEnd()
    {
      try
      {
        if (this.IsDisposed)
        {
          this.worker._StopDownload();
        }
        else
        {
          if (this.InvokeRequired)
          {
            this.Invoke(new MethodInvoker(() => { if (this.worker.Count != 0)
              return;
            this.labelStatus.Text = "Download is complete."; }));
          }
          else
          {
            if (this.worker.Count != 0)
              return;
            this.labelStatus.Text = "Download is complete.";
          }
        }
      }
      catch (InvalidOperationException ex)
      {
      }
    }

    /// <summary>
    /// Re-invokes on the UI thread, then shows the message and resets the bar.
    /// </summary>
    private void OnSendError(string title, string message)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new SendError(this.OnSendError), title, message);
        return;
      }
      this.labelStatus.Text = message;
      this.progressDownload.Value = 0;
    }

    private void OnStopped()
    {
      try
      {
        // Once Next is enabled the content already arrived, so the stop that follows from
        // OnBrowsingPageComplete shows no message.
        if (this.wizard.NextEnabled)
          return;
        if (this.IsDisposed)
        {
          this.worker._StopDownload();
        }
        else
        {
          if (this.InvokeRequired)
          {
            this.Invoke(new MethodInvoker(() =>
            {
              this.labelStatus.Text = "Download ended before the end.";
              this.progressDownload.Value = 0;
            }));
          }
          else
          {
            this.labelStatus.Text = "Download ended before the end.";
            this.progressDownload.Value = 0;
          }
        }
      }
      catch (InvalidOperationException ex)
      {
      }
    }

    /// <summary>
    /// Shows the URL and the step's parameters; a retry is prefixed with the counter, as "Retry1 :
    /// ".
    /// </summary>
    private void OnBrowsingPageStarted(UrlStep step, string url, bool isRetry, object state)
    {
      try
      {
        if (this.IsDisposed)
        {
          this.worker._StopDownload();
        }
        else
        {
          if (this.InvokeRequired)
            this.Invoke(new MethodInvoker(() => this.textStatus.Text = (isRetry ? "Retry" + this.retryCount.ToString() + " : " : string.Empty) + "Error while trying to fetch : " + url + Environment.NewLine + this.BuildParametersText(step)));
          else
            this.textStatus.Text = (isRetry ? "Retry" + this.retryCount.ToString() + " : " : string.Empty) + "Error while trying to fetch : " + url + Environment.NewLine + this.BuildParametersText(step);
        }
      }
      catch (InvalidOperationException ex)
      {
      }
    }

    /// <summary>
    /// Symbol, date and custom fields show Valeur2, the resolved value; others show Valeur.
    /// Example: Field "s" with Valeur2 "XYZ" gives "s : XYZ", and a blank Field gives just "XYZ".
    /// </summary>
    private string BuildParametersText(UrlStep step)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine();
      stringBuilder.AppendLine("Parameters For URL" + Environment.NewLine);
      foreach (UrlParamInfo urlField in step.UrlFields)
      {
        string value = urlField.Valeur;
        if (urlField.Type == UrlParamInfoType.Symbol || urlField.Type == UrlParamInfoType.Date || urlField.Type == UrlParamInfoType.Custom)
          value = urlField.Valeur2;
        if (urlField.Field.Trim().Length > 0)
          stringBuilder.AppendLine(urlField.Field + " : " + value);
        else
          stringBuilder.AppendLine(value);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// A page that is not the last URL asks whether to continue, and No drops it. Pages of earlier
    /// steps are ignored; this step's page fills the preview and enables Next, then the worker is
    /// stopped.
    /// </summary>
    private void OnBrowsingPageComplete(UrlStep step, string content, string completeUrl, string ticker, DateTime date, double progress, string progressMessage, bool isLastURL, object state)
    {
      if (this.IsDisposed)
      {
        this.worker._StopDownload();
      }
      else
      {
        if (this.cancelled || !isLastURL && MessageBox.Show("Error, while fetching " + completeUrl + ".\r\nDo you want to continue the download?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
          return;
        try
        {
          if (step != this.urlStep)
            return;
          if (this.InvokeRequired)
            this.Invoke(new MethodInvoker(() => { this.downloadedContent = content; this.SetOutput(); this.wizard.NextEnabled = true; }));
          this.worker._StopDownload();
        }
        catch (InvalidOperationException ex)
        {
        }
      }
    }

    /// <summary>
    /// On the UI thread the counter decides between Retry and Stop; calls from other threads are
    /// re-invoked and return the UI thread's answer. Disposed objects and web errors end in Stop;
    /// other exceptions are logged before Stop.
    /// </summary>
    private ErrorBrowsingResponse OnErrorBrowsingPage(UrlStep step, string message, string url, object state, bool tryAgain)
    {
      try
      {
        if (this.IsDisposed)
        {
          this.worker._StopDownload();
          this.labelStatus.Text = "Error while fetching : " + url;
          return ErrorBrowsingResponse.Stop;
        }
        if (!this.InvokeRequired)
        {
          if (this.retryCount < this.maxRetries)
          {
            ++this.retryCount;
            return ErrorBrowsingResponse.Retry;
          }
          this.labelStatus.Text = "Error while fetching : " + url;
          return ErrorBrowsingResponse.Stop;
        }
        return (ErrorBrowsingResponse) this.Invoke(new ErrorBrowsingPage(this.OnErrorBrowsingPage), step, message, url, state, tryAgain);
      }
      catch (ObjectDisposedException ex)
      {
        return ErrorBrowsingResponse.Stop;
      }
      catch (WebException ex)
      {
        this.labelStatus.Text = ex.Message;
        return ErrorBrowsingResponse.Stop;
      }
      catch (Exception ex)
      {
        General.WriteException(LogLevel.Programming, ex);
        return ErrorBrowsingResponse.Stop;
      }
    }

    /// <summary>
    /// Previews at most 2000 lines plus the lines to skip: with 5000 lines and 3 to skip, 2003 are
    /// shown; with 100 lines, all 100.
    /// </summary>
    public void SetOutput()
    {
      AsciiSettings settings = this.csvImport.SaveData(null, new List<string>(), new List<string>());
      ParserClass parserClass = new ParserClass(settings);
      string[] allLines = this.downloadedContent.Split(new char[] { '\n' });
      int count = Math.Min(allLines.Length, 2000 + settings.NbLinesToSkip);
      string[] shownLines = new string[count];
      for (int i = 0; i < count; ++i)
        shownLines[i] = allLines[i];
      this.textRawData.Lines = shownLines;
      this.sourceName = this.sourceName ?? string.Empty;
      // The output control gets the same lines as the raw box, parsed with settings saved from the
      // editor just now.
      this.csvOutput.Update(shownLines, this.sourceName, parserClass);
    }

    /// <summary>
    /// Tag is set only by ParseContent; the button is hidden until then.
    /// </summary>
    private void buttonShowGrid_Click(object sender, EventArgs e)
    {
      using (ImportGrid importGrid = new ImportGrid((PrimaryParserReport) this.buttonShowGrid.Tag))
        importGrid.ShowDialog();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The Pages order (download, settings, preview, result) sets the navigation order, not the
    /// order controls are added; only the result page is a finish page.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(CSV_Settings));
      this.wizard = new Wizard();
      this.pageSettings = new WizardPage();
      this.tableSettings = new TableLayoutPanel();
      this.csvImport = new CsvImport();
      this.headerSettings = new Header();
      this.pageDownload = new WizardPage();
      this.tableDownload = new TableLayoutPanel();
      this.headerDownload = new Header();
      this.panelDownload = new Panel();
      this.tableStatus = new TableLayoutPanel();
      this.labelStatus = new Label();
      this.textStatus = new TextBox();
      this.progressDownload = new ProgressBar();
      this.pageResult = new WizardPage();
      this.tableResult = new TableLayoutPanel();
      this.headerResult = new Header();
      this.panelResult = new Panel();
      this.buttonShowGrid = new Button();
      this.labelInfo2 = new Label();
      this.labelInfo1 = new Label();
      this.labelParsing = new Label();
      this.progressParsing = new ProgressBar();
      this.labelLog = new Label();
      this.textLog = new TextBox();
      this.pagePreview = new WizardPage();
      this.tablePreview = new TableLayoutPanel();
      this.panelPreview = new Panel();
      this.csvOutput = new CsvOutput();
      this.groupRawData = new GroupBox();
      this.textRawData = new TextBox();
      this.headerPreview = new Header();
      this.wizard.SuspendLayout();
      this.pageSettings.SuspendLayout();
      this.tableSettings.SuspendLayout();
      this.pageDownload.SuspendLayout();
      this.tableDownload.SuspendLayout();
      this.panelDownload.SuspendLayout();
      this.tableStatus.SuspendLayout();
      this.pageResult.SuspendLayout();
      this.tableResult.SuspendLayout();
      this.panelResult.SuspendLayout();
      this.pagePreview.SuspendLayout();
      this.tablePreview.SuspendLayout();
      this.panelPreview.SuspendLayout();
      this.groupRawData.SuspendLayout();
      this.SuspendLayout();
      this.wizard.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.wizard.BackgroundColor = SystemColors.Control;
      this.wizard.Controls.Add(this.pageSettings);
      this.wizard.Controls.Add(this.pageDownload);
      this.wizard.Controls.Add(this.pageResult);
      this.wizard.Controls.Add(this.pagePreview);
      this.wizard.Dock = DockStyle.Fill;
      this.wizard.Font = new Font("", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.wizard.Location = new Point(0, 0);
      this.wizard.Name = "wizard";
      this.wizard.Pages.AddRange(new WizardPage[] { this.pageDownload, this.pageSettings, this.pagePreview, this.pageResult });
      this.wizard.Size = new Size(873, 424);
      this.wizard.TabIndex = 11;
      this.pageSettings.Controls.Add(this.tableSettings);
      this.pageSettings.Dock = DockStyle.Fill;
      this.pageSettings.IsFinishPage = false;
      this.pageSettings.Location = new Point(0, 0);
      this.pageSettings.Name = "pageSettings";
      this.pageSettings.Size = new Size(873, 387);
      this.pageSettings.TabIndex = 2;
      this.tableSettings.ColumnCount = 1;
      this.tableSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      this.tableSettings.Controls.Add(this.csvImport, 0, 1);
      this.tableSettings.Controls.Add(this.headerSettings, 0, 0);
      this.tableSettings.Dock = DockStyle.Fill;
      this.tableSettings.Location = new Point(0, 0);
      this.tableSettings.Name = "tableSettings";
      this.tableSettings.RowCount = 2;
      this.tableSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 60f));
      this.tableSettings.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.tableSettings.Size = new Size(873, 387);
      this.tableSettings.TabIndex = 12;
      this.csvImport.Dock = DockStyle.Fill;
      this.csvImport.Location = new Point(3, 63);
      this.csvImport.Name = "csvImport";
      this.csvImport.Size = new Size(867, 321);
      this.csvImport.TabIndex = 14;
      this.headerSettings.BackColor = SystemColors.Control;
      this.headerSettings.BackgroundColor = SystemColors.Window;
      this.headerSettings.CausesValidation = false;
      this.headerSettings.Description = "";
      this.headerSettings.Dock = DockStyle.Fill;
      this.headerSettings.Image = (Image) resources.GetObject("headerSettings.Image");
      this.headerSettings.Location = new Point(3, 3);
      this.headerSettings.Name = "headerSettings";
      this.headerSettings.Size = new Size(867, 54);
      this.headerSettings.TabIndex = 13;
      this.headerSettings.Title = "";
      this.headerSettings.TitleNormal = true;
      this.pageDownload.Controls.Add(this.tableDownload);
      this.pageDownload.Dock = DockStyle.Fill;
      this.pageDownload.IsFinishPage = false;
      this.pageDownload.Location = new Point(0, 0);
      this.pageDownload.Name = "pageDownload";
      this.pageDownload.Size = new Size(873, 387);
      this.pageDownload.TabIndex = 1;
      this.tableDownload.ColumnCount = 1;
      this.tableDownload.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      this.tableDownload.Controls.Add(this.headerDownload, 0, 0);
      this.tableDownload.Controls.Add(this.panelDownload, 0, 1);
      this.tableDownload.Dock = DockStyle.Fill;
      this.tableDownload.Location = new Point(0, 0);
      this.tableDownload.Name = "tableDownload";
      this.tableDownload.RowCount = 2;
      this.tableDownload.RowStyles.Add(new RowStyle(SizeType.Absolute, 72f));
      this.tableDownload.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.tableDownload.Size = new Size(873, 387);
      this.tableDownload.TabIndex = 16;
      this.headerDownload.BackColor = SystemColors.Control;
      this.headerDownload.BackgroundColor = SystemColors.Window;
      this.headerDownload.CausesValidation = false;
      this.headerDownload.Description = "";
      this.headerDownload.Dock = DockStyle.Fill;
      this.headerDownload.Image = (Image) resources.GetObject("headerDownload.Image");
      this.headerDownload.Location = new Point(3, 3);
      this.headerDownload.Name = "headerDownload";
      this.headerDownload.Size = new Size(867, 66);
      this.headerDownload.TabIndex = 13;
      this.headerDownload.Title = "";
      this.headerDownload.TitleNormal = true;
      this.panelDownload.Controls.Add(this.tableStatus);
      this.panelDownload.Controls.Add(this.progressDownload);
      this.panelDownload.Dock = DockStyle.Fill;
      this.panelDownload.Location = new Point(3, 75);
      this.panelDownload.Name = "panelDownload";
      this.panelDownload.Size = new Size(867, 309);
      this.panelDownload.TabIndex = 14;
      this.tableStatus.ColumnCount = 1;
      this.tableStatus.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tableStatus.Controls.Add(this.labelStatus, 0, 1);
      this.tableStatus.Controls.Add(this.textStatus, 0, 0);
      this.tableStatus.Location = new Point(34, 76);
      this.tableStatus.Name = "tableStatus";
      this.tableStatus.RowCount = 2;
      this.tableStatus.RowStyles.Add(new RowStyle(SizeType.Percent, 60.73059f));
      this.tableStatus.RowStyles.Add(new RowStyle(SizeType.Percent, 39.26941f));
      this.tableStatus.Size = new Size(805, 218);
      this.tableStatus.TabIndex = 2;
      this.labelStatus.AutoSize = true;
      this.labelStatus.Font = new Font("", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte) 0);
      this.labelStatus.ForeColor = Color.DimGray;
      this.labelStatus.Location = new Point(3, 132);
      this.labelStatus.Name = "labelStatus";
      this.labelStatus.Size = new Size(20, 16);
      this.labelStatus.TabIndex = 0;
      this.labelStatus.Text = "";
      this.textStatus.BackColor = SystemColors.Control;
      this.textStatus.BorderStyle = BorderStyle.None;
      this.textStatus.Dock = DockStyle.Fill;
      this.textStatus.Font = new Font("", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte) 0);
      this.textStatus.ForeColor = Color.DimGray;
      this.textStatus.Location = new Point(3, 3);
      this.textStatus.Multiline = true;
      this.textStatus.Name = "textStatus";
      this.textStatus.ReadOnly = true;
      this.textStatus.Size = new Size(799, 126);
      this.textStatus.TabIndex = 1;
      this.progressDownload.Location = new Point(34, 41);
      this.progressDownload.Name = "progressDownload";
      this.progressDownload.Size = new Size(806, 29);
      this.progressDownload.TabIndex = 1;
      this.pageResult.Controls.Add(this.tableResult);
      this.pageResult.Dock = DockStyle.Fill;
      this.pageResult.IsFinishPage = true;
      this.pageResult.Location = new Point(0, 0);
      this.pageResult.Name = "pageResult";
      this.pageResult.Size = new Size(873, 387);
      this.pageResult.TabIndex = 4;
      this.tableResult.ColumnCount = 1;
      this.tableResult.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tableResult.Controls.Add(this.headerResult, 0, 0);
      this.tableResult.Controls.Add(this.panelResult, 0, 1);
      this.tableResult.Dock = DockStyle.Fill;
      this.tableResult.Location = new Point(0, 0);
      this.tableResult.Name = "tableResult";
      this.tableResult.RowCount = 2;
      this.tableResult.RowStyles.Add(new RowStyle(SizeType.Percent, 12.7027f));
      this.tableResult.RowStyles.Add(new RowStyle(SizeType.Percent, 87.29729f));
      this.tableResult.Size = new Size(873, 387);
      this.tableResult.TabIndex = 16;
      this.headerResult.BackColor = SystemColors.Control;
      this.headerResult.BackgroundColor = SystemColors.Window;
      this.headerResult.CausesValidation = false;
      this.headerResult.Description = "";
      this.headerResult.Dock = DockStyle.Fill;
      this.headerResult.Image = (Image) resources.GetObject("headerResult.Image");
      this.headerResult.Location = new Point(3, 3);
      this.headerResult.Name = "headerResult";
      this.headerResult.Size = new Size(867, 43);
      this.headerResult.TabIndex = 13;
      this.headerResult.Title = "";
      this.headerResult.TitleNormal = true;
      this.panelResult.Controls.Add(this.buttonShowGrid);
      this.panelResult.Controls.Add(this.labelInfo2);
      this.panelResult.Controls.Add(this.labelInfo1);
      this.panelResult.Controls.Add(this.labelParsing);
      this.panelResult.Controls.Add(this.progressParsing);
      this.panelResult.Controls.Add(this.labelLog);
      this.panelResult.Controls.Add(this.textLog);
      this.panelResult.Dock = DockStyle.Fill;
      this.panelResult.Location = new Point(3, 52);
      this.panelResult.Name = "panelResult";
      this.panelResult.Size = new Size(867, 332);
      this.panelResult.TabIndex = 14;
      this.buttonShowGrid.Location = new Point(766, 55);
      this.buttonShowGrid.Name = "buttonShowGrid";
      this.buttonShowGrid.Size = new Size(92, 23);
      this.buttonShowGrid.TabIndex = 55;
      this.buttonShowGrid.Text = "";
      this.buttonShowGrid.UseVisualStyleBackColor = true;
      this.buttonShowGrid.Click += new EventHandler(this.buttonShowGrid_Click);
      this.labelInfo2.AutoSize = true;
      this.labelInfo2.Location = new Point(9, 39);
      this.labelInfo2.Name = "labelInfo2";
      this.labelInfo2.Size = new Size(122, 13);
      this.labelInfo2.TabIndex = 40;
      this.labelInfo2.Text = "";
      this.labelInfo1.AutoSize = true;
      this.labelInfo1.Location = new Point(9, 18);
      this.labelInfo1.Name = "labelInfo1";
      this.labelInfo1.Size = new Size(91, 13);
      this.labelInfo1.TabIndex = 39;
      this.labelInfo1.Text = "";
      this.labelParsing.AutoSize = true;
      this.labelParsing.Location = new Point(578, 11);
      this.labelParsing.Name = "labelParsing";
      this.labelParsing.Size = new Size(52, 13);
      this.labelParsing.TabIndex = 36;
      this.labelParsing.Text = "";
      this.progressParsing.Location = new Point(581, 29);
      this.progressParsing.Name = "progressParsing";
      this.progressParsing.Size = new Size(277, 23);
      this.progressParsing.TabIndex = 35;
      this.labelLog.AutoSize = true;
      this.labelLog.Location = new Point(9, 66);
      this.labelLog.Name = "labelLog";
      this.labelLog.Size = new Size(31, 13);
      this.labelLog.TabIndex = 34;
      this.labelLog.Text = "";
      this.textLog.Location = new Point(9, 82);
      this.textLog.Multiline = true;
      this.textLog.Name = "textLog";
      this.textLog.ReadOnly = true;
      this.textLog.ScrollBars = ScrollBars.Vertical;
      this.textLog.Size = new Size(849, 227);
      this.textLog.TabIndex = 33;
      this.pagePreview.Controls.Add(this.tablePreview);
      this.pagePreview.Dock = DockStyle.Fill;
      this.pagePreview.IsFinishPage = false;
      this.pagePreview.Location = new Point(0, 0);
      this.pagePreview.Name = "pagePreview";
      this.pagePreview.Size = new Size(873, 387);
      this.pagePreview.TabIndex = 3;
      this.tablePreview.ColumnCount = 1;
      this.tablePreview.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tablePreview.Controls.Add(this.panelPreview, 0, 1);
      this.tablePreview.Controls.Add(this.headerPreview, 0, 0);
      this.tablePreview.Dock = DockStyle.Fill;
      this.tablePreview.Location = new Point(0, 0);
      this.tablePreview.Name = "tablePreview";
      this.tablePreview.RowCount = 2;
      this.tablePreview.RowStyles.Add(new RowStyle(SizeType.Percent, 12.97297f));
      this.tablePreview.RowStyles.Add(new RowStyle(SizeType.Percent, 87.02702f));
      this.tablePreview.Size = new Size(873, 387);
      this.tablePreview.TabIndex = 14;
      this.panelPreview.Controls.Add(this.csvOutput);
      this.panelPreview.Controls.Add(this.groupRawData);
      this.panelPreview.Dock = DockStyle.Fill;
      this.panelPreview.Location = new Point(3, 53);
      this.panelPreview.Name = "panelPreview";
      this.panelPreview.Size = new Size(867, 331);
      this.panelPreview.TabIndex = 18;
      this.csvOutput.Location = new Point(3, 151);
      this.csvOutput.Name = "csvOutput";
      this.csvOutput.Size = new Size(857, 171);
      this.csvOutput.TabIndex = 64;
      this.groupRawData.Controls.Add(this.textRawData);
      this.groupRawData.Location = new Point(6, 3);
      this.groupRawData.Name = "groupRawData";
      this.groupRawData.Size = new Size(854, 145);
      this.groupRawData.TabIndex = 63;
      this.groupRawData.TabStop = false;
      this.groupRawData.Text = "";
      this.textRawData.Location = new Point(12, 20);
      this.textRawData.Multiline = true;
      this.textRawData.Name = "textRawData";
      this.textRawData.ReadOnly = true;
      this.textRawData.ScrollBars = ScrollBars.Both;
      this.textRawData.Size = new Size(833, 117);
      this.textRawData.TabIndex = 32;
      this.textRawData.WordWrap = false;
      this.headerPreview.BackColor = SystemColors.Control;
      this.headerPreview.BackgroundColor = SystemColors.Window;
      this.headerPreview.CausesValidation = false;
      this.headerPreview.Description = "";
      this.headerPreview.Dock = DockStyle.Fill;
      this.headerPreview.Image = (Image) resources.GetObject("headerPreview.Image");
      this.headerPreview.Location = new Point(3, 3);
      this.headerPreview.Name = "headerPreview";
      this.headerPreview.Size = new Size(867, 44);
      this.headerPreview.TabIndex = 13;
      this.headerPreview.Title = "";
      this.headerPreview.TitleNormal = true;
      this.AutoScaleMode = AutoScaleMode.Inherit;
      this.ClientSize = new Size(873, 424);
      this.Controls.Add(this.wizard);
      this.FormBorderStyle = FormBorderStyle.FixedSingle;
      this.Icon = (Icon) resources.GetObject("$this.Icon");
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CSV_Settings";
      this.Text = "";
      this.wizard.ResumeLayout(false);
      this.pageSettings.ResumeLayout(false);
      this.tableSettings.ResumeLayout(false);
      this.pageDownload.ResumeLayout(false);
      this.tableDownload.ResumeLayout(false);
      this.panelDownload.ResumeLayout(false);
      this.tableStatus.ResumeLayout(false);
      this.tableStatus.PerformLayout();
      this.pageResult.ResumeLayout(false);
      this.tableResult.ResumeLayout(false);
      this.panelResult.ResumeLayout(false);
      this.panelResult.PerformLayout();
      this.pagePreview.ResumeLayout(false);
      this.tablePreview.ResumeLayout(false);
      this.panelPreview.ResumeLayout(false);
      this.groupRawData.ResumeLayout(false);
      this.groupRawData.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
