/*
 * Runs a BrowserActions sequence in an invisible csExWB browser form one step at a time, reporting
 * progress and errors to a DownloadContentWorker. NextAction advances a shared index and invokes
 * the next function; a true result runs the following step at once, while a false result waits
 * until a top-level document completes or a download ends or fails, each of which calls NextAction
 * again. Once the list is exhausted the form closes, and closing with no downloaded files is
 * reported as a navigation error. Downloaded files are saved under the app's scripts\Downloaded
 * Files folder and collected in FilePaths.
 */
using System;
using System.Collections.Generic;

namespace QualaTra.ValmeDex
{
  public class HiddenBrowser : System.Windows.Forms.Form
  {

    private List<KeyValuePair<string, bool>> m_filePaths;
    private bool m_isDownloading;
    private bool m_isClosed;
    /// <summary>
    /// Starts at -1 so the first NextAction call runs index 0.
    /// </summary>
    private int m_actionIndex = -1;
    private BrowserActions m_browserActions;
    private DownloadContentWorker m_worker;
    private UrlStep m_urlStep;
    private object m_tag;
    private System.ComponentModel.IContainer components;
    private csExWB.cEXWB m_exWB;

    public HiddenBrowser(BrowserActions browserActions, DownloadContentWorker worker, UrlStep urlStep, object tag)
    {
      InitializeComponent();
      m_browserActions = browserActions;
      m_browserActions.CanProgramChangeLocationURL(m_exWB);
      m_worker = worker;
      m_urlStep = urlStep;
      m_tag = tag;
      FilePaths = new List<KeyValuePair<string, bool>>();
      Visible = false;
      m_exWB.DocumentComplete += OnDocumentComplete;
      m_exWB.FileDownloadExStart += OnFileDownloadStart;
      m_exWB.FileDownloadExProgress += OnFileDownloadProgress;
      m_exWB.FileDownloadExEnd += OnFileDownloadEnd;
      m_exWB.FileDownloadExError += OnFileDownloadError;
    }
    public List<KeyValuePair<string, bool>> FilePaths
    {
      get { return m_filePaths; }
      set { m_filePaths = value; }
    }
    public bool IsDownloading
    {
      get { return m_isDownloading; }
      set { m_isDownloading = value; }
    }
    public bool IsClosed
    {
      get { return m_isClosed; }
      set { m_isClosed = value; }
    }
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
      // An empty FilePaths at close is reported as a navigation error even when every action ran.
      if (FilePaths.Count == 0)
      {
        m_worker.CallBrowsingPageInfo(m_urlStep, "Navigation error", m_tag);
      }
      IsClosed = true;
    }

    #region Events
    private void OnDocumentComplete(object sender, csExWB.DocumentCompleteEventArgs e)
    {
      // Skips the blank start page, frame loads and incomplete states, so only a finished
      // top-level page moves the sequence on.
      if (e.url != "about:blank" && e.istoplevel && m_exWB.ReadyState == IfacesEnumsStructsClasses.tagREADYSTATE.READYSTATE_COMPLETE)
      {
        NextAction();
      }
    }

    internal void NavigationError()
    {
      m_worker.CallBrowsingPageInfo(m_urlStep, "Navigation Pending", m_tag);
      NextAction();
    }
    public void NextAction()
    {
      m_actionIndex++;
      // Example: with three functions, the fourth call raises the index to 3, the test 3 > 3 fails
      // and the form closes.
      if (m_browserActions.bFunctions.Count > m_actionIndex)
      {
        // A true result runs the next step immediately in the same call; false leaves it to a
        // later browser event.
        if (m_browserActions.bFunctions[m_actionIndex].Invoke(this, m_exWB))
        {
          NextAction();
        }
      }
      else
      {
        Close();
      }
    }
    private void OnFileDownloadError(object sender, csExWB.FileDownloadExErrorEventArgs e)
    {
      m_worker.CallBrowsingError(m_urlStep, "Cannot download", e.m_URL ?? string.Empty, m_tag, false);
      IsDownloading = false;
      NextAction();
    }
    private void OnFileDownloadEnd(object sender, csExWB.FileDownloadExEndEventArgs e)
    {
      FilePaths.Add(new KeyValuePair<string, bool>(e.m_SavedFileNamePath, true));
      IsDownloading = false;
      NextAction();
    }

    private void OnFileDownloadProgress(object sender, csExWB.FileDownloadExProgressEventArgs e)
    {
      m_worker.CallBrowsingPageInfo(m_urlStep, "Download Progress", m_tag);
    }
    private void OnFileDownloadStart(object sender, csExWB.FileDownloadExEventArgs e)
    {
      IsDownloading = true;
      e.m_SendProgressEvents = true;
      string directory = QualaTra.Structs.TickerManagement.GetAppPath() + "scripts\\Downloaded Files\\";
      if (!System.IO.Directory.Exists(directory))
      {
        System.IO.Directory.CreateDirectory(directory);
      }
      string fileName = System.IO.Path.GetFileName(e.m_Filename ?? string.Empty);
      // The tick prefix makes repeated downloads of the same file name unlikely to overwrite each
      // other.
      e.m_PathToSave = directory + DateTime.Now.Ticks.ToString() + "_" + fileName;
    }

    #endregion Events

    #region Components
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.m_exWB = new csExWB.cEXWB();
      SuspendLayout();

      // m_exWB
      this.m_exWB.Border3DEnabled = false;
      this.m_exWB.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_exWB.DocumentSource = "about:blank";
      this.m_exWB.DocumentTitle = "";
      this.m_exWB.DownloadActiveX = true;
      this.m_exWB.DownloadFrames = true;
      this.m_exWB.DownloadImages = true;
      this.m_exWB.DownloadJava = true;
      this.m_exWB.DownloadScripts = true;
      this.m_exWB.DownloadSounds = true;
      this.m_exWB.DownloadVideo = true;
      this.m_exWB.FileDownloadDirectory = "c:\\";
      this.m_exWB.Location = new System.Drawing.Point(0, 0);
      this.m_exWB.LocationUrl = "about:blank";
      this.m_exWB.Name = "m_exWB";
      this.m_exWB.ObjectForScripting = null;
      this.m_exWB.OffLine = false;
      this.m_exWB.RegisterAsBrowser = false;
      this.m_exWB.RegisterAsDropTarget = false;
      this.m_exWB.RegisterForInternalDragDrop = true;
      this.m_exWB.ScrollBarsEnabled = true;
      this.m_exWB.SendSourceOnDocumentCompleteWBEx = false;
      this.m_exWB.Silent = false;
      this.m_exWB.Size = new System.Drawing.Size(288, 262);
      this.m_exWB.TabIndex = 1;
      this.m_exWB.Text = "cEXWB1";
      this.m_exWB.TextSize = IfacesEnumsStructsClasses.TextSizeWB.Medium;
      this.m_exWB.UseInternalDownloadManager = true;
      this.m_exWB.WBDOCDOWNLOADCTLFLAG = 112;
      this.m_exWB.WBDOCHOSTUIDBLCLK = IfacesEnumsStructsClasses.DOCHOSTUIDBLCLK.DEFAULT;
      this.m_exWB.WBDOCHOSTUIFLAG = 262276;

      // HiddenBrowser
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(288, 262);
      this.Controls.Add(this.m_exWB);
      this.Name = "HiddenBrowser";
      ShowIcon = false;
      ShowInTaskbar = false;
      ResumeLayout(false);
    }
    #endregion Components
  }
}
