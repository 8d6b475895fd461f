using System;
using System.Text;

namespace QualaTra.ValmeDex.Metastock
{
    partial class ExternalDatabaseForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Label for the errors of update
        /// </summary>
        private System.Windows.Forms.Label lblUpdating;

        /// <summary>
        /// Button which applies the selections in this form.
        /// </summary>
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// Button which discards this settings form.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Button shown if Metastock database type chosen.
        /// </summary>
        private System.Windows.Forms.Button btnMetastockSettings;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox radMetastock;
        private System.Windows.Forms.CheckBox radAscii;
        /// <summary>
        /// Button to show the settings for the Ascii database type.
        /// </summary>
        private System.Windows.Forms.Button btnAscii;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUpdating = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnMetastockSettings = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.radMetastock = new System.Windows.Forms.CheckBox();
            this.radAscii = new System.Windows.Forms.CheckBox();
            this.btnAscii = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblUpdating
            // 
            this.lblUpdating.AutoSize = true;
            this.lblUpdating.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpdating.Location = new System.Drawing.Point(12, 20);
            this.lblUpdating.Name = "lblUpdating";
            this.lblUpdating.Size = new System.Drawing.Size(290, 13);
            this.lblUpdating.TabIndex = 2;
            this.lblUpdating.Text = "Updating local data is only supported with single market data.";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(206, 159);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(287, 159);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnMetastockSettings
            // 
            this.btnMetastockSettings.Location = new System.Drawing.Point(144, 57);
            this.btnMetastockSettings.Name = "btnMetastockSettings";
            this.btnMetastockSettings.Size = new System.Drawing.Size(56, 22);
            this.btnMetastockSettings.TabIndex = 6;
            this.btnMetastockSettings.Text = "Settings";
            this.btnMetastockSettings.UseVisualStyleBackColor = true;
            this.btnMetastockSettings.Visible = false;
            this.btnMetastockSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(203, 85);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(170, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Click for different files to load.";
            this.label1.Visible = false;
            // 
            // radMetastock
            // 
            this.radMetastock.AutoSize = true;
            this.radMetastock.Location = new System.Drawing.Point(12, 61);
            this.radMetastock.Name = "radMetastock";
            this.radMetastock.Size = new System.Drawing.Size(123, 17);
            this.radMetastock.TabIndex = 12;
            this.radMetastock.Text = "Metastock Database";
            this.radMetastock.UseVisualStyleBackColor = true;
            this.radMetastock.CheckedChanged += new System.EventHandler(this.radMetastock_CheckedChanged);
            // 
            // radAscii
            // 
            this.radAscii.AutoSize = true;
            this.radAscii.Location = new System.Drawing.Point(12, 84);
            this.radAscii.Name = "radAscii";
            this.radAscii.Size = new System.Drawing.Size(63, 17);
            this.radAscii.TabIndex = 13;
            this.radAscii.Text = "Metastock Data File Folder";
            this.radAscii.UseVisualStyleBackColor = true;
            this.radAscii.Visible = false;
            this.radAscii.CheckedChanged += new System.EventHandler(this.radAscii_CheckedChanged);
            // 
            // btnAscii
            // 
            this.btnAscii.Location = new System.Drawing.Point(144, 80);
            this.btnAscii.Name = "btnAscii";
            this.btnAscii.Size = new System.Drawing.Size(56, 22);
            this.btnAscii.TabIndex = 14;
            this.btnAscii.Text = "Settings";
            this.btnAscii.UseVisualStyleBackColor = true;
            this.btnAscii.Visible = false;
            this.btnAscii.Click += new System.EventHandler(this.btnAscii_Click);
            // 
            // ExternalDatabaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 194);
            this.Controls.Add(this.btnAscii);
            this.Controls.Add(this.radAscii);
            this.Controls.Add(this.radMetastock);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnMetastockSettings);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblUpdating);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalDatabaseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "External Database";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
