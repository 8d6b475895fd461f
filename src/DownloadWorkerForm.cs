/*
 * Shows a window that, once loaded, downloads every entry of a DownloadItem through a
 * DownloadContentWorker and reflects the worker's events in a label, a progress bar and a button.
 * Worker events arrive off the UI thread, so each handler either re-enters itself through Invoke
 * before touching controls or swallows InvalidOperationException when the handle is missing.
 * Errors are retried until m_numberOfTriesAllowed is reached over the whole run, and the worker is
 * then told to stop. The button reads Ids.Apply until the run ends and OK afterwards, and a click
 * either marks an error or closes the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QualaTra.DataManipulation;
using QualaTra.Language;

using QualaTra.ValmeDex;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// Summary description for DownloadWorkerForm.
    /// </summary>
    public class DownloadWorkerForm : Form
    {
        #region Fields

        /// <summary>
        /// Counts retries granted over the whole form rather than per URL and is never reset; the
        /// retry label also shows it.
        /// </summary>
        private int m_nNumberOfTries = 0;
        /// <summary>
        /// Once m_nNumberOfTries reaches this value, the next error stops the worker.
        /// </summary>
        private int m_numberOfTriesAllowed = 2;
        private DownloadItem m_DownloadItem = null;
        private DownloadContentWorker m_DownloadWorker = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_tbContent;
        private System.Windows.Forms.Button m_Finish;

        #endregion

        /// <summary>
        /// The item must be set before the form loads, because OnLoad starts the download with it.
        /// </summary>
        public DownloadWorkerForm(DownloadItem item)
        {
            InitializeComponent();

            this.m_DownloadItem = item;
        }

        #region Properties

        public DownloadItem Item
        {
            get { return m_DownloadItem; }
            set { m_DownloadItem = value; }
        }

        #endregion

        #region Default Code
        /// <summary>
        /// The worker is created on load, once the window handle exists for Invoke to use, and its
        /// handlers are attached before Init and Start.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.m_DownloadWorker = new DownloadContentWorker();
            
            this.m_DownloadWorker.BrowsingPageStarted += new BrowsingPageStarted(DownloadWorkerForm_BrowsingPageStarted);
            this.m_DownloadWorker.BrowsingPageComplete += new BrowsingPageComplete(DownloadWorkerForm_BrowsingPageComplete);
            this.m_DownloadWorker.ErrorBrowsingPage += new ErrorBrowsingPage(DownloadWorkerForm_ErrorBrowsingPage);
            this.m_DownloadWorker.Stopped += new Stopped(DownloadWorkerForm_Stopped);
            this.m_DownloadWorker.SendError += new SendError(DownloadWorkerForm_SendError);
            this.m_DownloadWorker.SendEnd += new SendEnd(DownloadWorkerForm_SendEnd);
            
            this.m_DownloadWorker.Init(this.m_DownloadItem, null);
            // Starts the worker with the full list that DownloadContentWorker.GetAllDownloadItems
            // returns for the item.
            this.m_DownloadWorker.Start(DownloadContentWorker.GetAllDownloadItems(this.m_DownloadItem));
        }

        private void DownloadWorkerForm_SendEnd()
        {
            // Raised on the worker's thread: the controls are set on the UI thread.
            if (this.InvokeRequired == true)
            {
                try
                {
                    this.Invoke(new SendEnd(DownloadWorkerForm_SendEnd));
                }
                catch (InvalidOperationException)
                {
                    // The Form's Handle may have not been created yet
                    // or already be destroyed
                }
                return;
            }
            // Changing the text from Ids.Apply to OK makes the next click close the form.
            this.m_Finish.Text = "OK";
            // When the worker reports a Count of zero at the end, the label shows the connectivity
            // message.
            if (this.m_DownloadWorker.Count == 0)
            {
                this.label1.Text = Ids.CheckingInternetConnectivity;
            }
        }

        private void DownloadWorkerForm_SendError(string url, string error)
        {
            // Raised on a download thread: the controls are set on the UI thread.
            if (this.InvokeRequired == true)
            {
                try
                {
                    this.Invoke(new SendError(DownloadWorkerForm_SendError), new object[] { url, error });
                }
                catch (InvalidOperationException)
                {
                    // The Form's Handle may have not been created yet
                    // or already be destroyed
                }
                return;
            }
            // The error text goes on the button, which no longer equals Ids.Apply, so the next
            // click closes the form.
            this.m_Finish.Text = "Error occurred...";
            this.progressBar.Value = 0;
        }

        private void DownloadWorkerForm_Stopped()
        {
            // A disposed form cannot be invoked on, so this case only stops the worker.
            if (this.IsDisposed)
            {
                this.m_DownloadWorker._StopDownload();
            }
            else
            {
                try
                {
                    if (this.InvokeRequired == true)
                    {
                        this.Invoke(new MethodInvoker(this.DownloadWorkerForm_Stopped));
                    }
                    else
                    {
                        this.label1.Text = "Error occurred...";
                        this.progressBar.Value = 0;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The Form's Handle may have not been created yet
                    // or already be destroyed
                }
            }
        }

        private void DownloadWorkerForm_BrowsingPageStarted(UrlStep urlStep, string url, bool isRetry, object tag)
        {
            if (this.IsDisposed)
            {
                this.m_DownloadWorker._StopDownload();
            }
            else
            {
                try
                {
                    if (this.InvokeRequired == true)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            // The retry prefix is shown only when this start is a retry; it
                            // uses the form-wide try counter, not a count for this URL.
                            this.label1.Text = (isRetry == true ? Ids.Retry + " " + this.m_nNumberOfTries.ToString() + ": 0 " : string.Empty) + Ids.DownloadingNext + " " + url + Environment.NewLine + DownloadWorkerForm_WriteNotifications(urlStep);
                        }));
                    }
                    else
                    {
                        this.label1.Text = (isRetry == true ? Ids.Retry + " " + this.m_nNumberOfTries.ToString() + ": 0 " : string.Empty) + Ids.DownloadingNext + " " + url + Environment.NewLine + DownloadWorkerForm_WriteNotifications(urlStep);
                    }
                }
                catch (InvalidOperationException)
                {
                    // The Form's Handle may have not been created yet
                    // or already be destroyed
                }
            }
        }

        /// <summary>
        /// Adds one line for each field the step contains, the date as a short date first and then
        /// the symbol, and returns an empty string when the step has neither.
        /// </summary>
        private string DownloadWorkerForm_WriteNotifications(UrlStep urlStep)
        {
            string label = string.Empty;

            if (urlStep.IsContainDateField)
            {
                label = label + Ids.Date + ": " + urlStep.GetDateDateField.Date.ToShortDateString() + Environment.NewLine;
            }

            if (urlStep.IsContainTickerField)
            {
                label = label + Ids.Symbol + ": " + urlStep.GetTickerField + Environment.NewLine;
            }

            return label;
        }

        /// <summary>
        /// Only the disposed check and the switch to the UI thread act here; the page content is
        /// not shown in the form.
        /// </summary>
        private void DownloadWorkerForm_BrowsingPageComplete(UrlStep urlStep, string content, string completeUrl, string symbol, DateTime currentDate, double percentage, string progressMessage, bool isLastURL, object tag)
        {
            if (this.IsDisposed)
            {
                this.m_DownloadWorker._StopDownload();
            }
            else
            {
                try
                {
                    if (this.InvokeRequired == true)
                    {
                        this.Invoke(new BrowsingPageComplete(DownloadWorkerForm_BrowsingPageComplete), new object[] { urlStep, content, completeUrl, symbol, currentDate, percentage, progressMessage, isLastURL, tag });
                    }
                }
                catch (InvalidOperationException)
                {
                    // The Form's Handle may have not been created yet
                    // or already be destroyed
                }
            }
        }

        /// <summary>
        /// The worker waits for this answer, so the UI-thread result is returned back through
        /// Invoke. Example with two tries allowed: the first error returns Retry with the count at
        /// 1, the second returns Retry with the count at 2, and the third sets the error label and
        /// returns Stop. Any exception, including a disposed form, also gives Stop.
        /// </summary>
        private ErrorBrowsingResponse DownloadWorkerForm_ErrorBrowsingPage(UrlStep urlStep, string message, string completeUrl, object tag, bool tryAgain)
        {
            try
            {
                if (this.IsDisposed == true)
                {
                    this.m_DownloadWorker._StopDownload();
                    return ErrorBrowsingResponse.Stop;
                }
                else
                {
                    if (this.InvokeRequired == false)
                    {
                        if (this.m_nNumberOfTries < m_numberOfTriesAllowed)
                        {
                            this.m_nNumberOfTries++;
                            return ErrorBrowsingResponse.Retry;
                        }
                        else
                        {
                            this.oScript_Stopped();

                            return ErrorBrowsingResponse.Stop;
                        }
                    }
                    else
                    {
                        return (ErrorBrowsingResponse)this.Invoke(new ErrorBrowsingPage(DownloadWorkerForm_ErrorBrowsingPage), new object[] { urlStep, message, completeUrl, tag, tryAgain });
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                return ErrorBrowsingResponse.Stop;
            }
            catch (Exception)
            {
                return ErrorBrowsingResponse.Stop;
            }
        }

        private void oScript_Stopped()
        {
            this.label1.Text = "Error occurred...";
        }

        /// <summary>
        /// While the button still reads Ids.Apply, a click marks an error and changes the text to
        /// OK without closing; any other text closes the form.
        /// </summary>
        private void m_Finish_Click(object sender, EventArgs e)
        {
            if (this.m_Finish.Text == Ids.Apply)
            {
                this.m_Finish.Text = "OK";

                this.oScript_Stopped();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadWorkerForm));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.m_tbContent = new System.Windows.Forms.TextBox();
            this.m_Finish = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(15, 27);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(599, 29);
            this.progressBar.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(602, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please wait...";
            // 
            // m_tbContent
            // 
            this.m_tbContent.Location = new System.Drawing.Point(12, 62);
            this.m_tbContent.Multiline = true;
            this.m_tbContent.Name = "m_tbContent";
            this.m_tbContent.Size = new System.Drawing.Size(947, 588);
            this.m_tbContent.TabIndex = 2;
            // 
            // m_Finish
            // 
            this.m_Finish.Location = new System.Drawing.Point(884, 27);
            this.m_Finish.Name = "m_BtOK";
            this.m_Finish.Size = new System.Drawing.Size(75, 23);
            this.m_Finish.TabIndex = 3;
            this.m_Finish.Text = Ids.Apply;
            this.m_Finish.UseVisualStyleBackColor = true;
            this.m_Finish.Click += new System.EventHandler(this.m_Finish_Click);
            // 
            // DownloadWorkerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(971, 779);
            this.Controls.Add(this.m_Finish);
            this.Controls.Add(this.m_tbContent);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DownloadWorkerForm";
            this.Text = "Send results";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
