/*
 * Shows fixed help text, loaded from the form's resources, in a read-only box, with an OK button
 * that closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
	/// <summary>
	/// Summary description for DownloaderHelp.
	/// </summary>
	public class DownloaderHelp : System.Windows.Forms.Form
	{
        #region Fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_BtOK;
        private System.Windows.Forms.TextBox m_tbContent;

        #endregion

		public DownloaderHelp()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
		}
        /// <summary>
        /// Closes the window and returns no result.
        /// </summary>
        private void m_BtOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		override protected void Dispose( bool disposing )
		{
			// Designer components are released only when disposing is true.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloaderHelp));
            this.m_BtOK = new System.Windows.Forms.Button();
            this.m_tbContent = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_BtOK
            // 
            this.m_BtOK.Location = new System.Drawing.Point(575, 434);
            this.m_BtOK.Name = "m_BtOK";
            this.m_BtOK.Size = new System.Drawing.Size(75, 23);
            this.m_BtOK.TabIndex = 0;
            this.m_BtOK.Text = "OK";
            this.m_BtOK.UseVisualStyleBackColor = true;
            this.m_BtOK.Click += new System.EventHandler(this.m_BtOK_Click);
            // 
            // m_tbContent
            // 
            this.m_tbContent.BackColor = System.Drawing.Color.White;
            this.m_tbContent.Location = new System.Drawing.Point(12, 12);
            this.m_tbContent.Multiline = true;
            this.m_tbContent.Name = "m_tbContent";
            this.m_tbContent.ReadOnly = true;
            this.m_tbContent.Size = new System.Drawing.Size(638, 416);
            this.m_tbContent.TabIndex = 1;
            this.m_tbContent.Text = resources.GetString("m_tbContent.Text");
            // 
            // DownloaderHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(666, 465);
            this.Controls.Add(this.m_tbContent);
            this.Controls.Add(this.m_BtOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloaderHelp";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Downloader Help";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

	    #endregion

		
	}
}
