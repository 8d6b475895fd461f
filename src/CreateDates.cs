/*
 * Edits a CreateDatesSettings object and previews the dates it yields. Assigning Settings copies
 * the object into the controls, and Apply copies the controls back into the same object. Both end
 * in ApplySettings, which fills the read-only preview with the strings from CalculateDates,
 * updates the count label and raises DatesChanged. The radio handlers only show or hide the inputs
 * of the chosen start or end mode; nothing reaches the settings until Apply.
 */
namespace QualaTra.ValmeDex
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  //! Kontrolka umożliwiająca edycję parametrów do tworzenia robót (ręcznego).
  public class CreateDates : UserControl
  {
    //! Konstruktor domyślny.
    public CreateDates()
    {

      InitializeComponent();

      // Gives Settings a default object before a caller assigns one. The constructor does not call
      // RefreshFromSettings, so the controls keep their designer values until Settings is set.
      m_acceptedSetting = new CreateDatesSettings();
    }

    //! Zdarzenie wyzwalane, gdy ustawienia dat zostaną zmienione.
    public event MethodInvoker DatesChanged;

    //! Bieżące ustawienia.
    public CreateDatesSettings Settings
    {
      get
      {
        return m_acceptedSetting;
      }
      set
      {
        // The object is kept by reference and Apply edits it in place, so the caller holding it
        // sees every accepted change. It must not be null, since RefreshFromSettings reads its
        // members at once.
        m_acceptedSetting = value;

        RefreshFromSettings();
      }
    }

    //! Odświeżyć kontrolki na podstawie bieżących ustawień.
    private void RefreshFromSettings()
    {
      m_dateStart.Value = m_acceptedSetting.StartDate;
      m_dateEndDate.Value = m_acceptedSetting.EndDate;
      // Both offsets must lie within the 0 to 10000 range set in InitializeComponent, or setting
      // Value throws ArgumentOutOfRangeException.
      m_numDaysFromEndDate.Value = m_acceptedSetting.EndDateOffset;
      m_numOffset.Value = m_acceptedSetting.StartDateOffset;
      m_cboInterval.SelectedItem = m_acceptedSetting.Interval;
      m_textFormat.Text = m_acceptedSetting.Format;
      m_checkSkipWeekend.Checked = m_acceptedSetting.SkipWeekend;

      switch(m_acceptedSetting.StartDateType)
      {
      case StartDateType.Custom: m_radioUseDate.Checked = true;
        break;
      case StartDateType.LastDownloadedDate: m_radioAutoDate.Checked = true;
        break;
      case StartDateType.EndDateMinus: m_radioEndDateMinus.Checked = true;
        break;
      }

      switch(m_acceptedSetting.EndDateType)
      {
      case EndDateType.Custom: m_radioEndDate.Checked = true;
        break;
      case EndDateType.TodayMinus: m_radioEndDateTodayMinus.Checked = true;
        break;
      }

      ApplySettings();
    }

    //! Zdarzenie wyzwalane przy zaznaczeniu wybranej daty początkowej.
    void OnRadioUseSingleDate_CheckedChanged(object sender, EventArgs e)
    {
      // The radio handlers do not read Checked, so they run the same way whether their button is
      // being checked or unchecked.
      m_dateStart.Visible = true;

      m_numOffset.Visible = false;
      m_labelOffsetUnit.Visible = false;
    }

    //! Zdarzenie wyzwalane przy zaznaczeniu daty początkowej liczonej od daty końcowej.
    void OnRadioEndDateMinus_CheckedChanged(object sender, EventArgs e)
    {
      m_dateStart.Visible = false;

      m_labelOffsetUnit.Visible = true;
      m_numOffset.Visible = true;
    }

    //! Zdarzenie wyzwalane przy zaznaczeniu daty początkowej ustalanej automatycznie.
    void OnRadioAutoDate_CheckedChanged(object sender, EventArgs e)
    {
      // No start input is shown here because CalculateDateList starts this mode from DateTime.Now.
      m_dateStart.Visible = false;
      m_labelOffsetUnit.Visible = false;
      m_numOffset.Visible = false;
    }

    //! Zdarzenie wyzwalane przy zaznaczeniu wybranej daty końcowej.
    void OnRadioEndDate_CheckedChanged(object sender, EventArgs e)
    {
      m_dateEndDate.Visible = true;
      m_labelDaysCount.Visible = false;
      m_numDaysFromEndDate.Visible = false;
    }

    //! Zdarzenie wyzwalane przy zaznaczeniu daty końcowej liczonej od dzisiaj.
    void OnRadioEndDateTodayMinus_CheckedChanged(object sender, EventArgs e)
    {
      m_dateEndDate.Visible = false;
      m_labelDaysCount.Visible = true;
      m_numDaysFromEndDate.Visible = true;
    }

    //! Zdarzenie wyzwalane w przypadku naciśnięcia przycisku odświeżenia ustawień.
    void OnButtonApply_Click(object sender, EventArgs e)
    {
      // All values are copied, including those of hidden inputs, so a date or offset entered for
      // an unchosen mode stays in the settings.
      m_acceptedSetting.StartDate = m_dateStart.Value;
      m_acceptedSetting.EndDate = m_dateEndDate.Value;
      m_acceptedSetting.EndDateOffset = OffsetDates.Days(m_numDaysFromEndDate);
      m_acceptedSetting.StartDateOffset = OffsetDates.Days(m_numOffset);
      // With nothing selected this stores null, which matches no case in CalculateDateList and
      // gives an empty preview.
      m_acceptedSetting.Interval = (string)m_cboInterval.SelectedItem;
      m_acceptedSetting.SkipWeekend = m_checkSkipWeekend.Checked;
      m_acceptedSetting.Format = m_textFormat.Text;

      // If no radio in a group is checked, that type keeps its earlier value.
      if(m_radioUseDate.Checked)
        m_acceptedSetting.StartDateType = StartDateType.Custom;
      else if(m_radioAutoDate.Checked)
        m_acceptedSetting.StartDateType = StartDateType.LastDownloadedDate;
      else if(m_radioEndDateMinus.Checked)
        m_acceptedSetting.StartDateType = StartDateType.EndDateMinus;

      if(m_radioEndDate.Checked)
        m_acceptedSetting.EndDateType = EndDateType.Custom;
      else if(m_radioEndDateTodayMinus.Checked)
        m_acceptedSetting.EndDateType = EndDateType.TodayMinus;

      ApplySettings();
    }

    //! Zastosować bieżące ustawienia dat.
    private void ApplySettings()
    {
      m_textPreview.Lines = m_acceptedSetting.CalculateDates().ToArray();
      // For example, three calculated dates show Dat (3): above the preview.
      m_labelNumDates.Text = "Dat (" + m_textPreview.Lines.Length + "):";

      // Raised after every recompute, both when Settings is assigned and when Apply is pressed.
      if(DatesChanged != null)
        DatesChanged();
    }

    //! Obsługa zdarzenia zmiany w polu Zestaw danych, format nazw.
    void OnTextBoxFormat_TextChanged(object sender, EventArgs e)
    {
      // Setting Text here raises TextChanged once more, and the second call stops because the text
      // is no longer empty.
      if(m_textFormat.Text == string.Empty)
        m_textFormat.Text = "CURRENCY";
    }

    #region Dispose & InitComponent

    //! Element wymagany dla projektanta.
    private IContainer components = null;

    //! Zwalnianie wszystkich używanych zasobów.
    /*! 
      \param disposing true jeżeli uwalniać komponenty zarządzane, fałsz w p.p.
    */
    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    //! Metoda niezbędna dla projektanta. Nie należy modyfikować zawartości tej metody z edytorem kodu.
    private void InitializeComponent()
    {
      this.m_textFormat = new System.Windows.Forms.TextBox();
      this.m_textPreview = new System.Windows.Forms.TextBox();
      this.m_dateStart = new System.Windows.Forms.DateTimePicker();
      this.m_btnApply = new System.Windows.Forms.Button();
      this.m_labelNumDates = new System.Windows.Forms.Label();
      this.m_labelFormat = new System.Windows.Forms.Label();
      this.m_cboInterval = new System.Windows.Forms.ComboBox();
      this.m_labelInterwał = new System.Windows.Forms.Label();
      this.m_radioEndDate = new System.Windows.Forms.RadioButton();
      this.m_radioEndDateTodayMinus = new System.Windows.Forms.RadioButton();
      this.m_grpStart = new System.Windows.Forms.GroupBox();
      this.m_labelOffsetUnit = new System.Windows.Forms.Label();
      this.m_numOffset = new System.Windows.Forms.NumericUpDown();
      this.m_radioEndDateMinus = new System.Windows.Forms.RadioButton();
      this.m_radioUseDate = new System.Windows.Forms.RadioButton();
      this.m_radioAutoDate = new System.Windows.Forms.RadioButton();
      this.m_grpEnd = new System.Windows.Forms.GroupBox();
      this.m_labelDaysCount = new System.Windows.Forms.Label();
      this.m_numDaysFromEndDate = new System.Windows.Forms.NumericUpDown();
      this.m_dateEndDate = new System.Windows.Forms.DateTimePicker();
      this.m_checkSkipWeekend = new System.Windows.Forms.CheckBox();
      this.m_grpStart.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_numOffset)).BeginInit();
      this.m_grpEnd.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_numDaysFromEndDate)).BeginInit();
      this.SuspendLayout();
      // 
      // m_textFormat
      // 
      this.m_textFormat.Location = new System.Drawing.Point(61, 97);
      this.m_textFormat.Name = "m_textFormat";
      this.m_textFormat.Size = new System.Drawing.Size(105, 20);
      this.m_textFormat.TabIndex = 0;
      this.m_textFormat.Text = "CURRENCY";
      this.m_textFormat.TextChanged += new System.EventHandler(this.OnTextBoxFormat_TextChanged);
      // 
      // m_textPreview
      // 
      this.m_textPreview.BackColor = System.Drawing.SystemColors.Window;
      this.m_textPreview.Location = new System.Drawing.Point(353, 14);
      this.m_textPreview.Multiline = true;
      this.m_textPreview.Name = "m_textPreview";
      this.m_textPreview.ReadOnly = true;
      this.m_textPreview.Size = new System.Drawing.Size(86, 121);
      this.m_textPreview.TabIndex = 1;
      // 
      // m_dateStart
      // 
      this.m_dateStart.CustomFormat = "yyyy.MM.dd";
      this.m_dateStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this.m_dateStart.Location = new System.Drawing.Point(69, 15);
      this.m_dateStart.Name = "m_dateStart";
      this.m_dateStart.Size = new System.Drawing.Size(88, 20);
      this.m_dateStart.TabIndex = 2;
      // 
      // m_btnApply
      // 
      this.m_btnApply.Location = new System.Drawing.Point(201, 112);
      this.m_btnApply.Name = "m_btnApply";
      this.m_btnApply.Size = new System.Drawing.Size(141, 23);
      this.m_btnApply.TabIndex = 3;
      this.m_btnApply.Text = "Odśwież";
      this.m_btnApply.UseVisualStyleBackColor = true;
      this.m_btnApply.Click += new System.EventHandler(this.OnButtonApply_Click);
      // 
      // m_labelNumDates
      // 
      this.m_labelNumDates.AutoSize = true;
      this.m_labelNumDates.Location = new System.Drawing.Point(350, -2);
      this.m_labelNumDates.Name = "m_labelNumDates";
      this.m_labelNumDates.Size = new System.Drawing.Size(44, 13);
      this.m_labelNumDates.TabIndex = 4;
      this.m_labelNumDates.Text = "Dat (0):";
      // 
      // m_labelFormat
      // 
      this.m_labelFormat.AutoSize = true;
      this.m_labelFormat.Location = new System.Drawing.Point(6, 100);
      this.m_labelFormat.Name = "m_labelFormat";
      this.m_labelFormat.Size = new System.Drawing.Size(45, 13);
      this.m_labelFormat.TabIndex = 5;
      this.m_labelFormat.Text = "Format |";
      // 
      // m_cboInterval
      // 
      this.m_cboInterval.FormattingEnabled = true;
      this.m_cboInterval.Items.AddRange(new object[] {
            "CoRok",
            "CoMiesiąc",
            "CoTydzień",
            "CoDzień"});
      this.m_cboInterval.Location = new System.Drawing.Point(61, 119);
      this.m_cboInterval.Name = "m_cboInterval";
      this.m_cboInterval.Size = new System.Drawing.Size(105, 21);
      this.m_cboInterval.TabIndex = 9;
      // 
      // m_labelInterwał
      // 
      this.m_labelInterwał.AutoSize = true;
      this.m_labelInterwał.Location = new System.Drawing.Point(6, 122);
      this.m_labelInterwał.Name = "m_labelInterwał";
      this.m_labelInterwał.Size = new System.Drawing.Size(48, 13);
      this.m_labelInterwał.TabIndex = 10;
      this.m_labelInterwał.Text = "Interwał: ";
      // 
      // m_radioEndDate
      // 
      this.m_radioEndDate.AutoSize = true;
      this.m_radioEndDate.Location = new System.Drawing.Point(6, 15);
      this.m_radioEndDate.Name = "m_radioEndDate";
      this.m_radioEndDate.Size = new System.Drawing.Size(60, 17);
      this.m_radioEndDate.TabIndex = 0;
      this.m_radioEndDate.TabStop = true;
      this.m_radioEndDate.Text = "Wybrana";
      this.m_radioEndDate.UseVisualStyleBackColor = true;
      this.m_radioEndDate.CheckedChanged += new System.EventHandler(this.OnRadioEndDate_CheckedChanged);
      // 
      // m_radioEndDateTodayMinus
      // 
      this.m_radioEndDateTodayMinus.AutoSize = true;
      this.m_radioEndDateTodayMinus.Location = new System.Drawing.Point(6, 38);
      this.m_radioEndDateTodayMinus.Name = "m_radioEndDateTodayMinus";
      this.m_radioEndDateTodayMinus.Size = new System.Drawing.Size(85, 17);
      this.m_radioEndDateTodayMinus.TabIndex = 1;
      this.m_radioEndDateTodayMinus.TabStop = true;
      this.m_radioEndDateTodayMinus.Text = "Dziś minus";
      this.m_radioEndDateTodayMinus.UseVisualStyleBackColor = true;
      this.m_radioEndDateTodayMinus.CheckedChanged += new System.EventHandler(this.OnRadioEndDateTodayMinus_CheckedChanged);
      // 
      // m_grpStart
      // 
      this.m_grpStart.Controls.Add(this.m_labelOffsetUnit);
      this.m_grpStart.Controls.Add(this.m_numOffset);
      this.m_grpStart.Controls.Add(this.m_radioEndDateMinus);
      this.m_grpStart.Controls.Add(this.m_radioUseDate);
      this.m_grpStart.Controls.Add(this.m_radioAutoDate);
      this.m_grpStart.Controls.Add(this.m_dateStart);
      this.m_grpStart.Location = new System.Drawing.Point(3, 3);
      this.m_grpStart.Name = "m_grpStart";
      this.m_grpStart.Size = new System.Drawing.Size(178, 92);
      this.m_grpStart.TabIndex = 12;
      this.m_grpStart.TabStop = false;
      this.m_grpStart.Text = "Od daty";
      // 
      // m_labelOffsetUnit
      // 
      this.m_labelOffsetUnit.AutoSize = true;
      this.m_labelOffsetUnit.Location = new System.Drawing.Point(142, 40);
      this.m_labelOffsetUnit.Name = "m_labelOffsetUnit";
      this.m_labelOffsetUnit.Size = new System.Drawing.Size(35, 13);
      this.m_labelOffsetUnit.TabIndex = 8;
      this.m_labelOffsetUnit.Text = "dni (*)";
      // 
      // m_numOffset
      // 
      this.m_numOffset.Location = new System.Drawing.Point(92, 38);
      this.m_numOffset.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.m_numOffset.Name = "m_numOffset";
      this.m_numOffset.Size = new System.Drawing.Size(47, 20);
      this.m_numOffset.TabIndex = 3;
      // 
      // m_radioEndDateMinus
      // 
      this.m_radioEndDateMinus.AutoSize = true;
      this.m_radioEndDateMinus.Location = new System.Drawing.Point(6, 38);
      this.m_radioEndDateMinus.Name = "m_radioEndDateMinus";
      this.m_radioEndDateMinus.Size = new System.Drawing.Size(85, 17);
      this.m_radioEndDateMinus.TabIndex = 2;
      this.m_radioEndDateMinus.TabStop = true;
      this.m_radioEndDateMinus.Text = "Minus dni (*)";
      this.m_radioEndDateMinus.UseVisualStyleBackColor = true;
      this.m_radioEndDateMinus.CheckedChanged += new System.EventHandler(this.OnRadioEndDateMinus_CheckedChanged);
      // 
      // m_radioUseDate
      // 
      this.m_radioUseDate.AutoSize = true;
      this.m_radioUseDate.Location = new System.Drawing.Point(6, 17);
      this.m_radioUseDate.Name = "m_radioUseDate";
      this.m_radioUseDate.Size = new System.Drawing.Size(60, 17);
      this.m_radioUseDate.TabIndex = 0;
      this.m_radioUseDate.TabStop = true;
      this.m_radioUseDate.Text = "Wybrana";
      this.m_radioUseDate.UseVisualStyleBackColor = true;
      this.m_radioUseDate.CheckedChanged += new System.EventHandler(this.OnRadioUseSingleDate_CheckedChanged);
      // 
      // m_radioAutoDate
      // 
      this.m_radioAutoDate.AutoSize = true;
      this.m_radioAutoDate.Location = new System.Drawing.Point(6, 64);
      this.m_radioAutoDate.Name = "m_radioAutoDate";
      this.m_radioAutoDate.Size = new System.Drawing.Size(134, 17);
      this.m_radioAutoDate.TabIndex = 1;
      this.m_radioAutoDate.TabStop = true;
      this.m_radioAutoDate.Text = "Wybrano ostatni profil";
      this.m_radioAutoDate.UseVisualStyleBackColor = true;
      this.m_radioAutoDate.CheckedChanged += new System.EventHandler(this.OnRadioAutoDate_CheckedChanged);
      // 
      // m_grpEnd
      // 
      this.m_grpEnd.Controls.Add(this.m_labelDaysCount);
      this.m_grpEnd.Controls.Add(this.m_numDaysFromEndDate);
      this.m_grpEnd.Controls.Add(this.m_dateEndDate);
      this.m_grpEnd.Controls.Add(this.m_radioEndDateTodayMinus);
      this.m_grpEnd.Controls.Add(this.m_radioEndDate);
      this.m_grpEnd.Location = new System.Drawing.Point(187, 3);
      this.m_grpEnd.Name = "m_grpEnd";
      this.m_grpEnd.Size = new System.Drawing.Size(162, 81);
      this.m_grpEnd.TabIndex = 13;
      this.m_grpEnd.TabStop = false;
      this.m_grpEnd.Text = "Do daty";
      // 
      // m_labelDaysCount
      // 
      this.m_labelDaysCount.AutoSize = true;
      this.m_labelDaysCount.Location = new System.Drawing.Point(84, 61);
      this.m_labelDaysCount.Name = "m_labelDaysCount";
      this.m_labelDaysCount.Size = new System.Drawing.Size(35, 13);
      this.m_labelDaysCount.TabIndex = 9;
      this.m_labelDaysCount.Text = "dni (*)";
      // 
      // m_numDaysFromEndDate
      // 
      this.m_numDaysFromEndDate.Location = new System.Drawing.Point(87, 38);
      this.m_numDaysFromEndDate.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.m_numDaysFromEndDate.Name = "m_numDaysFromEndDate";
      this.m_numDaysFromEndDate.Size = new System.Drawing.Size(47, 20);
      this.m_numDaysFromEndDate.TabIndex = 4;
      // 
      // m_dateEndDate
      // 
      this.m_dateEndDate.CustomFormat = "yyyy.MM.dd";
      this.m_dateEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this.m_dateEndDate.Location = new System.Drawing.Point(67, 14);
      this.m_dateEndDate.Name = "m_dateEndDate";
      this.m_dateEndDate.Size = new System.Drawing.Size(88, 20);
      this.m_dateEndDate.TabIndex = 3;
      // 
      // m_checkSkipWeekend
      // 
      this.m_checkSkipWeekend.AutoSize = true;
      this.m_checkSkipWeekend.Location = new System.Drawing.Point(201, 90);
      this.m_checkSkipWeekend.Name = "m_checkSkipWeekend";
      this.m_checkSkipWeekend.Size = new System.Drawing.Size(100, 17);
      this.m_checkSkipWeekend.TabIndex = 14;
      this.m_checkSkipWeekend.Text = "Pomijaj weekend";
      this.m_checkSkipWeekend.UseVisualStyleBackColor = true;
      // 
      // CreateDates
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.Controls.Add(this.m_checkSkipWeekend);
      this.Controls.Add(this.m_grpEnd);
      this.Controls.Add(this.m_grpStart);
      this.Controls.Add(this.m_labelInterwał);
      this.Controls.Add(this.m_cboInterval);
      this.Controls.Add(this.m_labelFormat);
      this.Controls.Add(this.m_labelNumDates);
      this.Controls.Add(this.m_btnApply);
      this.Controls.Add(this.m_textPreview);
      this.Controls.Add(this.m_textFormat);
      this.Name = "CreateDates";
      this.Size = new System.Drawing.Size(450, 144);
      this.m_grpStart.ResumeLayout(false);
      this.m_grpStart.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_numOffset)).EndInit();
      this.m_grpEnd.ResumeLayout(false);
      this.m_grpEnd.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_numDaysFromEndDate)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    //! Bieżące ustawienia.
    CreateDatesSettings m_acceptedSetting;

    TextBox m_textFormat;
    TextBox m_textPreview;
    DateTimePicker m_dateStart;
    Button m_btnApply;
    Label m_labelNumDates;
    Label m_labelFormat;
    /// <summary>
    /// Its item strings must match the case labels in CreateDatesSettings.CalculateDateList
    /// exactly, or no dates are produced.
    /// </summary>
    ComboBox m_cboInterval;
    Label m_labelInterwał;
    RadioButton m_radioEndDate;
    RadioButton m_radioEndDateTodayMinus;
    GroupBox m_grpStart;
    Label m_labelOffsetUnit;
    NumericUpDown m_numOffset;
    RadioButton m_radioEndDateMinus;
    RadioButton m_radioUseDate;
    RadioButton m_radioAutoDate;
    GroupBox m_grpEnd;
    Label m_labelDaysCount;
    NumericUpDown m_numDaysFromEndDate;
    DateTimePicker m_dateEndDate;
    CheckBox m_checkSkipWeekend;
  }
}
