/*
 * Asks for a Legacy database name and creates that database when OK is pressed. OnButtonOK_Click
 * rejects a blank name, one starting with '*' and the name 'reserved'. It then either asks about
 * an existing database of that name or builds a header with five fields and calls
 * TableDatabase.CreateDatabase. The handlers end the dialog only by setting DialogResult, so each
 * rejection leaves the form open, and DbName then gives the accepted name.
 */
namespace QualaTra.ValmeDex
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  using QualaTra.DataManipulation;

  //! Tworzenie bazy danych Legacy.
  public class DatabaseName : Form
  {
    //! Konstruktor domyślny.
    public DatabaseName()
    {
      InitializeComponent();
    }

    //! Uzyskać nazwę wybranej bazy danych.
    public string DbName
    {
      get
      {
        // Returns the text as typed, untrimmed, which is also the exact name passed to
        // IsDatabaseExist and CreateDatabaseHeader.
        return this._txtName.Text;
      }
    }

    // ----------------------------------------------------
    // Zdarzenia

    //! kontrola wartości zastosować.
    private void OnButtonOK_Click(object sender, EventArgs e)
    {
      // Whitespace-only names fail here too, which also ensures the Substring(0, 1) check below
      // has a character to read.
      if(this._txtName.Text.Trim() == string.Empty)
      {
        MessageBox.Show("Nie można zostawić pustej nazwy bazy danych!", "Azyl", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // nie można bazowo nazw zaczynających się od *
      if(this._txtName.Text.ToLowerInvariant().Trim().Substring(0, 1) == "*")
      {
        MessageBox.Show("Nazwa bazy Legacy nie może zaczynać się od znaku *.\nTego znaku używa sam system do dodatkowych operacji", "Azyl", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // nie można używać nazwy reserved
      if(this._txtName.Text.ToLowerInvariant().Trim() == "reserved")
      {
        MessageBox.Show("Ta nazwa jest rezerwowana przez system dla potrzeb wewnętrznych", "Azyl", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // On Yes the dialog closes with OK without creating anything; on No it stays open.
      if(TableDatabase.IsDatabaseExist(this._txtName.Text))
      {
        if(MessageBox.Show("Istnieje baza danych o takiej nazwie, czy zastąpić ją?", "Azyl", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
          this.DialogResult = DialogResult.OK;
      }
      else
      {
        DatabaseHeader header = DatabaseHeader.CreateDatabaseHeader(this._txtName.Text, (byte) DatabaseType.Legacy);

        // Every column, DateAndTime included, is stored as Float.
        DatabaseFields fields = new DatabaseFields(header);
        fields.AddField("DateAndTime", DatabaseFieldType.Float);
        fields.AddField("Open", DatabaseFieldType.Float);
        fields.AddField("High", DatabaseFieldType.Float);
        fields.AddField("Low", DatabaseFieldType.Float);
        fields.AddField("Close", DatabaseFieldType.Float);

        // Key reports success and Value carries the message shown on failure; after a failure the
        // dialog stays open for another name.
        var result = TableDatabase.CreateDatabase(fields, false);

        if(!result.Key)
        {
          MessageBox.Show(result.Value, "Azyl", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        this.DialogResult = DialogResult.OK;
      }
    }

    //! Anulowanie.
    private void OnButtonCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    #region Dispose & InitComponent

    //! Zwalnianie wszystkich używanych zasobów.
    /*! 
      \param disposing true jeżeli uwalniać komponenty zarządzane, fałsz w p.p.
    */
    protected override void Dispose(bool disposing)
    {
      if(disposing && (this.components != null))
        this.components.Dispose();
      base.Dispose(disposing);
    }

    //! Metoda niezbędna dla projektanta. Nie należy modyfikować zawartości tej metody z edytorem kodu.
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseName));
      this.label1 = new System.Windows.Forms.Label();
      this._txtName = new System.Windows.Forms.TextBox();
      this._butCancel = new System.Windows.Forms.Button();
      this._butOK = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(25, 34);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(90, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Nazwa bazy danych";
      // 
      // _txtName
      // 
      this._txtName.Location = new System.Drawing.Point(121, 31);
      this._txtName.Name = "_txtName";
      this._txtName.Size = new System.Drawing.Size(185, 20);
      this._txtName.TabIndex = 1;
      // 
      // _butCancel
      // 
      this._butCancel.Location = new System.Drawing.Point(253, 82);
      this._butCancel.Name = "_butCancel";
      this._butCancel.Size = new System.Drawing.Size(75, 23);
      this._butCancel.TabIndex = 5;
      this._butCancel.Text = "Anuluj";
      this._butCancel.UseVisualStyleBackColor = true;
      this._butCancel.Click += new System.EventHandler(this.OnButtonCancel_Click);
      // 
      // _butOK
      // 
      this._butOK.Location = new System.Drawing.Point(172, 82);
      this._butOK.Name = "_butOK";
      this._butOK.Size = new System.Drawing.Size(75, 23);
      this._butOK.TabIndex = 4;
      this._butOK.Text = "OK";
      this._butOK.UseVisualStyleBackColor = true;
      this._butOK.Click += new System.EventHandler(this.OnButtonOK_Click);
      // 
      // DatabaseName
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ClientSize = new System.Drawing.Size(338, 113);
      this.Controls.Add(this._butCancel);
      this.Controls.Add(this._butOK);
      this.Controls.Add(this._txtName);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DatabaseName";
      this.Text = "Baza danych";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    //! Elementy wymagane dla projektanta.
    private System.ComponentModel.IContainer components = null;

    // ---------------------
    // kontrolki

    Label label1;
    TextBox _txtName;
    Button _butCancel;
    Button _butOK;
  }
}
