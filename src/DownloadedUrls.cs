/*
 * Lists downloaded URLs in a read-only, headerless grid, with an icon for each content type. The
 * constructor copies the list into an array, and the rows are built from it when the form loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QualaTra.DataManipulation;

namespace QualaTra.ValmeDex
{
	/// <summary>
	/// Summary description for DownloadedUrls.
	/// </summary>
	public class DownloadedUrls : System.Windows.Forms.Form
	{

	    #region Field
        /// <summary>
        /// Filled once in the constructor and read only by OnLoad.
        /// </summary>
        private KeyValuePair<ContentType, string>[] m_arrValues = null;

		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView m_dataGridView;
        private System.Windows.Forms.DataGridViewImageColumn typeIMG;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_colUrl;

        #endregion    
    
        public DownloadedUrls(List<KeyValuePair<ContentType, string>> list)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
            // The list must not be null, since ToArray is called on it directly.
            this.m_arrValues = list.ToArray();
		}

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            this.loadGrid(this.m_arrValues);
        }

        /// <summary>
        /// Builds all the rows first and adds them with a single AddRange. Only ContentType.Nothing
        /// gets the del image, and every other type, including any not listed, gets the exporter
        /// image.
        /// </summary>
        private void loadGrid(KeyValuePair<ContentType, string>[] values)
        {
            Image img;
            DataGridViewRow[] rows = new DataGridViewRow[values.Length];

            int index = 0;
            ContentType iType;
            foreach (KeyValuePair<ContentType, string> pair in values)
            {
                img = null;
                iType = pair.Key;
                if (iType == ContentType.Nothing)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.del);
                }
                else if (iType == ContentType.CSV_EXCEL)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }
                else if (iType == ContentType.RSS)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }
                else if (iType == ContentType.ZIP)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }
                else if (iType == ContentType.CSV)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }
                else if (iType == ContentType.EXCEL)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }
                else if (iType == ContentType.METASTOCK)
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }
                else
                {
                    img = QualaTra.AzClasses.GetImageManger(QualaTra.Synchronization.Images.Idx.exporter);
                }

                // Each row holds the image cell and then the URL cell, in the same order as the
                // grid's two columns.
                rows[index] = new DataGridViewRow();
                DataGridViewImageCell iCell = new DataGridViewImageCell();
                iCell.Value = img;
                DataGridViewTextBoxCell urlCell = new DataGridViewTextBoxCell();
                urlCell.Value = pair.Value;
                rows[index].Cells.Add(iCell);
                rows[index].Cells.Add(urlCell);
                index++;
            }
            // An empty array adds no rows.
            this.m_dataGridView.Rows.AddRange(rows);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		override protected void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal.
			if( disposing )
			{
				if ( this.components != null )
					components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadedUrls));
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.typeIMG = new System.Windows.Forms.DataGridViewImageColumn();
            this.m_colUrl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeColumns = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.ColumnHeadersVisible = false;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.typeIMG,
            this.m_colUrl});
            this.m_dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_dataGridView.Location = new System.Drawing.Point(0, 0);
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.ReadOnly = true;
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.m_dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_dataGridView.Size = new System.Drawing.Size(707, 266);
            this.m_dataGridView.TabIndex = 0;
            // 
            // typeIMG
            // 
            this.typeIMG.HeaderText = "Image";
            this.typeIMG.Name = "Image";
            this.typeIMG.ReadOnly = true;
            this.typeIMG.Width = 20;
            // 
            // m_colUrl
            // 
            this.m_colUrl.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_colUrl.HeaderText = "Url";
            this.m_colUrl.Name = "Url";
            this.m_colUrl.ReadOnly = true;
            // 
            // DownloadedUrls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(707, 266);
            this.Controls.Add(this.m_dataGridView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DownloadedUrls";
            this.Text = "Downloaded Urls";
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
