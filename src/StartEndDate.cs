/*
 * Lets the user pick the start and finish dates of a download and how they are chosen, writing
 * each change straight into the download item's Settings. SetControlData loads the controls from
 * those settings. Assigning a control's value raises its handler, so loading also writes values
 * back and can move the dates. The two last-date checkboxes exclude each other and lock the finish
 * picker, and every date change recounts the days shown below.
 */
namespace QualaTra.ValmeDex
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	public class StartEndDate : UserControl
	{
		/// <summary>
		/// Read only by SetControlData and the handlers, so it can be assigned after
		/// InitializeComponent, which sets no values that would raise them.
		/// </summary>
		private DownloadItem item;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox useLastDownloadDate;
		private System.Windows.Forms.DateTimePicker startDate;
		private System.Windows.Forms.DateTimePicker endDate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox isToday;
		private System.Windows.Forms.Label totalDays;
		private System.Windows.Forms.CheckBox useLastSymbol;
		private System.Windows.Forms.Label label3;
		private ToolTip toolTipSED;
		private System.ComponentModel.IContainer components;

		public StartEndDate( DownloadItem item )
		{
			this.InitializeComponent();
			this.item = item;
		}

		internal void SetControlData()
		{
			string database = this.item.Settings.LastSymbolDateDatabaseToUse;
			string sDisplayStatus = string.Empty;
			if( QualaTra.DataManipulation.TableDatabase.IsDatabaseExist( database ) )
				sDisplayStatus = "Database " + database + " exists. Using database symbol dates to update.";
			else
				sDisplayStatus = "Database for retrieving last symbol date does not exist. Enter start and end dates manually.";

			this.label3.Text = sDisplayStatus;

			// Order matters: the dates load first, then the checkboxes, whose handlers may replace
			// them; a checked Today sets the start to now, and a checked last-download box may
			// replace the finish date.
			this.startDate.Value = this.item.Settings.StartDate;
			this.endDate.Value = this.item.Settings.EndDate;
			this.useLastDownloadDate.Checked = this.item.Settings.UseLastDownloadDate;
			this.isToday.Checked = this.item.Settings.IsToday;

			// A false setting leaves the box as it is rather than clearing it.
			if( this.item.Settings.UseLastSymbolDate )
				this.useLastSymbol.Checked = true;
		}

		private void useLastDownloadDate_CheckedChanged( object sender, System.EventArgs e )
		{
			this.item.Settings.UseLastDownloadDate = this.useLastDownloadDate.Checked;
			if( this.useLastDownloadDate.Checked )
			{
				// Unchecking the other box runs its handler, which re-enables the finish picker,
				// so the disable below must come after it.
				this.useLastSymbol.Checked = false;
				this.endDate.Enabled = false;
			}
			else
			{
				this.endDate.Enabled = true;
			}

			// A LastDownloadDate still at DateTime.MinValue leaves the finish date unchanged.
			if( this.useLastDownloadDate.Checked && this.item.Settings.LastDownloadDate > DateTime.MinValue )
				this.endDate.Value = this.item.Settings.LastDownloadDate;
		}

		private void useLastSymbol_CheckedChanged( object sender, System.EventArgs e )
		{
			this.item.Settings.UseLastSymbolDate = this.useLastSymbol.Checked;
			if( this.useLastSymbol.Checked )
			{
				this.useLastDownloadDate.Checked = false;
				this.endDate.Enabled = false;
			}
			else
			{
				this.endDate.Enabled = true;
			}

			if( this.item.Settings.UseLastSymbolDate )
			{
				this.endDate.Enabled = false;
				this.totalDays.Text = string.Empty;
			}
			else
			{
				this.endDate.Enabled = true;
				this.CalculateDays();
			}
		}

		private void isToday_CheckedChanged( object sender, System.EventArgs e )
		{
			this.startDate.Enabled = !isToday.Checked;
			this.item.Settings.IsToday = this.isToday.Checked;
			if( this.isToday.Checked )
				this.startDate.Value = DateTime.Now;
		}

		private void startDate_ValueChanged( object sender, System.EventArgs e )
		{
			this.item.Settings.StartDate = this.startDate.Value;			
			this.CalculateDays();
		}

		private void endDate_ValueChanged( object sender, System.EventArgs e )
		{
			this.item.Settings.EndDate = this.endDate.Value;
			this.CalculateDays();
		}

		private void CalculateDays()
		{
			// Start minus finish in whole days, floored at zero: a start seven days after the
			// finish gives 7, and a start before it gives 0.
			int iDays = Math.Max( this.startDate.Value.Subtract( this.endDate.Value ).Days, 0 );
			this.totalDays.Text = "Total number of days to download: " + iDays.ToString();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.useLastDownloadDate = new System.Windows.Forms.CheckBox();
			this.startDate = new System.Windows.Forms.DateTimePicker();
			this.endDate = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this.isToday = new System.Windows.Forms.CheckBox();
			this.totalDays = new System.Windows.Forms.Label();
			this.useLastSymbol = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.toolTipSED = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point( 276, 51 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 26, 13 );
			this.label1.TabIndex = 0;
			this.label1.Text = "Start";
			// 
			// useLastDownloadDate
			// 
			this.useLastDownloadDate.AutoSize = true;
			this.useLastDownloadDate.Location = new System.Drawing.Point( 12, 5 );
			this.useLastDownloadDate.Name = "useLastDownloadDate";
			this.useLastDownloadDate.Size = new System.Drawing.Size( 119, 17 );
			this.useLastDownloadDate.TabIndex = 1;
			this.useLastDownloadDate.Text = "Last Date Downloaded";
			this.toolTipSED.SetToolTip( this.useLastDownloadDate, "Check to use the last date downloaded.\r\nApplies only if data and script are proper" +
						"ly configured to retrieve this date field." );
			this.useLastDownloadDate.UseVisualStyleBackColor = true;
			this.useLastDownloadDate.CheckedChanged += new System.EventHandler( this.useLastDownloadDate_CheckedChanged );
			// 
			// startDate
			// 
			this.startDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.startDate.Location = new System.Drawing.Point( 308, 47 );
			this.startDate.Name = "startDate";
			this.startDate.Size = new System.Drawing.Size( 97, 20 );
			this.startDate.TabIndex = 2;
			this.toolTipSED.SetToolTip( this.startDate, "The starting date of the download session." );
			this.startDate.ValueChanged += new System.EventHandler( this.startDate_ValueChanged );
			// 
			// endDate
			// 
			this.endDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.endDate.Location = new System.Drawing.Point( 51, 47 );
			this.endDate.Name = "endDate";
			this.endDate.Size = new System.Drawing.Size( 97, 20 );
			this.endDate.TabIndex = 4;
			this.toolTipSED.SetToolTip( this.endDate, "The end date of the Download Session." );
			this.endDate.ValueChanged += new System.EventHandler( this.endDate_ValueChanged );
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point( 9, 51 );
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size( 36, 13 );
			this.label2.TabIndex = 3;
			this.label2.Text = "Finish";
			// 
			// isToday
			// 
			this.isToday.AutoSize = true;
			this.isToday.Location = new System.Drawing.Point( 279, 26 );
			this.isToday.Name = "isToday";
			this.isToday.Size = new System.Drawing.Size( 56, 17 );
			this.isToday.TabIndex = 5;
			this.isToday.Text = "Today";
			this.toolTipSED.SetToolTip( this.isToday, "Check if the starting date of the Download Session is today." );
			this.isToday.UseVisualStyleBackColor = true;
			this.isToday.CheckedChanged += new System.EventHandler( this.isToday_CheckedChanged );
			// 
			// totalDays
			// 
			this.totalDays.AutoSize = true;
			this.totalDays.ForeColor = System.Drawing.Color.DarkGreen;
			this.totalDays.Location = new System.Drawing.Point( 9, 73 );
			this.totalDays.Name = "totalDays";
			this.totalDays.Size = new System.Drawing.Size( 84, 13 );
			this.totalDays.TabIndex = 7;
			this.totalDays.Text = "Total number of days to download: ";
			// 
			// useLastSymbol
			// 
			this.useLastSymbol.AutoSize = true;
			this.useLastSymbol.Location = new System.Drawing.Point( 12, 26 );
			this.useLastSymbol.Name = "useLastSymbol";
			this.useLastSymbol.Size = new System.Drawing.Size( 105, 17 );
			this.useLastSymbol.TabIndex = 8;
			this.useLastSymbol.Text = "Last Symbol Date";
			this.toolTipSED.SetToolTip( this.useLastSymbol, "Check to use the last symbol dates for Live Download and Update." );
			this.useLastSymbol.UseVisualStyleBackColor = true;
			this.useLastSymbol.CheckedChanged += new System.EventHandler( this.useLastSymbol_CheckedChanged );
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.ForeColor = System.Drawing.Color.DarkGreen;
			this.label3.Location = new System.Drawing.Point( 9, 92 );
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size( 16, 13 );
			this.label3.TabIndex = 9;
			this.label3.Text = "...";
			// 
			// toolTipSED
			// 
			this.toolTipSED.AutoPopDelay = 10000;
			this.toolTipSED.InitialDelay = 500;
			this.toolTipSED.ReshowDelay = 100;
			this.toolTipSED.ToolTipTitle = "Start End Date";
			// 
			// StartEndDate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Controls.Add( this.label3 );
			this.Controls.Add( this.useLastSymbol );
			this.Controls.Add( this.totalDays );
			this.Controls.Add( this.isToday );
			this.Controls.Add( this.endDate );
			this.Controls.Add( this.label2 );
			this.Controls.Add( this.startDate );
			this.Controls.Add( this.useLastDownloadDate );
			this.Controls.Add( this.label1 );
			this.Name = "StartEndDate";
			this.Size = new System.Drawing.Size( 448, 144 );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion
		#endregion
	}
}
