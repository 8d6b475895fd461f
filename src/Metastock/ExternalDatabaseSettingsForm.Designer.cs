using System;

namespace QualaTra.ValmeDex.Metastock
{
    partial class ExternalDatabaseSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Button which discards this settings form
        /// </summary>
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Button which applies the selections in this form.
        /// </summary>
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// CheckBox to set adding new symbols automatically.
        /// </summary>
        private System.Windows.Forms.CheckBox checkNewSymbols;
        /// <summary>
        /// Help tooltip for CheckBoxes
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// CheckBox if EOD should be read.
        /// </summary>
        private System.Windows.Forms.CheckBox checkEOD;
        /// <summary>
        /// Checkbox if Intraday should be read.
        /// </summary>
        private System.Windows.Forms.CheckBox checkIntraday;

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
            this.components = new System.ComponentModel.Container();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.checkNewSymbols = new System.Windows.Forms.CheckBox();
            this.checkEOD = new System.Windows.Forms.CheckBox();
            this.checkIntraday = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(295, 139);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(214, 139);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // checkNewSymbols
            // 
            this.checkNewSymbols.AutoSize = true;
            this.checkNewSymbols.Location = new System.Drawing.Point(29, 26);
            this.checkNewSymbols.Name = "checkNewSymbols";
            this.checkNewSymbols.Size = new System.Drawing.Size(183, 17);
            this.checkNewSymbols.TabIndex = 8;
            this.checkNewSymbols.Text = "Automatically add new symbols";
            this.toolTip.SetToolTip(this.checkNewSymbols, "Automatically add new symbols as needed when running compilation and real time upd" +
        "ates.");
            this.checkNewSymbols.UseVisualStyleBackColor = true;
            // 
            // checkEOD
            // 
            this.checkEOD.AutoSize = true;
            this.checkEOD.Location = new System.Drawing.Point(29, 49);
            this.checkEOD.Name = "checkEOD";
            this.checkEOD.Size = new System.Drawing.Size(107, 17);
            this.checkEOD.TabIndex = 9;
            this.checkEOD.Text = "Read EOD Data";
            this.toolTip.SetToolTip(this.checkEOD, "Read EOD Data in the database");
            this.checkEOD.UseVisualStyleBackColor = true;
            // 
            // checkIntraday
            // 
            this.checkIntraday.AutoSize = true;
            this.checkIntraday.Location = new System.Drawing.Point(29, 72);
            this.checkIntraday.Name = "checkIntraday";
            this.checkIntraday.Size = new System.Drawing.Size(128, 17);
            this.checkIntraday.TabIndex = 10;
            this.checkIntraday.Text = "Read Intraday Data";
            this.toolTip.SetToolTip(this.checkIntraday, "Read Intraday Data in the database");
            this.checkIntraday.UseVisualStyleBackColor = true;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 10;
            this.toolTip.AutoPopDelay = 100000;
            this.toolTip.InitialDelay = 10;
            this.toolTip.ReshowDelay = 2;
            // 
            // ExternalDatabaseSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 174);
            this.Controls.Add(this.checkIntraday);
            this.Controls.Add(this.checkEOD);
            this.Controls.Add(this.checkNewSymbols);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalDatabaseSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "External Database Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
