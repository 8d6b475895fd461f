/*
 * Shows a dialog for editing, checking, loading and saving download path scripts, and provides
 * static helpers that compile and run them. Parse builds a parser from a formula and its external
 * references. Execute then binds a URLScriptFunctions object for one line item and date range to
 * the script's pathDownload variable and runs it while holding the item's script lock. Saved
 * scripts live in the shared URLScripts list. The form tracks external references from the editor
 * so that checks and saves use the current set.
 */
namespace QualaTra.ValmeDex
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Drawing;

	using QualaTra.Structs;
	using QualaTra.AzLanguage;
	using System.Threading;

	/// <summary>
	/// Used to display the URL Script Form.
	/// </summary>
	public class URLScriptForm : Form
	{
		/// <summary>
		/// Stays null after the parameterless constructor until the editor reports references or a
		/// script is loaded; URLScript turns a null into an empty list.
		/// </summary>
		private ExternalDlls externalDlls;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button saveScriptAsButton;
		private System.Windows.Forms.Button loadScriptButton;
		private System.Windows.Forms.Panel panelScript;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button checkButton;
		private QualaTra.Sht.JScript.ControlNetScript controlNetScript1;

		public static object Lock = new object();
		/// <summary>
		/// Shared by every form instance; backs the load and save dialogs.
		/// </summary>
		public static ListItems<URLScript> URLScripts = ListItems<URLScript>.Create( "Scripts", "URLScripts", ".Scripts", 1.00, null, true, false, false );

		#region Constructor

		public URLScriptForm()
		{
			InitializeComponent();
			this.controlNetScript1.EventReferencesChanged += new QualaTra.Sht.JScript.ReferencesChangedEventHandler( controlNetScript1_EventReferencesChanged );
		}

		public URLScriptForm( string script, ExternalDlls extDlls )
		{
			InitializeComponent();
			this.controlNetScript1.EventReferencesChanged += new QualaTra.Sht.JScript.ReferencesChangedEventHandler( controlNetScript1_EventReferencesChanged );

			this.externalDlls = extDlls ?? new ExternalDlls();

			if( !string.IsNullOrEmpty( script ) )
				this.ScriptText = script;
		}

		#endregion

		#region Properties

		public string ScriptText
		{
			get { return this.controlNetScript1.Text; }
			set { this.controlNetScript1.Text = value; }
		}

		public ExternalDlls ExtDlls { get { return this.externalDlls; } }
		#endregion

		#region References Changed

		private void controlNetScript1_EventReferencesChanged( object sender, QualaTra.Sht.JScript.ReferencesChangedEventArgs e )
		{
			this.externalDlls = e.ExternalDlls;
		}
		#endregion

		/// <summary>
		/// The parser is set up only here, from the text and references present at load, so the
		/// constructor taking a script must have filled them first.
		/// </summary>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			SimpleJScriptParser jsParser = new SimpleJScriptParser();
			this.controlNetScript1.InitParser( jsParser, new URLScript( this.ScriptText, this.ExtDlls ) );
		}

		/// <summary>
		/// Returns the parser whether or not parsing worked; callers test ErrorInfo or IsParsed.
		/// </summary>
		public static SimpleJScriptParser Parse( string formula, ExternalDlls extDlls )
		{
			URLScript script = new URLScript( formula, extDlls );
			SimpleJScriptParser jsParser = new SimpleJScriptParser();
			jsParser.AddType( typeof( URLScriptFunctions ) );
			jsParser.AddType( typeof( URLPath ) );
			jsParser.AddType( typeof( QuantShare.Scripting.Symbol ) );
			jsParser.AddType( typeof( QuantShare.Scripting.Net ) );
			jsParser.AddType( typeof( QuantShare.Scripting.HTMLElement ) );
			jsParser.AddType( typeof( QuantShare.Scripting.JsonData ) );
			jsParser.AddType( typeof( HTMLElement1 ) );

			jsParser.Parse( script.GetPreCode(), script.GetExternalDlls(), formula );
			return jsParser;
		}

		public static void Execute( DownloadItem item, LineItemDownload lineItemDownload, DateTime startDate, DateTime endDate, SimpleJScriptParser jsParser, out string errors )
		{
			try
			{
				// Allows one script run per download item at a time; the finally below releases
				// the lock on every exit path, including the early returns.
				Monitor.Enter( item.ScriptLock );
				try
				{
					// Set first so that a parser that did not parse reports this message.
					errors = "Initialization Error.";
					if( !jsParser.IsParsed() )
						return;

					if( lineItemDownload == null )
					{
						errors = "Name/Symbol/Ticker cannot be Empty or Null";
						return;
					}

					URLScriptFunctions path = new URLScriptFunctions( lineItemDownload, startDate, endDate );
					Dictionary<string, object> preInit = new Dictionary<string, object>();
					// The key must match the variable declared by URLScript.GetPreCode.
					preInit.Add( "pathDownload", path );
					jsParser.InitData( preInit );
					errors = jsParser.Execute( 180000 );
					// An empty error string means the run succeeded.
					if( errors == string.Empty )
					{
						if( jsParser.GetValue( "pathDownload" ) is URLScriptFunctions )
						{
						}
					}
				}
				finally
				{
					Monitor.Exit( item.ScriptLock );
				}
			}
			catch( Exception e )
			{
				// Any exception, even one from taking the lock, is logged and reduced to a fixed
				// message for the caller.
				General.WriteLine( LogType.ValmeDex, LogLevel.Error, e.ToString() );
				errors = "Error Executing Script.";
			}
		}

		#region Click Events

		#region LoadScript_Click

		private void LoadScript_Click( object sender, EventArgs e )
		{
			bool cancel;
			URLScript script = URLScripts.ShowDialogBoxLoadItem( out cancel );
			if( !cancel && script != null )
			{
				this.ScriptText = script.Formula;
				this.externalDlls = script.ExternalDlls;
				// Asks the editor to run its text-changed handling for the text set from code.
				this.controlNetScript1.ExecuteOnTextChanged();
			}
		}
		#endregion

		#region SaveScriptAs_Click

		private void SaveScriptAs_Click( object sender, EventArgs e )
		{
			URLScripts.ShowDialogBoxSaveItemAs( new URLScript( this.ScriptText, this.ExtDlls ) );
		}
		#endregion

		#region Cancel_Click

		private void Cancel_Click( object sender, EventArgs e )
		{
			// Setting DialogResult closes the form when it is shown modally.
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region OK_Click

		private void OK_Click( object sender, EventArgs e )
		{
			this.DialogResult = DialogResult.OK;
		}
		#endregion

		#region Check Click

		private void Check_Click( object sender, EventArgs e )
		{
			// Parses a fresh copy through the same static Parse that callers use, independent of
			// the editor's own parser.
			SimpleJScriptParser jsParser = Parse( this.ScriptText, this.ExtDlls );
			if( jsParser.ErrorInfo != string.Empty )
			{
				MessageBox.Show( "Parsing Fails\r\n\r\n" + jsParser.ErrorInfo, "Check", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return;
			}

			MessageBox.Show( "Parse Succeeds", "Check", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}
		#endregion

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && this.components != null )
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.checkButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.saveScriptAsButton = new System.Windows.Forms.Button();
			this.loadScriptButton = new System.Windows.Forms.Button();
			this.panelScript = new System.Windows.Forms.Panel();
			this.controlNetScript1 = new QualaTra.Sht.JScript.ControlNetScript();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.panelScript.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.tableLayoutPanel1.Controls.Add( this.panel1, 0, 1 );
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point( 0, 0 );
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding( 0 );
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
			this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
			this.tableLayoutPanel1.Size = new System.Drawing.Size( 200, 100 );
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point( 3, 23 );
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size( 194, 74 );
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point( 0, 0 );
			this.panel2.Margin = new System.Windows.Forms.Padding( 0 );
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size( 473, 27 );
			this.panel2.TabIndex = 0;
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add( this.checkButton );
			this.panelButtons.Controls.Add( this.cancelButton );
			this.panelButtons.Controls.Add( this.okButton );
			this.panelButtons.Controls.Add( this.saveScriptAsButton );
			this.panelButtons.Controls.Add( this.loadScriptButton );
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelButtons.Location = new System.Drawing.Point( 0, 0 );
			this.panelButtons.Margin = new System.Windows.Forms.Padding( 0 );
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size( 683, 27 );
			this.panelButtons.TabIndex = 0;
			// 
			// checkButton
			// 
			this.checkButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.checkButton.Location = new System.Drawing.Point( 417, 3 );
			this.checkButton.Name = "checkButton";
			this.checkButton.Size = new System.Drawing.Size( 63, 21 );
			this.checkButton.TabIndex = 4;
			this.checkButton.Text = "Check";
			this.checkButton.UseVisualStyleBackColor = true;
			this.checkButton.Click += new System.EventHandler( this.Check_Click );
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point( 73, 3 );
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size( 63, 21 );
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler( this.Cancel_Click );
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point( 4, 3 );
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size( 63, 21 );
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler( this.OK_Click );
			// 
			// saveScriptAsButton
			// 
			this.saveScriptAsButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.saveScriptAsButton.Location = new System.Drawing.Point( 486, 3 );
			this.saveScriptAsButton.Name = "saveScriptAsButton";
			this.saveScriptAsButton.Size = new System.Drawing.Size( 94, 21 );
			this.saveScriptAsButton.TabIndex = 1;
			this.saveScriptAsButton.Text = "Save Script As";
			this.saveScriptAsButton.UseVisualStyleBackColor = true;
			this.saveScriptAsButton.Click += new System.EventHandler( this.SaveScriptAs_Click );
			// 
			// loadScriptButton
			// 
			this.loadScriptButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.loadScriptButton.Location = new System.Drawing.Point( 586, 3 );
			this.loadScriptButton.Name = "loadScriptButton";
			this.loadScriptButton.Size = new System.Drawing.Size( 94, 21 );
			this.loadScriptButton.TabIndex = 0;
			this.loadScriptButton.Text = "Load Script";
			this.loadScriptButton.UseVisualStyleBackColor = true;
			this.loadScriptButton.Click += new System.EventHandler( this.LoadScript_Click );
			// 
			// panelScript
			// 
			this.panelScript.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelScript.Controls.Add( this.controlNetScript1 );
			this.panelScript.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelScript.Location = new System.Drawing.Point( 3, 30 );
			this.panelScript.Name = "panelScript";
			this.panelScript.Size = new System.Drawing.Size( 677, 304 );
			this.panelScript.TabIndex = 0;
			// 
			// controlNetScript1
			// 
			this.controlNetScript1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.controlNetScript1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.controlNetScript1.Location = new System.Drawing.Point( 0, 0 );
			this.controlNetScript1.Name = "controlNetScript1";
			this.controlNetScript1.Size = new System.Drawing.Size( 675, 302 );
			this.controlNetScript1.TabIndex = 0;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.tableLayoutPanel2.Controls.Add( this.panelScript, 0, 1 );
			this.tableLayoutPanel2.Controls.Add( this.panelButtons, 0, 0 );
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point( 0, 0 );
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding( 0 );
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 27F ) );
			this.tableLayoutPanel2.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.tableLayoutPanel2.Size = new System.Drawing.Size( 683, 337 );
			this.tableLayoutPanel2.TabIndex = 3;
			// 
			// URLScriptForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 683, 337 );
			this.Controls.Add( this.tableLayoutPanel2 );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size( 578, 259 );
			this.Name = "URLScriptForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Download Path";
			this.tableLayoutPanel1.ResumeLayout( false );
			this.panelButtons.ResumeLayout( false );
			this.panelScript.ResumeLayout( false );
			this.tableLayoutPanel2.ResumeLayout( false );
			this.ResumeLayout( false );
		}
		#endregion
	}
}
